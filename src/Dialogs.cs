/*
 * Small modal dialogs that collect values for the main form: each constructor stacks label-and-box
 * rows down the form with Add or Row, and then calls Finish, which puts the buttons below the last
 * row and sizes the form to fit. Clicking OK runs the subclass's Take, which reads every box with
 * Num or Int. Those throw FormatException with a message naming the field, and Try shows that
 * message and leaves DialogResult unset, so the dialog stays open. The caller reads the public
 * result fields only after ShowDialog returns OK. All rows must be added before Finish, because
 * Finish uses the row cursor both for the button position and for the client height.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace vector_cnc
{
    /// <summary>
    /// Base of the small dialogs Form1 opens: rows of controls from the top, OK/Cancel at the
    /// bottom. OK runs Take(); when Take throws a FormatException its message is shown and the
    /// dialog stays open, so the caller only reads values that passed.
    /// </summary>
    public class DlgBase : Form
    {
        /// <summary>
        /// Top of the next row in pixels. Add moves it down 30 for each control that ends a row,
        /// and Finish places the buttons at it.
        /// </summary>
        int y = 12;

        protected DlgBase(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Places c at column x of the current row; down moves on to the next row.</summary>
        protected T Add<T>(T c, string name, string text, int x = 12, int w = 354, bool down = true) where T : Control
        {
            c.Name = name;
            c.Text = text;
            // Every control is 24 px high, so a 30 px step leaves a 6 px gap between rows.
            c.SetBounds(x, y, w, 24);
            Controls.Add(c);
            // With down false the next control shares this row, as Row does with its label and the
            // pivot grid does with its first two buttons.
            if (down) y += 30;
            return c;
        }

        /// <summary>A label and a text box; the box keeps the label in Tag for error messages.</summary>
        protected TextBox Row(string name, string label, string v)
        {
            // The label spans x 12 to 252 and the box spans 256 to 366, the same right edge as a
            // full-width control (12 + 354).
            Add(new Label { TextAlign = ContentAlignment.MiddleLeft }, "l_" + name, label, 12, 240, false);
            return Add(new TextBox { Tag = label }, name, v, 256, 110);
        }

        protected TextBox Row(string name, string label, double v) => Row(name, label, S(v));

        /// <summary>
        /// Keeps at most six decimals, drops trailing zeros and always uses '.': 2.50 gives "2.5",
        /// 3.0 gives "3", 0.1234567 gives "0.123457".
        /// </summary>
        protected static string S(double v) => v.ToString("0.######", CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads a number typed with '.' or ',' as decimal mark, within [min, max] and whole when
        /// asked; otherwise throws with a message naming the field.
        /// </summary>
        protected static double Num(TextBox t, double min = double.MinValue, double max = double.MaxValue, bool whole = false)
        {
            double v;
            // Swapping ',' for '.' lets "2,5" read as 2.5. The whole test rejects "12.5" when a
            // whole number is asked.
            if (double.TryParse(t.Text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v)
                && v >= min && v <= max && (!whole || v == Math.Floor(v)))
                return v;
            // Focus and selection move to the bad box before the throw, so the user can retype at
            // once.
            t.Focus();
            t.SelectAll();
            // The range part depends on which bounds were given. Num(w, 0) gives "Width (mm): type
            // a number of at least 0", and Int(h, 0, 1) gives "…: type a whole number from 0 to
            // 1".
            throw new FormatException(t.Tag + ": type a " + (whole ? "whole " : "") + "number"
                + (min == double.MinValue ? "" : max == double.MaxValue ? " of at least " + S(min) : " from " + S(min) + " to " + S(max)));
        }

        /// <summary>
        /// The cast is exact because Num has already checked that the value is whole and within int
        /// bounds.
        /// </summary>
        protected static int Int(TextBox t, int min, int max) => (int)Num(t, min, max, true);

        /// <summary>Runs a; a FormatException is shown to the user. True when a succeeded.</summary>
        protected bool Try(Action a)
        {
            // Only FormatException is caught and shown; any other exception passes to the caller.
            try { a(); return true; }
            catch (FormatException x) { MessageBox.Show(this, x.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning); return false; }
        }

        /// <summary>Adds OK (and Cancel) below the rows and sizes the dialog.</summary>
        protected void Finish(bool cancel = true)
        {
            // With Cancel the OK button sits at 200 and Cancel at 286. Without Cancel, OK takes
            // the right-hand place at 286, which ends at 366.
            var ok = Add(new Button(), "OK", "OK", cancel ? 200 : 286, 80, false);
            // DialogResult is set, closing the modal form, only when Take ran without a
            // FormatException. Enter reaches this same handler through AcceptButton.
            ok.Click += (s, e) => { if (Try(Take)) DialogResult = DialogResult.OK; };
            AcceptButton = ok;
            // Without Cancel, Esc clicks OK, so Take still runs.
            CancelButton = cancel ? Add(new Button { DialogResult = DialogResult.Cancel }, "Cancel", "Cancel", 286, 80, false) : ok;
            // The height covers the 24 px button row at y plus a 12 px margin.
            ClientSize = new Size(378, y + 36);
        }

        /// <summary>
        /// The default reads nothing, so a dialog without an override closes on the first OK.
        /// </summary>
        protected virtual void Take() { }
    }

    /// <summary>Two rows, X and Y, named nx and ny.</summary>
    public class XY : DlgBase
    {
        /// <summary>
        /// The two boxes that subclasses read in Take.
        /// </summary>
        protected readonly TextBox x, y;

        protected XY(string title, string nx, string ny, string unit, double vx, double vy) : base(title)
        {
            x = Row(nx, "X (" + unit + ")", vx);
            y = Row(ny, "Y (" + unit + ")", vy);
        }
    }

    /// <summary>Picks a point in mm: typed, or a corner, edge middle or centre of the selection.</summary>
    public class pivot : XY
    {
        /// <summary>
        /// The picked point in mm, set only when OK succeeds.
        /// </summary>
        public double pform_x, pform_y;

        public pivot(double minX, double minY, double maxX, double maxY, double midX, double midY, float curX, float curY, bool selectionMade, string title)
            : base(title, "pform_x", "pform_y", "mm", curX, curY)
        {
            if (selectionMade)
            {
                Add(new Label(), "l_box", "Or take a point of the selection's box:");
                // Rows run from max Y at the top to min Y at the bottom, and columns run from min
                // X to max X. The name uses n[2 - r], so r = 0, c = 2 gives "xmax_ymax".
                double[] xs = { minX, midX, maxX }, ys = { maxY, midY, minY };
                string[] n = { "min", "mid", "max" };
                for (int r = 0; r < 3; r++)
                    for (int c = 0; c < 3; c++)
                    {
                        // Copies to locals because for-loop variables are shared across
                        // iterations. A lambda reading xs[c] would see c = 3 after the loop.
                        double px = xs[c], py = ys[r];
                        // The third button of a row ends that row, and buttons sit at x 12, 132
                        // and 252.
                        Add(new Button(), "x" + n[c] + "_y" + n[2 - r], n[c] + " X, " + n[2 - r] + " Y", 12 + c * 120, 114, c == 2)
                            .Click += (s, e) => { x.Text = S(px); y.Text = S(py); };
                    }
            }
            Finish();
        }

        protected override void Take()
        {
            // There are no bounds, so any coordinate is accepted.
            pform_x = Num(x);
            pform_y = Num(y);
        }
    }

    /// <summary>Position and size of the selection's box in mm; can move pivot A onto pivot B.</summary>
    public class TransformDialog : DlgBase
    {
        public double MinX, MinY, MaxX, MaxY;
        readonly TextBox x, y, w, h;

        public TransformDialog(double minX, double minY, double maxX, double maxY, double centerX, double centerY, float pivotAX, float pivotAY, float pivotBX, float pivotBY) : base("Size and position")
        {
            x = Row("X", "X min (mm)", minX);
            y = Row("Y", "Y min (mm)", minY);
            w = Row("Width", "Width (mm)", maxX - minX);
            h = Row("Height", "Height (mm)", maxY - minY);
            Add(new Label(), "centre", "Centre now: " + S(centerX) + ", " + S(centerY));
            Add(new Button(), "AtoB", "Move pivot A (" + S(pivotAX) + ", " + S(pivotAY) + ") to B (" + S(pivotBX) + ", " + S(pivotBY) + ")")
                .Click += (s, e) => Try(() =>
                {
                    // Both boxes are read before either is written, so a bad Y leaves X unchanged
                    // too. With A at (10, 5), B at (30, 5) and X min 0, X min becomes 20 and Y
                    // stays the same.
                    double nx = Num(x) + pivotBX - pivotAX;
                    y.Text = S(Num(y) + pivotBY - pivotAY);
                    x.Text = S(nx);
                });
            Finish();
        }

        protected override void Take()
        {
            // MaxX is X min plus the width: X min 5 and width 20 give 25. A width of 0 is allowed
            // and a negative one is rejected.
            MinX = Num(x);
            MinY = Num(y);
            MaxX = MinX + Num(w, 0);
            MaxY = MinY + Num(h, 0);
        }
    }

    /// <summary>
    /// Tool compensation: flag 0 centre line, 1 inside, 2 outside (preselected when handed in);
    /// 3 means the objects hold several values; 4 (offset buttons) also asks the tool diameter.
    /// </summary>
    public class Tool_D_comp_From : DlgBase
    {
        /// <summary>
        /// The flag handed in preselects a radio button only when it is 0 to 2. For 3 or 4 none is
        /// checked, and Take then demands a choice.
        /// </summary>
        public int flag;
        public double FtoolD;
        readonly RadioButton[] r = new RadioButton[3];
        readonly TextBox d;

        public Tool_D_comp_From(int flag) : base(flag == 4 ? "Offset path" : "Tool compensation")
        {
            this.flag = flag;
            string[] n = { "center", "inside", "outside" }, t = { "Centre line", "Inside", "Outside" };
            if (flag == 3) Add(new Label(), "several", "The objects have several values.");
            for (int i = 0; i < 3; i++) r[i] = Add(new RadioButton { Checked = i == flag }, n[i], t[i]);
            // The diameter box exists only for flag 4. Elsewhere d stays null, and Take skips the
            // diameter.
            if (flag == 4) d = Row("FtoolD", "Tool diameter (mm)", "");
            Finish();
        }

        protected override void Take()
        {
            // The index order matches the flag codes 0 centre, 1 inside, 2 outside. Radio buttons
            // in one container allow at most one check.
            int f = Array.FindIndex(r, b => b.Checked);
            if (f < 0) throw new FormatException("Choose centre line, inside or outside.");
            // The diameter is read before flag changes, so a bad diameter leaves the flag as
            // handed in.
            if (d != null) FtoolD = Num(d, 0.001);
            // After OK the flag is always 0 to 2, even if 3 or 4 was handed in.
            flag = f;
        }
    }

    /// <summary>One value of the chosen objects; -1 handed in means several values (empty field).</summary>
    public class OneValue : DlgBase
    {
        readonly TextBox t;
        readonly double min;
        /// <summary>
        /// Set by Take and exposed through each subclass's named property.
        /// </summary>
        protected double V;

        protected OneValue(string name, string label, double min, double v) : base(label)
        {
            this.min = min;
            // -1 leaves the box empty, and an empty box fails Num, so OK needs a typed value. The
            // minimums passed in (0 or 0.001) rule out -1 as a real entry.
            if (v == -1) Add(new Label(), "several", "The objects have several values.");
            t = Row(name, label, v == -1 ? "" : S(v));
            Finish();
        }

        /// <summary>
        /// The minimum comes from the subclass: 0.001 for diameter and feed, 0 for depth and pass
        /// depth.
        /// </summary>
        protected override void Take() => V = Num(t, min);
    }

    public class toolDform : OneValue
    {
        public toolDform(double v) : base("Ftooldiameter", "Tool diameter (mm)", 0.001, v) { }
        public double Ftooldiameter => V;
    }

    public class feedform : OneValue
    {
        public feedform(double v) : base("Ftool_feed", "Feed", 0.001, v) { }
        public double Ftool_feed => V;
    }

    public class depthform : OneValue
    {
        public depthform(double v) : base("Fdepth", "Depth (mm)", 0, v) { }
        public double Fdepth => V;
    }

    /// <summary>Depth of one pass; 0 cuts the whole depth in one pass.</summary>
    public class passform : OneValue
    {
        /// <summary>
        /// A minimum of 0 lets the whole-depth-in-one-pass value through.
        /// </summary>
        public passform(double v) : base("Fdepth_pass", "Depth per pass (mm)", 0, v) { }
        public double Fdepth_pass => V;
    }

    /// <summary>A point's position in stored units (0.001 mm), returned in the same units.</summary>
    public class pos_form : XY
    {
        /// <summary>
        /// Whole thousandths of a millimetre, as the point is stored.
        /// </summary>
        public int pform_x, pform_y;

        /// <summary>
        /// The ints go through the double Row overload, so S shows them without decimals.
        /// </summary>
        public pos_form(int x, int y) : base("Point position", "pform_x", "pform_y", "0.001 mm", x, y) { Finish(); }

        protected override void Take()
        {
            // The full int range still rejects fractions and out-of-range values before the cast.
            // A failure message reads "from -2147483648 to 2147483647".
            pform_x = Int(x, int.MinValue, int.MaxValue);
            pform_y = Int(y, int.MinValue, int.MaxValue);
        }
    }

    /// <summary>The size in mm every selected object gets.</summary>
    public class all_size : XY
    {
        public double all_sX, all_sY;

        public all_size(double x, double y) : base("Equal sizes", "all_sX", "all_sY", "mm", x, y) { Finish(); }

        protected override void Take()
        {
            // The 0.001 mm minimum keeps every size above zero.
            all_sX = Num(x, 0.001);
            all_sY = Num(y, 0.001);
        }
    }

    public class gcodeset : DlgBase
    {
        public float clearance, feedclearance, F2_drill_feed, F3_raise_feed, F4_fast_bw_objects;
        public int Pause_clearance, how_to_export_feed;
        public bool Go_to_C_bw_Passes;
        public string g_code_file_ext;
        readonly TextBox c, f1, f2, f3, f4, p, h, ext;
        readonly CheckBox m;

        public gcodeset(float clearance, float feedclearance, float F2_drill_feed, float F3_raise_feed, float F4_fast_bw_objects,
            int Pause_clearance, bool Go_to_C_bw_Passes, int how_to_export_feed, string g_code_file_ext) : base("G-code settings")
        {
            c = Row("clearance", "Clearance height (mm)", clearance);
            f1 = Row("feedclearance", "Feed up to clearance", feedclearance);
            f2 = Row("F2_drill_feed", "Plunge (drill) feed", F2_drill_feed);
            f3 = Row("F3_raise_feed", "Raise feed", F3_raise_feed);
            f4 = Row("F4_fast_bw_objects", "Feed between objects", F4_fast_bw_objects);
            // The int pause is shown through the double Row overload.
            p = Row("Pause_clearance", "Pause before a cut (s)", Pause_clearance);
            m = Add(new CheckBox { Checked = Go_to_C_bw_Passes }, "Go_to_C_bw_Passes", "Go to clearance between passes");
            h = Row("how_to_export_feed", "Feeds x60 in G-code (0 no, 1 yes)", how_to_export_feed);
            ext = Row("g_code_file_ext", "File extension", g_code_file_ext);
            Finish();
        }

        protected override void Take()
        {
            // Clearance may be 0, while every feed must be at least 0.001.
            clearance = (float)Num(c, 0);
            feedclearance = (float)Num(f1, 0.001);
            F2_drill_feed = (float)Num(f2, 0.001);
            F3_raise_feed = (float)Num(f3, 0.001);
            F4_fast_bw_objects = (float)Num(f4, 0.001);
            // The pause is whole seconds from 0 to 3600.
            Pause_clearance = Int(p, 0, 3600);
            Go_to_C_bw_Passes = m.Checked;
            how_to_export_feed = Int(h, 0, 1);
            // " .nc " becomes "nc". TrimStart removes only leading dots.
            g_code_file_ext = ext.Text.Trim().TrimStart('.');
            // Empty text is rejected, as is any listed character. "tap.nc" fails because its inner
            // dot remains.
            if (g_code_file_ext == "" || g_code_file_ext.IndexOfAny(" .|*?/\\:<>\"".ToCharArray()) >= 0)
                throw new FormatException("File extension: type letters and digits, such as nc.");
        }
    }

    /// <summary>Gerber and drill import settings; the inch boxes checked mean inch, else mm.</summary>
    public class GerberDialog : DlgBase
    {
        public bool Dgerb_inch, Ddrl_inch, Ddrl_inc_abs;
        public int Dgerb_int_val, Dgerb_dec_val, Dgerb_track_import, Ddrl_int_val, Ddrl_dec_val, Ddrl_holes_import;
        public float Ddrl_tool_diam;
        readonly CheckBox gi, di, da;
        readonly TextBox gn, gd, gt, dn, dd, dh, dt;

        public GerberDialog(bool gerb_inch, int int_val, int dec_val, int track_import, bool drl_inch, int drl_int, int drl_dec, bool drl_inc_abs, int holes_import, float drl_tool_diam) : base("Gerber and drill settings")
        {
            gi = Add(new CheckBox { Checked = gerb_inch }, "Dgerb_inch", "Gerber in inch (else mm)");
            gn = Row("Dgerb_int_val", "Gerber integer digits", int_val);
            gd = Row("Dgerb_dec_val", "Gerber decimal digits", dec_val);
            gt = Row("Dgerb_track_import", "Tracks: 1 centre line, 2 outline, 3 merged", track_import);
            di = Add(new CheckBox { Checked = drl_inch }, "Ddrl_inch", "Drill file in inch (else mm)");
            dn = Row("Ddrl_int_val", "Drill integer digits", drl_int);
            dd = Row("Ddrl_dec_val", "Drill decimal digits", drl_dec);
            da = Add(new CheckBox { Checked = drl_inc_abs }, "Ddrl_inc_abs", "Drill coordinates incremental");
            dh = Row("Ddrl_holes_import", "Holes: 1 point, 2 circle, 3 circle less tool", holes_import);
            dt = Row("Ddrl_tool_diam", "Drill tool diameter (mm)", drl_tool_diam);
            Finish();
        }

        protected override void Take()
        {
            Dgerb_inch = gi.Checked;
            // Gerber formats take 1 to 6 integer digits and 0 to 6 decimal digits.
            Dgerb_int_val = Int(gn, 1, 6);
            Dgerb_dec_val = Int(gd, 0, 6);
            Dgerb_track_import = Int(gt, 1, 3);
            Ddrl_inch = di.Checked;
            Ddrl_int_val = Int(dn, 1, 6);
            // Drill decimals are capped so that integer plus decimal digits stay at most 9: 3
            // integer digits allow 0 to 6 decimals. This needs Ddrl_int_val, so it must stay after
            // the line above.
            Ddrl_dec_val = Int(dd, 0, 9 - Ddrl_int_val);
            Ddrl_inc_abs = da.Checked;
            Ddrl_holes_import = Int(dh, 1, 3);
            // A drill tool diameter of 0 is accepted.
            Ddrl_tool_diam = (float)Num(dt, 0);
        }
    }

    /// <summary>How close, in mm, two open ends must be to be joined.</summary>
    public class DistanceInputForm : DlgBase
    {
        public double DistanceMm;
        readonly TextBox t;

        public DistanceInputForm() : base("Join objects")
        {
            // The box starts with 0.1 typed in.
            t = Row("DistanceMm", "Joining distance (mm)", "0.1");
            Finish();
        }

        /// <summary>
        /// Accepts 0 up to one million mm.
        /// </summary>
        protected override void Take() => DistanceMm = Num(t, 0, 1000000);
    }

    public class about : DlgBase
    {
        public about(string title) : base("About")
        {
            // The bold font is built from the form's own font.
            Add(new Label { Font = new Font(Font, FontStyle.Bold) }, "title", title);
            Add(new Label(), "info", "Drawing, Gerber and drill import, G-code for CNC milling.");
            // A single OK with no Cancel. Esc clicks OK, and the empty Take lets the form close.
            Finish(false);
        }
    }
}
