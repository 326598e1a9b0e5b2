// Stand-in of RhinoCommon's plug-in classes (see Rhino.cs). The host's calls into a file import
// plug-in are internal, as in Rhino: only the stand-in Rhino (stubs/Rhino) makes them.
using System;
using System.Collections.Generic;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        // kept in memory for as long as the plug-in lives
        private readonly PersistentSettings m_settings = new PersistentSettings();

        public PersistentSettings Settings { get { return m_settings; } }
    }

    public abstract class FileImportPlugIn : PlugIn
    {
        protected abstract FileTypeList AddFileTypes(FileReadOptions options);

        protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);

        protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension)
        {
        }

        internal FileTypeList HostAddFileTypes(FileReadOptions options)
        {
            return AddFileTypes(options);
        }

        internal bool HostReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            return ReadFile(filename, index, doc, options);
        }

        internal void HostDisplayOptionsDialog(IntPtr parent, string description, string extension)
        {
            DisplayOptionsDialog(parent, description, extension);
        }
    }

    public class FileTypeList
    {
        internal readonly List<string> m_descriptions = new List<string>();
        internal readonly List<string[]> m_extensions = new List<string[]>();
        internal readonly List<bool> m_show_options_button = new List<bool>();

        public void AddFileType(string description, string extension1, string extension2, bool showOptionsButton)
        {
            m_descriptions.Add(description);
            m_extensions.Add(new string[] { extension1, extension2 });
            m_show_options_button.Add(showOptionsButton);
        }
    }
}
