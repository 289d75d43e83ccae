/*
 * Event handlers for a Windows Forms CNC drawing editor. They all work on the shared figure list
 * F, the hover state (hoverFigure, hover_point, hover_point1) and pictureBox1. Tool-parameter
 * commands copy a dialog value onto the selected or hovered figures. File open reads a binary .pcd
 * drawing into F. Context-menu commands edit points and segments of the hovered figure, and window
 * commands fit the view, undo, redo, delete, select, flip and cut. Most edits call
 * SaveStateForUndo before changing F, so the undo stack holds the earlier state, and then
 * invalidate pictureBox1 so the drawing is repainted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        #region ToolD

        /// <summary>
        /// Passes 0 so the tool diameter is applied to every selected figure rather than only the
        /// hovered one.
        /// </summary>
        private void tooldbtn_Click(object sender, EventArgs e)
        {
            tooldiameter_menu(0);
        }

        /// <summary>
        /// A menu value of 0 targets all selected figures; any other value targets only the figure
        /// that is the same as hoverFigure. The dialog opens with the current diameter only when
        /// there is exactly one target. On OK the value is written to every target.
        /// </summary>
        private void tooldiameter_menu(int menu)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no objects", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                List<int> sel = new List<int>();
                double tooldiameter;
                // Target indices are collected first so that both sources of targets share the
                // single dialog-and-apply path below.
                if (menu == 0)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i].selected)
                            sel.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i] == hoverFigure)
                        {
                            sel.Add(i);
                            // Only the first match is taken. When hoverFigure is null no figure
                            // matches, sel stays empty and the "not selected" warning is shown.
                            break;
                        }
                    }
                }
                if (sel.Count == 0)
                {
                    MessageBox.Show("There are not selected objects", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // With several targets the dialog receives -1 instead of any one figure's
                    // value, because their diameters may differ.
                    tooldiameter = -1;
                    if (sel.Count == 1)
                    {
                        tooldiameter = F[sel[0]].tooldiameter;
                    }
                    using (toolDform frm = new toolDform(tooldiameter))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            // The snapshot is taken only after OK, so cancelling the dialog leaves
                            // the undo stack unchanged.
                            SaveStateForUndo();
                            tooldiameter = frm.Ftooldiameter;
                            int i = 0;
                            // The do-while is entered only when sel holds at least one index, so
                            // the first iteration always has a target.
                            do
                            {
                                F[sel[i]].tooldiameter = tooldiameter;
                                i++;
                            }
                            while (i < sel.Count);
                            // The label shows the value just applied with three decimals, e.g.
                            // 3.175 becomes "3.175".
                            toolD_lbl.Text = tooldiameter.ToString("0.000");
                        }
                    }
                    // The repaint is requested whether or not the dialog was confirmed.
                    pictureBox1.Invalidate();
                }
            }
        }
        #endregion ToolD

        #region ToolPass
        /// <summary>
        /// Passes 0 so the depth per pass is applied to the selected figures.
        /// </summary>
        private void toolpassbtn_Click(object sender, EventArgs e)
        {
            depth_pass_btn(0);
        }

        /// <summary>
        /// Same selection and apply pattern as the tool-diameter command, but for depth_pass
        /// through passform. Unlike that command, it requests no repaint afterwards.
        /// </summary>
        private void depth_pass_btn(int menu)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no objects", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                List<int> sel = new List<int>();
                double du;
                if (menu == 0)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i].selected)
                            sel.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i] == hoverFigure)
                        {
                            sel.Add(i);
                            break;
                        }
                    }
                }
                if (sel.Count == 0)
                {
                    MessageBox.Show("There are not selected objects", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // -1 is passed when several figures are targeted, since they may hold
                    // different depths per pass.
                    du = -1;
                    if (sel.Count == 1)
                    {
                        du = F[sel[0]].depth_pass;
                    }
                    using (passform frm = new passform(du))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            // The undo snapshot is taken only after OK and before any figure is
                            // changed.
                            SaveStateForUndo();
                            du = frm.Fdepth_pass;
                            int i = 0;
                            do
                            {
                                F[sel[i]].depth_pass = du;
                                i++;
                            }
                            while (i < sel.Count);
                            // The label shows the applied depth per pass with three decimals.
                            toolP_lbl.Text = du.ToString("0.000");
                        }
                    }
                }
            }
        }
        #endregion ToolPass

        #region toolfeed
        /// <summary>
        /// Passes 0 so the feed rate is applied to the selected figures.
        /// </summary>
        private void toolfbtn_Click(object sender, EventArgs e)
        {
            feed_menu(0);
        }

        /// <summary>
        /// Same pattern again for tool_feed through feedform. Menu 0 targets the selected figures
        /// and any other value targets the hovered one. It also ends without a repaint.
        /// </summary>
        private void feed_menu(int menu)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no objects", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                List<int> sel = new List<int>();
                double du;
                if (menu == 0)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i].selected)
                            sel.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i] == hoverFigure)
                        {
                            sel.Add(i);
                            break;
                        }
                    }
                }
                if (sel.Count == 0)
                {
                    MessageBox.Show("There are not selected objects", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // A single target pre-fills the dialog with its feed; several targets pass -1.
                    du = -1;
                    if (sel.Count == 1)
                    {
                        du = F[sel[0]].tool_feed;
                    }
                    using (feedform frm = new feedform(du))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            // The snapshot comes after OK so a cancelled dialog creates no undo
                            // entry.
                            SaveStateForUndo();
                            du = frm.Ftool_feed;
                            int i = 0;
                            do
                            {
                                F[sel[i]].tool_feed = du;
                                i++;
                            }
                            while (i < sel.Count);
                            toolF_lbl.Text = du.ToString("0.000");
                        }
                    }
                }
            }
        }
        #endregion toolfeed


        /// <summary>
        /// Fills the single selected figure through FillFigureWithOffsetsAvoidingObstacles, after
        /// checking that it is closed, has at least three points and has a usable tool diameter.
        /// </summary>
        private void Pocket_islbtn_Click(object sender, EventArgs e)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no figures", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Tek figür seçili mi kontrol
            var selectedFigures = F.Where(f => f.selected).ToList();
            // Any count other than one is rejected, zero included, even though the text speaks of
            // more than one.
            if (selectedFigures.Count != 1)
            {
                MessageBox.Show($"More than 1 object selected! (count: {selectedFigures.Count})",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var shape = F.FirstOrDefault(f => f.selected);
            if (shape == null)
            {
                MessageBox.Show("Select a figure first.");
                return;
            }

            // FindIndex and FirstOrDefault use the same predicate, so fig and shape are the same
            // figure and idx is its position in F.
            int idx = F.FindIndex(f => f.selected);
            var fig = F[idx];

            // Figures with fewer than three points are rejected. A closed contour needs at least
            // two distinct points plus a repeat of the first.
            if (fig.figs.Length < 3)
            {
                MessageBox.Show("Object must contain more than 3 points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var first = new Point(fig.figs[0].X, fig.figs[0].Y);
            var last = new Point(fig.figs[fig.figs.Length - 1].X, fig.figs[fig.figs.Length - 1].Y);
            // The contour counts as closed only when the last stored point equals the first
            // exactly in integer coordinates; a near miss of one unit is rejected.
            if (first.X != last.X || first.Y != last.Y)
            {
                MessageBox.Show("Object must be closed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A diameter of exactly 0.1 is allowed, as the message says.
            if (fig.tooldiameter < 0.1)
            {
                MessageBox.Show("Tool diameter must be >=0.1mm", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Değişiklik öncesi state kaydet
            SaveStateForUndo();

            // Figure ile diğer nesneler arasında temas engelleme
            FillFigureWithOffsetsAvoidingObstacles(shape, fig.tooldiameter * 1000.0, idx);

            // The repaint shows whatever the fill added to F.
            pictureBox1.Invalidate();
        }

        #region File
        /// <summary>
        /// Passes 0 so the opened file replaces the current drawing.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            file_open_btn(0);
        }

        /// <summary>
        /// An apend value of 0 clears the current figures once a file has been chosen, so cancelling
        /// the dialog leaves the drawing and its file name as they were; any other value appends to
        /// the existing figures.
        /// </summary>
        private void file_open_btn(int apend)
        {
            // Only .pcd files are offered by the dialog filter.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "PRO CNC|*.pcd";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // F is cleared only after a file was picked, so the drawing survives a cancelled
                // dialog.
                if (dlg.FileName != null)
                {
                    if (apend == 0)
                    {
                        F.Clear();
                    }
                    fName = dlg.FileName;
                    // The file is opened for reading only. The reader is created outside the try,
                    // so an error while opening is not reported as a corrupted file.
                    BinaryReader reader = new BinaryReader(File.Open(fName, FileMode.Open, FileAccess.Read));
                    // Any exception while reading records shows "File corrupted". Figures read
                    // before the failure stay in F because each one is added as soon as it is
                    // complete.
                    try
                    {
                        // header
                        reader.ReadInt32();
                        reader.ReadInt32();
                        reader.ReadInt32();
                        // The three values before this are skipped; only the fourth header
                        // integer, the figure count, is used.
                        int count = reader.ReadInt32();
                        int n = 0;
                        // A file whose header count is zero holds no figure to read.
                        if (count > 0)
                        do
                        {
                            // Each record is a bool, a double diameter, a double feed, an int
                            // compensation, a double depth, a double depth per pass, an int figure
                            // type and an int point count. Then come all X doubles, all Y doubles
                            // and seven doubles for radius, angles, centre and size.
                            Figure fig = new Figure();
                            fig.selected = reader.ReadBoolean();
                            // The stored selection flag is read only to advance the stream; loaded
                            // figures start unselected.
                            fig.selected = false;
                            fig.tooldiameter = (float)reader.ReadDouble();
                            fig.tool_feed = (float)reader.ReadDouble();
                            fig.tool_d_compensate = reader.ReadInt32();
                            fig.depth = (float)reader.ReadDouble();
                            fig.depth_pass = (float)reader.ReadDouble();
                            fig.figure = reader.ReadInt32();
                            int pointCount = reader.ReadInt32();
                            fig.figs = new Point[pointCount];
                            int s = 0;
                            do
                            {
                                // Coordinates are stored as integers in thousandths of a file
                                // unit, rounded to the nearest, so a saved point reopens as it was.
                                fig.figs[s].X = (int)Math.Round(reader.ReadDouble() * 1000.0);
                                s++;
                            }
                            while (s < pointCount);
                            // All X values of a figure come before all Y values, so the index
                            // restarts for the Y pass.
                            s = 0;
                            do
                            {
                                fig.figs[s].Y = (int)Math.Round(reader.ReadDouble() * 1000.0);
                                s++;
                            }
                            while (s < pointCount);
                            fig.radius = (float)reader.ReadDouble();
                            fig.start_angle = (float)reader.ReadDouble();
                            fig.end_angle = (float)reader.ReadDouble();
                            fig.x_centre = (float)reader.ReadDouble();
                            fig.y_centre = (float)reader.ReadDouble();
                            fig.x_size = (float)reader.ReadDouble();
                            fig.y_size = (float)reader.ReadDouble();
                            // The figure is added only after its last field has been read, so a
                            // failure mid-record adds none of it.
                            F.Add(fig);
                            n++;
                        }
                        while (n < count);
                    }
                    catch
                    {
                        print_message("File corrupted");
                    }
                    // Closing the reader also closes the file stream it wraps, releasing the file
                    // after a read error too.
                    reader.Close();
                    pictureBox1.Invalidate();
                }
            }
            // The title is updated even when the dialog is cancelled, in which case it shows the
            // file name kept from before.
            this.Text = title + " -> " + fName;
        }

        /// <summary>
        /// Shows a modal warning box titled "Important Note" with OK as the default button.
        /// </summary>
        private void print_message(string msg)
        {
            MessageBox.Show(msg, "Important Note", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }
        #endregion File

        /// <summary>
        /// Toggles whether tool paths are shown, swaps the button icon to match and requests a
        /// repaint.
        /// </summary>
        private void show_toolpthbtn_Click(object sender, EventArgs e)
        {
            if (showtoolpath)
            {
                showtoolpath = false;
                show_toolpthbtn.BackgroundImage = Properties.Resources.notoolpath;
            }
            else
            {
                showtoolpath = true;
                show_toolpthbtn.BackgroundImage = Properties.Resources.toolpath;
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Builds offset paths around the single selected figure and adds each non-empty path to F
        /// as a new figure, keeping the source figure.
        /// </summary>
        private void gen_ofs_btn_Click(object sender, EventArgs e)
        {
            List<List<Point>> paths = new List<List<Point>>();
            List<Figure> newFigures = new List<Figure>();
            if (F.Count == 0)
            {
                MessageBox.Show("No objects on board");
                return;
            }

            var selectedFigures = F.Where(f => f.selected).ToList();
            // As in the pocket command, zero selected figures also fail this check.
            if (selectedFigures.Count != 1)
            {
                MessageBox.Show($"More than 1 object selected! (count: {selectedFigures.Count})",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int idx = F.FindIndex(f => f.selected);
            var shape = F.FirstOrDefault(f => f.selected);
            if (shape == null)
            {
                MessageBox.Show("Select a figure first.");
                return;
            }

            // The dialog supplies the tool diameter in mm and a flag, which is passed unchanged to
            // generate_ofset_path.
            using (Tool_D_comp_From frm = new Tool_D_comp_From(4))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    double toolD = frm.FtoolD;
                    // The dialog value is in mm and coordinates in 1e-3 mm, so a 4 mm entry is
                    // passed as 4000.
                    paths = generate_ofset_path(F[idx], toolD * 1000.0, frm.flag);
                    foreach (var path in paths)
                    {
                        if (path.Count > 0)
                        {
                            // New figures copy the source's type, tool settings and arc fields.
                            // x_centre, y_centre, x_size and y_size are not copied and keep their
                            // defaults.
                            newFigures.Add(new Figure
                            {
                                selected = false,
                                figs = path.ToArray(),
                                figure = F[idx].figure,
                                tooldiameter = F[idx].tooldiameter,
                                tool_feed = F[idx].tool_feed,
                                tool_d_compensate = F[idx].tool_d_compensate,
                                depth = F[idx].depth,
                                depth_pass = F[idx].depth_pass,
                                radius = F[idx].radius,
                                start_angle = F[idx].start_angle,
                                end_angle = F[idx].end_angle
                            });
                        }
                    }
                    // The undo snapshot is taken only when at least one path was added, so an
                    // offset that yields nothing leaves no undo entry.
                    if (newFigures.Count > 0)
                    {
                        SaveStateForUndo();
                        F.AddRange(newFigures);
                    }
                }
            }
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Delegates entirely to ConnectAllCloseFigures.
        /// </summary>
        private void JoinObj_Distance_Click(object sender, EventArgs e)
        {
            ConnectAllCloseFigures();
        }

        #region Context menu
        private void putPivotAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PivotA_strip_menu();
        }

        /// <summary>
        /// Sets the first pivot to the hovered point, converting stored integers to world units,
        /// e.g. (12500, -3000) becomes (12.5, -3.0). Figures are not changed, so no undo state is
        /// saved.
        /// </summary>
        private void PivotA_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Point p = hoverFigure.figs[hover_point];
            pivotWorld = new PointF((float)(p.X / 1000.0), (float)(p.Y / 1000.0));
            pictureBox1.Invalidate();
        }

        private void putPivotBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PivotB_strip_menu();
        }

        /// <summary>
        /// Same conversion as the first pivot, stored in pivotGoWorld instead.
        /// </summary>
        private void PivotB_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Point p = hoverFigure.figs[hover_point];
            pivotGoWorld = new PointF((float)(p.X / 1000.0), (float)(p.Y / 1000.0));
            pictureBox1.Invalidate();
        }

        private void breakApartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            breakapart_strip_menu();
        }

        /// <summary>
        /// Breaks the hovered figure at the hovered point. At an end point the point is simply
        /// dropped; at an inner point the figure is split in two.
        /// </summary>
        private void breakapart_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Figures with two points or fewer are left alone without a message.
            if (hoverFigure.figs.Length <= 2) return;

            SaveStateForUndo();
            // At the first point, breaking just removes that point and keeps a single figure.
            if (hover_point == 0)
            {
                hoverFigure.figs = hoverFigure.figs.Skip(1).ToArray();
                pictureBox1.Invalidate();
            }
            else if (hover_point == hoverFigure.figs.Length - 1)
            {
                hoverFigure.figs = hoverFigure.figs.Take(hover_point).ToArray();
                // At the last point the array shrinks by one, so hover_point is moved back to stay
                // a valid index.
                hover_point--;
                pictureBox1.Invalidate();
            }
            else
            {
                Point[] pts = hoverFigure.figs;
                // Both parts copy every shown property of the original except selection and
                // points, so they leave unselected.
                Figure part1 = new Figure
                {
                    tooldiameter = hoverFigure.tooldiameter,
                    tool_feed = hoverFigure.tool_feed,
                    tool_d_compensate = hoverFigure.tool_d_compensate,
                    depth = hoverFigure.depth,
                    depth_pass = hoverFigure.depth_pass,
                    x_centre = hoverFigure.x_centre,
                    y_centre = hoverFigure.y_centre,
                    x_size = hoverFigure.x_size,
                    y_size = hoverFigure.y_size,
                    figure = hoverFigure.figure,
                    radius = hoverFigure.radius,
                    start_angle = hoverFigure.start_angle,
                    end_angle = hoverFigure.end_angle
                };
                Figure part2 = new Figure
                {
                    tooldiameter = hoverFigure.tooldiameter,
                    tool_feed = hoverFigure.tool_feed,
                    tool_d_compensate = hoverFigure.tool_d_compensate,
                    depth = hoverFigure.depth,
                    depth_pass = hoverFigure.depth_pass,
                    x_centre = hoverFigure.x_centre,
                    y_centre = hoverFigure.y_centre,
                    x_size = hoverFigure.x_size,
                    y_size = hoverFigure.y_size,
                    figure = hoverFigure.figure,
                    radius = hoverFigure.radius,
                    start_angle = hoverFigure.start_angle,
                    end_angle = hoverFigure.end_angle
                };
                // The break point is kept in both parts. For 5 points broken at index 2,
                // part1 holds points 0–2 and part2 holds points 2–4.
                part1.figs = pts.Take(hover_point + 1).ToArray();
                part2.figs = pts.Skip(hover_point).ToArray();
                if (part1.figs.Length == 1)
                    part1.figs = new Point[] { part1.figs[0], part1.figs[0] };
                if (part2.figs.Length == 1)
                    part2.figs = new Point[] { part2.figs[0], part2.figs[0] };
                // The original is removed and both parts are appended at the end of F, so the
                // figure's place in the list order changes.
                F.Remove(hoverFigure);
                F.Add(part1);
                F.Add(part2);
                pictureBox1.Invalidate();
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            delpoint_strip_menu();
        }

        /// <summary>
        /// Removes the hovered point from the hovered figure. Figures of two points or fewer are
        /// left unchanged, so a figure never drops below two points this way.
        /// </summary>
        private void delpoint_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (hoverFigure.figs.Length <= 2) return;

            SaveStateForUndo();
            List<Point> pts = hoverFigure.figs.ToList();
            // The index is checked against the point count; if it is out of range nothing is
            // removed, though an undo snapshot was already saved.
            if (hover_point < pts.Count)
            {
                pts.RemoveAt(hover_point);
                hoverFigure.figs = pts.ToArray();
            }
            pictureBox1.Invalidate();
        }

        private void positionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pointpos_strip_menu();
        }

        /// <summary>
        /// Opens pos_form pre-filled with the hovered point's raw integer coordinates. On OK it
        /// writes the new values into the existing point array.
        /// </summary>
        private void pointpos_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            using (pos_form frm = new pos_form(hoverFigure.figs[hover_point].X, hoverFigure.figs[hover_point].Y))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    SaveStateForUndo();
                    // The dialog values go straight into the integer coordinate space with no
                    // scaling by 1000, unlike the pivot and file paths.
                    hoverFigure.figs[hover_point].X = frm.pform_x;
                    hoverFigure.figs[hover_point].Y = frm.pform_y;
                    pictureBox1.Invalidate();
                }
            }
        }

        private void deleteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            del_segment_strip_menu();
        }

        /// <summary>
        /// Deletes the segment between hover_point and hover_point1. Touching an end of the figure
        /// drops that end point; otherwise the figure splits into two without that segment.
        /// </summary>
        private void del_segment_strip_menu()
        {
            if (hoverFigure == null)
            {
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Two-point figures are refused here because removing their only segment would leave
            // no figure; the message says so.
            if (hoverFigure.figs.Length <= 2)
            {
                MessageBox.Show("This is an object not segment", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            SaveStateForUndo();
            int lastIndex = hoverFigure.figs.Length - 1;
            // If either end of the segment is the first point, only the first point is removed,
            // which removes the first segment.
            if (hover_point == 0 || hover_point1 == 0)
            {
                hoverFigure.figs = hoverFigure.figs.Skip(1).ToArray();
                pictureBox1.Invalidate();
            }
            else if (hover_point == lastIndex || hover_point1 == lastIndex)
            {
                hoverFigure.figs = hoverFigure.figs.Take(lastIndex).ToArray();
                pictureBox1.Invalidate();
            }
            else
            {
                Point[] pts = hoverFigure.figs;
                Figure part1 = new Figure
                {
                    tooldiameter = hoverFigure.tooldiameter,
                    tool_feed = hoverFigure.tool_feed,
                    tool_d_compensate = hoverFigure.tool_d_compensate,
                    depth = hoverFigure.depth,
                    depth_pass = hoverFigure.depth_pass,
                    x_centre = hoverFigure.x_centre,
                    y_centre = hoverFigure.y_centre,
                    x_size = hoverFigure.x_size,
                    y_size = hoverFigure.y_size,
                    figure = hoverFigure.figure,
                    radius = hoverFigure.radius,
                    start_angle = hoverFigure.start_angle,
                    end_angle = hoverFigure.end_angle
                };
                Figure part2 = new Figure
                {
                    tooldiameter = hoverFigure.tooldiameter,
                    tool_feed = hoverFigure.tool_feed,
                    tool_d_compensate = hoverFigure.tool_d_compensate,
                    depth = hoverFigure.depth,
                    depth_pass = hoverFigure.depth_pass,
                    x_centre = hoverFigure.x_centre,
                    y_centre = hoverFigure.y_centre,
                    x_size = hoverFigure.x_size,
                    y_size = hoverFigure.y_size,
                    figure = hoverFigure.figure,
                    radius = hoverFigure.radius,
                    start_angle = hoverFigure.start_angle,
                    end_angle = hoverFigure.end_angle
                };
                // The split comes right after the lower of the two indices. For 6 points and
                // segment 2–3, splitAt is 3: part1 holds points 0–2 and part2 holds points 3–5, so
                // the segment between 2 and 3 is gone.
                int splitAt = (hover_point < hover_point1 ? hover_point : hover_point1) + 1;
                part1.figs = pts.Take(splitAt).ToArray();
                part2.figs = pts.Skip(splitAt).ToArray();
                // A part with one point is padded to two copies of that point, so each figure
                // keeps at least two points.
                if (part1.figs.Length == 1)
                    part1.figs = new Point[] { part1.figs[0], part1.figs[0] };
                if (part2.figs.Length == 1)
                    part2.figs = new Point[] { part2.figs[0], part2.figs[0] };
                F.Remove(hoverFigure);
                F.Add(part1);
                F.Add(part2);
                pictureBox1.Invalidate();
            }
        }
        #endregion Context menu

        #region Window
        /// <summary>
        /// Toggles between free mode and join-selection mode. In any other mode the click is
        /// ignored, so it cannot interrupt another operation. The icon shows the current mode.
        /// </summary>
        private void btn_select_join_Click(object sender, EventArgs e)
        {
            if (status_var != status_free && status_var != status_select_join_obj) return;
            if (status_var != status_select_join_obj)
            {
                status_var = status_select_join_obj;
                btn_select_join.BackgroundImage = Properties.Resources.j2;
            }
            else
            {
                status_var = status_free;
                btn_select_join.BackgroundImage = Properties.Resources.j1;
            }
        }

        /// <summary>
        /// Sets scale and offset so that every point of every figure fits in the picture box with a
        /// margin of 10 world units in total.
        /// </summary>
        private void Fit_obj_btn_Click(object sender, EventArgs e)
        {
            if (F == null || F.Count == 0) return;

            // Bounds hesapla
            double minx = double.MaxValue, miny = double.MaxValue;
            double maxx = double.MinValue, maxy = double.MinValue;

            foreach (var fig in F)
            {
                if (fig.figs == null || fig.figs.Length == 0) continue;
                foreach (var p in fig.figs)
                {
                    double x = p.X / 1000.0;
                    double y = p.Y / 1000.0;
                    if (x < minx) minx = x;
                    if (y < miny) miny = y;
                    if (x > maxx) maxx = x;
                    if (y > maxy) maxy = y;
                }
            }

            // minx stays at its start value only when no figure had points, so there is nothing to
            // fit.
            if (minx == double.MaxValue) return; // no points

            // The margin also keeps w and h above zero, so a drawing of one point or a straight
            // line does not divide by zero.
            double w = maxx - minx;
            double h = maxy - miny;
            double margin = 10;
            w += margin;
            h += margin;

            double renderedW = pictureBox1.ClientSize.Width;
            double renderedH = pictureBox1.ClientSize.Height;

            double scaleX = renderedW / w;
            double scaleY = renderedH / h;
            // The smaller ratio wins so that both axes fit. For a 90 by 40 drawing in a 500 by 400
            // box, w=100 and h=50 give 5 and 8, so the scale is 5.
            scale = (float)Math.Min(scaleX, scaleY);

            // Shifts the minimum corner to half the margin on screen; in the example above, with
            // minx=miny=0, the offset is (25, 25).
            offset = new PointF((float)(-minx * scale + margin * 0.5 * scale),
                                (float)(-miny * scale + margin * 0.5 * scale));

            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The current list goes to the redo stack before F is replaced by the newest undo
        /// snapshot, so Redo can return to it.
        /// </summary>
        private void Undo_btn_Click(object sender, EventArgs e)
        {
            if (undoStack.Count == 0) return;
            // Save current state to redo
            PushRedoState(F);
            F = undoStack.Pop();
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Mirror of Undo: a clone of the current list goes back on the undo stack before F takes
        /// the redo state.
        /// </summary>
        private void Redo_btn_Click(object sender, EventArgs e)
        {
            if (redoStack.Count == 0) return;
            var state = redoStack.Pop();
            // push current onto undo
            undoStack.Push(CloneFigures(F));
            F = state;
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Deleting is allowed only in free mode, so a deletion cannot happen during another mode
        /// such as join selection.
        /// </summary>
        private void DEL_btn_Click(object sender, EventArgs e)
        {
            if (this.status_var != status_free) return;
            delete_selected();
        }

        /// <summary>
        /// The snapshot is saved even when nothing is selected, leaving an undo entry that changes
        /// nothing.
        /// </summary>
        private void delete_selected()
        {
            SaveStateForUndo();
            F.RemoveAll(fig => fig.selected);
            pictureBox1.Invalidate();
        }

        private void Sel_btn_Click(object sender, EventArgs e)
        {
            SelectAllFigures(true);
        }

        private void Unsel_btn_Click(object sender, EventArgs e)
        {
            SelectAllFigures(false);
        }

        /// <summary>
        /// hoverFigure is cleared so context-menu commands report no hover object instead of
        /// editing a figure that is no longer in F.
        /// </summary>
        private void delall_btn_Click(object sender, EventArgs e)
        {
            if (F == null) return;
            SaveStateForUndo();
            F.Clear();
            hoverFigure = null;
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Passes 0 to EditSelectedFigures.
        /// </summary>
        private void sizepos_btn_Click(object sender, EventArgs e)
        {
            EditSelectedFigures(0);
        }

        /// <summary>
        /// 1 mirrors Y coordinates; flip_x_y does not repaint, so the handler does it.
        /// </summary>
        private void flip_V_btn_Click(object sender, EventArgs e)
        {
            flip_x_y(1, 0);
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// 0 mirrors X coordinates about the centre of the selection.
        /// </summary>
        private void flip_H_btn_Click(object sender, EventArgs e)
        {
            flip_x_y(0, 0);
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Mirrors the target figures about the centre of their combined bounding box. menu 0
        /// targets the selected figures and any other value targets hoverFigure. x_or_y 0 mirrors X
        /// and any other value mirrors Y.
        /// </summary>
        private void flip_x_y(int x_or_y, int menu)
        {
            List<Figure> sel = new List<Figure>();
            if (F == null || F.Count == 0)
            {
                MessageBox.Show("There are not objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Determine which figures we will flip
            if (menu == 0)
            {
                sel = F.Where(f => f.selected).ToList();
            }
            else
            {
                sel.Add(hoverFigure);
            }

            if (sel.Count == 0)
            {
                MessageBox.Show("There are not selected objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Save undo state BEFORE applying flips
            SaveStateForUndo();

            // Compute overall bounds (world coordinates are stored in figs as ints scaled by 1000)
            double minX = double.MaxValue, minY = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue;

            foreach (var fig in sel)
            {
                if (fig.figs == null) continue;
                foreach (var p in fig.figs)
                {
                    double x = p.X;
                    double y = p.Y;
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
            }

            // Center of bounding box (in same int coordinate space)
            double centerX = (maxX + minX) / 2.0;
            double centerY = (maxY + minY) / 2.0;

            // Apply flip for the selected figures
            foreach (var fig in sel)
            {
                if (fig.figs == null || fig.figs.Length == 0) continue;

                // Mirror around bounding-box center to preserve relative positions
                if (x_or_y == 0)
                {
                    // horizontal flip (mirror across vertical center line)
                    for (int i = 0; i < fig.figs.Length; i++)
                    {
                        fig.figs[i].X = (int)(2.0 * centerX - fig.figs[i].X);
                    }
                }
                else
                {
                    // vertical flip (mirror across horizontal center line)
                    for (int i = 0; i < fig.figs.Length; i++)
                    {
                        fig.figs[i].Y = (int)(2.0 * centerY - fig.figs[i].Y);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to CloseOpenContourExtended.
        /// </summary>
        private void close_obj_btn_Click(object sender, EventArgs e)
        {
            CloseOpenContourExtended();
        }

        /// <summary>
        /// Passes 0 to CopySelectedFigures; Cut passes 1 for the same copy.
        /// </summary>
        private void copy_btn_Click_1(object sender, EventArgs e)
        {
            CopySelectedFigures(0);
        }

        private void paste_btn_Click_1(object sender, EventArgs e)
        {
            PasteClipboardFigures();
        }

        /// <summary>
        /// Copies first so the clipboard holds the figures, then saves undo state before removing
        /// all selected figures from F.
        /// </summary>
        private void cut_btn_Click(object sender, EventArgs e)
        {
            CopySelectedFigures(1);
            SaveStateForUndo();
            F.RemoveAll(fig => fig.selected);
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Passes 0 to select_drills_nodrills.
        /// </summary>
        private void sel_drill_btn_Click(object sender, EventArgs e)
        {
            select_drills_nodrills(0);
        }

        #endregion Window
    }
}
