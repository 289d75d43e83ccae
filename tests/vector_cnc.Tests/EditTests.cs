/*
 * Checks Form1's editing commands through button and menu clicks and simulated mouse events,
 * reading the results back from UI.F. Rotation tests set the angle box and turn a selected figure
 * with CW_btn; the undo and redo checks compare saved clones of its point array. Point tools are
 * used after work_pt_btn and a mouse move onto the point, and the tests read labels and figures to
 * see what was picked. Coordinates go in as millimetres and come back as points in thousandths of
 * a millimetre.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using vector_cnc;
using Xunit;

namespace vector_cnc.Tests
{
    public class EditTests
    {
        [Fact]
        public void Undo_after_25_edits_restores_the_state_before_the_last_and_Redo_gives_it_back()
        {
            using (Form1 form = UI.Open())
            {
                // A 7 degree step, so each CW click moves the points to a new rounded position.
                UI.Get<NumericUpDown>(form, "angle_numUpDn").Value = 7;
                UI.F.Add(UI.Fig(10, 0, 20, 0, 20, 5));
                UI.F[0].selected = true;
                var before = new List<Point[]>();
                for (int i = 0; i < 25; i++)
                {
                    // A copy is kept because the figure's points change with every click, while
                    // the undo result is compared against the state before each click.
                    before.Add((Point[])UI.F[0].figs.Clone());
                    UI.Click(form, "CW_btn");
                }
                Point[] last = UI.F[0].figs;
                UI.Click(form, "Undo_btn");
                // One Undo goes back to the state before the 25th turn.
                Assert.Equal(before[24], UI.F[0].figs);
                UI.Click(form, "Redo_btn");
                Assert.Equal(last, UI.F[0].figs);
            }
        }

        [Fact]
        public void CW_then_CCW_rounds_each_turned_point_to_the_nearest_unit()
        {
            using (Form1 form = UI.Open())
            {
                // The expected point is 20 mm turned 30° about (0,0): 20·cos 30° = 17.3205… is
                // stored as 17321, and 20·sin 30° = 10 as 10000.
                UI.Get<NumericUpDown>(form, "angle_numUpDn").Value = 30;
                UI.F.Add(UI.Fig(20, 0, 20, 0));
                UI.F[0].selected = true;
                UI.Click(form, "CW_btn");
                Assert.Equal(new Point(17321, 10000), UI.F[0].figs[0]);
                // Turning back from the rounded point lands exactly on (20000, 0) again.
                UI.Click(form, "CCW_btn");
                Assert.Equal(new Point(20000, 0), UI.F[0].figs[0]);
            }
        }

        [Fact]
        public void Undo_and_Redo_walk_the_states_seen_after_an_undone_branch_and_after_rounds_of_undo_and_redo()
        {
            using (Form1 form = UI.Open())
            {
                UI.Get<NumericUpDown>(form, "angle_numUpDn").Value = 7;
                UI.F.Add(UI.Fig(10, 0, 20, 0, 20, 5));
                UI.F[0].selected = true;
                // seen[k] holds the state after k edits, starting with the untouched figure.
                var seen = new List<Point[]> { (Point[])UI.F[0].figs.Clone() };
                void Edits(int n) { for (int i = 0; i < n; i++) { UI.Click(form, "CW_btn"); seen.Add((Point[])UI.F[0].figs.Clone()); } }
                Edits(12);
                for (int i = 0; i < 6; i++) UI.Click(form, "Undo_btn");
                // Six undos leave state 6, so the undone states 7..12 are dropped from seen; the 9
                // edits that follow become states 7..15.
                seen.RemoveRange(7, 6);
                Edits(9);
                // Undoing from state 15 must pass through 14 down to 0, none of them from the
                // dropped branch.
                for (int i = seen.Count - 2; i >= 0; i--)
                {
                    UI.Click(form, "Undo_btn");
                    Assert.True(seen[i].SequenceEqual(UI.F[0].figs), "undo to state " + i);
                }
                // Two edits after undoing to state 0 are appended to seen, so seen.Last() is the
                // newest state.
                Edits(2);
                // Each round of two undos and two redos returns to the same state, and 11 rounds
                // must not drift.
                for (int i = 0; i < 11; i++)
                    foreach (string b in new[] { "Undo_btn", "Undo_btn", "Redo_btn", "Redo_btn" }) UI.Click(form, b);
                // One more Redo at the newest state must leave it unchanged.
                UI.Click(form, "Redo_btn");
                Assert.Equal(seen.Last(), UI.F[0].figs);
            }
        }

        [Fact]
        public void Break_apart_at_a_hovered_middle_point_keeps_it_in_both_parts()
        {
            using (Form1 form = UI.Open())
            {
                // An open path and, below, a closed square; each is split at a middle point.
                UI.F.Add(UI.Fig(10, 10, 30, 10, 30, 30, 10, 30, 10, 50));
                UI.F.Add(UI.Fig(60, 10, 80, 10, 80, 30, 60, 30, 60, 10));
                UI.Click(form, "work_pt_btn");
                UI.Mouse(form, "OnMouseMove", MouseButtons.None, 30, 30);
                UI.Click(form, "breakApartToolStripMenuItem");
                UI.Mouse(form, "OnMouseMove", MouseButtons.None, 80, 30);
                UI.Click(form, "breakApartToolStripMenuItem");
                // Each split keeps the hovered point, (30,30) or (80,30), as the end of the first
                // part and the start of the second.
                var parts = new[] { UI.Fig(10, 10, 30, 10, 30, 30), UI.Fig(30, 30, 10, 30, 10, 50), UI.Fig(60, 10, 80, 10, 80, 30), UI.Fig(80, 30, 60, 30, 60, 10) };
                Assert.Equal(parts.Select(f => f.figs), UI.F.Select(f => f.figs));
            }
        }

        [Fact]
        public void Cross_points_go_in_order_along_each_side_of_both_selected_figures()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(10, 10, 30, 10, 30, 30, 10, 30, 10, 10));
                // A wider, lower rectangle crossing the 20 by 20 square at x 10 and 30 on the
                // lines y 15 and y 25.
                UI.F.Add(UI.Fig(5, 15, 35, 15, 35, 25, 5, 25, 5, 15));
                UI.F.ForEach(f => f.selected = true);
                UI.Answering(() => UI.Click(form, "crossinf_figs_btn"), UI.Ok);
                // Each side gains the crossings in travel order; for example, the square's right
                // side gets (30,15) before (30,25).
                Assert.Equal(UI.Fig(10, 10, 30, 10, 30, 15, 30, 25, 30, 30, 10, 30, 10, 25, 10, 15, 10, 10).figs, UI.F[0].figs);
                Assert.Equal(UI.Fig(5, 15, 10, 15, 30, 15, 35, 15, 35, 25, 30, 25, 10, 25, 5, 25, 5, 15).figs, UI.F[1].figs);
            }
        }

        [Fact]
        public void Mill_order_counts_a_figure_clicked_twice_once_and_ends_after_the_last_figure()
        {
            using (Form1 form = UI.Open())
            {
                // Three lines at y 0, 10 and 20, each running from x 0 to 10, which are clicked at
                // x = 5.
                for (int y = 0; y <= 20; y += 10) UI.F.Add(UI.Fig(0, y, 10, y));
                var figs = UI.F.ToArray();
                UI.Click(form, "SeqMillBtn");
                UI.Answering(() =>
                {
                    // y 10 is clicked twice, then 0 and 20; each click is a full down, up and
                    // click sequence.
                    foreach (int y in new[] { 10, 10, 0, 20 })
                        foreach (string on in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                            UI.Mouse(form, on, MouseButtons.Left, 5, y);
                }, UI.Ok);
                // The new order lists each figure once, at its first click, and the dialog that
                // follows is answered with OK.
                Assert.Equal(new[] { figs[1], figs[0], figs[2] }, UI.F);
                UI.Click(form, "Undo_btn");
                // Undo restores the old order, compared through the point arrays.
                Assert.Equal(figs.Select(f => f.figs), UI.F.Select(f => f.figs));
            }
        }

        [Fact]
        public void Join_at_the_start_points_of_two_figures_after_an_empty_one_and_Undo_gives_both_back()
        {
            using (Form1 form = UI.Open())
            {
                // An empty figure comes first, so the two lines sit at indexes 1 and 2.
                UI.F.AddRange(new[] { new Form1.Figure(), UI.Fig(10, 10, 30, 10), UI.Fig(10, 20, 30, 20, 30, 30) });
                UI.Click(form, "work_pt_btn");
                UI.Click(form, "btn_pts_join");
                for (int k = 1; k <= 2; k++)
                {
                    UI.Mouse(form, "OnMouseMove", MouseButtons.None, 10, 10 * k);
                    // Refresh repaints the picture box at once, before the labels are read.
                    UI.Get<PictureBox>(form, "pictureBox1").Refresh();
                    // The hover label shows figure and point index, and the count label shows that
                    // figure's point count: 2 for the line, 3 for the path.
                    Assert.Equal(k + " / 0", UI.Get<Label>(form, "hoverFig_lbl").Text);
                    Assert.Equal(k + 1 + "", UI.Get<Label>(form, "pts_count_lbl").Text);
                    UI.Mouse(form, "OnMouseDown", MouseButtons.Left, 10, 10 * k);
                    UI.Mouse(form, "OnMouseUp", MouseButtons.Left, 10, 10 * k);
                }
                // The first figure is reversed so that its start (10,10) meets the second figure's
                // start, giving one path through both.
                Assert.Equal(UI.Fig(30, 10, 10, 10, 10, 20, 30, 20, 30, 30).figs, UI.F[1].figs);
                UI.Click(form, "Undo_btn");
                Assert.Equal(new[] { UI.Fig(10, 10, 30, 10).figs, UI.Fig(10, 20, 30, 20, 30, 30).figs }, UI.F.Skip(1).Select(f => f.figs));
            }
        }

        [Fact]
        public void Jump_selects_the_figure_picked_in_the_list_and_does_nothing_before_one_is_picked()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(100, 100, 120, 110));
                // No entry is picked in the list yet, so this click leaves the figure unselected.
                UI.Click(form, "jump_to_obj_btn");
                Assert.False(UI.F[0].selected);
                // After the repaint, the list has the figure at index 0 picked.
                UI.Get<PictureBox>(form, "pictureBox1").Refresh();
                Assert.Equal(0, UI.Get<ComboBox>(form, "obj_num_box").SelectedIndex);
                UI.Click(form, "jump_to_obj_btn");
                Assert.True(UI.F[0].selected);
            }
        }

        [Fact]
        public void Right_click_on_the_hovered_last_point_opens_the_menu_whose_Delete_drops_it_and_drawing_goes_on()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(10, 10, 30, 10, 30, 30, 10, 30));
                UI.Click(form, "work_pt_btn");
                // The pointer hovers over the last point (10,30) before the right click.
                UI.Mouse(form, "OnMouseMove", MouseButtons.None, 10, 30);
                UI.Mouse(form, "OnMouseDown", MouseButtons.Right, 10, 30);
                UI.Mouse(form, "OnMouseUp", MouseButtons.Right, 10, 30);
                var menu = UI.Get<ContextMenuStrip>(form, "Points_menu");
                Assert.True(menu.Visible);
                // The menu is closed, and its Delete item is clicked directly.
                menu.Close();
                UI.Click(form, "deleteToolStripMenuItem");
                Assert.Equal(UI.Fig(10, 10, 30, 10, 30, 30).figs, UI.F[0].figs);
                var box = UI.Get<PictureBox>(form, "pictureBox1");
                // Drawing the shortened figure to a bitmap must not throw; the count label then
                // shows its 3 points.
                using (var bmp = new Bitmap(box.Width, box.Height))
                    box.DrawToBitmap(bmp, new Rectangle(0, 0, box.Width, box.Height));
                Assert.Equal("3", UI.Get<Label>(form, "pts_count_lbl").Text);
            }
        }
    }
}
