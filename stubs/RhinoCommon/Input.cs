// Stand-in of RhinoCommon's command-line input (see Rhino.cs): GetOption prompts on standard output
// and reads its answer, one line, from standard input.
using System;
using System.Collections.Generic;

namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel,
        Nothing,
        Option
    }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        private readonly string m_off_value;
        private readonly string m_on_value;

        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            m_off_value = offValue;
            m_on_value = onValue;
        }

        public bool CurrentValue { get; set; }

        internal string CurrentText { get { return CurrentValue ? m_on_value : m_off_value; } }
    }

    public class GetOption
    {
        private string m_prompt = "";
        private bool m_accept_nothing;
        private readonly List<string> m_names = new List<string>();
        private readonly List<OptionToggle> m_toggles = new List<OptionToggle>();

        public void SetCommandPrompt(string prompt)
        {
            m_prompt = prompt;
        }

        public void AcceptNothing(bool enable)
        {
            m_accept_nothing = enable;
        }

        public void ClearCommandOptions()
        {
            m_names.Clear();
            m_toggles.Clear();
        }

        /// <summary>
        /// Rhino's AddOptionToggle returns the new option's index as an int, while this stub
        /// returns nothing.
        /// </summary>
        public void AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            m_names.Add(englishName);
            m_toggles.Add(toggleValue);
        }

        public GetResult Get()
        {
            while (true)
            {
                string prompt = m_prompt + " (";
                for (int i = 0; i < m_names.Count; i++)
                {
                    prompt += " " + m_names[i] + "=" + m_toggles[i].CurrentText;
                }
                Console.WriteLine(prompt + " ):");

                string answer = Console.ReadLine();
                if (null == answer || answer.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
                {
                    return GetResult.Cancel;
                }
                answer = answer.Trim();
                if (0 == answer.Length && m_accept_nothing)
                {
                    return GetResult.Nothing;
                }
                for (int i = 0; i < m_names.Count; i++)
                {
                    if (m_names[i].Equals(answer, StringComparison.OrdinalIgnoreCase))
                    {
                        m_toggles[i].CurrentValue = !m_toggles[i].CurrentValue;
                        return GetResult.Option;
                    }
                }
            }
        }
    }
}
