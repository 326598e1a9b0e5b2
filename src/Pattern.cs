/*
 * Reads embroidery stitch files into an in-memory pattern and turns that pattern into Rhino
 * polylines. A Pattern keeps growable arrays of stitches, colors and name/value variables, with
 * separate counts for the used entries. dst_read and exp_read clear the pattern, decode each
 * record into a relative move appended through add_stitch_rel, and register colors. Each stitch
 * carries a color index that add_stitch_abs advances at every Stop. AddToDoc then walks the
 * stitches in order, splits them into runs at stops, excluded jumps and type changes, and adds
 * each run of two or more points as a curve colored from the color list, so a file must be read
 * before AddToDoc is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Import_DST
{
    /// <summary>
    /// One thread entry; stitches refer to it by its position in m_colorlist.
    /// </summary>
    struct Color
    {
        public System.Drawing.Color Rgb;
        public string Description;
        public string CatalogNumber;
    }

    /// <summary>
    /// Of these values, the readers here assign only Normal, Unknown, Jump, Stop and End, and
    /// AddToDoc draws points only for Normal and, when requested, Jump.
    /// </summary>
    enum StitchType : int
    {
        Normal = 0,
        Unknown = 1,
        Jump = 2,
        Stop = 3,
        End = 4,
        Line = 10,
        Satinline = 11,
        Zigzagline = 12,
        Region = 13,
        Triangle = 14
    }

    struct Stitch
    {
          internal StitchType Flags;
          internal double Xx;
          internal double Yy;
          /// <summary>
          /// Index into the pattern's color list, inherited from the previous stitch and raised by
          /// one at each Stop.
          /// </summary>
          internal int Color;
          internal Boolean Selected;

          internal LfVector Point()
          {
            return new LfVector(Xx, Yy);
          }
    }

    struct PatternConfig
    {
        internal void Clear()
        {
        }
    }

    class Pattern
    {
        /// <summary>
        /// Number of used entries in m_stitchlist; slots beyond it are spare capacity.
        /// </summary>
        public int Stitches;
        int m_colors;			// Color count
        int m_num_variables;
        Stitch[] m_stitchlist;
        Color[] m_colorlist;
        string[] m_variable_name;
        string[] m_variable_value;
        PatternConfig m_config;
        /// <summary>
        /// Stitch index that the delete methods shift so it keeps referring to the same or the
        /// nearest surviving stitch.
        /// </summary>
        int m_edit_stitch_num;

        int m_allocated_stitches;
        int m_allocated_colors;
        int m_allocated_variables;

        /// <summary>
        /// Number of stitch slots added each time the stitch array fills.
        /// </summary>
        int BLOCK_ALLOCATE_SIZE = 1000;

        /// <summary>
        /// Starts with room for 1000 stitches, 64 colors and 32 variables; all three arrays grow on
        /// demand later.
        /// </summary>
        public Pattern()
        {
            m_config = new PatternConfig();
            m_config.Clear();

            Stitches = 0;
            m_colors = 0;
            m_num_variables = 0;
            m_edit_stitch_num = 0;

            this.m_allocated_stitches = BLOCK_ALLOCATE_SIZE;
            this.m_stitchlist = new Stitch[this.m_allocated_stitches];
            if (this.m_stitchlist == null)
            {
                throw (new Exception());
            }

            this.m_allocated_colors = 64;
            this.m_colorlist = new Color[this.m_allocated_colors];
            if (this.m_colorlist == null)
            {
                throw (new Exception());
            }

            this.m_allocated_variables = 32;
            this.m_variable_name = new string[this.m_allocated_variables];
            this.m_variable_value = new string[this.m_allocated_variables];
            if (this.m_variable_name == null || this.m_variable_value == null)
            {
                throw (new Exception());
            }
        }

        /// <summary>
        /// Resets the counts but keeps the arrays and their capacity, so later adds overwrite the
        /// old entries in place.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < this.m_num_variables; i++)
            {
                this.m_variable_name[i] = "";
                this.m_variable_value[i] = "";
            }
            this.m_num_variables = 0;
            this.Stitches = 0;
            this.m_colors = 0;
            this.m_edit_stitch_num = 0;
            this.m_config.Clear();
        }

        /// <summary>
        /// A null name or value is replaced by an empty string. An existing entry with the same
        /// name gets the new value; otherwise a new entry is appended.
        /// </summary>
        public void set_variable(string name, string value)
        {
            if (null == name)
            {
                set_variable("", value);
                return;
            }
            if (null == value)
            {
                set_variable(name, "");
                return;
            }
            for (int i = 0; i < this.m_num_variables; i++)
            {
                if (this.m_variable_name[i].Equals(name))
                {
                    this.m_variable_value[i] = value;
                    return;
                }
            }
            // When full, both arrays grow by 32 slots together and the old contents are copied
            // across, so names and values stay paired by index.
            if (this.m_num_variables >= this.m_allocated_variables)
            {
                this.m_allocated_variables += 32;
                var variable_name = this.m_variable_name;
                var variable_value = this.m_variable_value;
                this.m_variable_name = new string[this.m_allocated_variables];
                this.m_variable_value = new string[this.m_allocated_variables];
                if (this.m_variable_name == null || this.m_variable_value == null)
                {
                    throw (new Exception());
                }
                variable_name.CopyTo(this.m_variable_name, 0);
                variable_value.CopyTo(this.m_variable_value, 0);
            }
            // Names are stored trimmed; lookups compare the given name exactly and
            // case-sensitively.
            this.m_variable_name[this.m_num_variables] = name.Trim();
            this.m_variable_value[this.m_num_variables] = value;
            this.m_num_variables++;
        }

        private string get_variable(string name)
        {
            for (int i = 0; i < this.m_num_variables; i++)
            {
                if (this.m_variable_name[i].Equals(name))
                {
                    return this.m_variable_value[i];
                }
            }
            // Null signals a missing name, which the typed getters turn into 0.
            return null;
        }

        /// <summary>
        /// Returns 0 both when the name is absent and when its value is not an integer; for example
        /// "12" gives 12 and "abc" gives 0.
        /// </summary>
        private Int32 get_variable_int(string name)
        {
            var retval = 0;
            string tmp = this.get_variable(name);
            if (null != tmp)
            {
                Int32 tmp_int;
                if (true == Int32.TryParse(tmp, out tmp_int))
                {
                    retval = tmp_int;
                }
            }
            return retval;
        }

        private double get_variable_double(string name)
        {
            var retval = 0.0;
            string tmp = this.get_variable(name);
            if (null != tmp)
            {
                double tmp_double;
                if (true == Double.TryParse(tmp, out tmp_double))
                {
                    retval = tmp_double;
                }
            }
            return retval;
        }

        /// <summary>
        /// Removes the entry by shifting every later name/value pair down one slot.
        /// </summary>
        private void delete_variable(string name)
        {
            for (int i = 0; i < this.m_num_variables; i++)
            {
                if (this.m_variable_name[i].Equals(name))
                {
                    this.m_num_variables--;
                    while (i < this.m_num_variables)
                    {
                        this.m_variable_name[i] = this.m_variable_name[i + 1];
                        this.m_variable_value[i] = this.m_variable_value[i + 1];
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// The new color takes index m_colors before the increment; the array grows by 64 slots
        /// when full.
        /// </summary>
        private void add_color(System.Drawing.Color rgb, string description, string catalogNumber)
        {
            if (this.m_allocated_colors < this.m_colors + 1)
            {
                this.m_allocated_colors += 64;
                var colorlist = this.m_colorlist;
                this.m_colorlist = new Color[this.m_allocated_colors];
                if (this.m_colorlist == null)
                {
                    throw (new Exception());
                }
                colorlist.CopyTo(this.m_colorlist, 0);
            }
            this.m_colorlist[this.m_colors].Rgb = rgb;
            this.m_colorlist[this.m_colors].Description = description;
            this.m_colorlist[this.m_colors].CatalogNumber = catalogNumber;
            this.m_colors++;
        }

        /// <summary>
        /// Appends a stitch at absolute coordinates and returns the new stitch count.
        /// </summary>
        private int add_stitch_abs(double x, double y, StitchType flags, Boolean selected)
        {
            if (this.m_allocated_stitches < this.Stitches + 1)
            {
                this.m_allocated_stitches += this.BLOCK_ALLOCATE_SIZE;
                var stitchlist = this.m_stitchlist;
                this.m_stitchlist = new Stitch[this.m_allocated_stitches];
                if (this.m_stitchlist == null)
                {
                    throw (new Exception());
                }
                stitchlist.CopyTo(this.m_stitchlist, 0);
            }
            this.m_stitchlist[this.Stitches].Xx = x;
            this.m_stitchlist[this.Stitches].Yy = y;
            this.m_stitchlist[this.Stitches].Flags = flags;
            this.m_stitchlist[this.Stitches].Selected = selected;
            // The first stitch uses color 0, and each later one copies its predecessor's color,
            // plus one for a Stop. For example, the sequence Normal, Normal, Stop, Normal gets
            // colors 0, 0, 1, 1.
            if (this.Stitches==0)
            {
                this.m_stitchlist[this.Stitches].Color = 0;
            }
            else
            {
                this.m_stitchlist[this.Stitches].Color = this.m_stitchlist[this.Stitches - 1].Color;
                if (StitchType.Stop == flags)
                {
                  ++this.m_stitchlist[this.Stitches].Color;
                }
            }
            this.Stitches++;
            return this.Stitches;
        }

        /// <summary>
        /// Offsets are added to the previous stitch; the first stitch is taken relative to the
        /// origin. For example, a previous stitch at (2.0, 3.0) plus (0.5, -0.1) gives (2.5, 2.9).
        /// </summary>
        private void add_stitch_rel(double dx, double dy, StitchType flags, Boolean selected = false)
        {
            double x, y;
            if (this.Stitches > 0)
            {
                x = this.m_stitchlist[this.Stitches - 1].Xx + dx;
                y = this.m_stitchlist[this.Stitches - 1].Yy + dy;
            }
            else
            {
                x = dx;
                y = dy;
            }
            this.add_stitch_abs(x, y, flags, selected);
        }

        /// <summary>
        /// Copies position and flags only; the color is recomputed from the new predecessor.
        /// </summary>
        private int add_stitch_copy(Stitch src, Boolean selected)
        {
            return this.add_stitch_abs(src.Xx, src.Yy, src.Flags, selected);
        }

        private int delete_stitch(int number)
        {
            for (int i = number; i < this.Stitches; i++)
            {
                this.m_stitchlist[i] = this.m_stitchlist[i + 1];
            }
            this.Stitches--;
            // An edit index past the removed stitch moves down by one so it still names the same
            // stitch.
            if (this.m_edit_stitch_num > number)
            {
                this.m_edit_stitch_num--;
            }
            return this.Stitches;
        }

        /// <summary>
        /// Moves the last stitch to position number and shifts the others up. For example, A, B, C,
        /// D moved to 1 becomes A, D, B, C, and D takes A's color.
        /// </summary>
        private int move_last_stitch(int number)
        {
            var tmp = this.m_stitchlist[this.Stitches-1];
            int i;
            for (i = this.Stitches-1; i > number; i--)
            {
                this.m_stitchlist[i] = this.m_stitchlist[i-1];
            }
            this.m_stitchlist[number] = tmp;
            if (number==0)
            {
                this.m_stitchlist[number].Color = 0;
            }
            else
            {
                this.m_stitchlist[number].Color = this.m_stitchlist[number-1].Color;
            }
            return this.Stitches;
        }

        /// <summary>
        /// Compacts unselected stitches to the front in their original order. For example, with B
        /// and C selected, A, B, C, D becomes A, D and the count drops to 2.
        /// </summary>
        private int delete_selected()
        {
            var dst = 0;
            var src = 0;
            while (src < this.Stitches)
            {
                while (this.m_stitchlist[src].Selected && src < this.Stitches) //skip deletes
                {
                    // An edit index that pointed into a removed run is moved to where the next
                    // surviving stitch lands.
                    if (this.m_edit_stitch_num > dst && this.m_edit_stitch_num <= src)
                    {
                        this.m_edit_stitch_num = dst;
                    }
                    src++;
                }
                if (src == this.Stitches)
                {
                    break;
                }

                if (dst != src)
                {
                    this.m_stitchlist[dst] = this.m_stitchlist[src];
                }
                dst++;
                src++;
            }
            this.Stitches = dst;
            return this.Stitches;
        }

        public Boolean read_dst(string filename)
        {
          // Returns true once the file has been read; failures to open the file surface as
          // exceptions.
          return dst_read(this, filename);
        }

        public Boolean read_exp(string filename)
        {
          return exp_read(this, filename);
        }

        /// <summary>
        /// Accumulates up to six leading hex digits of either case and stops at the first other
        /// character. The packed value goes to Color.FromArgb; for example "FF8000" gives red 255,
        /// green 128 and blue 0.
        /// </summary>
        private System.Drawing.Color atorgb(string val)
        {
            int color = 0;
            int i;
            for (i = 0; i < 6; i++)
            {
                if (val[i] >= '0' && val[i] <= '9')
                {
                    color = color * 16 + val[i] - '0';
                }
                else if (val[i] >= 'A' && val[i] <= 'F')
                {
                    color = color * 16 + val[i] - 'A' + 10;
                }
                else if (val[i] >= 'a' && val[i] <= 'f')
                {
                    color = color * 16 + val[i] - 'a' + 10;
                }
                else
                {
                    break;
                }
            }
            return System.Drawing.Color.FromArgb(color);
        }

        /// <summary>
        /// Returns the 1-based field of a comma-separated line, counting commas only outside double
        /// quotes. For example, field 2 of "FF0000,Red,123" skips to just after the first comma and
        /// copies until the next comma, giving "Red".
        /// </summary>
        private string split_cell_str(string line, int field)
        {
            int i, j;
            char[,] strlist = new char[10,2048];
            int cell = 0;
            int quote = 0;
            int cur_col = 1;

            cell++;
            cell %= 10;

            /* find the beginning of the requested field */
            for (i = 0; i < line.Length; i++)
            {
                if (cur_col==field)
                {
                    break;
                }
                if (line[i] == '"')
                {
                    quote = -quote+1;
                }
                if (line[i] == ',' && quote == 0)
                {
                    cur_col++;
                }
                if (line[i] == '\n')
                {
                    return "";
                }
            }

            /* copy the characters to our own buffer */
            for (j = 0; i < line.Length; i++, j++)
            {
                strlist[cell,j]=line[i];
                if (i > 2047)
                {
                    break;
                }
                if (strlist[cell,j]=='"')
                {
                    quote = -quote+1;
                    j--;
                }
                if (strlist[cell,j]==',' && quote==0)
                {
                    break;
                }
                if (strlist[cell,j]=='\n')
                {
                    break;
                }
            }

            strlist[cell,j]='\0';
            var tmp = new char[2048];
            for (int k = 0; k < j; k++)
            {
                tmp[k] = strlist[cell, k];
            }

            return new string(tmp, 0, j);
        }

        /// <summary>
        /// Takes the two-character header name from dst_read and dispatches on its uppercase
        /// letters. LA becomes Design_Name, TC adds a color from the value's hex digits and its
        /// second and third comma fields, ST, CO and the four bound names are dropped, and every
        /// other name is stored under its uppercase form.
        /// </summary>
        private void set_dst_variable(Pattern pattern, string var, string val)
        {
            var up = var.ToUpper();

            if (up[0] == 'L' && up[1] == 'A')
                pattern.set_variable("Design_Name", val);
            else if (up[0] == 'S' && up[1] == 'T')
            {
                // stitch count, color count and bounds are not kept
            }
            else if (up[0] == 'C' && up[1]== 'O')
            {
            }
            else if (up[0] == '+' && up[1] == 'X')
            {
            }
            else if (up[0] == '-' && up[1] == 'X')
            {
            }
            else if (up[0] == '+' && up[1] == 'Y')
            {
            }
            else if (up[0] == '-' && up[1] == 'Y')
            {
            }
            else if (up[0] == 'A' && up[1] == 'X')
                pattern.set_variable(up, val);
            else if (up[0] == 'A' && up[1] == 'Y')
                pattern.set_variable(up, val);
            else if (up[0] == 'M' && up[1] == 'X')
                pattern.set_variable(up, val);
            else if (up[0] == 'M' && up[1] == 'Y')
                pattern.set_variable(up, val);
            else if (up[0] == 'P' && up[1] == 'D')
            {
                pattern.set_variable(up, val);
            }
            else if (up[0] == 'A' && up[1] == 'U')
                pattern.set_variable(up, val);
            else if (up[0] == 'C' && up[1] == 'P')
                pattern.set_variable(up, val);
            else if (up[0] == 'T' && up[1] == 'C')
                pattern.add_color(atorgb(val), split_cell_str(val,2), split_cell_str(val,3));
            else
                pattern.set_variable(up, val);
        }

        /// <summary>
        /// Reinterprets a byte as two's complement; for example 0xFB (251) gives -5.
        /// </summary>
        private sbyte exp_decode(byte value)
        {
            if (value>127)
            {
                return (sbyte)(value - 256);
            }
            return (sbyte)value;
        }

        /// <summary>
        /// Reads two-byte records of signed x and y offsets. A 0x80 lead byte marks a control
        /// record, whose real offsets follow in the next pair. An incomplete trailing pair ends the
        /// read, and an End stitch closes the list.
        /// </summary>
        private Boolean exp_read(Pattern pattern, string filename)
        {
            int lastdx;
            int lastdy;
            StitchType flags = StitchType.Unknown;
            BinaryReader f = new BinaryReader(File.Open(filename, FileMode.Open));

            pattern.Clear();
            pattern.set_variable("file_name", filename);

            lastdx=lastdy=0;

            // Color 0 exists before any stitch, so index 0 is always valid for AddToDoc.
            pattern.add_color(CookUpColorFromIndex(pattern.m_colors), $"Color_{pattern.m_colors}", "");

            long stitches = 0;

            while (true)
            {
                Byte lo,hi;

                try
                {
                    lo = f.ReadByte();
                    hi = f.ReadByte();
                }
                catch (EndOfStreamException)
                {
                    break;
                }

                flags=StitchType.Normal;

                // Adds the next color and flags the following offset as a Stop, which makes
                // add_stitch_abs advance the stitch color to match.
                if ((lo==0x80) && (hi== 1))  //Color change
                {
                    try
                    {
                        lo = f.ReadByte();
                        hi = f.ReadByte();
                    }
                    catch (EndOfStreamException)
                    {
                        break;
                    }
                    pattern.add_color(CookUpColorFromIndex(pattern.m_colors), $"Color_{pattern.m_colors}", "");
                    flags=StitchType.Stop;
                }
                else if ((lo==0x80) && ((hi==2) || (hi==4)))  //Jump
                {
                    // For a jump, the marker pair is likewise followed by the offset pair.
                    try
                    {
                        lo = f.ReadByte();
                        hi = f.ReadByte();
                    }
                    catch (EndOfStreamException)
                    {
                        break;
                    }
                    flags=StitchType.Jump;
                }
                lastdx = exp_decode(lo);
                lastdy = exp_decode(hi);

                // Raw offsets are scaled by one tenth before being added to the previous position.
                pattern.add_stitch_rel(lastdx / 10.0, lastdy / 10.0, flags);
                stitches++;
            }
            flags=StitchType.End;
            pattern.add_stitch_rel(lastdx / 10.0, lastdy / 10.0, flags);

            f.Close();

            return true;
        }

        /// <summary>
        /// Reads a 512-byte text header and then three-byte stitch records until fewer than three
        /// bytes remain, and returns true.
        /// </summary>
        private Boolean dst_read(Pattern pattern, string filename)
        {
            var data = new char[512 + 1];
            BinaryReader f = new BinaryReader(File.Open(filename, FileMode.Open));

            pattern.Clear();
            pattern.set_variable("file_name", filename);

            for (int i = 0; i < 512; i++)
            {
                data[i] = (char)f.ReadByte();
            }

            /* locate variables */
            var name = new char[3];
            var value = new char[512];
            // Each colon marks a variable whose name is the two characters before it and whose
            // value runs up to the next carriage return (0x0D); a colon with no later carriage
            // return inside the header is skipped.
            for (int j = 0; j < 512; j++)
            {
                if (data[j] == ':')
                {
                    /* Find the end of the string */
                    name[0] = data[j - 2];
                    name[1] = data[j - 1];
                    var valpos = j + 1;
                    j++;

                    for (; j < 512; j++)
                    {
                        if (data[j] == 0x0d)
                        {
                            Array.ConstrainedCopy(data, valpos, value, 0, j - valpos);
                            set_dst_variable(pattern, new string(name,0,2), new string(value,0,j - valpos));
                            break;
                        }
                    }
                }
            }

            /* locate content */

            var colors = 1;
            var stitches = 0;
            while (true)
            {
                Byte b0, b1, b2;
                try
                {
                    b0 = f.ReadByte();
                    b1 = f.ReadByte();
                    b2 = f.ReadByte();
                }
                catch (EndOfStreamException)
                {
                    break;
                }

                // The offsets and the flags of each record are decoded from the same three bytes.
                int dx = decode_record_dx(b0,b1,b2);
                int dy = decode_record_dy(b0,b1,b2);
                StitchType flags = decode_record_flags(b2);

                pattern.add_stitch_rel(dx / 10.0, dy / 10.0, flags);

                // Counts colors as one plus the number of stops, matching the color indices
                // add_stitch_abs assigns.
                if (StitchType.Stop == flags)
                {
                    ++colors;
                }

                ++stitches;
            }

            f.Close();

            // Adds generated colors until every stitch color index has an entry; colors already
            // added from TC header lines count toward the total.
            while (pattern.m_colors < colors)
            {
                pattern.add_color(CookUpColorFromIndex(pattern.m_colors), $"Color_{pattern.m_colors}", "");
            }

            return true;
        }

        /// <summary>
        /// Indices 0, 1 and 2 give black, red and green. Higher indices cycle blue, green, red with
        /// brightness 255 divided by idx/3: index 3 gives blue 255, index 4 gives green 255, and
        /// index 6 gives blue 127.
        /// </summary>
        private System.Drawing.Color CookUpColorFromIndex(int idx)
        {
            int r;
            var m = System.Math.DivRem(idx, 3, out r);
            if (0 < m)
            {
                switch (r)
                {
                    case 0:
                        return System.Drawing.Color.FromArgb(255, 0, 0, 255/m);
                    case 1:
                        return System.Drawing.Color.FromArgb(255, 0, 255/m, 0);
                    case 2:
                        return System.Drawing.Color.FromArgb(255, 255/m, 0, 0);
                }
            }
            else
            {
                switch (idx)
                {
                    case 0:
                        return System.Drawing.Color.FromArgb(255, 0, 0, 0);
                    case 1:
                        return System.Drawing.Color.FromArgb(255, 255, 0, 0);
                    case 2:
                        return System.Drawing.Color.FromArgb(255, 0, 255, 0);
                }
            }
            return System.Drawing.Color.FromArgb(255, 0, 0, 0);
        }

        private int getbit(int b, int pos)
        {
            return (b>>pos)&1;
        }

        /// <summary>
        /// Each bit pair adds or subtracts a weight of 81, 27, 9, 3 or 1, so dx stays within -121
        /// to 121. For example, b0 = 0x01 with the other bits clear gives 1, and b2 bit 2 plus b0
        /// bit 0 gives 82.
        /// </summary>
        private int decode_record_dx(byte b0, byte b1, byte b2)
        {
            int dx = 0;
            dx+=getbit(b2,2)*81;
            dx+=getbit(b2,3)*-81;
            dx+=getbit(b1,2)*27;
            dx+=getbit(b1,3)*-27;
            dx+=getbit(b0,2)*9;
            dx+=getbit(b0,3)*-9;
            dx+=getbit(b1,0)*3;
            dx+=getbit(b1,1)*-3;
            dx+=getbit(b0,0);
            dx+=getbit(b0,1)*-1;
            return dx;
        }

        /// <summary>
        /// Uses the same weights as dx but on different bits, and the positive bit is the higher
        /// one in each pair.
        /// </summary>
        private int decode_record_dy(byte b0, byte b1, byte b2)
        {
            int dy = 0;
            dy += getbit(b2,5)*81;
            dy+=getbit(b2,4)*-81;
            dy+=getbit(b1,5)*27;
            dy+=getbit(b1,4)*-27;
            dy+=getbit(b0,5)*9;
            dy+=getbit(b0,4)*-9;
            dy+=getbit(b1,7)*3;
            dy+=getbit(b1,6)*-3;
            dy+=getbit(b0,7);
            dy+=getbit(b0,6)*-1;
            return dy;
        }

        /// <summary>
        /// 0xF3 marks End. Otherwise only bits 0, 1, 6 and 7 are examined: 0x03 gives Normal, 0x83
        /// Jump, 0xC3 Stop, and any other combination Unknown.
        /// </summary>
        private StitchType decode_record_flags(byte b2)
        {
            StitchType retval = StitchType.Unknown;
            if (b2 == 0xf3)
            {
                retval = StitchType.End;
            }
            else
            {
                switch (b2 & 0xc3)
                {
                    case 0x03:
                        retval = StitchType.Normal;
                        break;
                    case 0x83:
                        retval = StitchType.Jump;
                        break;
                    case 0xc3:
                        retval = StitchType.Stop;
                        break;
                }
            }
            return retval;
        }

        private Point3d GetPatternPoint(int idx)
        {
          var pt = m_stitchlist[idx].Point();
          return new Point3d(pt.X, pt.Y, 0.0);
        }

        /// <summary>
        /// Compares only the four ARGB channels.
        /// </summary>
        private bool ColorsMatch(System.Drawing.Color col1, System.Drawing.Color col2)
        {
          if (col1.A!=col2.A)
            return false;
          if (col1.R!=col2.R)
            return false;
          if (col1.G!=col2.G)
            return false;
          if (col1.B!=col2.B)
            return false;
          return true;
        }

        /// <summary>
        /// Each run collects consecutive points of one stitch type and becomes one polyline; runs
        /// need at least two points. The return value is true when any curve was added.
        /// </summary>
        public bool AddToDoc(RhinoDoc doc, bool bIncludeJumps=false)
        {
          int objects_added = 0;

          Polyline p_line = new Polyline();

          ObjectAttributes jump_attrib = new ObjectAttributes();
          jump_attrib.ColorSource = ObjectColorSource.ColorFromObject;
          jump_attrib.LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;
          jump_attrib.LinetypeIndex = doc.Linetypes.Find("Continuous");
          // Both attribute sets start from color 0, which each reader adds before it returns.
          jump_attrib.ObjectColor = this.m_colorlist[0].Rgb;

          ObjectAttributes stitch_attrib = new ObjectAttributes();
          stitch_attrib.ColorSource = ObjectColorSource.ColorFromObject;
          stitch_attrib.LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;
          stitch_attrib.LinetypeIndex = doc.Linetypes.Find("Continuous");
          stitch_attrib.ObjectColor = this.m_colorlist[0].Rgb;

          bool stitch_change = false;
          var last_flags=StitchType.Unknown;

          for (int i = 0; this.Stitches > i; ++i)
          {
            switch(m_stitchlist[i].Flags)
            {
              case StitchType.Stop:
                stitch_change = true;
                break;
              case StitchType.Jump:
                if (bIncludeJumps)
                {
                  // The attribute color follows the current stitch's thread, so a run is drawn in
                  // the color of the last stitch added before it is flushed.
                  if (!ColorsMatch(jump_attrib.ObjectColor, m_colorlist[m_stitchlist[i].Color].Rgb))
                  {
                    jump_attrib.ObjectColor = m_colorlist[m_stitchlist[i].Color].Rgb;
                  }
                  p_line.Add(GetPatternPoint(i));
                }
                else
                {
                  stitch_change = true;
                }
                break;
              case StitchType.Normal:
                if (!ColorsMatch(stitch_attrib.ObjectColor, m_colorlist[m_stitchlist[i].Color].Rgb))
                {
                  stitch_attrib.ObjectColor = m_colorlist[m_stitchlist[i].Color].Rgb;
                }
                p_line.Add(GetPatternPoint(i));
                break;
            }

            // A change of stitch type also ends the run, so normal stitches and jumps never share
            // a curve.
            if (last_flags != m_stitchlist[i].Flags)
            {
              stitch_change = true;
            }

            if (stitch_change)
            {
              if (1 < p_line.Count)
              {
                doc.Objects.Add(new PolylineCurve(p_line), (StitchType.Jump==last_flags) ? jump_attrib : stitch_attrib);
                ++objects_added;
              }
              p_line.Clear();
              // The current point starts the next run, so consecutive runs touch. For example,
              // with jumps included, Normal p0, p1 then Jump p2, p3 then Normal p4 yields curves
              // p0-p1-p2 with the stitch attributes and p2-p3-p4 with the jump attributes.
              if (StitchType.Normal == m_stitchlist[i].Flags || (bIncludeJumps && StitchType.Jump == m_stitchlist[i].Flags))
              {
                p_line.Add(GetPatternPoint(i)); // the first point of the new run
              }
              stitch_change = false;
            }
            last_flags = m_stitchlist[i].Flags;
          }
          // Flushes the last run, which no later type change would otherwise end.
          if (1 < p_line.Count)
          {
            doc.Objects.Add(new PolylineCurve(p_line), (StitchType.Jump==last_flags) ? jump_attrib : stitch_attrib);
            ++objects_added;
          }

          return (0 < objects_added);
        }
  }
}
