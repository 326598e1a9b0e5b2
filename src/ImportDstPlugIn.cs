/*
 * Imports embroidery stitch files with a .dst or .exp extension into a Rhino document. ReadFile
 * first decides whether to ask the user anything. For an interactive .dst import with no supplied
 * options it goes through RunUi, which prompts on the command line in batch mode or shows the
 * options dialog when that is enabled; an options dictionary instead sets the jump setting
 * directly. It then parses the file with Pattern and adds the resulting curves to the document.
 * Both settings persist in the plug-in settings, and the nested dialog reads and writes them
 * through the static Instance, which the constructor sets.
 */
using System.IO;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using System;
using Rhino.UI;
using Eto.Forms;
using Rhino.Collections;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI.Forms;
using static Rhino.UI.Localization;

namespace Import_DST
{
    public class ImportDstPlugIn : FileImportPlugIn
    {
        /// <summary>
        /// Options panel whose two checkboxes start from the stored settings; nothing is persisted
        /// until SaveSettings runs.
        /// </summary>
        class ImportDstDialog : Panel
        {
            public readonly CheckBox m_import_jumps;
            public readonly CheckBox m_do_not_display_this_dialog_check;

            public ImportDstDialog()
            {
                m_import_jumps = new CheckBox();
                m_import_jumps.Text = LocalizeString("Import jumps", 6);
                m_import_jumps.Checked = ImportDstPlugIn.Instance.ImportJumps;

                m_do_not_display_this_dialog_check = new CheckBox();
                m_do_not_display_this_dialog_check.Text = LocalizeString("Always use these settings. Do not show this dialog again.", 10);
                // The box shows the inverse of ShowOptionsDialog, so checked means the dialog is
                // suppressed.
                m_do_not_display_this_dialog_check.Checked = !ImportDstPlugIn.Instance.ShowOptionsDialog;

                this.Content = new TableLayout
                {
                    Padding = new Eto.Drawing.Padding(10),
                    Spacing = new Eto.Drawing.Size(5, 10),
                    Rows =
                    {
                        m_import_jumps,
                        m_do_not_display_this_dialog_check
                    }
                };
            }

            public void CallForHelp()
            {
                RhinoHelp.Show("fileio/embroidery_import.htm");
            }

            public void SaveSettings()
            {
                // Checked is a nullable bool, so an indeterminate box compares unequal to false
                // and also turns the dialog off.
                ImportDstPlugIn.Instance.ShowOptionsDialog = false == m_do_not_display_this_dialog_check.Checked;
                // An indeterminate state is stored as false.
                ImportDstPlugIn.Instance.ImportJumps = m_import_jumps.Checked.GetValueOrDefault();
            }
        }

        public ImportDstPlugIn()
        {
            // Every static access through Instance, including the dialog's, depends on this
            // assignment having run first.
            Instance = this;
        }

        public static ImportDstPlugIn Instance { get; private set; }


        public bool ImportJumps
        {
            get { return Settings.GetBool("ImportJumps", false); }
            set { Settings.SetBool("ImportJumps", value); }
        }

        public bool ShowOptionsDialog
        {
            // Defaults to false, so a .dst import shows no dialog until the user enables it, and
            // the stored jump setting is used silently.
            get { return Settings.GetBool("ShowOptionsDialog", false); }
            set { Settings.SetBool("ShowOptionsDialog", value); }
        }

        protected override FileTypeList AddFileTypes(FileReadOptions options)
        {
          var rc = new FileTypeList();
          // Both extensions share one entry; the final true requests the Options button that leads
          // to DisplayOptionsDialog.
          rc.AddFileType(LocalizeString( "Embroidery formats (*.dst, *.exp)", 1), "dst", "exp", true);
          return rc;
        }

        /// <summary>
        /// Scripted runs always use the command-line prompt. Otherwise the dialog appears when
        /// called from a command or when enabled, and in every other case the stored settings stand
        /// and the result is Success.
        /// </summary>
        public Result RunUi(bool bScripted=false, bool bInCommand=false)
        {
            if (bScripted)
            {
                return RunCommandLine();
            }
            if (bInCommand || Instance.ShowOptionsDialog)
            {
                return RunDialog(IntPtr.Zero, bInCommand);
            }
            return Result.Success;
        }

        protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
        {
            // Passes true so the turned-off notice is not shown from this path; the dialog result
            // is discarded.
            RunDialog(parent, true);
        }

        private Result RunDialog(IntPtr parentHwnd, bool bInCommand=false)
        {
            var dlg = new ImportDstDialog();

            // Result starts as Cancel, so closing the window in any way other than confirming
            // yields Cancel and saves nothing.
            var form = new CommandDialog
            {
              Content = dlg,
              Title = LocalizeString("DST Import Options", 5),
              ShowHelpButton = true,
              Result = Result.Cancel
            };

            form.HelpButtonClick += (sender1, args1) => { dlg.CallForHelp(); };

            Result rc = form.ShowModal(RhinoEtoApp.MainWindow);

            if (rc == Result.Success)
            {
                dlg.SaveSettings();

                // Only during a file import: if the user has just ticked the suppress box, explain
                // where the options can still be reached.
                if (false == bInCommand && false == Instance.ShowOptionsDialog)
                {
                  Dialogs.ShowMessage(LocalizeString("The Import DST options dialog has been turned off.\nTo edit Import DST options use the Options button on the Import dialog.", 2), LocalizeString("Import DST", 3), ShowMessageButton.OK, ShowMessageIcon.Exclamation);
                }
            }
            return rc;
        }

        /// <summary>
        /// Prompts repeatedly until the user presses Enter or cancels. Cancel returns Cancel, and
        /// Enter or any other non-option result returns Success.
        /// </summary>
        static Result RunCommandLine()
        {
            OptionToggle optionJumps = new OptionToggle(Instance.ImportJumps, LocalizeCommandOptionValue("No", 12), LocalizeCommandOptionValue("Yes", 13));
            GetOption go = new GetOption();
            go.SetCommandPrompt(LocalizeString("Choose DST option", 4));
            go.AcceptNothing(true);

            var getResult = GetResult.Option;
            while (GetResult.Option == getResult)
            {
                // Options are rebuilt on each pass so the toggle displays its current value.
                go.ClearCommandOptions();
                go.AddOptionToggle(LocalizeCommandOptionName("ImportJumps", 11), ref optionJumps);

                getResult = go.Get();
                if (GetResult.Option == getResult)
                {
                    // Stored immediately, so a toggle change persists even if the prompt is then
                    // cancelled.
                    Instance.ImportJumps = optionJumps.CurrentValue;
                    continue;
                }
            }
            if (GetResult.Cancel == getResult)
            {
                return Result.Cancel;
            }
            return Result.Success;
        }

        /// <summary>
        /// Only the ImportJumps key is read. A missing key leaves the stored setting unchanged, and
        /// a present one overwrites it persistently.
        /// </summary>
        void GetOptionsFromDictionary(ArchivableDictionary dict)
        {
            if (true == dict.TryGetBool("ImportJumps", out bool import_jump))
            {
                Instance.ImportJumps = import_jump;
            }
        }

        protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            var fi = new FileInfo(filename);
            if (false == fi.Exists)
                return false;

            var extension = fi.Extension;

            bool has_options = 0 < options.OptionsDictionary.Count;
            bool is_dst = extension.Equals(".dst", StringComparison.OrdinalIgnoreCase);
            // Prompting happens only for .dst files in a document with a UI and no supplied
            // options; a cancelled prompt aborts the import with false.
            if (is_dst && false == doc.IsHeadless && false == has_options)
            {
                if (RunUi(options.BatchMode) != Result.Success)
                    return false;
            }
            else if (has_options)
            {
                // Applied for .exp files too, though the jump flag passed for them ignores this
                // setting.
                GetOptionsFromDictionary(options.OptionsDictionary);
            }

            var pattern = new Pattern();
            // The extension is tested again after any prompting, and a file with any other
            // extension is rejected here.
            if (extension.Equals(".dst", StringComparison.OrdinalIgnoreCase))
            {
                pattern.read_dst(filename);
            }
            else if (extension.Equals(".exp", StringComparison.OrdinalIgnoreCase))
            {
                pattern.read_exp(filename);
            }
            else
            {
                return false;
            }

            // .exp imports always draw jumps; the result is true only when at least one curve was
            // added.
            return pattern.AddToDoc(doc, is_dst ? ImportJumps : true);
        }
    }
}
