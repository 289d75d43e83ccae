/*
 * Drives Form1's dialogs through UI helpers. Each test puts figures in UI.F, clicks a button or
 * menu item by name, and answers the dialogs that open, in order, with callbacks that fill text
 * boxes and press OK or Cancel. Figures are built from millimetre coordinates, and the point
 * dialog shows them in thousandths of a millimetre, so 10 mm reads "10000". A Cancel answer is
 * followed by a check that nothing changed, and an OK answer by a check of the new values, often
 * with an unselected figure that must stay as it was. The settings tests also reload the saved
 * settings, open a second form to see what the next start reads, then put the old values back
 * through the same dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace vector_cnc.Tests
{
    /// <summary>The dialogs Form1 opens: OK changes what the caller sets, Cancel changes nothing.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Builds a closed rectangle from corner (x, y), width w and height h as five points, the
        /// last equal to the first; Sq(10, 10, 10, 20) runs (10,10), (20,10), (20,30), (10,30),
        /// (10,10). The figure is selected unless sel is false, and the tests pass false to show
        /// that a dialog leaves that figure alone.
        /// </summary>
        static Form1.Figure Sq(double x, double y, double w, double h, bool sel = true)
        {
            var f = UI.Fig(x, y, x + w, y, x + w, y + h, x, y + h, x, y);
            f.selected = sel;
            return f;
        }

        /// <summary>
        /// Clicks the named control while UI.Answering hands the dialogs that open to the callbacks
        /// in answers, one after another in the given order.
        /// </summary>
        static void Run(Form1 form, string control, params Action<Form>[] answers) =>
            UI.Answering(() => UI.Click(form, control), answers);

        /// <summary>
        /// Turns millimetre pairs into the point array a figure would hold, for comparing against
        /// figs.
        /// </summary>
        static Point[] Pts(params double[] mm) => UI.Fig(mm).figs;

        [Fact]
        public void Tool_diameter_feed_depth_and_pass_set_their_own_value_on_the_selection()
        {
            using (Form1 form = UI.Open())
            {
                var a = Sq(0, 0, 10, 10);
                var b = Sq(20, 0, 10, 10, false);
                a.tooldiameter = b.tooldiameter = 1; a.tool_feed = b.tool_feed = 200; a.depth = b.depth = 3; a.depth_pass = b.depth_pass = 0.5;
                UI.F.AddRange(new[] { a, b });
                // Reads the four tool values in the same order as the jobs below, so index i of
                // this array is the value that job i edits.
                Func<Form1.Figure, double[]> v = f => new[] { f.tooldiameter, f.tool_feed, f.depth, f.depth_pass };
                // Each job names the button, the text box in its dialog, and the text that box
                // must show for the starting value; for example, tooldbtn shows "1" from
                // tooldiameter = 1.
                var jobs = new[] { ("tooldbtn", "Ftooldiameter", "1"), ("toolfbtn", "Ftool_feed", "200"), ("tooldepthbtn", "Fdepth", "3"), ("toolpassbtn", "Fdepth_pass", "0.5") };
                for (int i = 0; i < 4; i++)
                {
                    var (button, box, shown) = jobs[i];
                    // Taken fresh each round, so it already holds the 7s set by earlier rounds.
                    double[] before = v(a);
                    // The dialog opens showing the selection's current value; typing 7 and then
                    // pressing Cancel must leave every value of a unchanged.
                    Run(form, button, dlg => { Assert.Equal(shown, UI.Find<TextBox>(dlg, box).Text); UI.Fill("Cancel", (box, "7"))(dlg); });
                    Assert.Equal(before, v(a));
                    Run(form, button, UI.Fill("OK", (box, "7")));
                    // Only value i changes on OK; in the first round, before goes from {1, 200, 3,
                    // 0.5} to {7, 200, 3, 0.5}.
                    before[i] = 7;
                    Assert.Equal(before, v(a));
                    // b is not selected, so it keeps its starting values through all four rounds.
                    Assert.Equal(new[] { 1, 200, 3, 0.5 }, v(b));
                }
            }
        }

        [Fact]
        public void Tool_compensation_sets_the_chosen_side_on_every_selected_figure()
        {
            using (Form1 form = UI.Open())
            {
                var a = Sq(0, 0, 10, 10);
                var b = Sq(20, 0, 10, 10);
                var c = Sq(40, 0, 10, 10, false);
                // a and c start at side 0 and b at side 1, so the selected pair a, b holds two
                // different sides.
                b.tool_d_compensate = 1;
                UI.F.AddRange(new[] { a, b, c });
                Action<Form> outside = dlg => UI.Find<RadioButton>(dlg, "outside").Checked = true;
                Run(form, "toolcompbtn", dlg => { outside(dlg); UI.Cancel(dlg); });
                Assert.Equal(new[] { 0, 1, 0 }, UI.F.Select(f => f.tool_d_compensate));
                // With the selected figures on different sides, the dialog opens with no radio
                // button checked.
                Run(form, "toolcompbtn", dlg => { Assert.Null(UI.All<RadioButton>(dlg).FirstOrDefault(r => r.Checked)); outside(dlg); UI.Ok(dlg); });
                // Outside is stored as 2 on a and b, unselected c keeps 0, and the form's label
                // names the side.
                Assert.Equal(new[] { 2, 2, 0 }, UI.F.Select(f => f.tool_d_compensate));
                Assert.Equal("Outside", UI.Get<Label>(form, "toolComp_lbl").Text);
            }
        }

        [Fact]
        public void Size_and_position_fits_the_selection_into_the_typed_box()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.AddRange(new[] { Sq(10, 10, 10, 10), Sq(40, 0, 5, 5, false) });
                // The dialog shows the selection's width, here 10 for the square from (10,10) to
                // (20,20).
                Run(form, "sizepos_btn", dlg => { Assert.Equal("10", UI.Find<TextBox>(dlg, "Width").Text); UI.Fill("Cancel", ("X", "0"))(dlg); });
                Assert.Equal(Pts(10, 10, 20, 10, 20, 20, 10, 20, 10, 10), UI.F[0].figs);
                // OK maps the 10 by 10 square onto the box from (0,0) to (20,5): x is scaled by 2
                // and y by 0.5, so (20,20) lands on (20,5).
                Run(form, "sizepos_btn", UI.Fill("OK", ("X", "0"), ("Y", "0"), ("Width", "20"), ("Height", "5")));
                Assert.Equal(Pts(0, 0, 20, 0, 20, 5, 0, 5, 0, 0), UI.F[0].figs);
                // The unselected square stays where it was.
                Assert.Equal(Pts(40, 0, 45, 0, 45, 5, 40, 5, 40, 0), UI.F[1].figs);
            }
        }

        [Fact]
        public void Pivot_A_pivot_B_and_origin_take_a_typed_or_box_point_and_A_moves_onto_B()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(Sq(10, 10, 10, 20));
                // Answers a dialog by clicking one of its named point buttons, then pressing OK.
                Action<Form> box(string name) => dlg => { UI.Find<Button>(dlg, name).PerformClick(); UI.Ok(dlg); };
                // Each job gives the button that opens the dialog, the form field it sets, the OK
                // answer and the point expected. The figure spans x 10..20 and y 10..30, so
                // xmax_ymin is (20,10) and xmid_ymid is (15,20); pivot B is typed in instead.
                var jobs = new[] { ("set_pivot_pos_btn", "pivotWorld", box("xmax_ymin"), new PointF(20, 10)),
                    ("set_pivotB_pos_btn", "pivotGoWorld", UI.Fill("OK", ("pform_x", "25"), ("pform_y", "-4")), new PointF(25, -4)),
                    ("set_origin_pos_btn", "originWorld", box("xmid_ymid"), new PointF(15, 20)) };
                foreach (var (button, field, ok, point) in jobs)
                {
                    // Clicking a point button and then Cancel leaves the field at PointF.Empty.
                    Run(form, button, dlg => { UI.Find<Button>(dlg, "xmin_ymin").PerformClick(); UI.Cancel(dlg); });
                    Assert.Equal(PointF.Empty, UI.Get<PointF>(form, field));
                    Run(form, button, ok);
                    Assert.Equal(point, UI.Get<PointF>(form, field));
                }
                // AtoB moves the selection by B minus A, which is (25 - 20, -4 - 10) = (5, -14),
                // so corner (10,10) lands on (15,-4) and corner (20,30) on (25,16).
                Run(form, "sizepos_btn", dlg => { UI.Find<Button>(dlg, "AtoB").PerformClick(); UI.Ok(dlg); });
                Assert.Equal(Pts(15, -4, 25, -4, 25, 16, 15, 16, 15, -4), UI.F[0].figs);
            }
        }

        [Fact]
        public void Equal_sizes_resizes_each_selected_figure_about_its_centre()
        {
            using (Form1 form = UI.Open())
            {
                // A zero side keeps its place: the line (20,70)-(40,70) and the hole at (80,40).
                var line = UI.Fig(20, 70, 40, 70);
                var hole = UI.Fig(80, 40, 80, 40);
                line.selected = hole.selected = true;
                UI.F.AddRange(new[] { Sq(0, 0, 10, 10), Sq(20, 0, 4, 2), Sq(40, 0, 5, 5, false), line, hole });
                // Each selected figure is resized to width 6 and height 3 about its own centre.
                // The 10 by 10 square centred at (5,5) becomes 2..8 by 3.5..6.5, and the 4 by 2
                // square centred at (22,1) becomes 19..25 by -0.5..2.5.
                Run(form, "eq_all_sizes_btn", UI.Fill("OK", ("all_sX", "6"), ("all_sY", "3")));
                // The line only takes the width, shrinking from 20 to 6 about x = 30 to give
                // 27..33 at y 70. The unselected square and the one-point hole keep their points.
                var after = new[] { Pts(2, 3.5, 8, 3.5, 8, 6.5, 2, 6.5, 2, 3.5), Pts(19, -0.5, 25, -0.5, 25, 2.5, 19, 2.5, 19, -0.5), Pts(40, 0, 45, 0, 45, 5, 40, 5, 40, 0), Pts(27, 70, 33, 70), Pts(80, 40, 80, 40) };
                Assert.Equal(after, UI.F.Select(f => f.figs));
                // Reopened, the dialog shows the last width typed, and Cancel then changes
                // nothing.
                Run(form, "eq_all_sizes_btn", dlg => { Assert.Equal("6", UI.Find<TextBox>(dlg, "all_sX").Text); UI.Fill("Cancel", ("all_sX", "1"))(dlg); });
                Assert.Equal(after, UI.F.Select(f => f.figs));
            }
        }

        [Fact]
        public void Point_position_moves_the_hovered_point_to_the_typed_place()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(0, 0, 10, 0, 10, 10));
                UI.Click(form, "work_pt_btn");
                // The pointer rests on the point (10, 0) before each click.
                Action<Action<Form>> atPoint = answer =>
                {
                    UI.Mouse(form, "OnMouseMove", MouseButtons.None, 10, 0);
                    Run(form, "positionToolStripMenuItem", answer);
                };
                // The dialog shows the hovered point in thousandths of a millimetre, so x = 10 mm
                // reads "10000".
                atPoint(dlg => { Assert.Equal("10000", UI.Find<TextBox>(dlg, "pform_x").Text); UI.Fill("Cancel", ("pform_x", "1"))(dlg); });
                Assert.Equal(Pts(0, 0, 10, 0, 10, 10), UI.F[0].figs);
                // Typing 12000 and -500 moves only the hovered point, to (12, -0.5) mm.
                atPoint(UI.Fill("OK", ("pform_x", "12000"), ("pform_y", "-500")));
                Assert.Equal(Pts(0, 0, 12, -0.5, 10, 10), UI.F[0].figs);
            }
        }

        [Fact]
        public void Join_by_distance_joins_ends_within_the_typed_gap()
        {
            using (Form1 form = UI.Open())
            {
                // The gap between the end (10,0) and the start (10.5,0) is 0.5 mm.
                UI.F.AddRange(new[] { UI.Fig(0, 0, 10, 0), UI.Fig(10.5, 0, 20, 0) });
                // Set on the first figure only; the joined figure must carry these values.
                UI.F[0].depth = 2; UI.F[0].depth_pass = 0.5; UI.F[0].tool_d_compensate = 2;
                Run(form, "JoinObj_Distance", UI.Fill("Cancel", ("DistanceMm", "1")));
                // OK on the value the dialog opens with leaves both figures apart.
                Run(form, "JoinObj_Distance", UI.Ok);
                Assert.Equal(2, UI.F.Count);
                // A 1 mm limit covers the 0.5 mm gap, so the two become one figure holding all
                // four points.
                Run(form, "JoinObj_Distance", UI.Fill("OK", ("DistanceMm", "1")));
                Form1.Figure f = UI.F.Single();
                Assert.Equal(Pts(0, 0, 10, 0, 10.5, 0, 20, 0), f.figs);
                Assert.Equal((2.0, 0.5, 2), (f.depth, f.depth_pass, f.tool_d_compensate));
                // Undo splits the joined figure back into two figures.
                UI.Click(form, "Undo_btn");
                Assert.Equal(2, UI.F.Count);
            }
        }

        /// <summary>
        /// A settings dialog: Cancel after the edit changes nothing; OK sets the fields, which the next
        /// start loads; at the end the old values go back through the dialog.
        /// </summary>
        static void Settings(string item, Func<Form1, object[]> v, Action<Form> edit, Func<object[], object[]> expected)
        {
            using (Form1 form = UI.Open())
            {
                // v reads the values the dialog drives, and expected maps them to the values after
                // edit, so a flipped check box is expected as its opposite.
                object[] before = v(form);
                var saved = new List<(Control, string)>();
                Run(form, item, dlg => { edit(dlg); UI.Cancel(dlg); });
                Assert.Equal(before, v(form));
                try
                {
                    Run(form, item, dlg =>
                    {
                        // Records every control's state before the edit, check boxes as "True" or
                        // "False" for bool.Parse and other controls as their text; this list
                        // drives the restore in finally.
                        saved = UI.All<Control>(dlg).Select(c => (c, c is CheckBox b ? b.Checked + "" : c.Text)).ToList();
                        edit(dlg);
                        UI.Ok(dlg);
                    });
                    Assert.Equal(expected(before), v(form));
                    // The next start reads the saved file, not the values held in memory.
                    ((System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly.GetType("vector_cnc.Properties.Settings")
                        .GetProperty("Default").GetValue(null)).Reload();
                    // A second form, opened after the reload, must show the edited values.
                    using (Form1 next = UI.Open()) Assert.Equal(expected(before), v(next));
                }
                finally
                {
                    // Runs even when an assertion above fails. It types back the recorded texts
                    // and check states and presses OK, so the saved settings return to their old
                    // values. If the OK round never reached its dialog, saved is empty and only OK
                    // is pressed.
                    Run(form, item, dlg =>
                    {
                        foreach (var (c, t) in saved)
                            if (c is CheckBox) UI.Find<CheckBox>(dlg, c.Name).Checked = bool.Parse(t);
                            else if (c is TextBox) UI.Find<TextBox>(dlg, c.Name).Text = t;
                        UI.Ok(dlg);
                    });
                }
                // After the restore, the form's fields match the values read at the start.
                Assert.Equal(before, v(form));
            }
        }

        /// <summary>
        /// Builds an answer that flips each named check box with ^= true and types the given text
        /// into each named box; it presses neither OK nor Cancel.
        /// </summary>
        static Action<Form> Edit(string[] checks, params (string name, string text)[] boxes) => dlg =>
        {
            foreach (string n in checks) UI.Find<CheckBox>(dlg, n).Checked ^= true;
            foreach (var (n, t) in boxes) UI.Find<TextBox>(dlg, n).Text = t;
        };

        /// <summary>
        /// The expected array follows v's order and the field types: floats for the clearances and
        /// feeds, an int for the pause clearance, then the flipped bool, the flipped 0 or 1, and
        /// the extension.
        /// </summary>
        [Fact]
        public void GCode_settings_set_the_export_values_and_keep_them_for_the_next_start() =>
            Settings("gCodeSettingsToolStripMenuItem",
                f => new object[] { f.clearance, f.feedclearance, f.F2_drill_feed, f.F3_raise_feed, f.F4_fast_bw_objects, f.Pause_clearance, f.Go_to_C_bw_Passes, f.how_to_export_feed, f.g_code_file_ext },
                dlg =>
                {
                    // how_to_export_feed is switched between "0" and "1" from what the dialog
                    // shows, which the expected 1 - b[7] mirrors.
                    var h = UI.Find<TextBox>(dlg, "how_to_export_feed");
                    Edit(new[] { "Go_to_C_bw_Passes" }, ("clearance", "7.5"), ("feedclearance", "400"), ("F2_drill_feed", "50"), ("F3_raise_feed", "300"),
                        ("F4_fast_bw_objects", "1500"), ("Pause_clearance", "2"), ("how_to_export_feed", h.Text == "0" ? "1" : "0"), ("g_code_file_ext", "tap"))(dlg);
                },
                b => new object[] { 7.5f, 400f, 50f, 300f, 1500f, 2, !(bool)b[6], 1 - (int)b[7], "tap" });

        /// <summary>
        /// Three check boxes are flipped, so positions 0, 4 and 7 expect the opposite of their
        /// start. The other positions take the typed numbers, with the tool diameter as a float.
        /// </summary>
        [Fact]
        public void Gerber_settings_set_the_import_values_and_keep_them_for_the_next_start() =>
            Settings("gerberSettingsToolStripMenuItem",
                f => new object[] { f.gerb_inch, f.gerb_int_val, f.gerb_dec_val, f.gerb_track_import, f.drl_inch, f.drl_int_val, f.drl_dec_val, f.drl_inc_abs, f.drl_holes_import, f.drl_tool_diam },
                Edit(new[] { "Dgerb_inch", "Ddrl_inch", "Ddrl_inc_abs" }, ("Dgerb_int_val", "3"), ("Dgerb_dec_val", "4"), ("Dgerb_track_import", "1"),
                    ("Ddrl_int_val", "3"), ("Ddrl_dec_val", "5"), ("Ddrl_holes_import", "2"), ("Ddrl_tool_diam", "0.8")),
                b => new object[] { !(bool)b[0], 3, 4, 1, !(bool)b[4], 3, 5, !(bool)b[7], 2, 0.8f });

        [Fact]
        public void Gerber_settings_saved_on_a_new_machine_keep_the_G_code_defaults_for_the_next_start()
        {
            // A new machine: no settings saved by this test assembly.
            foreach (string dir in Directory.GetDirectories(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Mono development team"), typeof(DialogTests).Assembly.GetName().Name + "*"))
                Directory.Delete(dir, true);
            // The settings object the program reads; Reload makes it read its saved file again.
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly.GetType("vector_cnc.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            // Reloaded after the folders are gone, so the values held in memory come from no saved
            // file.
            settings.Reload();
            // Pressing OK in the Gerber dialog writes the settings file with nothing saved before.
            using (Form1 form = UI.Open()) Run(form, "gerberSettingsToolStripMenuItem", UI.Ok);
            settings.Reload();
            using (Form1 next = UI.Open())
            {
                // The G-code fields keep their defaults, extension "nc" and clearance 5, when the
                // file saved from the Gerber dialog is read back.
                Assert.Equal(("nc", 5f), (next.g_code_file_ext, next.clearance));
                Run(next, "gCodeSettingsToolStripMenuItem", UI.Ok);
            }
        }

        [Fact]
        public void About_shows_the_program_title()
        {
            // Reads the About box's title label, then closes the box with OK.
            using (Form1 form = UI.Open())
                Run(form, "aboutToolStripMenuItem", dlg => { Assert.Equal("PRO CNC Draw", UI.Find<Label>(dlg, "title").Text); UI.Ok(dlg); });
        }

        [Fact]
        public void A_dialog_refuses_an_empty_or_non_number_value_with_a_message_and_takes_a_decimal_comma()
        {
            using (Form1 form = UI.Open())
            {
                var a = Sq(0, 0, 10, 10);
                UI.F.Add(a);
                // Holds the tool dialog, so the answers for the message boxes can type into it
                // again.
                Form d = null;
                // Types text into the diameter box and posts OK with BeginInvoke. The answer
                // therefore returns before any message box opens, and that box goes to the next
                // answer.
                Action<string> ok = text => { UI.Find<TextBox>(d, "Ftooldiameter").Text = text; d.BeginInvoke((Action)(() => UI.Ok(d))); };
                // Answers a message box: its text must start with the field's prompt; the box is
                // closed and the next text is tried.
                Action<Form> refused(string next) => msg =>
                {
                    Assert.StartsWith("Tool diameter (mm): type a number", UI.Get<string>(msg, "msgbox_text"));
                    UI.Ok(msg);
                    ok(next);
                };
                // Empty text raises the first message, "abc" the second, and "1,5" is taken as 1.5
                // mm, so three answers cover the dialog and two message boxes.
                Run(form, "tooldbtn", dlg => { d = dlg; ok(""); }, refused("abc"), refused("1,5"));
                Assert.Equal(1.5, a.tooldiameter);
            }
        }
    }
}
