using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Import_DST;
using Rhino;
using Rhino.DocObjects;
using RhinoStandIn;

namespace Import_DST.Tests
{
    // Runs the stand-in Rhino on typed input, as a user would, with the plug-in that it loaded once.
    static class Session
    {
        public static string Run(RhinoHost rhino, string input)
        {
            var output = new StringWriter();
            // Console.In and Console.Out are process-wide, and the plug-in's prompts read the same
            // input, so the test classes share the "Rhino" collection and never run in parallel.
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            // Returns when the input runs out and ReadLine gives null.
            rhino.Run();
            return output.ToString();
        }

        // Starts the stand-in Rhino in a process of its own, which loads the plug-in anew.
        public static string Start(string input)
        {
            // Started without --headless, so the document is not headless.
            var start = new ProcessStartInfo("dotnet", typeof(RhinoHost).Assembly.Location);
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process rhino = Process.Start(start))
            {
                rhino.StandardInput.Write(input);
                // Closing input ends the host's read loop; without it, ReadToEnd would wait
                // forever.
                rhino.StandardInput.Close();
                // Output is read before WaitForExit, because a full output pipe would block the
                // child and the wait.
                string output = rhino.StandardOutput.ReadToEnd();
                rhino.WaitForExit();
                return output;
            }
        }

        public static void DefaultSettings()
        {
            ImportDstPlugIn.Instance.ImportJumps = false;
            ImportDstPlugIn.Instance.ShowOptionsDialog = false;
        }

        public static string File(string extension, byte[] bytes)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        // A .dst file: the header lines, padded to 512 bytes, then the 3-byte records.
        public static string Dst(string header, params byte[] records)
        {
            var bytes = new List<byte>();
            foreach (string line in header.Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                // Latin1 writes "é" as a single byte.
                bytes.AddRange(System.Text.Encoding.Latin1.GetBytes(line + "\r"));
            }
            // A header longer than 512 bytes is not cut, so it would push the records along.
            while (bytes.Count < 512)
            {
                bytes.Add((byte)' ');
            }
            bytes.AddRange(records);
            return File(".dst", bytes.ToArray());
        }

        // Each object of the document as "R,G,B: (x, y) (x, y) ...".
        public static List<string> Curves(RhinoDoc doc)
        {
            var curves = new List<string>();
            foreach (RhinoObject obj in doc.Objects)
            {
                System.Drawing.Color colour = obj.Attributes.ObjectColor;
                string text = colour.R + "," + colour.G + "," + colour.B + ":";
                for (int i = 0; i < obj.Geometry.PointCount; i++)
                {
                    // The invariant culture and "0.###" keep the text the same under any locale,
                    // rounded to three decimals.
                    text += string.Format(CultureInfo.InvariantCulture, " ({0:0.###}, {1:0.###})", obj.Geometry.Point(i).X, obj.Geometry.Point(i).Y);
                }
                curves.Add(text);
            }
            return curves;
        }
    }
}
