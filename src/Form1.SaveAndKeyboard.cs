/*
 * Saves and reopens projects, writes an older style of G-code, edits single figures, inserts
 * crossing points between two figures, routes keyboard shortcuts and keeps the G-code settings.
 * The handlers share the form's figure list F, the project path fName, the hovered figure, the
 * mode fields menu_available, obj_pt_segment and status_var, and the G-code parameters. Figure
 * points are integers in thousandths of the output unit, so every writer divides them by 1000. A
 * save always goes through save_as, and save_name only picks a path for it first. load_g_code_par
 * and save_g_code_par copy the same nine parameters between the form and the application settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClipperLib;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        #region G_CODE_export

        /// <summary>
        /// Writes a G-code program in one pass over F, either along the outline points or along
        /// offset polygons when tool compensation is set. Each figure is cut in depth passes:
        /// passz_actual grows by depth_pass and is clamped to depth, so depth 1.0 with depth_pass
        /// 0.4 gives passes at 0.4, 0.8 and 1.0. The tool plunges only at the first point of each
        /// pass, and the feed changes are written as separate F words.
        /// </summary>
        void export_G_code_old()
        {
            // basic parameters
            float midX = 0.0f;
            // midX and midY stay zero here, so the subtractions below leave coordinates unchanged.
            float midY = 0.0f;

            float x;
            float y;
            string fileName = null;

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The extension comes from the G-code settings, so it changes with the settings
            // dialog.
            saveFileDialog.Filter = "G code|*." + g_code_file_ext;


            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (saveFileDialog.FileName != null)
                {
                    fileName = saveFileDialog.FileName;
                    StreamWriter s;
                    // An existing file is deleted before it is reopened, so the program always
                    // starts from an empty file.
                    if (!File.Exists(fileName))
                    {
                        s = new StreamWriter(fileName);
                    }
                    else
                    {
                        File.Delete(fileName);
                        s = new StreamWriter(fileName);
                    }
                    // The header and the spindle start are written before any figure, but the
                    // closing M05 M02 and % are written only inside the non-empty branch below.
                    s.WriteLine("%1");
                    s.WriteLine("T1 M06   ( Sample Tool )");
                    s.WriteLine("M03 S8000");


                    if (F.Count != 0)
                    {
                        for (int n = 0; n < F.Count; n++)
                        {
                            double _feedZ;
                            double depth_pass;
                            // A pass depth of zero means one full-depth pass, because the first
                            // step then lands straight on depth.
                            if (F[n].depth_pass != 0) depth_pass = F[n].depth_pass;
                            else depth_pass = F[n].depth;

                            s.WriteLine("(Object " + n.ToString() + " )");
                            // The fast feed between objects is set once, before the first object's
                            // moves.
                            if (n == 0) {

                                _feedZ = F4_fast_bw_objects;
                                // When how_to_export_feed is 1 every feed is multiplied by 60, so
                                // a stored 10 is written as F600; any other value writes it
                                // unchanged.
                                if (how_to_export_feed == 1) _feedZ *= 60;
                                s.WriteLine("G01 F" + _feedZ.ToString());
                            }

                            // check is offset clearance path
                            double passz_actual;
                            int i, j, pt_ctr;
                            List<List<Point>> ofsPolyIs = new List<List<Point>>();
                            // A nonzero compensation cuts the polygons returned by
                            // generate_ofset_path. The tool diameter is scaled by 1000 into point
                            // units, and those polygons are divided by 1000 when written.
                            if (F[n].tool_d_compensate != 0)
                            {
                                ofsPolyIs = generate_ofset_path(F[n], F[n].tooldiameter * 1000, F[n].tool_d_compensate);

                                // If the offset produced no polygons, nothing is written for this
                                // figure.
                                if (ofsPolyIs.Count > 0)
                                {
                                    #region PoliL
                                    // i walks the offset polygons. Each polygon gets its own full
                                    // series of depth passes, then a raise to clearance.
                                    i = 0;
                                    do
                                    {
                                        // Depth restarts at zero for each polygon, so every
                                        // polygon is cut from the top.
                                        passz_actual = 0.0f;
                                        j = 0;
                                        do
                                        {
                                            pt_ctr = 0;
                                            s.WriteLine("( PASS " + (j + 1).ToString() + " )");

                                            do
                                            {
                                                x = ofsPolyIs[i][pt_ctr].X;
                                                x /= 1000.0f;
                                                y = ofsPolyIs[i][pt_ctr].Y;
                                                y /= 1000.0f;
                                                x -= midX;
                                                y -= midY;
                                                s.WriteLine("G01 X" + x.ToString("0.000") + " Y" + y.ToString("0.000"));


                                                // Z moves happen only after the first XY point of a
                                                // pass. The tool travels to the start, plunges, and
                                                // then follows the rest of the polygon at cutting
                                                // feed.
                                                if (pt_ctr == 0)
                                                {

                                                    // Only the very first polygon of the first object,
                                                    // on its first pass, goes down to clearance height
                                                    // first. Later objects start from the clearance
                                                    // raise written at the end of the previous one.
                                                    if ((i == 0) && (n == 0) && (j == 0))
                                                    {
                                                        _feedZ = feedclearance;
                                                        if (how_to_export_feed == 1) _feedZ *= 60;
                                                        s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));
                                                    }

                                                    if (j == 0)   // if first pass pause
                                                    {
                                                        // The pause is given in seconds and written in
                                                        // milliseconds, so 0.5 becomes G04 P500. Zero skips
                                                        // it.
                                                        if (Pause_clearance != 0) s.WriteLine("G04 P" + (Pause_clearance * 1000).ToString());


                                                    }

                                                    _feedZ = F2_drill_feed;
                                                    if (how_to_export_feed == 1) _feedZ *= 60;
                                                    s.WriteLine("G01 F" + _feedZ.ToString());
                                                    passz_actual += depth_pass;
                                                    // The clamp makes the last pass stop exactly at
                                                    // depth, which also lets the exact comparison in the
                                                    // loop condition end the loop.
                                                    if (passz_actual >= F[n].depth) passz_actual = F[n].depth;
                                                    s.WriteLine("G01 Z-" + passz_actual.ToString("0.000"));

                                                    _feedZ = F[n].tool_feed;
                                                    if (how_to_export_feed == 1) _feedZ *= 60;
                                                    s.WriteLine("G01 F" + _feedZ.ToString());
                                                }

                                                pt_ctr++;
                                            } while (pt_ctr < ofsPolyIs[i].Count);


                                            j++;

                                            // A single-pass figure (depth equal to depth_pass)
                                            // never raises between passes. Otherwise the tool goes
                                            // back to clearance only when Go_to_C_bw_Passes is
                                            // set.
                                            if (F[n].depth != depth_pass)
                                            {
                                                if (Go_to_C_bw_Passes == true)
                                                {
                                                    _feedZ = F3_raise_feed;
                                                    if (how_to_export_feed == 1) _feedZ *= 60;
                                                    s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));
                                                   
                                                }
                                            }
                                        } while (passz_actual != F[n].depth);

                                        // non-cutter serve

                                        _feedZ = F3_raise_feed;
                                        if (how_to_export_feed == 1) _feedZ *= 60;
                                        // After all passes of a polygon the tool rises to
                                        // clearance and the fast feed is set for the move to the
                                        // next start point.
                                        s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));

                                        _feedZ = F4_fast_bw_objects;
                                        if (how_to_export_feed == 1) _feedZ *= 60;
                                        s.WriteLine("G01 F" + _feedZ.ToString());

                                        i++;
                                    } while (i < ofsPolyIs.Count);
                                    #endregion
                                }
                            }
                            else
                            {
                                #region ROg
                                // The plain path uses the figure's own points, which are already
                                // in thousandths, so they are only divided by 1000.
                                passz_actual = 0.0f;
                                j = 0;
                                do
                                {
                                    pt_ctr = 0;
                                    s.WriteLine("( PASS " + (j + 1).ToString() + " )");
                                    do
                                    {

                                        x = F[n].figs[pt_ctr].X;
                                        y = F[n].figs[pt_ctr].Y;

                                        x = (x - midX) / 1000.0f;
                                        y = (y - midY) / 1000.0f;
                                        s.WriteLine("G01 X" + x.ToString("0.000") + " Y" + y.ToString("0.000"));

                                        if (pt_ctr == 0)
                                        {
                                            // As in the offset branch, only the first object's
                                            // first pass descends to clearance before cutting.
                                            if ((n == 0) && (j == 0))
                                            {
                                                _feedZ = feedclearance;
                                                if (how_to_export_feed == 1) _feedZ *= 60;
                                                s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));
                                            }

                                            if (j == 0)   // if first pass pause
                                            {
                                            
                                                    if (Pause_clearance != 0) s.WriteLine("G04 P" + (Pause_clearance * 1000).ToString());

                                            }

                                            _feedZ = F2_drill_feed;
                                            if (how_to_export_feed == 1) _feedZ *= 60;
                                            s.WriteLine("G01 F" + _feedZ.ToString());
                                            passz_actual += depth_pass;
                                            if (passz_actual >= F[n].depth) passz_actual = F[n].depth;
                                            s.WriteLine("G01 Z-" + passz_actual.ToString("0.000"));

                                            _feedZ = F[n].tool_feed;
                                            if (how_to_export_feed == 1) _feedZ *= 60;
                                            s.WriteLine("G01 F" + _feedZ.ToString());

                                        }

                                        pt_ctr++;
                                    } while (pt_ctr < F[n].figs.Length);
                                    j++;

                                    if (F[n].depth != depth_pass)
                                    {
                                        if (Go_to_C_bw_Passes == true)
                                        {
                                            _feedZ = F3_raise_feed;
                                            if (how_to_export_feed == 1) _feedZ *= 60;
                                            s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));
                                        }
                                        else
                                        {
                                            // Without the clearance option the tool stays down
                                            // between passes only on a closed figure (first point
                                            // equals last). An open figure is raised, because the
                                            // next pass starts back at the first point.
                                            if ((F[n].figs[0].X != F[n].figs[F[n].figs.Length - 1].X) || (F[n].figs[0].Y != F[n].figs[F[n].figs.Length - 1].Y))
                                            {
                                                _feedZ = F3_raise_feed;
                                                if (how_to_export_feed == 1) _feedZ *= 60;
                                                s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));
                                            }
                                        }
                                    }
                                } while (passz_actual != F[n].depth);

                                _feedZ = F3_raise_feed;
                                if (how_to_export_feed == 1) _feedZ *= 60;
                                s.WriteLine("G01 F" + _feedZ.ToString() + " Z" + clearance.ToString("0.000"));

                                _feedZ = F4_fast_bw_objects;
                                if (how_to_export_feed == 1) _feedZ *= 60;
                                // Unlike the other feed lines, this one is formatted with three
                                // decimals.
                                s.WriteLine("G01 F" + _feedZ.ToString("0.000"));
                                #endregion
                            }

                        }
                        s.WriteLine("M05 M02");
                        s.WriteLine("%");
                    }

                    // Closing the writer flushes the buffered text to disk.
                    s.Close();

                }
            }
        }
        #endregion

        /// <summary>
        /// With no project path yet, Save behaves like Save As. Otherwise it overwrites the current
        /// file without asking.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (fName == "")
            {save_name();}
            else
            {save_as();}

            // If the dialog was cancelled, fName is still empty and the title ends in an empty
            // path.
            Text = title+" -> " +fName;
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            save_name();
            Text = title + " -> " + fName;
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Yes saves, then clears the project; a cancelled save keeps it. No clears it without
            // saving. Cancel keeps everything unchanged.
            DialogResult dialogResult = MessageBox.Show("Save changes?", "Confirm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {

                // After a cancelled Save As, fName is still empty, and the return below leaves the
                // figures in place.
                if (fName == "") save_name();
                else save_as();
                if (fName == "") return;

                // Clearing F and fName starts a new project, and invalidating the picture box
                // redraws the empty canvas.
                F.Clear();
                fName = "";
                pictureBox1.Invalidate();
            }
            else if (dialogResult == DialogResult.No)
            {
                F.Clear();
                fName = "";
                pictureBox1.Invalidate();
            }
            else if (dialogResult == DialogResult.Cancel)
            {

            }

        }


        /// <summary>
        /// Asks for a .pcd path, stores it in fName and saves there. On cancel, fName and the file
        /// are left untouched.
        /// </summary>
        void save_name()        //save button open dialog
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PRO CNC|*.pcd";


            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (saveFileDialog.FileName != null)
                {

                    fName = saveFileDialog.FileName;
                    save_as();
                }
            }


        }
        /// <summary>
        /// Writes the binary project file, deleting any existing file first. A reader has to read
        /// the fields back in exactly this order and with these types.
        /// </summary>
        void save_as() // save data to file
        {
            if (File.Exists(fName))
            {
                File.Delete(fName);
            }
            BinaryWriter writer = new BinaryWriter(File.Open(fName, FileMode.CreateNew, FileAccess.Write));
            // With no figures the file is left empty, with not even the leading values.
            if (F.Count != 0)
            {
                // The three integers 1, 2, 3 are written before the figure count at the start of
                // every non-empty file.
                writer.Write(1);
                writer.Write(2);
                writer.Write(3);
                writer.Write(F.Count); // number of figures
                for (int n = 0; n < F.Count; n++)
                {

                    writer.Write(F[n].selected);
                    writer.Write(F[n].tooldiameter);
                    writer.Write(F[n].tool_feed);
                    writer.Write(F[n].tool_d_compensate);
                    writer.Write(F[n].depth);
                    writer.Write(F[n].depth_pass);
                    writer.Write(F[n].figure);
                    // The point count comes before the coordinates. All X values are written first
                    // and then all Y values, each as a double divided by 1000 (12345 becomes
                    // 12.345).
                    writer.Write(F[n].figs.Length);
                    for (int j = 0; j < F[n].figs.Length; j++)
                    {
                        writer.Write(F[n].figs[j].X / 1000.0);
                    }
                    for (int j = 0; j < F[n].figs.Length; j++)
                    {
                        writer.Write(F[n].figs[j].Y / 1000.0);
                    }

                    // The arc and size fields are written after the points and unchanged, so any
                    // scaling they carry is whatever the figure holds.
                    writer.Write(F[n].radius);
                    writer.Write(F[n].start_angle);
                    writer.Write(F[n].end_angle);

                    writer.Write(F[n].x_centre);
                    writer.Write(F[n].y_centre);
                    writer.Write(F[n].x_size);
                    writer.Write(F[n].y_size);


                }
            }
            writer.Close();
        } // save
        private void openAppendToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The argument 1 selects the append variant of file_open_btn.
            file_open_btn(1); 
        }





        #region FIGURE_MODIFICATIONS
        /// <summary>
        /// In these menu handlers the argument 1 is the value the keyboard handler passes in hover
        /// mode, and 0 the one it passes for the selection.
        /// </summary>
        private void sizeAndPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedFigures(1);
        }

        private void flipHToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The first argument chooses the axis: 0 for the horizontal flip and 1 for the
            // vertical one.
            flip_x_y(0,1);
        }

        private void flipVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            flip_x_y(1,1);
        }

        private void toolDiameterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tooldiameter_menu(1);
        }


        private void feedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            feed_menu(1);
        }

        private void depthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dept_btn(1);
        }

        private void passDepthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            depth_pass_btn(1);
        }

        private void toolRCompensationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolD_comp_btn(1);
        }
        #endregion

       
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The about dialog is modal over this form and is disposed when the using block ends.
            using (about f_about = new about(title))
            {
                f_about.ShowDialog(this);
            }

        }

        private void closeObjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            close_obj_strip_menu(1);
        }


        /// <summary>
        /// Closes one figure by appending a copy of its first point as its last point. menu 1 takes
        /// the hovered figure, and any other value takes the first selected figure.
        /// </summary>
        void close_obj_strip_menu(int menu)
        {
            List<int> lstSel = new List<int> { };

            int j;
            if (menu == 1)
            {
                for (j = 0; j < F.Count; j++)
                {
                    // The loop breaks on the match, so j keeps the index of the figure that was
                    // found.
                    if (F[j] == hoverFigure) { lstSel.Add(j); break; }
                }
            }
            else
            {
                for (j = 0; j < F.Count; j++)
                {
                    if (Form1.F[j].selected == true) { lstSel.Add(j); break; }
                }
            }


            // When nothing matched, j equals F.Count and is not used.
            if (lstSel.Count == 0) MessageBox.Show("There are not selected objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else
            {
                int indx = j;
                // A figure needs at least three points before it is closed, so a closed outline
                // has at least four entries, for example A B C A.
                if ((F[indx].figs.Length == 0)||(F[indx].figs.Length < 3)) MessageBox.Show("Must select one object with more than 2 points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                {
                    // The undo snapshot is taken before figs is replaced, so undo restores the
                    // open figure.
                    SaveStateForUndo();

                    // Find the coordinates of the first element and add that at the end of the unspecified array
                    Point first_point = new Point(F[indx].figs[0].X, F[indx].figs[0].Y);
                    // An array cannot grow, so the points are copied into a list, extended, and
                    // copied back into a new array.
                    List<Point> list = F[indx].figs.ToList();
                    list.Add(first_point);
                    // Convert the array back and assign it back to the figs[] 
                    F[indx].figs = list.ToArray();
                }

            }
        }

        private void deleteToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            del_obj_strip_menu();
        }

        /// <summary>
        /// Deletes only the figure under the mouse, found by reference in F. The undo snapshot is
        /// taken before RemoveAt, so the deletion can be undone.
        /// </summary>
        void del_obj_strip_menu()
        {
            List<int> lstSel = new List<int> { };

            // Find object index under mouse
            int j;
            for (j = 0; j < F.Count; j++)
            {
                if (F[j] == hoverFigure) { lstSel.Add(j); break; }
            }

            if (lstSel.Count == 0) MessageBox.Show("There are not selected objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else
            {
                SaveStateForUndo();
                F.RemoveAt(j);
            }
        }

        /// <summary>
        /// The result text is shown as it is, whether it is an error or a count.
        /// </summary>
        private void crossinf_figs_btn_Click(object sender, EventArgs e)
        {
            MessageBox.Show(InsertSegmentIntersections(F));

        }


        /// <summary>
        /// Adds each crossing point between two selected figures as a vertex in both of them. Work
        /// is done on copies, which replace the originals only if something was inserted.
        /// </summary>
        public string InsertSegmentIntersections(List<Figure> F)
        {
            // The parameter F hides the form's field, so the selection is read from the list
            // passed in.
            List<Figure> selectedFigs = F.Where(x => x.selected).ToList();
            // Securely check that exactly two figures are selected   
            if (selectedFigs.Count != 2)
                return "Error: You must select exactly TWO figures.";

            Figure fig1 = selectedFigs[0];
            Figure fig2 = selectedFigs[1];

            int totalIntersections = 0;
            List<Point> pts1 = fig1.figs.ToList();
            List<Point> pts2 = fig2.figs.ToList();


            // Count is read again on every step, so segments created by insertions are visited as
            // the lists grow.
            for (int i = 0; i < pts1.Count - 1; i++)
            {
                Point A1 = pts1[i];
                Point A2 = pts1[i + 1];

                for (int j = 0; j < pts2.Count - 1; j++)
                {
                    Point B1 = pts2[j];
                    Point B2 = pts2[j + 1];

                    if (SegmentIntersect(A1, A2, B1, B2, out Point intersection))
                    {
                        // The Contains checks skip a crossing that already is a vertex, such as a
                        // shared corner, so repeated runs do not add duplicates.
                        if (!pts1.Contains(intersection))
                        {
                            pts1.Insert(i + 1, intersection);
                            // Each insertion is counted separately, so one crossing added to both
                            // figures counts as two.
                            totalIntersections++;
                            // The segment now ends at the new point, so a later crossing nearer to
                            // A1 goes in before it; the piece from the new point to the old end is
                            // checked on the next i.
                            A2 = intersection;
                        }

                        if (!pts2.Contains(intersection))
                        {
                            pts2.Insert(j + 1, intersection);
                            totalIntersections++;
                            // Moving j past the inserted point means the next j starts from the
                            // new vertex, so the same crossing is not found again.
                            j++;
                        }
                    }
                }
            }

            if (totalIntersections >= 1)
            {
                // The undo snapshot and the swap happen only when a point was added. Otherwise the
                // figures keep their original arrays.
                SaveStateForUndo();
                fig1.figs = pts1.ToArray();
                fig2.figs = pts2.ToArray();
            }



            return $"Ready: {totalIntersections} intersection points inserted.";

        }

        /// <summary>
        /// Writes each segment's line as a*x + b*y = c and solves the pair with Cramer's rule. For
        /// A(0,0) B(10,10) and C(0,10) D(10,0), the denominator is -200, x = -1000 / -200 = 5 and y
        /// = -1000 / -200 = 5.
        /// </summary>
        public static bool SegmentIntersect(Point A, Point B, Point C, Point D, out Point I)
        {
            I = default;

            double a1 = B.Y - A.Y;
            double b1 = A.X - B.X;
            double c1 = a1 * A.X + b1 * A.Y;

            double a2 = D.Y - C.Y;
            double b2 = C.X - D.X;
            double c2 = a2 * C.X + b2 * C.Y;

            double denominator = a1 * b2 - a2 * b1;
            // Parallel lines, including collinear overlapping segments, return false and have no
            // single crossing.
            if (Math.Abs(denominator) < 1e-9) return false; // Lines are parallel  


            double x = (b2 * c1 - b1 * c2) / denominator;
            double y = (a1 * c2 - a2 * c1) / denominator;

            // 1. Obtain valid X and Y ranges for segment AB
            double ABminX = Math.Min(A.X, B.X) - 0.001;
            double ABmaxX = Math.Max(A.X, B.X) + 0.001;
            double ABminY = Math.Min(A.Y, B.Y) - 0.001;
            double ABmaxY = Math.Max(A.Y, B.Y) + 0.001;

            // 2. Obtain valid X and Y ranges for segment CD
            double CDminX = Math.Min(C.X, D.X) - 0.001;
            double CDmaxX = Math.Max(C.X, D.X) + 0.001;
            double CDminY = Math.Min(C.Y, D.Y) - 0.001;
            double CDmaxY = Math.Max(C.Y, D.Y) + 0.001;

            // 3. Securely check that (x, y) belongs to both segments  
            bool insideAB = (x >= ABminX && x <= ABmaxX && y >= ABminY && y <= ABmaxY);
            bool insideCD = (x >= CDminX && x <= CDmaxX && y >= CDminY && y <= CDmaxY);

            if (!insideAB || !insideCD) return false;


            // The result is rounded to integer point units, so it can move by up to half a unit
            // from the exact crossing.
            I = new Point((int)Math.Round(x), (int)Math.Round(y));
            return true;
        }

        #region KEYBOARD

        /// <summary>
        /// Keys act on the hovered item when menu_available is 1, on the selection when it is 2,
        /// and only on selection commands when it is 3. The canvas is redrawn after every key.
        /// </summary>
        private void PictureBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // hover
            if (menu_available == 1)
            {
                // In hover mode the same key can mean different things by work mode. S sets pass
                // depth on an object but splits at a point, and Delete removes an object, a point
                // or a segment.
                switch (obj_pt_segment)
                {
                    case obj:
                        if (e.KeyCode == Keys.Delete) del_obj_strip_menu();          // delete
                        if (e.KeyCode == Keys.R) reverse_obj_strip_menu(1);  //reverse
                        if (e.KeyCode == Keys.P) EditSelectedFigures(1);       // position
                        if (e.KeyCode == Keys.H) flip_x_y(0, 1);
                        if (e.KeyCode == Keys.V) flip_x_y(1, 1);
                        if (e.KeyCode == Keys.T) tooldiameter_menu(1);
                        if (e.KeyCode == Keys.F) feed_menu(1);
                        if (e.KeyCode == Keys.D) dept_btn(1);
                        if (e.KeyCode == Keys.S) depth_pass_btn(1);
                        if (e.KeyCode == Keys.C) toolD_comp_btn(1);
                        if (e.KeyCode == Keys.W) close_obj_strip_menu(1);

                        break;
                    case pt:
                        if (e.KeyCode == Keys.A) PivotA_strip_menu();         // pivotA
                        if (e.KeyCode == Keys.B) PivotB_strip_menu();         // pivotB
                        if (e.KeyCode == Keys.O) placeOrigin_strip_menu();    // origin
                        if (e.KeyCode == Keys.S) breakapart_strip_menu();     // split
                        if (e.KeyCode == Keys.Delete) delpoint_strip_menu();  //delete
                        if (e.KeyCode == Keys.P) pointpos_strip_menu(); // point position

                        break;
                    case segment:
                        if (e.KeyCode == Keys.Delete) del_segment_strip_menu();  //delete segment


                        break;
                }
            }


            //else selected
            if (menu_available == 2)
            {
                // These calls pass 0, so they act on the selection rather than on the hovered
                // figure.
                if (e.KeyCode == Keys.Delete) delete_selected();  // delete
                if (e.KeyCode == Keys.R) reverse_obj_strip_menu(0);  //reverse
                if (e.KeyCode == Keys.P) EditSelectedFigures(0);       // position
                if (e.KeyCode == Keys.H) flip_x_y(0, 0);
                if (e.KeyCode == Keys.V) flip_x_y(1, 0);
                if (e.KeyCode == Keys.T) tooldiameter_menu(0);
                if (e.KeyCode == Keys.F) feed_menu(0);
                if (e.KeyCode == Keys.D) dept_btn(0);
                if (e.KeyCode == Keys.S) depth_pass_btn(0);
                if (e.KeyCode == Keys.C) toolD_comp_btn(0);
                if (e.KeyCode == Keys.W) close_obj_strip_menu(0);

                if (e.KeyCode == Keys.A) change_size_selected();
                if (e.KeyCode == Keys.L) select_drills_nodrills(0);
                if (e.KeyCode == Keys.O) select_drills_nodrills(1);
                if (e.KeyCode == Keys.X) SelectAllFigures(true);
                if (e.KeyCode == Keys.Z) SelectAllFigures(false);
            }

            if (menu_available == 3)
            {
                if (e.KeyCode == Keys.L) select_drills_nodrills(0);
                if (e.KeyCode == Keys.O) select_drills_nodrills(1);
                if (e.KeyCode == Keys.X) SelectAllFigures(true);
                if (e.KeyCode == Keys.Z) SelectAllFigures(false);
            }


            // Escape cancels a half-made point join by forgetting the picked object and point, but
            // stays in join mode.
            if (e.KeyCode == Keys.Escape)
            {
                if (status_var == status_point_join_obj)
                {
                    Join_obj_indx = -1;
                    Join_obj_pindx = -1;
                }
            }
            pictureBox1.Invalidate();
        }
        #endregion KEYBOARD

        private void gCodeSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog starts from the current values. Only OK copies its values back and stores
            // them in the settings, so Cancel changes nothing.
            using (gcodeset f_gcodeset = new gcodeset(clearance, feedclearance, F2_drill_feed, F3_raise_feed, F4_fast_bw_objects, 
                                                        Pause_clearance, Go_to_C_bw_Passes,how_to_export_feed,g_code_file_ext)
                                                        )
            {
                if (f_gcodeset.ShowDialog(this) == DialogResult.OK)
                {
                    clearance = f_gcodeset.clearance;
                    feedclearance = f_gcodeset.feedclearance;
                    F2_drill_feed = f_gcodeset.F2_drill_feed;
                    F3_raise_feed = f_gcodeset.F3_raise_feed;
                    F4_fast_bw_objects = f_gcodeset.F4_fast_bw_objects;
                    Pause_clearance = f_gcodeset.Pause_clearance;
                    Go_to_C_bw_Passes = f_gcodeset.Go_to_C_bw_Passes;
                    how_to_export_feed = f_gcodeset.how_to_export_feed;
                    g_code_file_ext = f_gcodeset.g_code_file_ext;
                    save_g_code_par();                  
                }
            }
        }
        #region ICONS

        /// <summary>
        /// Each handler sets the work mode, which picks the keyboard branch, and resets all three
        /// button images so that only the chosen button shows its alternate image.
        /// </summary>
        private void work_obj_btn_Click(object sender, EventArgs e)
        {
            obj_pt_segment = obj;
            work_obj_btn.BackgroundImage = vector_cnc.Properties.Resources.objp;
            work_pt_btn.BackgroundImage = vector_cnc.Properties.Resources.point;
            work_seg_btn.BackgroundImage = vector_cnc.Properties.Resources.segm;
        }

        private void work_pt_btn_Click(object sender, EventArgs e)
        {
            obj_pt_segment = pt;
            work_obj_btn.BackgroundImage = vector_cnc.Properties.Resources.obj;
            work_pt_btn.BackgroundImage = vector_cnc.Properties.Resources.pointp;
            work_seg_btn.BackgroundImage = vector_cnc.Properties.Resources.segm;
        }

        private void work_seg_btn_Click(object sender, EventArgs e)
        {
            obj_pt_segment = segment;
            work_obj_btn.BackgroundImage = vector_cnc.Properties.Resources.obj;
            work_pt_btn.BackgroundImage = vector_cnc.Properties.Resources.point;
            work_seg_btn.BackgroundImage = vector_cnc.Properties.Resources.segmp;
        }
        private void btn_pts_join_Click(object sender, EventArgs e)
        {
            // Join mode can only be entered from the free status, and can be left by the same
            // button. In any other status the click is ignored.
            if ((status_var != status_free) && (status_var != status_point_join_obj)) return; //dont allow join w/o SML mode

            if (status_var != status_point_join_obj)
            {
                // The join indices start at -1, so no point is picked on entering join mode.
                Join_obj_indx = -1;
                Join_obj_pindx = -1;
                status_var = status_point_join_obj;
                btn_pts_join.BackgroundImage = vector_cnc.Properties.Resources.j4;
            }
            else
            {
                status_var = status_free;
                btn_pts_join.BackgroundImage = vector_cnc.Properties.Resources.j3;
            }
        }
        #endregion
        /// <summary>
        /// The context menu is rebuilt on every timer tick, so it follows the current hover and
        /// selection.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            set_context_menu();
        }


        private void button1_Click_1(object sender, EventArgs e)
        {
            simpl_objects();
        }

        /// <summary>
        /// Reads the G-code parameters from the application settings. Its names match
        /// save_g_code_par one for one.
        /// </summary>
        void load_g_code_par()
        {
            clearance = Properties.Settings.Default.gcode_clearance;
            feedclearance = Properties.Settings.Default.gcode_f1;
            F2_drill_feed = Properties.Settings.Default.gcode_f2;
            F3_raise_feed = Properties.Settings.Default.gcode_f3;
            F4_fast_bw_objects = Properties.Settings.Default.gcode_f4;
            Pause_clearance = Properties.Settings.Default.gcode_p;
            Go_to_C_bw_Passes = Properties.Settings.Default.gcode_moveC;
            how_to_export_feed = Properties.Settings.Default.gcode_feed_export; 
            g_code_file_ext = Properties.Settings.Default.gcode_file_ext;
        }


        void save_g_code_par()
        {
            Properties.Settings.Default.gcode_clearance = clearance;
            Properties.Settings.Default.gcode_f1 = feedclearance;
            Properties.Settings.Default.gcode_f2 = F2_drill_feed;
            Properties.Settings.Default.gcode_f3 = F3_raise_feed;
            Properties.Settings.Default.gcode_f4 = F4_fast_bw_objects;
            Properties.Settings.Default.gcode_p = Pause_clearance;
            Properties.Settings.Default.gcode_moveC = Go_to_C_bw_Passes;
            Properties.Settings.Default.gcode_feed_export = how_to_export_feed;
            Properties.Settings.Default.gcode_file_ext = g_code_file_ext;

            // Without Save the new values would last only until the application exits.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Rotates every selected figure about the pivot by the angle in the numeric box. sign is
        /// the direction: 1 keeps the angle and -1 reverses it.
        /// </summary>
        void rotate_all_fig(int sign)
        {
            var selectedFigures = F.Where(f => f.selected).ToList();
            if (selectedFigures.Count == 0) MessageBox.Show("There are not selected objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
                SaveStateForUndo();

                // The pivot is stored in output units and multiplied by 1000 to match the point
                // units, so a pivot at (1.5, 2) becomes (1500, 2000).
                PointF pivot = new PointF(pivotWorld.X * 1000, pivotWorld.Y * 1000);
                double angle = (double)angle_numUpDn.Value;
                foreach (var fig in F.Where(f => f.selected))
                {
                    RotateFigure(fig, pivot, angle * sign);
                }
                pictureBox1.Invalidate();
            }



        }

        private void placeOriginToolStripMenuItem_Click(object sender, EventArgs e)
        {
            placeOrigin_strip_menu();
        }

        /// <summary>
        /// Setting the origin needs a figure under the mouse. Otherwise only an error is shown.
        /// </summary>
        void placeOrigin_strip_menu()
        {
            if (hoverFigure == null)
                MessageBox.Show("No hover object", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else set_origin_position(1);
        }

        /// <summary>
        /// Runs whenever the status value changes and shows the matching hint. Unknown values show
        /// the plain label, like the free status.
        /// </summary>
        private void Form1_CounterChanged(object sender, IntChangedEventArgs e)
        {
            switch (e.NewValue)
            {
                case status_free:
                    status_lbl.Text = "Status :";
                    break;
                case status_mill_order:
                    status_lbl.Text = ("Status : Sequentially select the objects in the milling order");
                    break;
                case status_select_join_obj:
                    status_lbl.Text = ("Status : Select end points of object(s) to connect");
                    break;
                case status_point_join_obj:
                    status_lbl.Text = ("Status : Select two points to join");
                    break;
                default:
                    status_lbl.Text = "Status :";
                    break;
            }
        }



        #region FORM
        /// <summary>
        /// Disposes the designer's components before the base form is disposed, and only when
        /// called with disposing set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion FORM




    }
}
