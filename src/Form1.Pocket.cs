/*
 * Builds pocket-fill toolpaths by offsetting a selected closed contour inward, ring after ring,
 * with the Clipper library. One fill ignores other figures; the other steers around islands that
 * lie inside the source. This part of the form also holds the origin and pivot dialogs, numeric
 * key filters for coordinate boxes, an aperture lookup and a boolean merge of two figures. All
 * geometry lives in the shared figure list F, and every figure added here goes to its end, which
 * add_list_new_generated_figures relies on to recover the new indexes. The Clipper helpers expect
 * closed paths whose first and last points are equal, and they return empty results otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        //algoritam za Fill
        private void fill_noisland_btn_Click(object sender, EventArgs e)
        {
            // Exactly one figure must be selected. selected_figura is found before the checks
            // below, but its -1 for no selection is never used because the null check returns
            // first.
            List<Figure> selectedF = F.Where(f => f.selected).ToList();
            int selected_figura = F.FindIndex(f => f.selected);
            List<List<System.Drawing.Point>> ofsetList;
            if (selectedF.Count > 1)
            {
                MessageBox.Show(string.Format("More than 1 object selected! (count: {0})", selectedF.Count), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Figure inputfigure = F.FirstOrDefault(f => f.selected);
            if (inputfigure == null)
            {
                MessageBox.Show("Select a figure first.");
                return;
            }
            // The undo snapshot is taken only after validation, so rejected clicks leave no undo
            // entry.
            SaveStateForUndo();
            int total_rings = 0;
            int ring_count;
            // Each pass asks generate_ofset_path for the rings of the current contour and adds
            // them all as new figures. It then feeds the last added ring into the next pass. The
            // loop ends on the first pass that yields no ring.
            do
            {
                ofsetList = generate_ofset_path(inputfigure, 0.6, 1);
                ring_count = ofsetList.Count;
                if (ring_count > 0)
                {
                    total_rings += ring_count;
                    int ring = 0;
                    do
                    {
                        // Every ring copies type, tool, depth and arc settings from the originally
                        // selected figure, not from the previous ring.
                        Figure newFigure = new Figure
                        {
                            selected = false,
                            figs = ofsetList[ring].ToArray(),
                            figure = F[selected_figura].figure,
                            tooldiameter = F[selected_figura].tooldiameter,
                            tool_feed = F[selected_figura].tool_feed,
                            tool_d_compensate = F[selected_figura].tool_d_compensate,
                            depth = F[selected_figura].depth,
                            depth_pass = F[selected_figura].depth_pass,
                            radius = F[selected_figura].radius,
                            start_angle = F[selected_figura].start_angle,
                            end_angle = F[selected_figura].end_angle
                        };
                        F.Add(newFigure);
                        ring++;
                    } while (ring < ring_count);
                    // Only the last ring of a pass is offset further, so when a pass yields
                    // several rings the others get no inner rings of their own.
                    inputfigure = F[F.Count - 1];
                }
            } while (ring_count > 0); 
            pictureBox1.Invalidate();
            // total_rings counts every figure added across all passes.
            MessageBox.Show(string.Format("Created {0} inner contours.", total_rings), "Fill");
        }
        /// <summary>
        /// Returns true when the two closed polygons share any area, judged by a Clipper
        /// intersection using Execute's default fill rule. An empty polygon, or one whose first
        /// point differs from its last, gives false without calling Clipper.
        /// </summary>
        private bool if_two_polygons_are_overlapping(List<Point> obj1List, List<Point> obj2List)
        {
            if (obj1List.Count == 0 || obj2List.Count == 0)
                return false;
            if (obj1List[0].X != obj1List[obj1List.Count - 1].X || obj1List[0].Y != obj1List[obj1List.Count - 1].Y ||
                    obj2List[0].X != obj2List[obj2List.Count - 1].X || obj2List[0].Y != obj2List[obj2List.Count - 1].Y)
                return false;
            ClipperLib.IntPoint int_point = new ClipperLib.IntPoint();
            // Points are copied into Clipper integer points as they are, with no scaling, so
            // results come back in the same units.
            List<ClipperLib.IntPoint> listTelo1 = new List<ClipperLib.IntPoint>(obj1List.Count);
            List<ClipperLib.IntPoint> listTelo2 = new List<ClipperLib.IntPoint>(obj2List.Count);
            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
            int cotr1;
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = obj1List[cotr1].X;
                int_point.Y = obj1List[cotr1].Y;
                listTelo1.Add(int_point);
                cotr1++;
            }
            while (cotr1 < obj1List.Count);
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = obj2List[cotr1].X;
                int_point.Y = obj2List[cotr1].Y;
                listTelo2.Add(int_point);
                cotr1++;
            }
            while (cotr1 < obj2List.Count);
            ClipperLib.Clipper cl2;
            cl2 = new ClipperLib.Clipper();
            cl2.AddPath(listTelo1, ClipperLib.PolyType.ptSubject, true);
            cl2.AddPath(listTelo2, ClipperLib.PolyType.ptClip, true);
            cl2.Execute(ClipperLib.ClipType.ctIntersection, solution);
            // Only whether an intersection exists matters; the shape of the overlap is discarded.
            if (solution.Count == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Computes obj2 minus obj1. An empty result means obj2 lies entirely inside obj1, so true
        /// here means "obj1 contains obj2".
        /// </summary>
        private bool object1_contains_object2(List<Point> obj1List, List<Point> obj2List)
        {
            // The same input rules as the overlap test apply: an empty or open path makes this
            // return false, which callers read as "not contained".
            if (obj1List.Count == 0 || obj2List.Count == 0)
                return false;
            if (obj1List[0].X != obj1List[obj1List.Count - 1].X || obj1List[0].Y != obj1List[obj1List.Count - 1].Y ||
                    obj2List[0].X != obj2List[obj2List.Count - 1].X || obj2List[0].Y != obj2List[obj2List.Count - 1].Y)
                return false;
            ClipperLib.IntPoint int_point = new ClipperLib.IntPoint();
            List<ClipperLib.IntPoint> listTelo1 = new List<ClipperLib.IntPoint>(obj1List.Count);
            List<ClipperLib.IntPoint> listTelo2 = new List<ClipperLib.IntPoint>(obj2List.Count);
            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();
            int cotr1;
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = obj1List[cotr1].X;
                int_point.Y = obj1List[cotr1].Y;
                listTelo1.Add(int_point);
                cotr1++;
            }
            while (cotr1 < obj1List.Count);
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = obj2List[cotr1].X;
                int_point.Y = obj2List[cotr1].Y;
                listTelo2.Add(int_point);
                cotr1++;
            }
            while (cotr1 < obj2List.Count);
            // proverka dali edin poligon e malak i shte se namira vatre v poveche golqm obekt
            ClipperLib.Clipper cl2;
            cl2 = new ClipperLib.Clipper();
            cl2.AddPath(listTelo1, ClipperLib.PolyType.ptClip, true);
            cl2.AddPath(listTelo2, ClipperLib.PolyType.ptSubject, true);
            // Example: with obj1 a 10 by 10 square and obj2 a 2 by 2 square inside it, obj2 minus
            // obj1 is empty, so the result is true. If obj2 pokes out, the remainder is non-empty
            // and the result is false. Identical polygons also give true.
            cl2.Execute(ClipperLib.ClipType.ctDifference, solution);
            if (solution.Count == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Offsets one closed path by half the tool diameter with square joins. posoka 0 uses delta
        /// 0, 1 uses -dtool/2 and 2 uses +dtool/2; any other value leaves Result empty. Example:
        /// dtool 1000 with posoka 1 shrinks the path by 500 units. The ClipperOffset arguments are
        /// its miter limit and arc tolerance.
        /// </summary>
        public static void generate_ofset_path_array(double dtool, List<System.Drawing.Point> inarray, int posoka, out List<List<System.Drawing.Point>> Result)
        {
            int cotr1 = 0;
            int cotr2 = 0;
            ClipperLib.ClipperOffset co = new ClipperLib.ClipperOffset(25, 0);
            List<ClipperLib.IntPoint> listTelo = new List<ClipperLib.IntPoint>(inarray.Count);
            ClipperLib.IntPoint int_point = new ClipperLib.IntPoint();
            List<List<ClipperLib.IntPoint>> Result1 = new List<List<ClipperLib.IntPoint>>();
            List<System.Drawing.Point> obek1 = new List<System.Drawing.Point>();
            Result = new List<List<System.Drawing.Point>>();
            cotr1 = 0;
            // inarray must hold at least one point, because this do-while reads inarray[0] before
            // the closed-path check below.
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = inarray[cotr1].X;
                int_point.Y = inarray[cotr1].Y;
                listTelo.Add(int_point);
                cotr1++;
            }
            while (cotr1 < inarray.Count);
            // chekvam dali vkarvniq obeckt poligon e zatvoren
            if (inarray[0].X != inarray[inarray.Count - 1].X || inarray[0].Y != inarray[inarray.Count - 1].Y)
                return;
            // Any open input has already returned with Result empty, and callers treat an empty
            // Result as "nothing left to offset".
            co.AddPath(listTelo, ClipperLib.JoinType.jtSquare, ClipperLib.EndType.etClosedPolygon);
            switch (posoka)
            {
                case 0:
                    co.Execute(ref Result1, 0);
                    break;
                case 1:
                    co.Execute(ref Result1, -dtool / 2);
                    break;
                case 2:
                    co.Execute(ref Result1, +dtool / 2);
                    break;
            }
            // A shrink larger than the shape makes Clipper return no paths, which ends the
            // caller's inward chain. A shrink can also split one shape into several paths, and all
            // of them are returned.
            if (Result1.Count == 0)
                return;
            cotr1 = 0;
            do
            {
                obek1 = new List<System.Drawing.Point>();
                cotr2 = 0;
                do
                {
                    System.Drawing.Point point = new System.Drawing.Point();
                    int_point = Result1[cotr1][cotr2];
                    // Clipper's 64-bit coordinates are cast back to int.
                    point.X = (int)int_point.X;
                    point.Y = (int)int_point.Y;
                    obek1.Add(point);
                    cotr2++;
                }
                while (cotr2 < Result1[cotr1].Count);
                // ako fguri poligonite ne sa zatvoreni (Clipper biblioteka vrakia w ne-zatvoreni figuri.. // problem na bibliotekata
                if (obek1[0] != obek1[obek1.Count - 1])
                {
                    // The path is closed by putting its last point in front, so each returned path
                    // satisfies the first-equals-last rule that the other helpers check.
                    obek1.Insert(0, obek1[obek1.Count - 1]);
                }
                Result.Add(obek1);
                cotr1++;
            }
            while (cotr1 < Result1.Count);
        }
        /// <summary>
        /// Lists the indexes of the last count figures in F, newest first. Example: with F.Count 10
        /// and count 3 it gives [9, 8, 7]. The indexes are right only if called straight after
        /// those figures were appended and before anything is removed from F.
        /// </summary>
        private void add_list_new_generated_figures(out List<int> array_indexes, int count)
        {
            array_indexes = new List<int>();
            if (count == 0)
                return;
            int cotr;
            cotr = 0;
            do
            {
                array_indexes.Add(F.Count - 1 - cotr);
                cotr++;
            } while (cotr < count);
        }
        /// <summary>
        /// Copies figure fnum's points into a new list. An index at or past F.Count, or a figure
        /// with no points, gives an empty list.
        /// </summary>
        private void figura_to_list_points(int fnum, out List<Point> objList)
        {
            objList = new List<Point>();
            if (fnum >= F.Count)
                return;
            if (F[fnum].figs.Length == 0)
                return;
            int cotr;
            cotr = 0;
            do
            {
                System.Drawing.Point imp1 = new System.Drawing.Point();
                imp1.X = F[fnum].figs[cotr].X;
                imp1.Y = F[fnum].figs[cotr].Y;
                objList.Add(imp1);
                cotr++;
            } while (cotr < F[fnum].figs.Length);
        }
        /// <summary>
        /// par picks the subject: 1 makes obj1 the subject and obj2 the clip, any other value swaps
        /// them. par1 1 runs a union and any other value a difference, so par 1 with par1 0 gives
        /// obj1 minus obj2. Both sides use the non-zero fill rule. Empty or open inputs, or an
        /// empty Clipper result, leave res empty.
        /// </summary>
        private void difference_two_objects(List<System.Drawing.Point> obj1, List<System.Drawing.Point> obj2, out List<List<System.Drawing.Point>> res, int par, int par1)
        {
            res = new List<List<System.Drawing.Point>>();
            if (obj1.Count == 0)
                return;
            if (obj2.Count == 0)
                return;
            if (obj1[0] != obj1[obj1.Count - 1] || obj2[0] != obj2[obj2.Count - 1])
                return;
            List<ClipperLib.IntPoint> listTelo1 = new List<ClipperLib.IntPoint>();
            List<ClipperLib.IntPoint> listTelo2 = new List<ClipperLib.IntPoint>();
            ClipperLib.IntPoint imp1 = new ClipperLib.IntPoint();
            int cotr1 = 0;
            do
            {
                imp1 = new ClipperLib.IntPoint();
                imp1.X = obj1[cotr1].X;
                imp1.Y = obj1[cotr1].Y;
                listTelo1.Add(imp1);
                cotr1++;
            } while (cotr1 < obj1.Count);
            cotr1 = 0;
            do
            {
                imp1 = new ClipperLib.IntPoint();
                imp1.X = obj2[cotr1].X;
                imp1.Y = obj2[cotr1].Y;
                listTelo2.Add(imp1);
                cotr1++;
            } while (cotr1 < obj2.Count);
            List<List<ClipperLib.IntPoint>> simple = new List<List<ClipperLib.IntPoint>>();
            ClipperLib.Clipper clip = new ClipperLib.Clipper();
            if (par == 1)
            {
                clip.AddPath(listTelo1, ClipperLib.PolyType.ptSubject, true);
                clip.AddPath(listTelo2, ClipperLib.PolyType.ptClip, true);
            }
            else
            {
                clip.AddPath(listTelo2, ClipperLib.PolyType.ptSubject, true);
                clip.AddPath(listTelo1, ClipperLib.PolyType.ptClip, true);
            }
            if (par1 == 1)
            {
                clip.Execute(ClipperLib.ClipType.ctUnion, simple, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            }
            else
            {
                clip.Execute(ClipperLib.ClipType.ctDifference, simple, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            }
            // The guard is needed because list_intpoint_to_list_point reads In[0] unconditionally.
            if (simple.Count > 0)
                list_intpoint_to_list_point(simple, out res);
        }
        /// <summary>
        /// Converts Clipper paths to point lists, truncating coordinates to int. Each path is
        /// closed by appending its first point when the last point differs. In and each path inside
        /// it must be non-empty, since both loops are do-while.
        /// </summary>
        private void list_intpoint_to_list_point(List<List<ClipperLib.IntPoint>> In, out List<List<System.Drawing.Point>> Result)
        {
            Result = new List<List<System.Drawing.Point>>();
            int cotr, cotr1, x1, y1;
            List<Point> obekt1 = new List<Point>();
            cotr1 = 0;
            do
            {
                cotr = 0;
                obekt1 = new List<Point>();
                Point imp1l;
                do
                {
                    imp1l = new System.Drawing.Point();
                    imp1l.X = (int)In[cotr1][cotr].X;
                    imp1l.Y = (int)In[cotr1][cotr].Y;
                    obekt1.Add(imp1l);
                    cotr++;
                } while (cotr < In[cotr1].Count);
                // After the inner loop, imp1l holds the last converted point, which is compared
                // with the first.
                x1 = imp1l.X;
                y1 = imp1l.Y;
                if (x1 != (int)In[cotr1][0].X || y1 != (int)In[cotr1][0].Y)
                {
                    imp1l = new Point();
                    imp1l.X = (int)In[cotr1][0].X;
                    imp1l.Y = (int)In[cotr1][0].Y;
                    obekt1.Add(imp1l);
                }
                Result.Add(obekt1);
                cotr1++;
            } while (cotr1 < In.Count);
        }
        /// <summary>
        /// Appends one unselected figure per path, copying type, tool, depth and arc settings from
        /// F[sel_indx] but setting tool_d_compensate to 0. Because the figures are appended,
        /// sel_indx still points to the same source figure after each call.
        /// </summary>
        private void figure_add(List<List<System.Drawing.Point>> Result, int sel_indx)
        {
            int cnt = Result.Count;
            if (cnt > 0)
            {
                int ii = 0;
                do
                {
                    Figure newFigure = new Figure
                    {
                        selected = false,
                        figs = Result[ii].ToArray(),
                        figure = F[sel_indx].figure,
                        tooldiameter = F[sel_indx].tooldiameter,
                        tool_feed = F[sel_indx].tool_feed,
                        tool_d_compensate = 0,
                        depth = F[sel_indx].depth,
                        depth_pass = F[sel_indx].depth_pass,
                        radius = F[sel_indx].radius,
                        start_angle = F[sel_indx].start_angle,
                        end_angle = F[sel_indx].end_angle
                    };
                    F.Add(newFigure);
                    ii++;
                } while (ii < cnt);
            }
        }
        /// <summary>
        /// Fills source with inward rings dtool/2 apart and bends them around islands, meaning
        /// other figures lying wholly inside source. Islands are grown into obstacles. Each new
        /// contour then goes through a worklist: it is either cut by a crossing obstacle, dropped
        /// inside one, or offset inward again. Contours replaced by cuts are deleted from F at the
        /// end. selected_figura must be the index of source in F.
        /// </summary>
        private void FillFigureWithOffsetsAvoidingObstacles(Figure source, double dtool, int selected_figura)
        {
            List<List<Point>> Result = new List<List<Point>>();
            Point im;
            List<Point> objToTest = new List<Point>();
            List<List<Point>> compleksFigureList1 = new List<List<Point>>();
            // kopiram inp figura
            int cotr = 0, cotr1 = 0;
            // source must have at least one point.
            do
            {
                im = new Point();
                im.X = source.figs[cotr].X;
                im.Y = source.figs[cotr].Y;
                objToTest.Add(im);
                cotr++;
            } while (cotr < source.figs.Length);// kopiram inp figura - end
            List<int> selFigList = new List<int>();
            cotr = 0;
            bool contains;
            int cnt_fig, selF;
            int matchIndexList;
            // Any figure that does not overlap source, or overlaps it without lying fully inside
            // it, goes into selFigList and is skipped later. What remains are the islands wholly
            // inside source. Each figure checked here must have at least one point.
            do
            {
                if (cotr != selected_figura)
                {
                    cotr1 = 0;
                    List<Point> obj1List = new List<Point>();
                    do
                    {
                        im = new Point();
                        im.X = F[cotr].figs[cotr1].X;
                        im.Y = F[cotr].figs[cotr1].Y;
                        obj1List.Add(im);
                        cotr1++;
                    } while (cotr1 < F[cotr].figs.Length);
                    // check if two polygons are ovelaping
                    if (if_two_polygons_are_overlapping(objToTest, obj1List))
                    {
                        // test if one contains the other
                        contains = object1_contains_object2(objToTest, obj1List);
                        if (!contains)
                            selFigList.Add(cotr);
                    }
                    else
                        selFigList.Add(cotr);
                }
                cotr++;
            } while (cotr < F.Count);
            // cnt_fig is taken before any figure is added, so the loop below visits only the
            // figures that existed at the start.
            cnt_fig = F.Count;
            cotr = 0;
            cotr1 = 0;
            selF = 0;
            // Each island is passed to generate_ofset_path with dtool and direction 2, and every
            // path it returns is kept as an obstacle in compleksFigureList1. The selFigList search
            // stops at the first match.
            do
            {
                if (cotr != selected_figura)
                {
                    selF = 0;
                    if (selFigList.Count > 0)
                    {
                        cotr1 = 0;
                        do
                        {
                            if (cotr == selFigList[cotr1])
                                selF = 1;
                            cotr1++;
                        } while (cotr1 < selFigList.Count && selF == 0);
                    }
                    if (selF == 0)
                    {
                        Result = generate_ofset_path(F[cotr], dtool, 2);
                        if (Result.Count != 0)
                        {
                            cotr1 = 0;
                            do
                            {
                                compleksFigureList1.Add(Result[cotr1]);
                                cotr1++;
                            } while (cotr1 < Result.Count);
                        }
                    }
                }
                cotr++;
            } while (cotr < cnt_fig);
            // This is the first inward ring: source shrunk by dtool/2, for example 500 units for
            // dtool 1000. If nothing fits, the method returns with F unchanged.
            generate_ofset_path_array(dtool, objToTest, 1, out Result);
            if (Result.Count == 0)
                return;
            figure_add(Result, selected_figura);
            List<int> index_figures_array = new List<int>();
            List<int> index_figures_tmp_array = new List<int>();
            // index_figures_array is the worklist of contour indexes still to process. A value of
            // -1 marks an entry that is done.
            add_list_new_generated_figures(out index_figures_tmp_array, Result.Count);
            index_figures_array.AddRange(index_figures_tmp_array);
            List<int> indexArrayFigureToRemove = new List<int>();
            cotr = 0;
            // The loop condition re-reads Count on each pass, so indexes appended during the loop
            // are processed too. The loop ends once no pending contour yields further paths.
            do
            {
                matchIndexList = 0;
                if (index_figures_array[cotr] >= 0)
                {
                    figura_to_list_points(index_figures_array[cotr], out objToTest);
                    // With no obstacles, each contour is simply shrunk by dtool/2 again and its
                    // results are queued.
                    if (compleksFigureList1.Count == 0)
                    {
                        generate_ofset_path_array(dtool, objToTest, 1, out Result);
                        if (Result.Count > 0)
                        {
                            figure_add(Result, selected_figura);
                            matchIndexList = 1;
                            index_figures_array[cotr] = -1;
                            add_list_new_generated_figures(out index_figures_tmp_array, Result.Count);
                            index_figures_array.AddRange(index_figures_tmp_array);
                        }
                    }
                    else
                    {
                        cotr1 = 0;
                        matchIndexList = 0;
                        do
                        {
                            // The first difference is obstacle minus contour. An empty result
                            // means the obstacle lies wholly within this contour, so it is kept
                            // for a later, smaller contour and the next obstacle is tried.
                            if (if_two_polygons_are_overlapping(compleksFigureList1[cotr1], objToTest))
                            {
                                difference_two_objects(compleksFigureList1[cotr1], objToTest, out Result, 1, 0);
                                if (Result.Count != 0)
                                {
                                    // A non-empty first result means the obstacle crosses the
                                    // contour. The second difference, contour minus obstacle,
                                    // gives the pieces that replace the contour. The obstacle is
                                    // then removed, since its outline is now part of these pieces.
                                    difference_two_objects(compleksFigureList1[cotr1], objToTest, out Result, 0, 0);
                                    if (Result.Count != 0)
                                    {
                                        figure_add(Result, selected_figura);
                                        indexArrayFigureToRemove.Add(index_figures_array[cotr]);
                                        index_figures_array[cotr] = -1;
                                        compleksFigureList1.RemoveAt(cotr1);
                                        matchIndexList = 1;
                                        add_list_new_generated_figures(out index_figures_tmp_array, Result.Count);
                                        index_figures_array.AddRange(index_figures_tmp_array);
                                        // Setting cotr1 to Count ends the obstacle loop after its
                                        // increment. cotr = -1 restarts the worklist at 0, and
                                        // entries already set to -1 are skipped.
                                        cotr1 = compleksFigureList1.Count;
                                        cotr = -1;
                                    }
                                    else
                                    {
                                        // The contour lies wholly inside the grown obstacle, so it
                                        // is dropped and not offset further inward.
                                        indexArrayFigureToRemove.Add(index_figures_array[cotr]);
                                        index_figures_array[cotr] = -1;
                                        matchIndexList = 1;
                                        cotr1 = compleksFigureList1.Count;
                                    }
                                }
                            }
                            cotr1++;
                        } while (cotr1 < compleksFigureList1.Count);
                        // No obstacle crossed this contour, either because none overlapped or
                        // because all lay wholly inside it, so it is shrunk inward as usual.
                        if (matchIndexList == 0)
                        {
                            generate_ofset_path_array(dtool, objToTest, 1, out Result);
                            if (Result.Count > 0)
                            {
                                figure_add(Result, selected_figura);
                                matchIndexList = 1;
                                index_figures_array[cotr] = -1;
                                add_list_new_generated_figures(out index_figures_tmp_array, Result.Count);
                                index_figures_array.AddRange(index_figures_tmp_array);
                            }
                        }
                    }
                }
                cotr++;
            } while (cotr < index_figures_array.Count);
            // This guard is needed because the removal loop reads remove_indexes[Length - 1]
            // unconditionally.
            if (indexArrayFigureToRemove.Count == 0)
            {
                pictureBox1.Invalidate();
                return;
            }
            // Old ones are removed from list
            int[] remove_indexes = indexArrayFigureToRemove.ToArray();
            // Figures are removed from the highest index down, so each removal leaves the smaller
            // indexes still to be removed valid. Example: [12, 15] removes 15 and then 12. The
            // indexes hold because F only grew during the fill, and each contour is recorded at
            // most once, since its worklist entry turns to -1.
            Array.Sort(remove_indexes);
            cotr = remove_indexes.Length - 1;
            do
            {
                F.RemoveAt(remove_indexes[cotr]);
                cotr--;
            } while (cotr >= 0);
            pictureBox1.Invalidate();
        }


        /// <summary>
        /// Uses the same single-selection rules as the plain fill. The undo snapshot is taken
        /// before any figure is added or removed.
        /// </summary>
        private void fill_Island_btn_Click(object sender, EventArgs e)
        {
            List<Figure> selectedF = F.Where(f => f.selected).ToList();
            if (selectedF.Count > 1)
            {
                MessageBox.Show(string.Format("More than 1 object selected! (count: {0})", selectedF.Count), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            int selected_figura = F.FindIndex(f => f.selected);
            Figure inputfigure = F.FirstOrDefault(f => f.selected);
            if (inputfigure == null)
            {
                MessageBox.Show("Select a figure first.");
                return;
            }
            SaveStateForUndo();
            // inputfigure is F[selected_figura], so the figure skipped in the classification loops
            // is the source itself. A tool diameter of 1000 units is one world unit under the
            // division by 1000 used for the origin.
            FillFigureWithOffsetsAvoidingObstacles(inputfigure, 1000, selected_figura);
            pictureBox1.Invalidate();
        }

        private void xorigin_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets through control keys, digits, ',', '.', '-' and '+'; Handled = true drops any
            // other key. The order of these characters is not checked, so text such as "1-,2" can
            // still be typed.
            if (!Char.IsControl(e.KeyChar)
            && !Char.IsDigit(e.KeyChar)
            && e.KeyChar != ','
            && e.KeyChar != '.'
            && e.KeyChar != '-'
            && e.KeyChar != '+')
            {
                e.Handled = true;
            }
        }
        private void set_origin_pos_btn_Click(object sender, EventArgs e)
        {
            // 0 selects the dialog path of set_origin_position rather than the hovered-point path.
            set_origin_position(0);
        }

        /// <summary>
        /// A non-zero strip_menu moves the origin straight to the hovered point,
        /// hoverFigure.figs[hover_point] divided by 1000, with no dialog. Zero opens the dialog,
        /// seeded with the bounds and center of the selection.
        /// </summary>
        private void set_origin_position(int strip_menu)
        {
            if (strip_menu != 0)
            {
                originWorld = new PointF((float)((hoverFigure.figs[hover_point].X )/ 1000.0),
                   (float)((hoverFigure.figs[hover_point].Y )/ 1000.0));
                return;
            }
            bool selection_made = false;
            double minWx = double.MaxValue, minWy = double.MaxValue, maxWx = double.MinValue, maxWy = double.MinValue;
            double w_width = 0, w_height = 0, zero_X = 0, zero_Y = 0;
            // Bounds cover every point of all selected figures, in world units. Example: X values
            // from 2000 to 6000 give minWx 2, maxWx 6, w_width 4 and zero_X 4.
            if (check_if_there_are_selected_objects(false) == 1)
            {
                List<Figure> selectedF = F.Where(f => f.selected).ToList();
                foreach (Figure figura in selectedF)
                {
                    if (figura.figs == null)
                        continue;
                    foreach (Point tochka in figura.figs)
                    // taka smqta real bounding box
                    {
                        double world_x = (tochka.X ) / 1000.0;
                        double world_y = (tochka.Y) / 1000.0;
                        if (world_x < minWx)
                            minWx = world_x;
                        if (world_x > maxWx)
                            maxWx = world_x;
                        if (world_y < minWy)
                            minWy = world_y;
                        if (world_y > maxWy)
                            maxWy = world_y;
                    }
                }

                w_width = maxWx - minWx;
                w_height = maxWy - minWy;
                zero_X = minWx + w_width / 2;
                zero_Y = minWy + w_height / 2;
                selection_made = true;
            }
            // With no selection, the bounds keep their MaxValue/MinValue seeds and the center
            // stays 0, and selection_made false tells the dialog so. originWorld changes only when
            // the dialog returns OK.
            using (pivot dialog = new pivot(minWx, minWy, maxWx, maxWy, zero_X, zero_Y, originWorld.X, originWorld.Y, selection_made, "Origin" ))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    originWorld = new PointF((float)dialog.pform_x, (float)dialog.pform_y);
                    pictureBox1.Invalidate();
                }

            }
        }
        private void yorigin_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar)
          && !Char.IsDigit(e.KeyChar)
          && e.KeyChar != ','
          && e.KeyChar != '.'
          && e.KeyChar != '-'
          && e.KeyChar != '+')
            {
                e.Handled = true;
            }
        }
        private void xpivot_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same key filter as the origin boxes.
            if (!Char.IsControl(e.KeyChar)
       && !Char.IsDigit(e.KeyChar)
       && e.KeyChar != ','
       && e.KeyChar != '.'
       && e.KeyChar != '-'
       && e.KeyChar != '+')
            {
                e.Handled = true;
            }
        }
        private void ypivot_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar)
        && !Char.IsDigit(e.KeyChar)
        && e.KeyChar != ','
        && e.KeyChar != '.'
        && e.KeyChar != '-'
        && e.KeyChar != '+')
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Mirrors the dialog path of set_origin_position, but seeds and updates pivotWorld and
        /// titles the dialog "Pivot A".
        /// </summary>
        private void set_pivot_pos_btn_Click(object sender, EventArgs e)
        {
            bool selection_made = false;
            double minWx = double.MaxValue, minWy = double.MaxValue, maxWx = double.MinValue, maxWy = double.MinValue;
            double w_width = 0, w_height = 0, zero_X = 0, zero_Y = 0;
            if (check_if_there_are_selected_objects(false) == 1)
            {
                List<Figure> selectedF = F.Where(f => f.selected).ToList();
                foreach (Figure figura in selectedF)
                {
                    if (figura.figs == null)
                        continue;
                    foreach (Point tochka in figura.figs)
                    // taka smqta real bounding box
                    {
                        double world_x = (tochka.X ) / 1000.0;
                        double world_y = (tochka.Y ) / 1000.0;
                        if (world_x < minWx)
                            minWx = world_x;
                        if (world_x > maxWx)
                            maxWx = world_x;
                        if (world_y < minWy)
                            minWy = world_y;
                        if (world_y > maxWy)
                            maxWy = world_y;
                    }
                }

                w_width = maxWx - minWx;
                w_height = maxWy - minWy;
                zero_X = minWx + w_width / 2;
                zero_Y = minWy + w_height / 2;
                selection_made = true;
            }
            using (pivot dialog = new pivot(minWx, minWy, maxWx, maxWy, zero_X, zero_Y, pivotWorld.X, pivotWorld.Y, selection_made, "Pivot A"))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    pivotWorld = new PointF((float)dialog.pform_x, (float)dialog.pform_y);
                    pictureBox1.Invalidate();
                }
            }
        }

        private void importGerberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            import_gerber();
        }
        /// <summary>
        /// Linear search for the first aperture whose index_ap equals val, stopping at that match.
        /// When nothing matches the result is 0, the same as a match at position 0. aprt must be
        /// non-empty, because aprt[0] is read first.
        /// </summary>
        private void get_current_aperture_index(System.Collections.Generic.List<Aperture> aprt, int val, out int current_aperture)
        {
            current_aperture = 0;
            int cotr, found;
            cotr = 0;
            found = 0;
            do
            {
                if (aprt[cotr].index_ap == val)
                {
                    current_aperture = cotr;
                    found = 1;
                }
                cotr++;
            } while (cotr < aprt.Count && found == 0);
        }
        private bool CombineObjectsGerber(int o1, int o2, int figtip, bool tipoverride, int parameter, int par1)
        {
            // figs_cur is a form field reused as a scratch buffer; it is reset here and cleared
            // after each figure built below.
            this.figs_cur = new System.Collections.Generic.List<Point>();
            Point im;
            System.Collections.Generic.List<ClipperLib.IntPoint> listTelo1 = new System.Collections.Generic.List<ClipperLib.IntPoint>(F[o1].figs.Length);
            System.Collections.Generic.List<ClipperLib.IntPoint> listTelo2 = new System.Collections.Generic.List<ClipperLib.IntPoint>(F[o2].figs.Length);
            ClipperLib.IntPoint int_point = new ClipperLib.IntPoint();
            System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>> solution = new System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>();
            int cotr1;
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = F[o1].figs[cotr1].X;
                int_point.Y = F[o1].figs[cotr1].Y;
                listTelo1.Add(int_point);
                cotr1++;
            }
            while (cotr1 < F[o1].figs.Length);
            cotr1 = 0;
            do
            {
                int_point = new ClipperLib.IntPoint();
                int_point.X = F[o2].figs[cotr1].X;
                int_point.Y = F[o2].figs[cotr1].Y;
                listTelo2.Add(int_point);
                cotr1++;
            }
            while (cotr1 < F[o2].figs.Length);
            ClipperLib.Clipper cl2;
            cl2 = new ClipperLib.Clipper();
            cl2.AddPath(listTelo1, ClipperLib.PolyType.ptSubject, true);
            cl2.AddPath(listTelo2, ClipperLib.PolyType.ptClip, true);
            // The intersection acts as a gate: figures that do not touch return false and F is
            // left unchanged.
            cl2.Execute(ClipperLib.ClipType.ctIntersection, solution);
            if (solution.Count == 0)
                return false;
            // The roles are swapped for the real operation, with o2 as subject and o1 as clip, so
            // p_differ yields o2 minus o1. parameter 0 forces a union whatever poli_union_flag
            // holds.
            cl2 = new ClipperLib.Clipper();
            cl2.AddPath(listTelo1, ClipperLib.PolyType.ptClip, true);
            cl2.AddPath(listTelo2, ClipperLib.PolyType.ptSubject, true);
            int nizi, cotr;
            if (parameter == 0)
            {
                cl2.Execute(ClipperLib.ClipType.ctUnion, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            }
            else
            {
                // If the flag matches none of the four cases, Execute is not called and solution
                // still holds the intersection from the gate.
                switch (Form1.poli_union_flag)
                {
                    case p_union:
                        cl2.Execute(ClipperLib.ClipType.ctUnion, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
                        break;
                    case p_differ:
                        cl2.Execute(ClipperLib.ClipType.ctDifference, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
                        break;
                    case p_intersect:
                        cl2.Execute(ClipperLib.ClipType.ctIntersection, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
                        break;
                    case p_xor:
                        cl2.Execute(ClipperLib.ClipType.ctXor, solution, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
                        break;
                }
            }

            if (solution.Count == 0)
                return false;
            this.figs_cur = new System.Collections.Generic.List<Point>();
            // More than one result path forces the type to Fpolygon unless tipoverride is set.
            if (solution.Count > 1)
            {
                if (!tipoverride)
                    figtip = Form1.Fpolygon;
            }
            cotr = 0;
            do
            {
                if (solution[cotr].Count != 0)
                {
                    nizi = 0;
                    do
                    {
                        im = new System.Drawing.Point((int)solution[cotr][nizi].X, (int)solution[cotr][nizi].Y);
                        this.figs_cur.Add(im);
                        nizi++;
                    }
                    while (nizi < solution[cotr].Count);
                    // Each path is closed by repeating its first point. New figures get only a
                    // type and points; all other settings keep their defaults.
                    im = this.figs_cur[0];
                    this.figs_cur.Add(im);
                    Figure figperec;
                    figperec = new Figure();
                    figperec.figure = figtip;
                    figperec.figs = this.figs_cur.ToArray();
                    F.Add(figperec);
                    this.figs_cur.Clear();
                }
                cotr++;
            }
            while (cotr < solution.Count);
            // The results were appended after both inputs, so they survive these removals.
            // Removing o1 first shifts later indexes down by one. Example: o1 3 and o2 7 remove
            // index 3 and then 6, the former 7; an o2 below o1 stays as it is.
            F.RemoveAt(o1);
            if (o2 > o1)
                o2--;
            F.RemoveAt(o2);
            return true;
        }
    }
}
