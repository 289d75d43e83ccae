/*
 * Checks file input and output: project save and open, Cancel in file dialogs, DXF and G-code
 * export, and G-code import under a comma-decimal culture. File dialogs are answered with
 * UI.FileName paths from UI.Temp, and exported files are read back as trimmed lines. The G-code
 * checks parse G0 and G1 lines into moves and compare them with the drawn segments, converted from
 * thousandths of a millimetre to millimetres. The culture test starts the whole program through
 * Program.Main and drives it from a timer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace vector_cnc.Tests
{
    public class FileTests
    {
        /// <summary>Exports F through the menu item into a new file and returns its trimmed lines.</summary>
        static string[] Export(Form1 form, string menu, string name)
        {
            string path = UI.Temp(name);
            UI.Answering(() => UI.Click(form, menu), UI.FileName(path));
            // Lines are trimmed, so DXF codes and G-code words compare without padding.
            return File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void Saved_project_reopens_with_the_same_points_and_tool_values()
        {
            using (Form1 form = UI.Open())
            {
                // Three-decimal coordinates survive the round trip because figs holds thousandths
                // of a millimetre, so 0.001 is the point value 1.
                Form1.Figure f = UI.Fig(0.251, 1.004, 2.5, -3.999, 7.333, 0.001);
                f.tooldiameter = 0.8; f.tool_feed = 250; f.depth = 1.2; f.depth_pass = 0.4; f.tool_d_compensate = 2;
                UI.F.Add(f);
                string path = UI.Temp("project.pcd");
                UI.Answering(() => UI.Click(form, "saveAsToolStripMenuItem"), UI.FileName(path));
                UI.Answering(() => UI.Click(form, "openToolStripMenuItem"), UI.FileName(path));
                Form1.Figure g = UI.F.Single();
                Assert.Equal(f.figs, g.figs);
                // The tool values are compared after rounding, so only their first five decimals
                // must match.
                Assert.Equal(new[] { 0.8, 250, 1.2, 0.4 },
                    new[] { g.tooldiameter, g.tool_feed, g.depth, g.depth_pass }.Select(v => Math.Round(v, 5)));
                Assert.Equal(2, g.tool_d_compensate);
            }
        }

        [Fact]
        public void Cancelling_the_file_dialog_of_close_yes_or_of_open_keeps_the_drawing_and_its_name()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(0, 0, 5, 5));
                Form1.Figure f = UI.F.Single();
                // Close asks whether to save; Yes opens a file dialog, whose Cancel must keep the
                // same figure object.
                UI.Answering(() => UI.Click(form, "closeToolStripMenuItem"), msg => UI.Press(msg, "Yes"), UI.Cancel);
                Assert.Same(f, UI.F.Single());
                string path = UI.Temp("kept.pcd");
                UI.Answering(() => UI.Click(form, "saveAsToolStripMenuItem"), UI.FileName(path));
                // Cancelling Open keeps both the figure object and the file name set by Save As.
                UI.Answering(() => UI.Click(form, "openToolStripMenuItem"), UI.Cancel);
                Assert.Same(f, UI.F.Single());
                Assert.Equal(path, UI.Get<string>(form, "fName"));
            }
        }

        [Fact]
        public void Dxf_export_writes_closed_sections_and_both_figures()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(0.5, 1, 3, 4));
                UI.F.Add(UI.Fig(0, 0, 5, 0, 5, 5, 0, 0));
                string[] l = Export(form, "exportDXFToolStripMenuItem", "board.dxf");
                Assert.Equal(0, l.Length % 2);
                // Lines pair up as group code and value, and each pair becomes "code value" joined
                // by "|", with the code read as a number.
                string all = string.Join("|", Enumerable.Range(0, l.Length / 2).Select(i => int.Parse(l[2 * i]) + " " + l[2 * i + 1]));
                // Exactly four sections, each made of "0 SECTION", "2" and a name, then pairs with
                // no new SECTION before "0 ENDSEC", and then "0 EOF".
                Assert.Matches(@"^(0 SECTION\|2 \w+(\|(?!0 SECTION)\d+ [^|]*)*?\|0 ENDSEC\|){4}0 EOF$", all);
                // The two-point figure is a LINE, with codes 10/20 for the start (0.5, 1) and
                // 11/21 for the end (3, 4).
                Assert.Contains("|0 LINE|10 0.5|20 1|11 3|21 4|", all);
                // The four-point figure is a POLYLINE of four VERTEX entries closed by SEQEND.
                Assert.Contains("|0 POLYLINE|0 VERTEX|10 0|20 0|0 VERTEX|10 5|20 0|0 VERTEX|10 5|20 5|0 VERTEX|10 0|20 0|0 SEQEND|", all);
            }
        }

        [Fact]
        public void GCode_export_takes_drills_and_contours_down_to_the_depth()
        {
            using (Form1 form = UI.Open())
            {
                // A one-point figure and a closed square, both cut 1 mm deep.
                Form1.Figure drill = UI.Fig(3, 4), contour = UI.Fig(0, 0, 5, 0, 5, 5, 0, 0);
                drill.depth = contour.depth = 1;
                UI.F.Add(drill);
                UI.F.Add(contour);
                string[] l = Export(form, "exportGCodeToolStripMenuItem", "board.nc");
                // One line plunges straight to -1, and at least one cutting move runs at -1.
                Assert.Contains("G1 Z-1.000", l);
                Assert.Contains(l, s => s.StartsWith("G1 X") && s.EndsWith(" Z-1.000"));
            }
        }

        [Fact]
        public void GCode_export_cuts_each_figure_on_its_drawn_line_down_to_the_depth()
        {
            using (Form1 form = UI.Open())
            {
                // A hole first, a square at pass 0.45, an open V, a two-point line and a triangle at pass 0.
                Form1.Figure[] f = { UI.Fig(50, 50, 50, 50), UI.Fig(0, 0, 10, 0, 10, 10, 0, 10, 0, 0),
                    UI.Fig(0, 20, 10, 30, 20, 20), UI.Fig(30, 0, 40, 0), UI.Fig(30, 10, 40, 10, 40, 20, 30, 10) };
                // Passes per figure in order; the hole's pass of 1 equals its depth.
                double[] pass = { 1, 0.45, 0.5, 0.5, 0 };
                for (int i = 0; i < f.Length; i++)
                {
                    f[i].depth = 1; f[i].depth_pass = pass[i]; f[i].tool_d_compensate = 0;
                    UI.F.Add(f[i]);
                }
                string[] l = Export(form, "exportGCodeToolStripMenuItem", "figures.nc");
                // The first rapid XY move must come right after a Z move.
                Assert.StartsWith("G0 Z", l[Array.FindIndex(l, s => s.StartsWith("G0 X")) - 1]);
                // The G1 moves as (x0, y0, z0, x1, y1, z1), each from where the move before left the tool.
                var moves = new System.Collections.Generic.List<double[]>();
                // The tool is taken to start at (0,0,0), and an axis missing from a line keeps its
                // last value.
                double[] at = new double[3];
                foreach (string s in l.Where(s => s.StartsWith("G0 ") || s.StartsWith("G1 ")))
                {
                    double[] to = (double[])at.Clone();
                    foreach (string w in s.Split(' ').Skip(1))
                        if ("XYZ".IndexOf(w[0]) >= 0) to["XYZ".IndexOf(w[0])] = double.Parse(w.Substring(1));
                    // Only G1 moves are checked; G0 lines just update the position.
                    if (s.StartsWith("G1")) moves.Add(at.Concat(to).ToArray());
                    at = to;
                }
                // Distance in mm from (x, y) to the segment a-b.
                Func<double, double, double, double, double, double, double> dist = (x, y, ax, ay, bx, by) =>
                {
                    // t is the projection of (x, y) onto a-b as a fraction of its length, and 0
                    // for a zero-length segment; for example, (5, 3) against (0,0)-(10,0) gives t
                    // = 0.5 and a distance of 3.
                    double dx = bx - ax, dy = by - ay, t = dx == 0 && dy == 0 ? 0 : ((x - ax) * dx + (y - ay) * dy) / (dx * dx + dy * dy);
                    // Clamping t to 0..1 measures beyond the segment to its nearer end.
                    t = Math.Max(0, Math.Min(1, t));
                    return Math.Sqrt(Math.Pow(x - ax - t * dx, 2) + Math.Pow(y - ay - t * dy, 2));
                };
                // Segments in mm between each figure's consecutive points; the hole gives one
                // zero-length segment.
                var segs = f.SelectMany(g => g.figs.Zip(g.figs.Skip(1), (a, b) => new[] { a.X / 1000.0, a.Y / 1000.0, b.X / 1000.0, b.Y / 1000.0 })).ToList();
                // Both ends of every cutting move must lie within 0.002 mm of the same drawn
                // segment, so the cuts follow the line with no offset.
                foreach (double[] m in moves)
                    Assert.True(segs.Any(g => dist(m[0], m[1], g[0], g[1], g[2], g[3]) < 0.002 && dist(m[3], m[4], g[0], g[1], g[2], g[3]) < 0.002),
                        "off the drawing: " + string.Join(" ", m));
                // Every line of every figure but the hole is cut at Z-1, checked at 101 places along it.
                foreach (double[] g in segs.Where(g => g[0] != g[2] || g[1] != g[3]))
                    foreach (double t in Enumerable.Range(0, 101).Select(k => k / 100.0))
                        Assert.True(moves.Any(m => m[2] == -1 && m[5] == -1 &&
                            dist(g[0] + t * (g[2] - g[0]), g[1] + t * (g[3] - g[1]), m[0], m[1], m[3], m[4]) < 0.002),
                            "not at full depth: " + (g[0] + t * (g[2] - g[0])) + " " + (g[1] + t * (g[3] - g[1])));
            }
        }

        [Fact]
        public void Started_under_a_comma_decimal_culture_GCode_is_read_and_written_with_a_decimal_point()
        {
            // A G-code file written with decimal points, in which 45.5 must read as 45.5 mm.
            string nc = UI.Temp("point.nc", "G0 Z5\nG0 X0 Y0\nG1 Z-1\nG1 X45.5 Y0\nG1 X45.5 Y10\nG0 Z5\n");
            int x = 0;
            string[] l = null;
            Exception error = null;
            // Ticks on the program's message loop, waits until a Form1 is open, then stops itself
            // before acting.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form1 form = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                try
                {
                    UI.Answering(() => UI.Click(form, "importGCodeToolStripMenuItem"), UI.FileName(nc));
                    x = UI.F.Single().figs.Max(p => p.X);
                    l = Export(form, "exportGCodeToolStripMenuItem", "point_out.nc");
                }
                catch (Exception ex) { error = ex; }
                // Closed even after a failure so that Main returns; the caught error is thrown
                // once it has.
                form.Close();
            };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes numbers with a decimal comma, and it is set on this thread before
                // Main builds the form.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                timer.Start();
                // Main is static and not public, so it is invoked through reflection; it runs
                // until the form closes.
                typeof(Form1).Assembly.GetType("vector_cnc.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            finally { timer.Dispose(); Thread.CurrentThread.CurrentCulture = culture; }
            if (error != null) throw error;
            // 45.5 mm is held as 45500 thousandths.
            Assert.Equal(45500, x);
            Assert.Contains(l, s => s.StartsWith("G1 X45.500"));
        }

        [Fact]
        public void GCode_export_cuts_an_open_figure_compensated_outside_around_it()
        {
            using (Form1 form = UI.Open())
            {
                // An open V from (0,0) through (5,2) to (10,0), compensated to the outside (side
                // 2).
                Form1.Figure f = UI.Fig(0, 0, 5, 2, 10, 0);
                f.tool_d_compensate = 2;
                UI.F.Add(f);
                double[] x = Export(form, "exportGCodeToolStripMenuItem", "open.nc")
                    .Where(s => s.StartsWith("G1 X")).Select(s => double.Parse(s.Split(' ')[1].Substring(1))).ToArray();
                // The cutting path must reach past both ends in x, below 0 and above 10.
                Assert.True(x.Length > 0 && x.Min() < 0 && x.Max() > 10);
            }
        }
    }
}
