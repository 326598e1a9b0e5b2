// Stand-in of Rhino, the CAD program that loads the Import_DST plug-in; not the real program. A console
// with one document that does Rhino's part of an import: it loads the plug-in once, and runs the
// commands Import (the file dialog, with its Options button) and -Import (scripted, with a script's
// options), read one a line from standard input. The plug-in's dialog and prompts read the same input.
using System;
using System.Globalization;
using System.IO;
using Import_DST;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace RhinoStandIn
{
    public class RhinoHost
    {
        private static readonly FileImportPlugIn m_plugin;
        private static readonly FileTypeList m_file_types;
        private readonly RhinoDoc m_doc;

        // Rhino creates a plug-in once, as it loads it, and asks it for its file types.
        static RhinoHost()
        {
            m_plugin = new ImportDstPlugIn();
            m_file_types = m_plugin.HostAddFileTypes(new FileReadOptions());
        }

        public RhinoHost(bool headless)
        {
            m_doc = new RhinoDoc(headless);
        }

        public RhinoDoc Doc { get { return m_doc; } }

        public static void Main(string[] args)
        {
            new RhinoHost(0 <= Array.IndexOf(args, "--headless")).Run();
        }

        public void Run()
        {
            string line;
            while (null != (line = Console.ReadLine()))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (1 == words.Length && "Import" == words[0])
                {
                    ImportDialog();
                }
                else if (1 < words.Length && "-Import" == words[0])
                {
                    ScriptedImport(words);
                }
                else if (0 < words.Length)
                {
                    Console.WriteLine("Unknown command: " + line.Trim());
                }
            }
        }

        private void ImportDialog()
        {
            while (true)
            {
                Console.WriteLine("Import: file types");
                for (int i = 0; i < m_file_types.m_descriptions.Count; i++)
                {
                    Console.WriteLine("  " + m_file_types.m_descriptions[i] + (m_file_types.m_show_options_button[i] ? "  Options" : ""));
                }
                Console.WriteLine("File name, or Options:");

                string answer = Console.ReadLine();
                if (null == answer || 0 == answer.Trim().Length)
                {
                    return;
                }
                if ("Options" != answer.Trim())
                {
                    Import(answer.Trim(), new FileReadOptions());
                    return;
                }
                // Opens the options of the first file type that has an Options button; Rhino opens
                // those of the file type chosen in its dialog's file filter.
                int index = m_file_types.m_show_options_button.IndexOf(true);
                if (0 <= index)
                {
                    // Passes no parent window, where Rhino passes the handle of its own main
                    // window.
                    m_plugin.HostDisplayOptionsDialog(IntPtr.Zero, m_file_types.m_descriptions[index], m_file_types.m_extensions[index][0]);
                }
            }
        }

        // -Import <path> [Name=Value ...]: a script's options go into the options dictionary.
        private void ScriptedImport(string[] words)
        {
            var options = new FileReadOptions();
            options.BatchMode = true;
            for (int i = 2; i < words.Length; i++)
            {
                string[] pair = words[i].Split('=');
                bool value = 2 == pair.Length && ("yes" == pair[1].ToLowerInvariant() || "true" == pair[1].ToLowerInvariant());
                options.OptionsDictionary.Set(pair[0], value);
            }
            Import(words[1], options);
        }

        private void Import(string path, FileReadOptions options)
        {
            string extension = Path.GetExtension(path).TrimStart('.');
            int index = -1;
            for (int i = 0; i < m_file_types.m_extensions.Count && index < 0; i++)
            {
                foreach (string type_extension in m_file_types.m_extensions[i])
                {
                    if (type_extension.Equals(extension, StringComparison.OrdinalIgnoreCase))
                    {
                        index = i;
                    }
                }
            }
            if (index < 0)
            {
                Console.WriteLine("No file type imports " + Path.GetFileName(path));
                return;
            }

            int count = m_doc.Objects.Count;
            bool success = m_plugin.HostReadFile(path, index, m_doc, options);
            Console.WriteLine(success ? "Imported {0}: {1} objects" : "Import of {0} failed", Path.GetFileName(path), m_doc.Objects.Count - count);
            int number = 0;
            foreach (RhinoObject obj in m_doc.Objects)
            {
                if (count <= number++)
                {
                    PolylineCurve curve = obj.Geometry;
                    System.Drawing.Color colour = obj.Attributes.ObjectColor;
                    Console.WriteLine("  {0} points, colour {1},{2},{3}, from {4} to {5}", curve.PointCount, colour.R, colour.G, colour.B,
                        Format(curve.Point(0)), Format(curve.Point(curve.PointCount - 1)));
                }
            }
        }

        private static string Format(Point3d point)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###})", point.X, point.Y);
        }
    }
}
