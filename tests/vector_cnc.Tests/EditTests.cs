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
                UI.Get<NumericUpDown>(form, "angle_numUpDn").Value = 7;
                UI.F.Add(UI.Fig(10, 0, 20, 0, 20, 5));
                UI.F[0].selected = true;
                var before = new List<Point[]>();
                for (int i = 0; i < 25; i++)
                {
                    before.Add((Point[])UI.F[0].figs.Clone());
                    UI.Click(form, "CW_btn");
                }
                Point[] last = UI.F[0].figs;
                UI.Click(form, "Undo_btn");
                Assert.Equal(before[24], UI.F[0].figs);
                UI.Click(form, "Redo_btn");
                Assert.Equal(last, UI.F[0].figs);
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
                var seen = new List<Point[]> { (Point[])UI.F[0].figs.Clone() };
                void Edits(int n) { for (int i = 0; i < n; i++) { UI.Click(form, "CW_btn"); seen.Add((Point[])UI.F[0].figs.Clone()); } }
                Edits(12);
                for (int i = 0; i < 6; i++) UI.Click(form, "Undo_btn");
                seen.RemoveRange(7, 6);
                Edits(9);
                for (int i = seen.Count - 2; i >= 0; i--)
                {
                    UI.Click(form, "Undo_btn");
                    Assert.True(seen[i].SequenceEqual(UI.F[0].figs), "undo to state " + i);
                }
                Edits(2);
                for (int i = 0; i < 11; i++)
                    foreach (string b in new[] { "Undo_btn", "Undo_btn", "Redo_btn", "Redo_btn" }) UI.Click(form, b);
                UI.Click(form, "Redo_btn");
                Assert.Equal(seen.Last(), UI.F[0].figs);
            }
        }

        [Fact]
        public void Mill_order_counts_a_figure_clicked_twice_once_and_ends_after_the_last_figure()
        {
            using (Form1 form = UI.Open())
            {
                for (int y = 0; y <= 20; y += 10) UI.F.Add(UI.Fig(0, y, 10, y));
                var figs = UI.F.ToArray();
                UI.Click(form, "SeqMillBtn");
                UI.Answering(() =>
                {
                    foreach (int y in new[] { 10, 10, 0, 20 })
                        foreach (string on in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                            UI.Mouse(form, on, MouseButtons.Left, 5, y);
                }, UI.Ok);
                Assert.Equal(new[] { figs[1], figs[0], figs[2] }, UI.F);
            }
        }

        [Fact]
        public void Right_click_on_the_hovered_last_point_opens_the_menu_whose_Delete_drops_it_and_drawing_goes_on()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(UI.Fig(10, 10, 30, 10, 30, 30, 10, 30));
                UI.Click(form, "work_pt_btn");
                UI.Mouse(form, "OnMouseMove", MouseButtons.None, 10, 30);
                UI.Mouse(form, "OnMouseDown", MouseButtons.Right, 10, 30);
                UI.Mouse(form, "OnMouseUp", MouseButtons.Right, 10, 30);
                var menu = UI.Get<ContextMenuStrip>(form, "Points_menu");
                Assert.True(menu.Visible);
                menu.Close();
                UI.Click(form, "deleteToolStripMenuItem");
                Assert.Equal(UI.Fig(10, 10, 30, 10, 30, 30).figs, UI.F[0].figs);
                var box = UI.Get<PictureBox>(form, "pictureBox1");
                using (var bmp = new Bitmap(box.Width, box.Height))
                    box.DrawToBitmap(bmp, new Rectangle(0, 0, box.Width, box.Height));
                Assert.Equal("3", UI.Get<Label>(form, "pts_count_lbl").Text);
            }
        }
    }
}
