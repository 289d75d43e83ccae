/*
 * Edits, selects and converts the figures held in the shared list F, whose points are integer
 * coordinates in thousandths of a millimetre (dividing by 1000 gives mm). Selection helpers mark
 * drills (a figure whose only two points are equal) or profiles. Edit commands resize selected
 * figures about their bounding-box centre, rotate points about a pivot or reverse point order,
 * each taking an undo snapshot before it changes anything. DXF export writes two-point figures as
 * LINE entities and the rest as POLYLINE/VERTEX runs. G-code import collects the XY points cut
 * below Z 0 into one figure per depth, and check_equal_objects then merges repeated passes over
 * the same outline. G-code export writes contours through write_file_contour, which ramps down
 * along the path from GenerateSpiralPath, and writes drills as a straight plunge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// select figures which has 2 points  (drills) or not (profiles)
        /// </summary>
        /// <param name="what"></param> what=0 drills 1- nodrills 
        void select_drills_nodrills(int what)
        {
            // The loop below only ever sets selected to true and never clears it, so the result
            // depends on the SelectAllFigures(false) call made before it. Any what other than 0
            // takes the no-drills branch. Nothing here repaints the picture box.
            if (F == null || F.Count == 0)
            {
                MessageBox.Show("There are not objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            SelectAllFigures(false); // in no selected status
            foreach (Figure fig in F)

            {

                if (what == 0)
                {            // drills
                    // Only an exact pair [p, p] counts as a drill here; a one-point figure is left
                    // unselected by this branch and is picked by the other one.
                    if (fig.figs.Length == 2)
                    {
                        if (fig.figs[0] == fig.figs[1])
                            fig.selected = true;
                    }
                }
                else
                {
                    /////// no drills 
                    if (fig.figs.Length != 2)
                    {
                        // Any count other than two, including one point or an empty array, is a
                        // profile; continue skips the pair comparison below, which needs two
                        // points.
                        fig.selected = true;
                        continue;
                    }
                    if (fig.figs[0] != fig.figs[1])
                        fig.selected = true;
                }
            }
        }

        private void sel_obj_btn_Click(object sender, EventArgs e)
        {
            // Selects every figure that is not a two-equal-point drill.
            select_drills_nodrills(1);
        }

        /// <summary>
        /// Zooms and pans the view so the figure chosen in obj_num_box fills the picture box, then
        /// makes it the only selected figure. The combo box index is used directly as the index
        /// into F.
        /// </summary>
        private void jump_to_obj_btn_Click(object sender, EventArgs e)
        {
            if (obj_num_box.Items.Count > F.Count) return;
            // SelectedIndex is -1 when nothing is picked in the combo box.
            if (F == null || F.Count == 0 || obj_num_box.SelectedIndex < 0)
                return;

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            Figure fig = F[obj_num_box.SelectedIndex];

            if (fig.figs == null || fig.figs.Length == 0)
                return;

            // Bounding box of selected figure
            foreach (System.Drawing.Point p in fig.figs)
            {
                // Point units are thousandths of a mm, so the bounding box is computed in mm.
                double px = p.X / 1000.0;
                double py = p.Y / 1000.0;

                if (px < minX) minX = px;
                if (py < minY) minY = py;
                if (px > maxX) maxX = px;
                if (py > maxY) maxY = py;
            }

            if (minX == double.MaxValue)
                return;

            double fig_width = maxX - minX;
            double fig_height = maxY - minY;
            double desired_margin = 10.0;   // mm margin
            // The margin is added to the full width and height, so half of it ends up on each
            // side; it also keeps the divisors below non-zero for a single point or a straight
            // line.
            fig_width += desired_margin;
            fig_height += desired_margin;
            double scale_x = pictureBox1.ClientSize.Width / fig_width;
            double scale_y = pictureBox1.ClientSize.Height / fig_height;
            // scale is pixels per mm, taken from the tighter axis so the whole box fits. Example:
            // a 40 x 20 mm figure in a 500 x 300 pixel box gives 500/50 = 10 and 300/30 = 10, so
            // scale is 10. The offset then puts minX and minY half the margin, times scale, from
            // the left and top edges; only along the axis that sets the scale does this centre the
            // figure.
            scale = (float)Math.Min(scale_x, scale_y);

            // offset so figure is centered
            offset = new PointF(
                (float)((-minX * scale) + desired_margin * 0.5 * scale),
                (float)((-minY * scale) + desired_margin * 0.5 * scale)
            );

            // === SELECT ONLY THIS FIGURE ===
            SelectAllFigures(false);          // deselect all
            fig.selected = true;              // select target

            pictureBox1.Invalidate();
        }

        // set all sizes at the same size
        void eq_all_sizes_btn_Click(object sender, EventArgs e)
        {
            // Asks for a target size and resizes every selected figure to it.
            change_size_selected();
        }


        /// <summary>
        /// Nothing changes when there is no selection or the dialog is cancelled. The dialog opens
        /// with the last used size, and only after OK is the undo snapshot taken and the figures
        /// resized.
        /// </summary>
        void change_size_selected()
        {
            if (check_if_there_are_selected_objects(true) == 0)
                return;
            using (all_size f = new all_size(all_size_x, all_size_y))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    all_size_x = f.all_sX;
                    all_size_y = f.all_sY;
                }
                else
                    return;
            }
            SaveStateForUndo();
            equalize_selected_objects_size();
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Returns 1 when F holds at least one selected figure and 0 otherwise; msg decides whether
        /// the reason is shown in a message box.
        /// </summary>
        private int  check_if_there_are_selected_objects(bool msg)
        {
        
            if (F == null || F.Count == 0)
            {
                if(msg)
                     MessageBox.Show("There are not objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return 0;
            }
            List<Figure> selected = F.Where(f => f.selected).ToList();
            if (selected.Count == 0)
            {
                if (msg)
                    MessageBox.Show("There are not selected objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return 0;
             }
            return 1;
        
        }
        /// <summary>
        /// Recomputes the bounding box of the figure's points in point units (thousandths of a mm).
        /// x_centre and y_centre are the middle of that box, not the average of the points. figs
        /// must hold at least one point, since Enumerable.Min and Max throw on an empty sequence.
        /// </summary>
        void UpdateFigureSize(Figure fig)
        {
            double minX = fig.figs.Min(p => p.X);
            double maxX = fig.figs.Max(p => p.X);
            double minY = fig.figs.Min(p => p.Y);
            double maxY = fig.figs.Max(p => p.Y);

            fig.x_size = maxX - minX;
            fig.y_size = maxY - minY;
            fig.x_centre = (minX + maxX) / 2.0;
            fig.y_centre = (minY + maxY) / 2.0;
        }

        /// <summary>
        /// Stretches each selected figure about its bounding-box centre so its width and height
        /// become all_size_x and all_size_y mm. The two axes scale independently, so the aspect
        /// ratio can change.
        /// </summary>
        void equalize_selected_objects_size()
        {
            foreach (Figure fig in F.Where(f => f.selected))
            {
                UpdateFigureSize(fig);

                // The target size in mm is times 1000 to reach point units. Example: a 20 mm
                // target over a current width of 10000 units gives a scale of 2.
                // A zero side keeps its place (scale 1).
                double scaleX = fig.x_size == 0 ? 1.0 : (all_size_x*1000) / fig.x_size;
                double scaleY = fig.y_size == 0 ? 1.0 : (all_size_y *1000)/ fig.y_size;

                for (int j = 0; j < fig.figs.Length; j++)
                {
                    double relX = fig.figs[j].X - fig.x_centre;
                    double relY = fig.figs[j].Y - fig.y_centre;

                    // The int cast truncates toward zero, so a resized point can land up to one
                    // unit (0.001 mm) short.
                    fig.figs[j].X = (int)(fig.x_centre + relX * scaleX);
                    fig.figs[j].Y = (int)(fig.y_centre + relY * scaleY);
                }

                // After resizing, x_size and y_size hold the target in mm, whereas
                // UpdateFigureSize stores point units; the next resize recomputes them before use.
                fig.x_size = all_size_x;
                fig.y_size = all_size_y;
            }
        }

        #region rotate_fig
        /// <summary>
        /// Plain 2D rotation of p about pivot by angleDeg degrees; a positive angle turns from +X
        /// toward +Y. Example: (10, 0) about (0, 0) by 90 gives (0, 10).
        /// </summary>
        private PointF RotatePoint(PointF p, PointF pivot, double angleDeg)
        {
            // Convert degrees to radians
            double angleRad = angleDeg * Math.PI / 180.0;
            double cos = Math.Cos(angleRad);
            double sin = Math.Sin(angleRad);

            // Rotate point around pivot
            double dx = p.X - pivot.X;
            double dy = p.Y - pivot.Y;

            double newX = pivot.X + (dx * cos - dy * sin);
            double newY = pivot.Y + (dx * sin + dy * cos);

            return new PointF((float)newX, (float)newY);
        }

        /// <summary>
        /// Rotates every point of fig in place about pivot by alpha degrees. The stored centre is
        /// rotated too, so it still matches the points without a recompute.
        /// </summary>
        private void RotateFigure(Figure fig, PointF pivot, double alpha)
        {
            // Rotate all points
            for (int i = 0; i < fig.figs.Length; i++)
            {
                PointF pt = new PointF(fig.figs[i].X, fig.figs[i].Y);
                PointF rotated = RotatePoint(pt, pivot, alpha);
                // Each rotation rounds the result to the nearest whole unit.
                fig.figs[i].X = (int)Math.Round(rotated.X);
                fig.figs[i].Y = (int)Math.Round(rotated.Y);
            }

            // Rotate centroid as well
            PointF c = new PointF((float)fig.x_centre, (float)fig.y_centre);
            PointF rc = RotatePoint(c, pivot, alpha);
            fig.x_centre = rc.X;
            fig.y_centre = rc.Y;
        }

        void CCW_btn_Click(object sender, EventArgs e)
        {
            // The sign passed to rotate_all_fig picks the direction: -1 for this button, 1 for
            // CW_btn.
            rotate_all_fig(-1);
        }

        void CW_btn_Click(object sender, EventArgs e)
        {
            rotate_all_fig(1);
        }
        #endregion rotate_fig

        void reversePathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //reverse hover object
            reverse_obj_strip_menu(1);
        }
        /// <summary>
        /// strip == 1 reverses the point order of the figure under the mouse; any other value
        /// reverses every selected figure. The two paths treat short figures differently: the hover
        /// path leaves figures of two points or fewer alone, while the selection path reverses any
        /// non-empty figure. No repaint is requested here.
        /// </summary>
        void reverse_obj_strip_menu(int strip)
        {
            if (strip == 1)
            {
               if (hoverFigure == null) 
               {

                  MessageBox.Show("No hover object",
                              "Error",
                              MessageBoxButtons.OK,
                               MessageBoxIcon.Warning);
                  return;
                }
                if (hoverFigure.figs.Length <= 2)
                {
                    return;
                }
                SaveStateForUndo();
                // Reverse().ToArray() builds a new array and assigns it back, so the figure object
                // held in F stays the same.
                hoverFigure.figs = hoverFigure.figs.Reverse().ToArray();
                
                int idx = F.IndexOf(hoverFigure);
                if (idx >= 0)
                {
                    F[idx] = hoverFigure;
                }
                return;
            }

            if (F == null || F.Count == 0) return;
            // Indices are gathered first so the undo snapshot is taken once, and only when at
            // least one figure will be reversed.
            List<int> selindx = new List<int>();

            int i = 0;
            foreach (Figure f in F)
            {

                if (f.selected)
                {
                    selindx.Add(i);
                }
                i++;
            }

            /// there are some selected objects
            if (selindx.Count > 0)
            {
                SaveStateForUndo();
                foreach (int index in selindx)
                   
                {
                    // Array.Reverse works in place on the figure's own array.
                    if (F[index].figs != null && F[index].figs.Length != 0)
                        Array.Reverse(F[index].figs);
                }
            }
        }
        void show_dir_Click(object sender, EventArgs e)
        {
            // Toggles drawing of path direction; the button image shows the new state.
            if (!showdirection)
            {
                showdirection = true;
                show_dir.BackgroundImage = vector_cnc.Properties.Resources.direction;
            }
            else
            {
                showdirection = false;
                show_dir.BackgroundImage = vector_cnc.Properties.Resources.nodirection;
            }
            pictureBox1.Invalidate();

        }
        void SeqMillBtn_Click(object sender, EventArgs e)
        {
            // Sequence-picking mode can be entered only from the neutral state and left only back
            // to it; any other status ignores the click. Entering it starts mill_order_indx as an
            // empty list, and in both directions the selection is cleared.
            if (status_var != (int)this_status.selecting_all_climbing && status_var != (int)this_status.neutral_status)
                return;

            if (status_var == (int)this_status.selecting_all_climbing)
            {
                status_var = (int)this_status.neutral_status;
                SeqMillBtn.BackgroundImage = vector_cnc.Properties.Resources.order;
            }
            else
            {
                status_var = (int)this_status.selecting_all_climbing;
                mill_order_indx = new List<int>(); // fresh

                SeqMillBtn.BackgroundImage = vector_cnc.Properties.Resources.orderp;

            }
            SelectAllFigures(false);
        }
        /// <summary>
        /// Export DXF when it founds either fig with 2 vertex or one pass
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void exportDXFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Writes the figures as a minimal DXF: a HEADER, empty TABLES and BLOCKS sections,
            // then an ENTITIES section. In DXF each value follows its group code line, and the
            // code '  0' precedes every entity name and ENDSEC, which is why each entity ends by
            // writing '  0'. Coordinates are written in mm, as point units divided by 1000.
            string filename = null;
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "DXF file|*.dxf";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.FileName != null)
                {
                    filename = dlg.FileName;

                    StreamWriter fileRec;
                    if (!File.Exists(filename))
                        fileRec = new StreamWriter(filename);
                    else
                    {
                        // An existing file is deleted first, so the output replaces it.
                        File.Delete(filename);
                        fileRec = new StreamWriter(filename);
                    }
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("SECTION");
                    fileRec.WriteLine("  2");
                    fileRec.WriteLine("HEADER");
                    fileRec.WriteLine("  9");
                    fileRec.WriteLine("$ACADVER");
                    fileRec.WriteLine("  1");
                    fileRec.WriteLine("AC1009");
                    fileRec.WriteLine("  9");
                    fileRec.WriteLine("$INSUNITS");
                    fileRec.WriteLine(" 70");
                    fileRec.WriteLine("  4");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("ENDSEC");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("SECTION");
                    fileRec.WriteLine("  2");
                    fileRec.WriteLine("TABLES");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("ENDSEC");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("SECTION");
                    fileRec.WriteLine("  2");
                    fileRec.WriteLine("BLOCKS");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("ENDSEC");
                    fileRec.WriteLine("  0");
                    fileRec.WriteLine("SECTION");
                    fileRec.WriteLine("  2");
                    fileRec.WriteLine("ENTITIES");
                    fileRec.WriteLine("  0");
                    if (F.Count > 0)
                    {

                        int j = 0;
                        do
                        {
                            int i = 0;
                            do
                            {
                                // A two-point figure, drill or not, becomes one LINE with group
                                // codes 10/20 for its start and 11/21 for its end. The extra i++
                                // moves on to the second point, and the one at the end of the loop
                                // makes i = 2, which ends this figure.
                                if (F[j].figs.Length == 2)
                                {
                                    fileRec.WriteLine("LINE");
                                    fileRec.WriteLine("  10");
                                    fileRec.WriteLine((F[j].figs[i].X / 1000.0f).ToString());
                                    fileRec.WriteLine("  20");
                                    fileRec.WriteLine((F[j].figs[i].Y / 1000.0f).ToString());
                                    i++;

                                    fileRec.WriteLine("  11");
                                    fileRec.WriteLine((F[j].figs[i].X / 1000.0f).ToString());
                                    fileRec.WriteLine("  21");
                                    fileRec.WriteLine((F[j].figs[i].Y / 1000.0f).ToString());
                                    fileRec.WriteLine("  0");
                                }
                                else
                                {
                                    // Any other figure becomes a POLYLINE with one VERTEX per
                                    // point (codes 10/20) and a SEQEND after its last point. A
                                    // one-point figure still gets all three, since its first point
                                    // is also its last.
                                    if (i == 0)
                                    {
                                        fileRec.WriteLine("POLYLINE");
                                        fileRec.WriteLine("  0");
                                    }
                                    fileRec.WriteLine("VERTEX");
                                    fileRec.WriteLine("  10");
                                    fileRec.WriteLine((F[j].figs[i].X / 1000.0f).ToString());
                                    fileRec.WriteLine("  20");
                                    fileRec.WriteLine((F[j].figs[i].Y / 1000.0f).ToString());
                                    fileRec.WriteLine("  0");
                                    if (i == F[j].figs.Length - 1)
                                    {
                                        fileRec.WriteLine("SEQEND");
                                        fileRec.WriteLine("  0");
                                    }
                                }
                                i++;
                            }
                            while (i < F[j].figs.Length);
                            j++;
                        }
                        while (j < F.Count);
                    }
                    // ENDSEC closes ENTITIES; its '  0' was already written after the last entity.
                    fileRec.WriteLine("ENDSEC");
                    fileRec.WriteLine("0");
                    fileRec.WriteLine("EOF");
                    fileRec.Close();
                }
            }

        }
        /// <summary>
        /// Import G code from file 
        /// find line "G1 and "G01" to copy info of figs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void importGCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Adds the figures read from a G-code file to F; figures already in F stay.
            import_G_code();

        }

        /// <summary>
        /// Reads the file line by line and keeps a running X, Y and Z, so an axis missing from a
        /// line keeps its last value. Only lines whose text contains one of the listed G0/G1
        /// spellings are read, and each axis is taken from the first occurrence of its letter
        /// anywhere in the line. Points are recorded only while Z is below zero, and a change of Z
        /// closes the current figure, giving one figure per depth with that depth stored in depth.
        /// </summary>
        void import_G_code()
        {
            string line;// reading line
            List<Point> fig = new List<Point>();

            Figure figr = new Figure();
            figr.depth = 1;

            Point p;

            double X = 0;
            double Y = 0;
            double Z = 1;
            double last_Z = 0.5;
            int index;
            bool axis_found; //  variable to say if a coordinate was found
      
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "G code|*.*";

            if (dlg.ShowDialog() == DialogResult.OK)
            {

                if (dlg.FileName != null)
                {
                    StreamReader sr = new StreamReader(dlg.FileName);
                    // count_Z stays 0 until the first Z value is read. Until then no points are
                    // recorded, and that first Z becomes last_Z so it does not count as a change.
                    int count_Z = 0;

                    fig.Clear();
                    do
                    {
                        line = sr.ReadLine();
                        if (line == null) continue;
                        if (line.Contains("G1") || line.Contains("G01") || line.Contains("G 1") ||
                                  line.Contains("G 01") || line.Contains("G0") || line.Contains("G00") ||
                                  line.Contains("G 0") || line.Contains("G 00"))
                        {
                            // axis_found is true when X, Y or Z was read from the
                            // line.
                            axis_found = false;
                            // get_value_ascii reads the number that starts right after the letter
                            // and leaves it in value_asc.
                            index = line.IndexOf("X");

                            if (index >= 0)
                                if (get_value_ascii(index + 1, line))
                                {
                                    X = this.value_asc;
                                    axis_found = true;
                                }

                            index = line.IndexOf("Y");
                            if (index >= 0)
                                if (get_value_ascii(index + 1, line))
                                {
                                    Y = this.value_asc;
                                    axis_found = true;
                                }

                            index = line.IndexOf("Z");
                            if (index >= 0)
                                if (get_value_ascii(index + 1, line))
                                {
                                    Z = this.value_asc;
                                    axis_found = true;
                                    if (count_Z == 0)
                                        last_Z = Z;
                                    count_Z = 1;
                                    
                                }
                             if(axis_found)
                            {
                                if (count_Z == 1)
                                {
                                    if (Z != last_Z)
                                    {
                                        // Example: cuts at Z -1 and then at Z -2. When Z first
                                        // reads -2, the points collected at -1 become a figure
                                        // with depth -1, and because both depths are below zero
                                        // the current XY is kept as the first point of the next
                                        // figure. A move up to a positive Z closes the figure
                                        // without starting a new one.
                                        if (fig.Count > 0)
                                        {
                                            // add new figure
                                            figr = new Figure();
                                            figr.figs = fig.ToArray();
                                            figr.depth = last_Z;
                                            F.Add(figr);
                                            fig.Clear();
                                            if (Z < 0 && last_Z < 0)
                                            {
                                                p = new Point((int)(X * 1000), (int)(Y * 1000));
                                                fig.Add(p);
                                            }
                                        }
                                        last_Z = Z;
                                    }
                                    // While Z is below zero, every line that sets an axis appends
                                    // its XY in point units, times 1000 and truncated; for
                                    // example, X 12.3456 becomes 12345.
                                    if (Z < 0)
                                    {
                                        p = new Point((int)(X * 1000), (int)(Y * 1000));
                                        fig.Add(p);
                                    }
                                }
                            }
                        }
                    }
                    while (sr.EndOfStream == false);
                    sr.Close();
                    // Pieces that were cut again at deeper passes are merged into one figure whose
                    // depth_pass is the depth of one of those passes.
                    check_equal_objects();
                }
            }
        }
        /// <summary>
        /// Tidies F after an import. It drops figures with no points, gives each figure a pass
        /// count of 1 in depth_pass, calls simplify_obj on each, then merges neighbours that hold
        /// the same points. With fewer than two figures, before or after the removal, it returns
        /// before depth_pass is set.
        /// </summary>
        void check_equal_objects()
        {
            int i;
            if (F.Count < 2) return;

            //remove objects no points
            i = 0;
            do
            {
                if (F[i].figs.Length == 0)
                {
                    F.RemoveAt(i);
                    // i-- offsets the i++ below, so the figure that slid into slot i is checked
                    // too.
                    i--;
                }
                i++;
            }
            while (i < F.Count);

            if (F.Count < 2) return;

            i = 0;
            do
            {
                F[i].depth_pass = 1;
                i++;
            }
            while (i < F.Count);

            if (F.Count < 2) return;
            i = 0;
            do
            {
                simplify_obj(i);
                i++;
            }
            while (i < F.Count);
            i = 0;
            // Only neighbours in list order are compared, and only when they have the same number
            // of points in the same order. On a match the first takes the second's depth and one
            // more pass, the second is removed, and the scan starts again from the first figure.
            // Example: passes at depth -1, -2 and -3 over the same outline become one figure with
            // depth -3 and a count of 3, which the last line turns into a depth_pass of 1.
            do
            {
                if (F[i].figs.Length == F[i + 1].figs.Length)
                {
                    bool same = true;
                    int j = 0;
                    do
                    {
                        if (F[i].figs[j].X != F[i + 1].figs[j].X)
                            same = false;
                        if (F[i].figs[j].Y != F[i + 1].figs[j].Y)
                            same = false;
                        j++;

                    }
                    while (j < F[i].figs.Length && same == true);
                    if (same)
                    {
                        F[i].depth = F[i + 1].depth;
                        F[i].depth_pass++;   //also increases depth rounds
                        F.RemoveAt(i + 1);
                        // -1 plus the i++ below restarts the scan at index 0.
                        i = -1;
                        if (F.Count < 2)
                            break;
                    }
                }
                i++;
            }
            while (i < F.Count - 1);

            // The exporters read depth_pass as the depth of one pass in mm, so a merged figure's
            // pass count becomes its depth divided by that count; a figure cut once keeps 1.
            foreach (Figure f in F) if (f.depth_pass > 1) f.depth_pass = Math.Abs(f.depth) / f.depth_pass;
        }

        /// <summary>
        /// Return a value start at indx
        /// </summary>
        /// <param name="indx"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        bool get_value_ascii(int indx, string line)
        {
            // Reads the number that starts at indx in line, stores it in value_asc and returns
            // true on success. Characters are taken while they are digits, '+', '-' or '.', and
            // the first other character ends the number. Example: in 'G1 X12.5 Y-3', starting
            // after X, it reads '12.5' and stops at the space. When the first character is not
            // part of a number, as in 'X 12', the string is empty, double.Parse throws, the result
            // is false and value_asc keeps its old value.
            if (indx >= line.Length)
                return false;
            string str = "";
            string ch;
            int new_num = 0;
            int num_added = 0;
            int pos = indx;
            do
            {
                ch = line.Substring(pos, 1);
                if (ch == "+" || ch == "-" || ch == ".")
                {
                    str += ch;
                    num_added++;
                }
                else
                {
                    if (is_ascii_number(char.Parse(ch)) == false)
                    {
                        new_num = 1;
                    }
                    else
                    {
                        str += ch;
                        num_added++;
                    }
                }
                pos++;
            }
            while (new_num == 0 && pos < line.Length);
            // convert to double
            try
            {
                value_asc = double.Parse(str);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for the characters '0' to '9'.
        /// </summary>
        bool is_ascii_number(char ch)
        {
            if (ch > '9' || ch < '0')
                return false; // not number ascii
            return true; // number  
        }
        void exportGCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Writes every figure of F to a G-code file.
            export_G_code();
        }

        /// <summary>
        /// Distance in mm between 2 points
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        static double Distance(Point a, Point b)
        {
            // Points are in thousandths of a mm, so the result is in mm. Example: (0, 0) to (3000,
            // 4000) gives 5.
            double dx = (b.X - a.X) / 1000.0;
            double dy = (b.Y - a.Y) / 1000.0;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Generate spiral including downwards 
        /// </summary>
        /// <param name="contour">contour path</param>
        /// <param name="startZ"> start Z usually 0.0</param>
        /// <param name="endZ"> final Z always negative</param>
        /// <param name="passDepth"> total Z drop along spiral</param>
        /// <returns></returns>
        public static List<Point3D> GenerateSpiralPath(Point[] contour, double startZ, double endZ, double passDepth)
{
    // Builds the cutting path for one outline as a ramp: Z drops steadily with the distance
    // travelled, passDepth mm per full trip along the contour, until it reaches endZ, and the
    // outline is then finished at endZ. X and Y of the result stay in point units, while Z is in
    // mm. An empty path is returned when fewer than two distinct points remain or the total length
    // is zero; write_file_contour then writes no cutting moves.
    var path = new List<Point3D>();

    if (contour == null || contour.Length < 2)
        return path;

    // passDepth is how far Z drops over one full trip along the contour. Zero cuts the whole depth
    // in one pass.
    if (passDepth <= 0)
        passDepth = Math.Abs(endZ);

    // Remove duplicated consecutive points
    List<Point> clean = new List<Point>();
    clean.Add(contour[0]);

    for (int i = 1; i < contour.Length; i++)
    {
        // A point within 1e-6 mm of the previous one is dropped; since points are whole
        // thousandths of a mm, this removes only exact repeats.
        if (Distance(contour[i - 1], contour[i]) > 1e-6)
            clean.Add(contour[i]);
    }

    contour = clean.ToArray();
    int pc = contour.Length;

       if (pc < 2)
        return path;

    // Total length
    double totalLength = 0;
    for (int i = 0; i < pc - 1; i++)
        totalLength += Distance(contour[i], contour[i + 1]);

    if (totalLength <= 0)
        return path;



    // A positive endZ is negated, so a depth stored as 3 or as -3 both end at Z -3 when startZ is
    // 0.
    if (startZ < endZ)
        endZ = -endZ;


    // maxstep is the longest XY step in mm between output points, so a long segment is split into
    // 0.5 mm pieces, each with its own Z.
    double maxstep = 0.5;

    // Example: a 40 mm contour with passDepth 1 drops 0.025 mm per mm, or 0.0125 mm per 0.5 mm
    // step, and takes three trips to reach an endZ of -3.
    double dropPerMM = passDepth / totalLength;

    double z = startZ;
    path.Add(new Point3D(contour[0].X, contour[0].Y, z));
    int start2 = 1; // the contour point the ramp was going to when it stopped

    // Each trip walks the segments from the first point. The loops stop wherever Z first reaches
    // endZ, possibly mid-segment, and start2 then holds the index of the point that segment was
    // heading to. When startZ equals endZ the loop never runs and start2 stays 1.
    while (z > endZ + 1e-9)   // keep spinning until endZ reached
    {
        for (int i = 0; i < pc - 1 && z > endZ + 1e-9; i++)
        {
            Point a = contour[i];
            Point b = contour[i + 1];
            start2 = i + 1;

            double segLen = Distance(a, b);
            if (segLen < 1e-9)
                continue;

            // Subdivide segment
            double traveled = 0;

            while (traveled < segLen && z > endZ + 1e-9)
            {
                // Move up to maxstep mm forward
                double move = Math.Min(maxstep, segLen - traveled);
                traveled += move;

                double t = traveled / segLen;

                // Interpolate XY
                double x = a.X + t * (b.X - a.X);
                double y = a.Y + t * (b.Y - a.Y);

                // Drop Z along this step
                z -= move * dropPerMM;
                // Clamping keeps the last step from going below endZ, and reaching endZ also ends
                // both loops.
                if (z < endZ) z = endZ;

                path.Add(new Point3D(x, y, z));
            }
        }
        // An open contour goes back along itself to its first point after each trip, so the figure
        // is cut again from the same end at each new depth and no move leaves the drawn line.
        if (contour[0] != contour[pc - 1] && z > endZ + 1e-9)
            for (int i = pc - 2; i >= 0; i--)
                path.Add(new Point3D(contour[i].X, contour[i].Y, z));
    }
    // finish the contour at final depth from where the ramp stopped
    var last = path[path.Count - 1];
    // This repeats the point where the ramp stopped, now written at endZ.
    path.Add(new Point3D(last.X, last.Y, endZ));
        // Points from the one the ramp was going to are run at endZ, up to the contour's last point.
        for (int i = start2; i < pc; i++)
    {
        path.Add(new Point3D(contour[i].X, contour[i].Y, endZ));
    }

        if (contour[0] != contour[pc - 1])
         {
             // An open contour goes back along itself to its first point at the final Z.
             for (int i = pc - 2; i >= 0; i--)
                 path.Add(new Point3D(contour[i].X, contour[i].Y, endZ));
         }
        else
         {
             // A closed contour goes on round to where the ramp stopped, so every edge is cut
             // at the final Z.
             for (int i = 1; i < start2; i++)
                 path.Add(new Point3D(contour[i].X, contour[i].Y, endZ));
             path.Add(new Point3D(last.X, last.Y, endZ));
         }



    return path;
}  

        /// <summary>
        /// Writes each figure of F in list order, labelled by its index, and skips figures with no
        /// points; an empty F leaves an empty file. Contours go through write_file_contour, while
        /// drills are written inline.
        /// </summary>
        void export_G_code()
        {
            string filename = null;
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "G code|*." + this.g_code_file_ext;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.FileName != null)
                {
                    filename = dlg.FileName;

                    StreamWriter fileRec;
                    if (!File.Exists(filename))
                        fileRec = new StreamWriter(filename);
                    else
                    {
                        File.Delete(filename);
                        fileRec = new StreamWriter(filename);
                    }
                    if (F.Count == 0)
                    {
                        fileRec.Close();
                        return;
                    }
                    /// first line shows the use of mms not inchs 
                    fileRec.WriteLine("G21");

                    int j = 0;
                    do
                    {
                        if (F[j].figs.Length != 0)
                        {
                            double x, y;
                            // Figures of more than two points, and two-point lines, are cut as
                            // contours. One point or two equal points [p, p] is a drill at that point.
                            if (F[j].figs.Length > 2 || (F[j].figs.Length == 2 && F[j].figs[0] != F[j].figs[1]))
                            {
                                fileRec.WriteLine("(Object " + j.ToString() + " )");
                                // A non-zero tool_d_compensate cuts the contours returned by
                                // generate_ofset_path instead of the drawn points, passing the
                                // tool diameter times 1000 to match point units. Each non-empty
                                // list is written as its own contour with the figure's depth, feed
                                // and pass depth.
                                if (F[j].tool_d_compensate != 0)
                                {


                                    List<List<Point>> offset_path = new List<List<Point>>();

                                    /// generate offset path from obj contour to offset it to external or internal 1 tool diameter
                                    offset_path = generate_ofset_path(F[j], F[j].tooldiameter * 1000, F[j].tool_d_compensate);
                                    if (offset_path.Count > 0)
                                    {
                                        foreach (List<Point> list in offset_path)
                                        {
                                            if (list.Count > 0)
                                            {
                                                Point[] contour = list.ToArray();
                                                x = contour[0].X / 1000.0;
                                                y = contour[0].Y / 1000.0;
                                                write_file_contour(fileRec, contour, j, x, y);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    x = F[j].figs[0].X / 1000.0;
                                    y = F[j].figs[0].Y / 1000.0;
                                    write_file_contour(fileRec, F[j].figs, j, x, y);
                                }
                            }
                            else
                            {
                                // this is drill 
                                x = F[j].figs[0].X / 1000.0;
                                y = F[j].figs[0].Y / 1000.0;
                                double ch = 0;

                                double feed = F2_drill_feed;
                                // A non-zero how_to_export_feed multiplies each feed by 60 before
                                // it is written; a feed of 5 becomes 300.
                                if (how_to_export_feed != 0)
                                    feed *= 60;
                                // The drill raises to clearance first, as write_file_contour does, so
                                // the rapid move stays above the work.
                                fileRec.WriteLine("G0 Z" + clearance.ToString("0.000"));
                                fileRec.WriteLine("G0 X" + x.ToString("0.000") + " Y" + y.ToString("0.000") +
                                    " F" + feed.ToString("0.000"));

                                feed = F[j].tool_feed;
                                if (how_to_export_feed != 0)
                                    feed *= 60;
                                fileRec.WriteLine("F" + feed.ToString("0.000"));
                                // The drill goes straight down at tool_feed to the figure's depth,
                                // below zero as the contour path goes, then back up to clearance.
                                fileRec.WriteLine("G1 Z" + (-Math.Abs(F[j].depth)).ToString("0.000"));
                                ch = clearance;

                                feed = F3_raise_feed;
                                if (how_to_export_feed != 0)
                                    feed *= 60;
                                fileRec.WriteLine("G0 Z" + ch.ToString("0.000") + " F" + feed.ToString("0.000"));
                            }
                        }
                        j++;
                    }
                    while (j < F.Count);
                    fileRec.Close();
                }
            }
        }

        /// <summary>
        /// Writes one contour: raise to clearance, rapid to the start point (x and y in mm), set
        /// the figure's tool_feed, write one G1 line per point of the spiral path, then raise to
        /// clearance again. i is the index in F that supplies feed, depth and depth_pass, even when
        /// contour is an offset path.
        /// </summary>
        void write_file_contour(StreamWriter fileRec, Point[] contour, int i, double x, double y)
        {

            double ch = clearance;
            double feed = feedclearance;
            if (how_to_export_feed != 0)
                feed *= 60;
            fileRec.WriteLine("G0 Z" + ch.ToString("0.000") + " F" + feed.ToString("0.000"));
            feed = F4_fast_bw_objects;
            if (how_to_export_feed != 0)
                feed *= 60;
            fileRec.WriteLine("G0 X" + x.ToString("0.000") + " Y" + y.ToString("0.000") + " F" + feed.ToString("0.000"));

            ch = 0;// set at the same height
            feed = F2_drill_feed;
            if (how_to_export_feed != 0)
                feed *= 60;
            // This second G0 goes to the same start position, so it only carries F2_drill_feed and
            // the machine does not move.
            fileRec.WriteLine("G0 X" + x.ToString("0.000") + " Y" + y.ToString("0.000") + " F" + feed.ToString("0.000"));

            feed = F[i].tool_feed;
            if (how_to_export_feed != 0)
                feed *= 60;
            fileRec.WriteLine("F" + feed.ToString("0.000"));

            // The path starts at Z 0 on the first point, so the first G1 line feeds down from
            // clearance to the surface, and the ramp descends from there.
            var path = GenerateSpiralPath(contour, 0, F[i].depth, F[i].depth_pass);
            if (path.Count > 0)
            {
                foreach (var p in path)
                {
                    x = p.X / 1000.0;
                    y = p.Y / 1000.0;
                    double z = p.Z;
                    // X and Y are converted from point units to mm; Z is already in mm.
                    fileRec.WriteLine("G1 X" + x.ToString("0.000") + " Y" + y.ToString("0.000") + " Z" + z.ToString("0.000"));
                }
            }
            ch = clearance;
            feed = F3_raise_feed;
            if (how_to_export_feed != 0)
                feed *= 60;
            fileRec.WriteLine("G0 Z" + ch.ToString("0.000") + " F" + feed.ToString("0.000"));
        }
    }
}
