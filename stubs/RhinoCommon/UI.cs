// Stand-in of RhinoCommon's user interface (see Rhino.cs): English text, and the messages and the
// command dialog as console forms on standard output and input.
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.Commands;

namespace Rhino.UI
{
    public static class Localization
    {
        /// <summary>
        /// Rhino looks the text up for its current language, while this stub always returns the
        /// English it is given.
        /// </summary>
        public static string LocalizeString(string english, int contextId)
        {
            return english;
        }

        public static string LocalizeCommandOptionName(string english, int contextId)
        {
            return english;
        }

        public static string LocalizeCommandOptionValue(string english, int contextId)
        {
            return english;
        }
    }

    public static class RhinoEtoApp
    {
        /// <summary>
        /// Rhino gives its own main window here, while this stub makes an empty Window that nothing
        /// shows.
        /// </summary>
        private static readonly Window m_main_window = new Window();

        public static Window MainWindow { get { return m_main_window; } }
    }

    public enum ShowMessageButton
    {
        OK
    }

    public enum ShowMessageIcon
    {
        Exclamation
    }

    public static class Dialogs
    {
        /// <summary>
        /// Rhino's ShowMessage returns the button pressed as a ShowMessageResult, while this stub
        /// writes the text to the console and returns nothing.
        /// </summary>
        public static void ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            Console.WriteLine(title + ": " + message);
        }
    }
}

namespace Rhino.UI.Forms
{
    public class CommandDialog
    {
        public Control Content { get; set; }
        public string Title { get; set; }
        public bool ShowHelpButton { get; set; }
        public Result Result { get; set; }

        public event EventHandler<EventArgs> HelpButtonClick;

        // Writes the form, then reads lines: a number flips that check box, Help asks for help,
        // OK answers Success, Cancel or the end of input answers the Result it was given.
        public Result ShowModal(Window owner)
        {
            var boxes = new List<CheckBox>();
            FindCheckBoxes(Content, boxes);
            while (true)
            {
                Console.WriteLine(Title);
                for (int i = 0; i < boxes.Count; i++)
                {
                    Console.WriteLine("  {0}. [{1}] {2}", i + 1, true == boxes[i].Checked ? "x" : " ", boxes[i].Text);
                }
                Console.WriteLine(ShowHelpButton ? "Number, OK, Cancel or Help:" : "Number, OK or Cancel:");

                string answer = Console.ReadLine();
                if (null == answer || answer.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
                {
                    return Result;
                }
                answer = answer.Trim();
                int number;
                if (answer.Equals("OK", StringComparison.OrdinalIgnoreCase))
                {
                    return Result.Success;
                }
                if (ShowHelpButton && answer.Equals("Help", StringComparison.OrdinalIgnoreCase) && null != HelpButtonClick)
                {
                    HelpButtonClick(this, EventArgs.Empty);
                }
                else if (int.TryParse(answer, out number) && 0 < number && number <= boxes.Count)
                {
                    boxes[number - 1].Checked = true != boxes[number - 1].Checked;
                }
            }
        }

        private static void FindCheckBoxes(Control control, List<CheckBox> boxes)
        {
            if (control is CheckBox)
            {
                boxes.Add((CheckBox)control);
            }
            else if (control is Panel)
            {
                FindCheckBoxes(((Panel)control).Content, boxes);
            }
            else if (control is TableLayout)
            {
                foreach (Control row in ((TableLayout)control).Rows)
                {
                    FindCheckBoxes(row, boxes);
                }
            }
        }
    }
}
