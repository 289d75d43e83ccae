/*
 * Tests the offset and pocket commands on figures given in millimetres and stored in thousandths.
 * Each result is checked by its bounding box or by where its points lie. Sel marks a figure
 * selected before it is added, and Offset answers the offset dialog with a side and a 4 mm tool.
 * UI.Answering fails a test when a click opens a dialog or message that has no answer listed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace vector_cnc.Tests
{
    public class ToolpathTests
    {
        /// <summary>
        /// Returns the same figure after marking it, so it can be added inline.
        /// </summary>
        static Form1.Figure Sel(Form1.Figure f) { f.selected = true; return f; }

        /// <summary>
        /// Bounding box in thousandths of a millimetre, from the smallest to the largest X and Y.
        /// </summary>
        static Rectangle Box(Form1.Figure f) => Rectangle.FromLTRB(
            f.figs.Min(p => p.X), f.figs.Min(p => p.Y), f.figs.Max(p => p.X), f.figs.Max(p => p.Y));

        /// <summary>Answers the offset dialog: the side's radio button and the tool diameter in mm.</summary>
        static Action<Form> Offset(string side) => dlg =>
        {
            // side is the radio button's Name, such as outside or center.
            UI.Find<RadioButton>(dlg, side).Checked = true;
            // A 4 mm tool gives a 2 mm radius, which is 2000 units of offset.
            UI.Fill("OK", ("FtoolD", "4"))(dlg);
        };

        [Fact]
        public void Offset_outside_a_closed_square_moves_it_out_by_the_tool_radius()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(Sel(UI.Fig(0, 0, 10, 0, 10, 10, 0, 10, 0, 0)));
                // Cancelling the dialog must add no figure.
                UI.Answering(() => UI.Click(form, "gen_ofs_btn"), UI.Cancel);
                Assert.Single(UI.F);
                UI.Answering(() => UI.Click(form, "gen_ofs_btn"), Offset("outside"));
                Assert.Equal(2, UI.F.Count);
                // The 10 mm square grows by the 2 mm radius on each side: from 0 - 2000 = -2000 to
                // 10000 + 2000 = 12000.
                Assert.Equal(Rectangle.FromLTRB(-2000, -2000, 12000, 12000), Box(UI.F[1]));
            }
        }

        [Fact]
        public void Offset_of_an_open_line_keeps_it_on_centre_line_and_rings_it_outside()
        {
            using (Form1 form = UI.Open())
            {
                UI.F.Add(Sel(UI.Fig(0, 0, 5, 2, 10, 0)));
                // On the centre line, the new figure keeps the open line's points unchanged.
                UI.Answering(() => UI.Click(form, "gen_ofs_btn"), Offset("center"));
                Assert.Equal(UI.F[0].figs, UI.F[1].figs);
                // Outside an open line, the result is a closed ring around it.
                UI.Answering(() => UI.Click(form, "gen_ofs_btn"), Offset("outside"));
                Point[] ring = UI.F[2].figs;
                Assert.Equal(ring[0], ring.Last());
                Rectangle b = Box(UI.F[2]);
                // The line spans 0 to 10 mm in X and 0 to 2 mm in Y, and the ring must reach more
                // than 1 mm past each side.
                Assert.True(b.Left < -1000 && b.Top < -1000 && b.Right > 11000 && b.Bottom > 3000, b.ToString());
            }
        }

        [Fact]
        public void Offset_without_a_selected_figure_is_refused()
        {
            using (Form1 form = UI.Open())
            {
                // The figure is not selected, so the command's message is answered with OK and
                // nothing is added.
                UI.F.Add(UI.Fig(0, 0, 10, 0, 10, 10, 0, 0));
                UI.Answering(() => UI.Click(form, "gen_ofs_btn"), UI.Ok);
                Assert.Single(UI.F);
            }
        }

        [Fact]
        public void Pocket_with_a_tenth_mm_tool_adds_rings_inside_the_figure()
        {
            using (Form1 form = UI.Open())
            {
                // A 1 mm square with a 0.1 mm tool.
                Form1.Figure sq = Sel(UI.Fig(0, 0, 1, 0, 1, 1, 0, 1, 0, 0));
                sq.tooldiameter = 0.1;
                UI.F.Add(sq);
                // No message is answered: a refusal fails the test.
                UI.Answering(() => UI.Click(form, "Pocket_islbtn"));
                // More than one ring must be added.
                Assert.True(UI.F.Count > 2);
                // The first ring sits one tool radius (0.05 mm, or 50 units) inside each edge, so
                // it spans 50 to 950.
                Assert.Equal(Rectangle.FromLTRB(50, 50, 950, 950), Box(UI.F[1]));
            }
        }

        [Fact]
        public void Pocket_around_a_centred_island_stops_at_the_ring_around_it()
        {
            using (Form1 form = UI.Open())
            {
                // A 20 mm square spanning Y 20 to 40 with a 1 mm tool. The unselected 4 mm island
                // sits at X 8 to 12, Y 28 to 32.
                Form1.Figure sq = Sel(UI.Fig(0, 20, 20, 20, 20, 40, 0, 40, 0, 20));
                sq.tooldiameter = 1;
                UI.F.Add(sq);
                UI.F.Add(UI.Fig(8, 28, 12, 28, 12, 32, 8, 32, 8, 28));
                UI.Answering(() => UI.Click(form, "Pocket_islbtn"));
                // The two input figures plus 15 rings.
                Assert.Equal(17, UI.F.Count);
                Rectangle island = Rectangle.FromLTRB(8000, 28000, 12000, 32000);
                // No ring point may lie on or inside the island's rectangle.
                Assert.DoesNotContain(UI.F.Skip(2).SelectMany(f => f.figs), p =>
                    p.X >= island.Left && p.X <= island.Right && p.Y >= island.Top && p.Y <= island.Bottom);
            }
        }

        [Fact]
        public void Pocket_refuses_an_open_figure()
        {
            using (Form1 form = UI.Open())
            {
                // The three points do not return to the first, so the figure is open.
                UI.F.Add(Sel(UI.Fig(0, 0, 10, 0, 10, 10)));
                UI.Answering(() => UI.Click(form, "Pocket_islbtn"), UI.Ok);
                // Only the original figure remains after the refusal message.
                Assert.Single(UI.F);
            }
        }
    }
}
