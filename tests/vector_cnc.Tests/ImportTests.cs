/*
 * Drives the main window's import menus with small Gerber, drill and G-code files written to a
 * temp folder, then checks the figures that land in the shared list UI.F, whose points are in
 * thousandths of a millimetre. Settings answers the Gerber settings dialog and Import answers the
 * file dialog. Both go through UI.Answering, which fails if the click opens any dialog they do not
 * expect. Tests that change the settings restore the (true, 1) defaults in a finally block, so a
 * later test starts from them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using vector_cnc;
using Xunit;

namespace vector_cnc.Tests
{
    public class ImportTests
    {
        /// <summary>Sets Gerber and drill settings through their dialog; (true, 1) are the defaults.</summary>
        static void Settings(Form1 form, bool inch, int holes, bool incremental = false) =>
            UI.Answering(() => UI.Click(form, "gerberSettingsToolStripMenuItem"), dlg =>
            {
                // Every check box of the dialog takes the inch choice except Ddrl_inc_abs, which
                // takes the incremental flag instead.
                foreach (var c in UI.All<CheckBox>(dlg)) c.Checked = c.Name == "Ddrl_inc_abs" ? incremental : inch;
                // Both formats get 2 integer and 3 decimal digits, so X05000 reads as 05.000, that
                // is 5 units. The holes value picks how drill holes are imported: 2 gives circles,
                // and 1 gives the form checked by the incremental test.
                UI.Fill("OK", ("Dgerb_int_val", "2"), ("Dgerb_dec_val", "3"), ("Dgerb_track_import", "3"), ("Ddrl_int_val", "2"),
                    ("Ddrl_dec_val", "3"), ("Ddrl_holes_import", holes + ""), ("Ddrl_tool_diam", "1"))(dlg);
            });

        /// <summary>
        /// Clicks the import menu item and answers the file dialog with the full path of a fresh
        /// temp file holding text.
        /// </summary>
        static void Import(Form1 form, string menu, string name, string text) =>
            UI.Answering(() => UI.Click(form, menu), UI.FileName(UI.Temp(name, text)));

        /// <summary>
        /// Passes only when the outline ends where it starts and has at least three distinct
        /// points, so a bare segment or a single dot fails.
        /// </summary>
        static void Closed(Form1.Figure f)
        {
            Assert.Equal(f.figs[0], f.figs.Last());
            Assert.True(f.figs.Distinct().Count() >= 3);
        }

        static void Circle(Form1.Figure f, double x, double y, double r)
        {
            Closed(f);
            // Each point is converted from thousandths to millimetres and must lie within 0.002 mm
            // of radius r from (x, y). For r = 0.4 that allows a distance of 0.398 to 0.402 mm.
            Assert.All(f.figs, p => Assert.InRange(Math.Sqrt(Math.Pow(p.X / 1000.0 - x, 2) + Math.Pow(p.Y / 1000.0 - y, 2)), r - 0.002, r + 0.002));
        }

        [Fact]
        public void Gerber_in_mm_gives_closed_pad_circles_and_a_closed_track_outline()
        {
            using (Form1 form = UI.Open())
                try
                {
                    // Millimetre units with the 2.3 format, so X5000 is 5.000 mm.
                    Settings(form, false, 1);
                    // The file flashes a 0.8 mm pad at (5, 5) and draws a 0.5 mm track from (10,
                    // 5) to (20, 5). It then selects aperture 30 with G54D30 and flashes a 1.0 mm
                    // pad at (30, 5). The G04 comment and the AMBOX macro in between must add
                    // nothing.
                    Import(form, "importGerberToolStripMenuItem", "board.gbr", "%FSLAX23Y23*%\n%MOMM*%\n%ADD10C,0.8*%\n%ADD11C,0.5*%\n%ADD30C,1.0*%\n"
                        + "D10*\nX5000Y5000D03*\nG04 Layer: Top, X and Y in mm*\n%AMBOX*\n0 Box of X by Y*\n21,1,$1,$2,0,0,0*\n%\n"
                        + "D11*\nX10000Y5000D02*\nX20000Y5000D01*\nG54D30*\nX30000Y5000D03*\nM02*\n");
                    // Three figures in file order (pad, track, pad), so the comment and macro
                    // lines produced none.
                    Assert.Equal(3, UI.F.Count);
                    Circle(UI.F[0], 5, 5, 0.4);
                    Circle(UI.F[2], 30, 5, 0.5);
                    Form1.Figure t = UI.F[1];
                    Closed(t);
                    Assert.Equal(Form1.Ftrack, t.figure);
                    // The outline extends half the 0.5 mm width past the centre line. X runs from
                    // 10 - 0.25 = 9.75 mm (9750) to 20.25 mm (20250), and Y from 4750 to 5250,
                    // each within 2 units.
                    Assert.InRange(t.figs.Min(p => p.X), 9748, 9752);
                    Assert.InRange(t.figs.Max(p => p.X), 20248, 20252);
                    Assert.InRange(t.figs.Min(p => p.Y), 4748, 4752);
                    Assert.InRange(t.figs.Max(p => p.Y), 5248, 5252);
                }
                finally { Settings(form, true, 1); }
        }

        [Fact]
        public void Gerber_at_the_default_inch_format_scales_sizes_and_places_by_25_4()
        {
            using (Form1 form = UI.Open())
            {
                // Inch units with the 2.3 format; the file has no FS or MO line, so the dialog's
                // format applies.
                Settings(form, true, 1);
                // X200 reads as 0.200 in = 5.08 mm and Y100 as 0.100 in = 2.54 mm. The 0.032 in
                // aperture is 0.8128 mm across, giving a radius of 0.4064 mm.
                Import(form, "importGerberToolStripMenuItem", "inch.gbr", "%ADD10C,0.032*%\nD10*\nX200Y100D03*\nM02*\n");
                Assert.Single(UI.F);
                Circle(UI.F[0], 5.08, 2.54, 0.4064);
            }
        }

        [Fact]
        public void Drill_file_in_circle_mode_gives_closed_circles_of_the_tool_radius_at_the_holes()
        {
            using (Form1 form = UI.Open())
                try
                {
                    // Metric, absolute coordinates, holes mode 2.
                    Settings(form, false, 2);
                    // Holes at (5, 5) and (10, 5) use T1, and the hole at (15, 10) uses T2. The
                    // header sets T1 to 0.8 mm and T2 to 1.0 mm.
                    Import(form, "importDrillToolStripMenuItem", "holes.drl",
                        "M48\nMETRIC\nT1C0.8\nT2C1.0\n%\nT1\nX05000Y05000\nX10000Y05000\nT2\nX15000Y10000\nM30\n");
                    Assert.Equal(3, UI.F.Count);
                    // The radii 0.4 and 0.5 follow each hole's tool from the file header, not the
                    // 1 mm tool diameter typed into the dialog.
                    Circle(UI.F[0], 5, 5, 0.4);
                    Circle(UI.F[1], 10, 5, 0.4);
                    Circle(UI.F[2], 15, 10, 0.5);
                }
                finally { Settings(form, true, 1); }
        }

        [Fact]
        public void Incremental_inch_drill_file_adds_each_coordinate_and_places_dots_on_the_nearest_unit()
        {
            using (Form1 form = UI.Open())
                try
                {
                    // Inch units, incremental coordinates, holes mode 1.
                    Settings(form, true, 1, true);
                    // Each X or Y is added to the previous position, and a line with only X keeps
                    // the last Y.
                    Import(form, "importDrillToolStripMenuItem", "incremental.drl", "M48\nINCH\nT1C0.032\n%\nT1\nX01000Y00500\nX01000\nX01000Y01000\nM30\n");
                    // Trace: 1.000 in and 0.500 in give (25400, 12700). Adding 1 in to X gives
                    // (50800, 12700). Adding 1 in to both gives (76200, 38100). Only each figure's
                    // first point is compared.
                    Assert.Equal(new[] { new Point(25400, 12700), new Point(50800, 12700), new Point(76200, 38100) }, UI.F.Select(f => f.figs[0]));
                }
                finally { Settings(form, true, 1); }
        }

        [Fact]
        public void Combining_two_selected_lines_leaves_one_figure_without_repeated_points_or_copies()
        {
            using (Form1 form = UI.Open())
            {
                // Figure 0 stays unselected and is what the combined line should equal.
                UI.F.Add(UI.Fig(0, 0, 10, 0, 20, 0));
                UI.F.Add(UI.Fig(0, 0, 10, 0));
                UI.F.Add(UI.Fig(10, 0, 20, 0));
                // Only the two halves, which share the point (10, 0), are selected.
                UI.F[1].selected = UI.F[2].selected = true;
                UI.Click(form, "combifgis_1");
                // A single figure with figure 0's points remains, so the shared point appears once
                // and no second copy of the line is kept.
                Assert.Equal(UI.Fig(0, 0, 10, 0, 20, 0).figs, UI.F.Single().figs);
            }
        }

        [Fact]
        public void GCode_with_two_passes_over_one_square_gives_one_figure_cut_1_mm_a_pass()
        {
            using (Form1 form = UI.Open())
            {
                string square = "G1 X10 Y0\nG1 X10 Y10\nG1 X0 Y10\nG1 X0 Y0\n";
                // The square is cut twice, at Z -1 and Z -2, with a Z5 lift before and after. The
                // G0 move sets the start point (0, 0).
                Import(form, "importGCodeToolStripMenuItem", "square.nc", "G0 Z5\nG0 X0 Y0\nG1 Z-1\n" + square + "G1 Z-2\n" + square + "G0 Z5\n");
                Form1.Figure f = UI.F.Single();
                // Both passes become one five-point closed figure, not two.
                Assert.Equal(UI.Fig(0, 0, 10, 0, 10, 10, 0, 10, 0, 0).figs, f.figs);
                // The pass depth is the 1 mm step between the two cutting depths.
                Assert.Equal(1, f.depth_pass);
            }
        }

        [Fact]
        public void Tool_path_preview_shows_in_grey_on_the_white_canvas()
        {
            using (Form1 form = UI.Open())
            {
                Form1.Figure f = UI.Fig(10, 20, 60, 20);
                // This is the only figure, a 50 mm line with a 5 mm tool diameter for the preview
                // to draw.
                f.tooldiameter = 5;
                UI.F.Add(f);
                var box = UI.Get<PictureBox>(form, "pictureBox1");
                Func<int> grey = () =>
                {
                    using (var bmp = new Bitmap(box.Width, box.Height))
                    {
                        box.DrawToBitmap(bmp, new Rectangle(0, 0, box.Width, box.Height));
                        int n = 0;
                        for (int x = 0; x < bmp.Width; x++)
                            for (int y = 0; y < bmp.Height; y++)
                            {
                                Color c = bmp.GetPixel(x, y);
                                // Counts mid-grey pixels: red, green and blue equal and strictly
                                // between 100 and 180, so white, black and coloured pixels are not
                                // counted.
                                if (c.R == c.G && c.G == c.B && c.R > 100 && c.R < 180) n++;
                            }
                        return n;
                    }
                };
                int before = grey();
                UI.Click(form, "show_toolpthbtn");
                // Turning the preview on must add more than 300 such pixels to the earlier count.
                Assert.True(grey() > before + 300);
            }
        }
    }
}
