using System.Collections.Generic;
using Import_DST;
using RhinoStandIn;
using Xunit;

namespace Import_DST.Tests
{
    // The imports, each through the stand-in Rhino as a user drives it.
    [Collection("Rhino")]
    public class ImportTests
    {
        // a label with an accent; normal stitches, a colour change, normal stitches, two jumps, normal stitches, the end
        static readonly string m_dst = Session.Dst("LA:Café",
            0x00, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03,
            0x00, 0x00, 0xc3, 0x80, 0x00, 0x03, 0x80, 0x00, 0x03, 0x65, 0x40, 0x83, 0x65, 0x40, 0x83,
            0x80, 0x00, 0x03, 0x80, 0x00, 0x03, 0x80, 0x00, 0x03, 0x00, 0x00, 0xf3);

        /// <summary>
        /// Compared with the default result, the second curve here runs on to (1.4, 0.7), and a new
        /// curve from (1.4, 0.7) to (2.4, 1.3) is added: the runs that jumps make.
        /// </summary>
        static readonly string[] m_with_jumps =
        {
            "0,0,0: (0, 0) (0.1, 0) (0.2, 0) (0.3, 0) (0.4, 0)",
            "255,0,0: (0.4, 0.1) (0.4, 0.2) (1.4, 0.7)",
            "255,0,0: (1.4, 0.7) (2.4, 1.2) (2.4, 1.3)",
            "255,0,0: (2.4, 1.3) (2.4, 1.4) (2.4, 1.5)"
        };

        readonly RhinoHost m_rhino = new RhinoHost(false);

        public ImportTests()
        {
            Session.DefaultSettings();
        }

        [Fact]
        public void ImportDialogListsTheFileTypeWithItsOptionsButton()
        {
            string output = Session.Run(m_rhino, "Import\n\n");

            Assert.Contains("  Embroidery formats (*.dst, *.exp)  Options\n", output);
        }

        [Fact]
        public void ImportsDstWithDefaultSettings()
        {
            // A new process loads the plug-in anew, free of settings left by other tests; EndsWith
            // skips the file name, which is a new temporary path each time.
            string output = Session.Start("Import\n" + m_dst + "\n");

            Assert.EndsWith(": 3 objects\n"
                + "  5 points, colour 0,0,0, from (0, 0) to (0.4, 0)\n"
                + "  2 points, colour 255,0,0, from (0.4, 0.1) to (0.4, 0.2)\n"
                + "  3 points, colour 255,0,0, from (2.4, 1.3) to (2.4, 1.5)\n", output);
        }

        [Fact]
        public void ImportsJumpRunsWhenImportJumpsIsOn()
        {
            ImportDstPlugIn.Instance.ImportJumps = true;

            Session.Run(m_rhino, "Import\n" + m_dst + "\n");

            Assert.Equal(m_with_jumps, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void ImportsExpWithItsEscapesAndAlwaysItsJumps()
        {
            // The upper-case extension still finds the file type, since the host compares
            // extensions ignoring case; ImportJumps is off here.
            string exp = Session.File(".EXP", new byte[]
            {
                0x00, 0x00, 0x0a, 0x00, 0x0a, 0x00, 0x80, 0x02, 0x14, 0x14, 0x80, 0x04, 0x14, 0x14,
                0x00, 0x00, 0xf6, 0x00, 0xf6, 0x00, 0x80, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x05, 0x00, 0x05
            });

            Session.Run(m_rhino, "Import\n" + exp + "\n");

            Assert.Equal(new List<string>
            {
                "0,0,0: (0, 0) (1, 0) (2, 0) (4, 2)",
                "0,0,0: (4, 2) (6, 4) (6, 4)",
                "0,0,0: (6, 4) (5, 4) (4, 4)",
                "255,0,0: (4, 4) (4, 4.5) (4, 5)"
            }, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void OptionsButtonSavesOnOkAndKeepsOnCancel()
        {
            // Options opens the plug-in's dialog; 1 and 2 flip its boxes, Help prints the help
            // topic and OK saves, then the file dialog comes back and the empty line closes it.
            string output = Session.Run(m_rhino, "Import\nOptions\n1\n2\nHelp\nOK\n\n");

            // Box 2 is checked while ShowOptionsDialog is off, so unchecking it and saving turns
            // the setting on.
            Assert.Contains("DST Import Options\n  1. [ ] Import jumps\n  2. [x] Always use these settings. Do not show this dialog again.\n", output);
            Assert.Contains("Help: fileio/embroidery_import.htm\n", output);
            Assert.True(ImportDstPlugIn.Instance.ImportJumps);
            Assert.True(ImportDstPlugIn.Instance.ShowOptionsDialog);

            output = Session.Run(m_rhino, "Import\nOptions\n1\n2\nCancel\n\n");

            Assert.True(ImportDstPlugIn.Instance.ImportJumps);
            Assert.True(ImportDstPlugIn.Instance.ShowOptionsDialog);
            Assert.DoesNotContain("has been turned off", output);
        }

        [Fact]
        public void OptionsDialogAtImportCancelsOrImportsWithTheChosenSettings()
        {
            ImportDstPlugIn.Instance.ShowOptionsDialog = true;

            // With ShowOptionsDialog on, the dialog opens before the file is read; Cancel there
            // fails the read, so nothing is added.
            string output = Session.Run(m_rhino, "Import\n" + m_dst + "\nCancel\n");

            Assert.Contains("failed", output);
            Assert.Empty(m_rhino.Doc.Objects);

            // Checking both boxes turns jumps on and the dialog off, which prints the notice; the
            // document holds only this import's curves, since the first import added none.
            output = Session.Run(m_rhino, "Import\n" + m_dst + "\n1\n2\nOK\n");

            Assert.Contains("Import DST: The Import DST options dialog has been turned off.", output);
            Assert.False(ImportDstPlugIn.Instance.ShowOptionsDialog);
            Assert.Equal(m_with_jumps, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void ScriptedImportPromptsForItsOption()
        {
            string output = Session.Run(m_rhino, "-Import " + m_dst + "\nCancel\n");

            Assert.Contains("Choose DST option ( ImportJumps=No ):\n", output);
            Assert.Empty(m_rhino.Doc.Objects);

            // Typing the option name, in lower case here, flips it and the prompt repeats showing
            // Yes; the empty line then imports, and the new value stays stored.
            output = Session.Run(m_rhino, "-Import " + m_dst + "\nimportjumps\n\n");

            Assert.Contains("Choose DST option ( ImportJumps=Yes ):\n", output);
            Assert.True(ImportDstPlugIn.Instance.ImportJumps);
            Assert.Equal(m_with_jumps, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void ScriptOptionsAreUsedAndKept()
        {
            ImportDstPlugIn.Instance.ShowOptionsDialog = true;

            // An option on the -Import line is used without prompt or dialog, even with
            // ShowOptionsDialog on, and is stored.
            string output = Session.Run(m_rhino, "-Import " + m_dst + " ImportJumps=Yes\n");

            Assert.DoesNotContain("Choose DST option", output);
            Assert.DoesNotContain("DST Import Options", output);
            Assert.True(ImportDstPlugIn.Instance.ImportJumps);
            Assert.Equal(m_with_jumps, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void HeadlessDocumentUsesTheStoredSettings()
        {
            // A headless document gets neither prompt nor dialog and reads ImportJumps from the
            // stored settings.
            var headless = new RhinoHost(true);
            ImportDstPlugIn.Instance.ImportJumps = true;
            ImportDstPlugIn.Instance.ShowOptionsDialog = true;

            string output = Session.Run(headless, "-Import " + m_dst + "\n");

            Assert.DoesNotContain("Choose DST option", output);
            Assert.DoesNotContain("DST Import Options", output);
            Assert.Equal(m_with_jumps, Session.Curves(headless.Doc));
        }

        [Fact]
        public void MissingFileFailsTheImport()
        {
            // The name still ends in .dst, so the host finds the file type and the plug-in's read
            // fails; the failure line names the file.
            string output = Session.Run(m_rhino, "Import\n" + m_dst + ".missing.dst\n");

            Assert.Contains(".missing.dst failed", output);
            Assert.Empty(m_rhino.Doc.Objects);
        }
    }
}
