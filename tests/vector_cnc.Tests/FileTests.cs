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
            return File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
        }

        [Fact]
        public void Saved_project_reopens_with_the_same_points_and_tool_values()
        {
            using (Form1 form = UI.Open())
            {
                Form1.Figure f = UI.Fig(0.251, 1.004, 2.5, -3.999, 7.333, 0.001);
                f.tooldiameter = 0.8; f.tool_feed = 250; f.depth = 1.2; f.depth_pass = 0.4; f.tool_d_compensate = 2;
                UI.F.Add(f);
                string path = UI.Temp("project.pcd");
                UI.Answering(() => UI.Click(form, "saveAsToolStripMenuItem"), UI.FileName(path));
                UI.Answering(() => UI.Click(form, "openToolStripMenuItem"), UI.FileName(path));
                Form1.Figure g = UI.F.Single();
                Assert.Equal(f.figs, g.figs);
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
                UI.Answering(() => UI.Click(form, "closeToolStripMenuItem"), msg => UI.Press(msg, "Yes"), UI.Cancel);
                Assert.Same(f, UI.F.Single());
                string path = UI.Temp("kept.pcd");
                UI.Answering(() => UI.Click(form, "saveAsToolStripMenuItem"), UI.FileName(path));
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
                string all = string.Join("|", Enumerable.Range(0, l.Length / 2).Select(i => int.Parse(l[2 * i]) + " " + l[2 * i + 1]));
                Assert.Matches(@"^(0 SECTION\|2 \w+(\|(?!0 SECTION)\d+ [^|]*)*?\|0 ENDSEC\|){4}0 EOF$", all);
                Assert.Contains("|0 LINE|10 0.5|20 1|11 3|21 4|", all);
                Assert.Contains("|0 POLYLINE|0 VERTEX|10 0|20 0|0 VERTEX|10 5|20 0|0 VERTEX|10 5|20 5|0 VERTEX|10 0|20 0|0 SEQEND|", all);
            }
        }

        [Fact]
        public void GCode_export_takes_drills_and_contours_down_to_the_depth()
        {
            using (Form1 form = UI.Open())
            {
                Form1.Figure drill = UI.Fig(3, 4), contour = UI.Fig(0, 0, 5, 0, 5, 5, 0, 0);
                drill.depth = contour.depth = 1;
                UI.F.Add(drill);
                UI.F.Add(contour);
                string[] l = Export(form, "exportGCodeToolStripMenuItem", "board.nc");
                Assert.Contains("G1 Z-1.000", l);
                Assert.Contains(l, s => s.StartsWith("G1 X") && s.EndsWith(" Z-1.000"));
            }
        }

        [Fact]
        public void Started_under_a_comma_decimal_culture_GCode_is_read_and_written_with_a_decimal_point()
        {
            string nc = UI.Temp("point.nc", "G0 Z5\nG0 X0 Y0\nG1 Z-1\nG1 X45.5 Y0\nG1 X45.5 Y10\nG0 Z5\n");
            int x = 0;
            string[] l = null;
            Exception error = null;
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
                form.Close();
            };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                timer.Start();
                typeof(Form1).Assembly.GetType("vector_cnc.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            finally { timer.Dispose(); Thread.CurrentThread.CurrentCulture = culture; }
            if (error != null) throw error;
            Assert.Equal(45500, x);
            Assert.Contains(l, s => s.StartsWith("G1 X45.500"));
        }

        [Fact]
        public void GCode_export_cuts_an_open_figure_compensated_outside_around_it()
        {
            using (Form1 form = UI.Open())
            {
                Form1.Figure f = UI.Fig(0, 0, 5, 2, 10, 0);
                f.tool_d_compensate = 2;
                UI.F.Add(f);
                double[] x = Export(form, "exportGCodeToolStripMenuItem", "open.nc")
                    .Where(s => s.StartsWith("G1 X")).Select(s => double.Parse(s.Split(' ')[1].Substring(1))).ToArray();
                Assert.True(x.Length > 0 && x.Min() < 0 && x.Max() > 10);
            }
        }
    }
}
