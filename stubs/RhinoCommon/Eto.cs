// Stand-in of Eto.Forms and Eto.Drawing, the UI toolkit that Rhino ships (see Rhino.cs): the controls
// and layout values that the plug-in sets; the stand-in CommandDialog shows them on the console.
using System.Collections.Generic;

namespace Eto.Forms
{
    public class Control
    {
    }

    public class Panel : Control
    {
        public Control Content { get; set; }
    }

    public class Window : Panel
    {
    }

    public class CheckBox : Control
    {
        public string Text { get; set; }
        public bool? Checked { get; set; }
    }

    public class TableLayout : Control
    {
        private readonly List<Control> m_rows = new List<Control>();

        public Eto.Drawing.Padding Padding { get; set; }
        public Eto.Drawing.Size Spacing { get; set; }
        public List<Control> Rows { get { return m_rows; } }
    }
}

namespace Eto.Drawing
{
    // layout values: a console form has no use for them
    public struct Padding
    {
        public Padding(int all)
        {
        }
    }

    public struct Size
    {
        public Size(int width, int height)
        {
        }
    }
}
