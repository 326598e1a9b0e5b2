// Stand-in of RhinoCommon, Rhino's .NET SDK, which no registry serves: written from the calls of the
// Import_DST plug-in (src/) and of the stand-in Rhino (stubs/Rhino), with only the members they use.
// The document, its tables, the settings, the options dictionary and the file read options.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        private readonly bool m_headless;
        private readonly LinetypeTable m_linetypes = new LinetypeTable();
        private readonly ObjectTable m_objects = new ObjectTable();

        /// <summary>
        /// Rhino gives no public constructor for a document and makes one through static methods
        /// such as CreateHeadless instead.
        /// </summary>
        public RhinoDoc(bool headless)
        {
            m_headless = headless;
        }

        public bool IsHeadless { get { return m_headless; } }
        public LinetypeTable Linetypes { get { return m_linetypes; } }
        public ObjectTable Objects { get { return m_objects; } }
    }

    public class PersistentSettings
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            if (m_bools.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            m_bools[key] = value;
        }
    }

    public static class RhinoHelp
    {
        public static void Show(string helpTopic)
        {
            Console.WriteLine("Help: " + helpTopic);
        }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class LinetypeTable
    {
        private readonly List<string> m_names = new List<string> { "Continuous" };

        public int Find(string name)
        {
            return m_names.IndexOf(name);
        }
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly List<RhinoObject> m_objects = new List<RhinoObject>();

        public int Count { get { return m_objects.Count; } }

        // Rhino keeps its own copy of the attributes: the caller may change and reuse them.
        public void Add(PolylineCurve curve, ObjectAttributes attributes)
        {
            // Rhino's Add returns the new object's Guid, while this stub returns nothing.
            m_objects.Add(new RhinoObject(curve, attributes.Duplicate()));
        }

        public IEnumerator<RhinoObject> GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel
    }
}

namespace Rhino.Collections
{
    public class ArchivableDictionary
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public int Count { get { return m_bools.Count; } }

        public void Set(string key, bool value)
        {
            m_bools[key] = value;
        }

        public bool TryGetBool(string key, out bool value)
        {
            return m_bools.TryGetValue(key, out value);
        }
    }
}

namespace Rhino.FileIO
{
    public class FileReadOptions
    {
        private readonly Rhino.Collections.ArchivableDictionary m_options = new Rhino.Collections.ArchivableDictionary();

        public Rhino.Collections.ArchivableDictionary OptionsDictionary { get { return m_options; } }
        public bool BatchMode { get; set; }
    }
}
