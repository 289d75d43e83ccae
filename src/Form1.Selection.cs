/*
 * Handles picking, selecting, joining, reordering, fitting to view, and undo/redo for the figure
 * list F. Figure points are stored as integers in thousandths of a world unit and are divided by
 * 1000 before any geometry. Mouse handlers turn screen positions into world positions with
 * ScreenToWorld and use a pick tolerance of SelectionTolerancePixels divided by scale, then test
 * against figure segments through DistanceToSegment. Joins add a closing point, concatenate two
 * paths at boxed end points, or merge the two nearest ends of two paths; merged results are
 * appended to F. Most editing handlers call SaveStateForUndo before changing F, and undo and redo
 * replace F with cloned snapshots, so F can become a different list object.
 */
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Polygon = System.Collections.Generic.List<ClipperLib.IntPoint>;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<ClipperLib.IntPoint>>;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns true as soon as any single vertex lies in rect, not only when the whole figure
        /// does. A null or empty point array never matches.
        /// </summary>
        bool FigureInsideRectangle(Figure fig, RectangleF rect)
        {
            if (fig.figs == null || fig.figs.Length == 0) return false;

            foreach (var p in fig.figs)
            {
                // Stored integers become world units here, for example X = 12500 becomes 12.5, so
                // they can be compared with the world-space rectangle.
                var pf = new PointF((float)(p.X / 1000.0), (float)(p.Y / 1000.0));
                if (rect.Contains(pf)) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the drag rectangle between dragStart and dragEnd to either close one figure or join
        /// two. It finds the figures touched by the box and requires exactly two boxed vertices.
        /// For one figure these must be its first and last points; for two figures each must be one
        /// end of its figure. Then it hands off to join_objects_points.
        /// </summary>
        private void JoinFiguresInRectangle()
        {
            PointF p1, p2;
            List<int> figs_count = new List<int>();

            // Min and max let the user drag in any direction and still get a rectangle with
            // non-negative width and height in screen pixels.
            Rectangle drawingRegion = Rectangle.FromLTRB(Math.Min(dragStart.X, dragEnd.X),Math.Min(dragStart.Y, dragEnd.Y),Math.Max(dragStart.X, dragEnd.X),Math.Max(dragStart.Y, dragEnd.Y));
            PointF worldStart = ScreenToWorld(drawingRegion.Location);
            PointF worldEnd = ScreenToWorld(new Point(drawingRegion.Right, drawingRegion.Bottom));

            // Min and Abs are applied again after conversion, so the world rectangle has
            // non-negative size whatever the orientation of the screen-to-world mapping.
            RectangleF world = new RectangleF(Math.Min(worldStart.X, worldEnd.X), Math.Min(worldStart.Y, worldEnd.Y), Math.Abs(worldEnd.X - worldStart.X), Math.Abs(worldEnd.Y - worldStart.Y));


            if (F.Count == 0)
            {
                MessageBox.Show("No objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;

            }
            for (int i = 0; i < F.Count; i++)
            {
                if (FigureInsideRectangle(F[i], world)) figs_count.Add(i);

            }
            // A figure counts as touched if any one of its vertices is in the box, so the box must
            // reach exactly one or two figures.
            if (figs_count.Count == 0 || figs_count.Count > 2)
            {
                MessageBox.Show("Must select one object to close or two objects to connect", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The total number of boxed vertices must be 2. For example, if the box holds point 5
            // of figure A and point 0 of figure B, n = 2; if it also holds point 4 of A, n = 3 and
            // the join is refused.
            int n = PointsCountInsideRectangle(F[figs_count[0]], world);

            if (figs_count.Count == 2)
            {
                n += PointsCountInsideRectangle(F[figs_count[1]], world);

            }
            
            // With two touched figures each contributes at least one vertex, so n == 2 means
            // exactly one boxed vertex per figure.
            if (n != 2)
            {                MessageBox.Show("More points are selected", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (figs_count.Count == 1)
            {
                // For a single figure the two boxed vertices must be its first and last points;
                // otherwise at least one is an inner vertex.
                p1 = new PointF((float)(F[figs_count[0]].figs[0].X / 1000.0), (float)(F[figs_count[0]].figs[0].Y / 1000.0));
                p2 = new PointF((float)(F[figs_count[0]].figs[F[figs_count[0]].figs.Length-1].X / 1000.0), (float)(F[figs_count[0]].figs[F[figs_count[0]].figs.Length - 1].Y / 1000.0));

                if(!world.Contains(p1) || !world.Contains(p2))
                {
                    MessageBox.Show("Selected points are not end points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The two index arguments are not read in the single-figure case.
                join_objects_points(figs_count, 0, 0);
                return;

            }

            // -1 marks "no end point boxed"; it survives the checks below only if the boxed vertex
            // is an inner one, which is then rejected.
            int f1_p_indx = -1;
            int f2_p_indx = -1;

            p1 = new PointF((float)(F[figs_count[0]].figs[0].X / 1000.0), (float)(F[figs_count[0]].figs[0].Y / 1000.0));
            p2 = new PointF((float)(F[figs_count[0]].figs[F[figs_count[0]].figs.Length - 1].X / 1000.0), (float)(F[figs_count[0]].figs[F[figs_count[0]].figs.Length - 1].Y / 1000.0));

            // If the figure has a single point, index 0 and Length - 1 coincide and both tests set
            // the same value.
            if (world.Contains(p1))
            {
                f1_p_indx = 0;
            }
            if (world.Contains(p2))
            {
                f1_p_indx = F[figs_count[0]].figs.Length - 1;
            }

            // When the boxed vertex is an inner point, neither test above matched, the index is
            // still -1, and the join stops here.
            if (f1_p_indx != 0 && f1_p_indx != F[figs_count[0]].figs.Length - 1)
            {
                MessageBox.Show("Selected points are not end points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;

            }

            // The second figure gets the same end-point check, and its result is stored in
            // f2_p_indx.
            p1 = new PointF((float)(F[figs_count[1]].figs[0].X / 1000.0), (float)(F[figs_count[1]].figs[0].Y / 1000.0));
            p2 = new PointF((float)(F[figs_count[1]].figs[F[figs_count[1]].figs.Length - 1].X / 1000.0), (float)(F[figs_count[1]].figs[F[figs_count[1]].figs.Length - 1].Y / 1000.0));

            if (world.Contains(p1))
            {
                f2_p_indx = 0;
            }
            if (world.Contains(p2))
            {
                f2_p_indx = F[figs_count[1]].figs.Length - 1;
            }

            if (f2_p_indx != 0 && f2_p_indx != F[figs_count[1]].figs.Length - 1)
            {
                MessageBox.Show("Selected points are not end points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;

            }

            join_objects_points(figs_count, f1_p_indx, f2_p_indx);

        }
        /// <summary>
        /// Index 0 in f1_p_indx or f2_p_indx means that figure's start is the join point; any other
        /// value means its end. The single-figure case closes the path by appending a copy of its
        /// first point after the last one. The two-figure case builds a new figure whose point
        /// order puts the two chosen ends next to each other.
        /// </summary>
        private void join_objects_points(List<int> figs_count, int f1_p_indx, int f2_p_indx)
        {
            if (figs_count.Count == 1)
            {
                SaveStateForUndo();

                // Point here is System.Drawing.Point, built from the stored integer coordinates,
                // so no scaling is applied.
                Point p = new Point(F[figs_count[0]].figs[0].X, F[figs_count[0]].figs[0].Y);
                List<Point> l = F[figs_count[0]].figs.ToList();
                l.Add(p);
                F[figs_count[0]].figs = l.ToArray();



            }
            else
            {
                // The snapshot is taken before either figure is reversed in place below.
                SaveStateForUndo();

                // The joined figure takes its tool and shape settings from the first touched
                // figure, and its selected flag is left as a new Figure sets it.
                Figure f = new Figure();
                f.tooldiameter = F[figs_count[0]].tooldiameter;
                f.tool_feed = F[figs_count[0]].tool_feed;
                f.tool_d_compensate = F[figs_count[0]].tool_d_compensate;
                f.depth = F[figs_count[0]].depth;
                f.depth_pass = F[figs_count[0]].depth_pass;
                f.x_centre = F[figs_count[0]].x_centre;
                f.y_centre = F[figs_count[0]].y_centre;
                f.x_size = F[figs_count[0]].x_size;
                f.y_size = F[figs_count[0]].y_size;
                f.figure = F[figs_count[0]].figure;
                f.radius = F[figs_count[0]].radius;
                f.start_angle = F[figs_count[0]].start_angle;
                f.end_angle = F[figs_count[0]].end_angle;
                List<Point> l;
                // Start-to-start join: the first path is reversed so its old start becomes its
                // end, then the second path is appended from its start.
                if (f1_p_indx == 0)
                {
                    if (f2_p_indx == 0)
                    {
                        Array.Reverse(F[figs_count[0]].figs);

                        l = F[figs_count[0]].figs.ToList();
                        l.AddRange(F[figs_count[1]].figs.ToList());
                    }
                    else
                    {
                        // Start-of-first to end-of-second join: the second path comes first, so
                        // its end is followed directly by the first path's start.
                        l = F[figs_count[1]].figs.ToList();
                        l.AddRange(F[figs_count[0]].figs.ToList());
                    }

                }
                else
                {
                    if (f2_p_indx == 0)
                    {
                        // End-of-first to start-of-second join: the paths are simply concatenated
                        // in order.
                        l = F[figs_count[0]].figs.ToList();
                        l.AddRange(F[figs_count[1]].figs.ToList());

                    }
                    else
                    {
                        // End-to-end join: the second path is reversed in place so its old end
                        // becomes its start.
                        Array.Reverse(F[figs_count[1]].figs);

                        l = F[figs_count[0]].figs.ToList();
                        l.AddRange(F[figs_count[1]].figs.ToList());

                    }
                }
                f.figs = l.ToArray();

                // F.Remove works on the figure reference, and each lookup uses an index. The
                // higher index is removed first so the lower index still points at the same
                // figure. For example, with indices 2 and 5, removing index 5 first leaves index 2
                // unchanged.
                if (figs_count[0] < figs_count[1])
                {
                    F.Remove(F[figs_count[1]]);
                    F.Remove(F[figs_count[0]]);
                }
                else
                {
                    F.Remove(F[figs_count[0]]);
                    F.Remove(F[figs_count[1]]);
                }
                // The joined figure goes to the end of F, after all the remaining figures.
                F.Add(f);
                pictureBox1.Invalidate();
            }
        }
        /// <summary>
        /// Counts every vertex of fig that lies in rect, in world units. Repeated points are
        /// counted once for each occurrence, and a null or empty figure gives 0.
        /// </summary>
        int PointsCountInsideRectangle(Figure fig, RectangleF rect)
        {
            int n = 0;
            if (fig.figs == null || fig.figs.Length == 0) return 0;

            foreach (var p in fig.figs)
            {
                var pf = new PointF((float)(p.X / 1000.0), (float)(p.Y / 1000.0));
                if (rect.Contains(pf))
                {

                    n++;
                }

            }
            return n;
        }
        /// <summary>
        /// Toggles the selection of at most one figure: the first figure found near the point,
        /// searching from the end of F.
        /// </summary>
        void ToggleSelectionAtPoint(Point screenPoint)
        {
            PointF pWorld = ScreenToWorld(screenPoint);

            // The tolerance converts pixels into world units, since scale is pixels per world
            // unit. For example, 5 pixels at scale 10 gives 0.5 units.
            double pickTol = SelectionTolerancePixels / scale;

            for (int fi = F.Count - 1; fi >= 0; fi--)
            {
                var fig = F[fi];
                if (fig.figs == null || fig.figs.Length == 0) continue;

                PointF[] pts = new PointF[fig.figs.Length];
                for (int k = 0; k < fig.figs.Length; k++)
                    pts[k] = new PointF((float)(fig.figs[k].X / 1000.0), (float)(fig.figs[k].Y / 1000.0));


                bool hit = false;

                // A one-point figure, or one whose points are all equal, has no usable segment, so
                // it is picked by plain point distance.
                if (pts.Length == 1 || pts.Length >= 2 && pts.All(p => p == pts[0]))
                {
                    float dx = pWorld.X - pts[0].X;
                    float dy = pWorld.Y - pts[0].Y;
                    if (Math.Sqrt(dx * dx + dy * dy) <= pickTol) hit = true;
                }
                else
                {
                    for (int i = 0; i < pts.Length - 1; i++)
                    {
                        double d = DistanceToSegment(pWorld, pts[i], pts[i + 1]);
                        if (d <= pickTol) { hit = true; break; }
                    }
                }

                if (hit)
                {
                    fig.selected = !fig.selected;
                    return;
                }
            }
        }
        /// <summary>
        /// Returns true if the segment from a to b touches r. A segment with an end point inside r
        /// is caught by Contains. A segment passing through r with both ends outside must cross at
        /// least one of the four edges tested below.
        /// </summary>
        bool SegmentIntersectsRect(PointF a, PointF b, RectangleF r)
        {
            if (r.Contains(a) || r.Contains(b)) return true;

            PointF tl = new PointF(r.Left, r.Top);
            PointF tr = new PointF(r.Right, r.Top);
            PointF br = new PointF(r.Right, r.Bottom);
            PointF bl = new PointF(r.Left, r.Bottom);

            if (SegmentsIntersect(a, b, tl, tr)) return true;
            if (SegmentsIntersect(a, b, tr, br)) return true;
            if (SegmentsIntersect(a, b, br, bl)) return true;
            if (SegmentsIntersect(a, b, bl, tl)) return true;

            return false;
        }
        /// <summary>
        /// Standard orientation test. Strictly opposite signs on both pairs mean the segments
        /// properly cross. The EPS checks then accept touching and collinear overlaps, where one
        /// end point lies on the other segment.
        /// </summary>
        bool SegmentsIntersect(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            double o1 = Orient(p1, p2, p3);
            double o2 = Orient(p1, p2, p4);
            double o3 = Orient(p3, p4, p1);
            double o4 = Orient(p3, p4, p2);

            if (o1 * o2 < 0 && o3 * o4 < 0) return true;

            const double EPS = 1e-9;
            if (Math.Abs(o1) < EPS && OnSegment(p1, p3, p2)) return true;
            if (Math.Abs(o2) < EPS && OnSegment(p1, p4, p2)) return true;
            if (Math.Abs(o3) < EPS && OnSegment(p3, p1, p4)) return true;
            if (Math.Abs(o4) < EPS && OnSegment(p3, p2, p4)) return true;

            return false;
        }
        /// <summary>
        /// Twice the signed area of triangle a, b, c, which is the cross product of b − a and c −
        /// a. For example, a = (0,0), b = (1,0), c = (0,1) gives 1·1 − 0·0 = 1, and swapping b and
        /// c gives −1.
        /// </summary>
        double Orient(PointF a, PointF b, PointF c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }
        /// <summary>
        /// Only a bounding-box test, padded by 1e-9. It means "b lies on segment ac" only because
        /// callers first check that the three points are collinear.
        /// </summary>
        bool OnSegment(PointF a, PointF b, PointF c)
        {
            return b.X >= Math.Min(a.X, c.X) - 1e-9 && b.X <= Math.Max(a.X, c.X) + 1e-9 &&
                   b.Y >= Math.Min(a.Y, c.Y) - 1e-9 && b.Y <= Math.Max(a.Y, c.Y) + 1e-9;
        }
        /// <summary>
        /// Fits all figure points into the picture box with a 30-pixel gap on each side, using one
        /// scale for both axes, and centres the drawing.
        /// </summary>
        private void btnFit_Click(object sender, EventArgs e)
        {
            if (F == null || F.Count == 0)
                return;

            double minWorldX = double.MaxValue;
            double minWorldY = double.MaxValue;
            double maxWorldX = double.MinValue;
            double maxWorldY = double.MinValue;

            foreach (var fig in F)
            {
                if (fig.figs == null) continue;
                foreach (var p in fig.figs)
                {
                    double wx = p.X / 1000.0;
                    double wy = p.Y / 1000.0;

                    if (wx < minWorldX) minWorldX = wx;
                    if (wx > maxWorldX) maxWorldX = wx;

                    if (wy < minWorldY) minWorldY = wy;
                    if (wy > maxWorldY) maxWorldY = wy;
                }
            }

            // Covers two cases: no points at all, where min stays at MaxValue, and a drawing with
            // zero width or height, such as a single horizontal line. Both would give a zero
            // divisor below.
            if (maxWorldX <= minWorldX || maxWorldY <= minWorldY)
                return;

            float worldWidth = (float)(maxWorldX - minWorldX);
            float worldHeight = (float)(maxWorldY - minWorldY);

            // Example: bounds 100 × 50 units in a 660 × 360 box give scaleX = 600/100 = 6 and
            // scaleY = 300/50 = 6.
            float scaleX = (pictureBox1.Width - 60) / worldWidth;
            float scaleY = (pictureBox1.Height - 60) / worldHeight;

            scale = Math.Min(scaleX, scaleY);

            // The offset makes minWorldX·scale + offset.X equal half of the unused width, so the
            // drawing is centred horizontally; the Y line does the same vertically.
            offset.X = (pictureBox1.Width - worldWidth * scale) / 2f - (float)minWorldX * scale;
            offset.Y = (pictureBox1.Height - worldHeight * scale) / 2f - (float)minWorldY * scale;

            pictureBox1.Invalidate();
        }
        /// <summary>
        /// No undo snapshot is taken here, unlike in btnClear_Click_1.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {

            F.Clear();

            pictureBox1.Invalidate();
        }

        /// <summary>
        /// A left click searches from the end of F and acts on the first figure within tolerance,
        /// then returns. In free mode it toggles that figure. In mill-order mode it marks the
        /// figure and records its index once in the order.
        /// </summary>
        private void PictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            PointF p = ScreenToWorld(e.Location);
            double tol = SelectionTolerancePixels / scale;

            for (int fi = F.Count - 1; fi >= 0; fi--)
            {
                var fig = F[fi];

                if (IsPointNearFigure(p, fig, tol))
                {
                    if (status_var == status_free)
                    {
                        fig.selected = !fig.selected;
                    }
                    else 
                    if (status_var == status_mill_order)
                    {
                        // A figure already in the order stays selected and is not added again.
                        fig.selected = true;
                        if (!mill_order_indx.Contains(fi)) mill_order_indx.Add(fi);
                        pictureBox1.Invalidate();
                        // Finishes once every figure is in the order; a figure already in it is
                        // not counted again.
                        if (mill_order_indx.Count == F.Count)
                        {
                            // The snapshot is taken before the reorder, so an undo restores the
                            // old figure order.
                            SaveStateForUndo();
                            // The status changes back to free mode only after the dialog is
                            // closed, then every figure is deselected.
                            MessageBox.Show(ArrangeFiguresByIndexes(), "Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            status_var = status_free;
                            SelectAllFigures(false);
                        }
                    }
                    pictureBox1.Invalidate();
                    return;
                }
            }
        }
        /// <summary>
        /// Rebuilds F in the order of mill_order_indx: position k gets the figure that was at index
        /// mill_order_indx[k]. For example, [2, 0, 1] turns [A, B, C] into [C, A, B]. Figures
        /// missing from the list are dropped. F keeps the same list object.
        /// </summary>
        public string ArrangeFiguresByIndexes()
        {

            // All indices are checked before F is changed, so a bad index throws and leaves F as
            // it was.
            foreach (int idx in mill_order_indx)
            {
                if (idx < 0 || idx >= F.Count)
                    throw new ArgumentOutOfRangeException($"Index {idx} is out of range.");
            }

            var arranged = new List<Figure>(mill_order_indx.Count);

            foreach (int idx in mill_order_indx)
            {
                arranged.Add(F[idx]);
            }

            // The arranged list holds references to the old figures, so clearing F does not lose
            // them.
            F.Clear();
            F.AddRange(arranged);
            return $"Ready! Objects arranged: {F.Count}";
        }

        /// <summary>
        /// A figure is near p if any segment lies within tol. A one-point figure has no segment and
        /// never matches here, unlike in ToggleSelectionAtPoint.
        /// </summary>
        bool IsPointNearFigure(PointF p, Figure fig, double tol)
        {
            if (fig.figs == null || fig.figs.Length == 0)
                return false;

            for (int i = 0; i < fig.figs.Length - 1; i++)
            {
                PointF a = new PointF(
                    (float)(fig.figs[i].X / 1000.0),
                    (float)(fig.figs[i].Y / 1000.0));

                PointF b = new PointF(
                    (float)(fig.figs[i + 1].X / 1000.0),
                    (float)(fig.figs[i + 1].Y / 1000.0));

                if (DistanceToSegment(p, a, b) <= tol)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the single segment closest to the mouse across all figures with at least two
        /// points. hover_point gets the nearer end index of that segment and hover_point1 the
        /// other. hoverFigure is set only when the segment is within tolerance.
        /// </summary>
        private void draw_hover_object(MouseEventArgs e)
        {
            if (F == null)
                return;

            PointF wpos = ScreenToWorld(e.Location);
            double tolerance = SelectionTolerancePixels / scale;

            Figure bestFig = null;
            double bestDist = double.MaxValue;
            foreach (var fig in F)
            {
                if (fig.figs == null || fig.figs.Length < 2)
                    continue;

                PointF[] pts = new PointF[fig.figs.Length];
                for (int k = 0; k < fig.figs.Length; k++)
                    pts[k] = new PointF((float)(fig.figs[k].X / 1000.0), (float)(fig.figs[k].Y / 1000.0));


                for (int i = 0; i < pts.Length - 1; i++)
                {
                    double d = DistanceToSegment(wpos, pts[i], pts[i + 1]);
                    // The strict < keeps the earlier segment when two are equally close. The hover
                    // indices are updated even if the best segment later turns out to be out of
                    // tolerance.
                    if (d < bestDist)
                    {
                        bestDist = d;
                        bestFig = fig;
                        hover_point = i;
                        hover_point1 = i + 1;
                        // Squared distances compare the same way as real distances without a
                        // square root. For example, for segment (0,0)-(10,0) and a mouse at (8,1),
                        // the squared distance to the start is 65 and to the end is 5, so
                        // hover_point becomes i+1.
                        if(squared_distance(wpos,pts[i])>squared_distance(wpos, pts[i+1]))
                        {
                            hover_point = i+1;
                            hover_point1 = i;
                        }
                    }
                }
            }

            if (bestDist > tolerance)
                bestFig = null;

            // The view is repainted only when the hovered figure changes, not on every mouse move.
            if (bestFig != hoverFigure)
            {
                hoverFigure = bestFig;
                pictureBox1.Invalidate();
            }
        }

        /// <summary>
        /// Projects p onto the line through a and b, clamps the projection to the segment, and
        /// returns the distance to that point. For example, a=(0,0), b=(10,0), p=(15,3) gives t =
        /// 150/100 = 1.5, clamped to 1, so the projection is (10,0) and the distance is √34 ≈ 5.83.
        /// </summary>
        double DistanceToSegment(PointF p, PointF a, PointF b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;

            // A zero-length segment would divide by zero below, so plain point distance is used
            // instead.
            if (dx == 0 && dy == 0)
            {
                double ap = p.X - a.X;
                double bp = p.Y - a.Y;
                return Math.Sqrt(ap * ap + bp * bp);
            }

            
            double t = ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy);
            t = Math.Max(0, Math.Min(1, t));

            double projX = a.X + t * dx;
            double projY = a.Y + t * dy;

            double distX = p.X - projX;
            double distY = p.Y - projY;

            return Math.Sqrt(distX * distX + distY * distY);
        }

        /// <summary>
        /// Makes new Figure objects with the listed fields copied and the point array cloned. Point
        /// is a value type, so later edits to a snapshot's points do not reach F and the reverse is
        /// also true.
        /// </summary>
        private List<Figure> CloneFigures(List<Figure> original)
        {
            var copy = new List<Figure>();
            foreach (var f in original)
            {
                var nf = new Figure();
                nf.selected = f.selected;
                nf.tooldiameter = f.tooldiameter;
                nf.tool_feed = f.tool_feed;
                nf.tool_d_compensate = f.tool_d_compensate;
                nf.depth = f.depth;
                nf.depth_pass = f.depth_pass;
                nf.x_centre = f.x_centre;
                nf.y_centre = f.y_centre;
                nf.x_size = f.x_size;
                nf.y_size = f.y_size;
                nf.figure = f.figure;
                nf.radius = f.radius;
                nf.start_angle = f.start_angle;
                nf.end_angle = f.end_angle;
                if (f.figs != null) nf.figs = (Point[])f.figs.Clone();
                copy.Add(nf);
            }
            return copy;
        }

        /// <summary>
        /// The stack gives the latest snapshot to undo. The queue is rebuilt from the stack with the
        /// oldest snapshot at its head, so it holds only the states still to walk back and the
        /// history can be cut back to MaxHistory; the stack is rebuilt from it oldest first, which
        /// leaves the newest snapshot on top.
        /// </summary>
        private void SaveStateForUndo()
        {
            var snapshot = CloneFigures(F);

            // Stack enumeration yields the newest item first, so Reverse makes the queue hold the
            // oldest snapshot at its head, ready for Dequeue.
            undoStack.Push(snapshot);
            undoQueue = new Queue<List<Figure>>(undoStack.Reverse());

            if (undoQueue.Count > MaxHistory)
            {
                undoQueue.Dequeue();
                undoStack.Clear();
                foreach (var s in undoQueue) undoStack.Push(s);
            }

            // A new edit starts a new branch of history, so all redo states are dropped.
            redoStack.Clear();
            redoQueue.Clear();
        }

        /// <summary>
        /// Stores a clone of state on the redo stack and trims it to MaxHistory in the same way
        /// SaveStateForUndo trims the undo history.
        /// </summary>
        private void PushRedoState(List<Figure> state)
        {
            var snapshot = CloneFigures(state);

            redoStack.Push(snapshot);
            redoQueue = new Queue<List<Figure>>(redoStack.Reverse());

            if (redoQueue.Count > MaxHistory)
            {
                redoQueue.Dequeue();
                redoStack.Clear();
                foreach (var s in redoQueue) redoStack.Push(s);
            }
        }

        /// <summary>
        /// The snapshot is taken even when no figure is selected, so an undo step with no visible
        /// change can appear.
        /// </summary>
        private void BtnDeleteSelected_Click(object sender, EventArgs e)
        {
            SaveStateForUndo();
            F.RemoveAll(fig => fig.selected);
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The current F goes to redo before the last snapshot replaces it. F then refers to the
        /// popped list, which is no longer on the undo stack.
        /// </summary>
        private void BtnUndo_Click(object sender, EventArgs e)
        {
            if (undoStack.Count == 0) return;

            PushRedoState(F);
            F = undoStack.Pop();
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The current F is pushed straight onto the undo stack instead of through
        /// SaveStateForUndo. This keeps the remaining redo states available for further redo steps.
        /// </summary>
        private void BtnRedo_Click(object sender, EventArgs e)
        {
            if (redoStack.Count == 0) return;

            var next = redoStack.Pop();
            undoStack.Push(CloneFigures(F));
            F = next;
            pictureBox1.Invalidate();
        }



        /// <summary>
        /// Another fit: adds a margin of 10 world units to the bounds and aligns the drawing to the
        /// top-left corner instead of centring it. For example, bounds 0..90 × 0..40 in a 500 × 300
        /// client area give worldW = 100, worldH = 50, scale = min(5, 6) = 5, and offset (25, 25).
        /// </summary>
        private void btnFit_Click_1(object sender, EventArgs e)
        {
            if (F == null || F.Count == 0)
                return;

            double minWorldX = double.MaxValue;
            double minWorldY = double.MaxValue;
            double maxWorldX = double.MinValue;
            double maxWorldY = double.MinValue;

            foreach (var fig in F)
            {
                if (fig.figs == null || fig.figs.Length == 0) continue;
                foreach (var p in fig.figs)
                {
                    double wx = p.X / 1000.0;
                    double wy = p.Y / 1000.0;

                    if (wx < minWorldX) minWorldX = wx;
                    if (wy < minWorldY) minWorldY = wy;
                    if (wx > maxWorldX) maxWorldX = wx;
                    if (wy > maxWorldY) maxWorldY = wy;
                }
            }

            // Only figures with points update the bounds, so MaxValue here means there is nothing
            // to fit. The margin also keeps a flat drawing from giving a zero divisor.
            if (minWorldX == double.MaxValue) return;

            double worldW = maxWorldX - minWorldX;
            double worldH = maxWorldY - minWorldY;

            double margin = 10.0;
            worldW += margin;
            worldH += margin;

            double pbW = pictureBox1.ClientSize.Width;
            double pbH = pictureBox1.ClientSize.Height;

            double s = Math.Min(pbW / worldW, pbH / worldH);
            scale = (float)s;

            offset = new PointF(
                (float)(-minWorldX * scale + margin * 0.5 * scale),
                (float)(-minWorldY * scale + margin * 0.5 * scale)
            );

            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Saves a snapshot before clearing so the clear can be undone. The hovered figure is
        /// dropped because it is no longer in F.
        /// </summary>
        private void btnClear_Click_1(object sender, EventArgs e)
        {
            if (F == null) return;

            SaveStateForUndo();
            F.Clear();
            hoverFigure = null;
            pictureBox1.Invalidate();
        }

        private void BtnDeleteSelected_Click_1(object sender, EventArgs e)
        {
            SaveStateForUndo();
            F.RemoveAll(fig => fig.selected);
            pictureBox1.Invalidate();
        }

        private void BtnUndo_Click_1(object sender, EventArgs e)
        {
            if (undoStack.Count == 0) return;

            PushRedoState(F);
            F = undoStack.Pop();
            pictureBox1.Invalidate();
        }

        private void BtnRedo_Click_1(object sender, EventArgs e)
        {
            if (redoStack.Count == 0) return;

            var next = redoStack.Pop();
            undoStack.Push(CloneFigures(F));
            F = next;
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// The snapshot is taken before CombineTwoSelectedFigures, even when that call refuses, for
        /// example when fewer than two figures are selected. Afterwards every figure is simplified
        /// and exact duplicate figures are removed.
        /// </summary>
        private void combifgis_1_Click(object sender, EventArgs e)
        {

            SaveStateForUndo();
            CombineTwoSelectedFigures();

            // The do-while body runs once before the test, so the Count check keeps it from
            // reading F[0] of an empty list.
            if (F.Count > 0)
            {
                int g = 0;
                do
                {
                    simplify_obj(g);
                    g++;
                } while (g < F.Count);
                RemoveDuplicateFigures();
            }

        }
        /// <summary>
        /// Simplifies every figure in F without taking an undo snapshot and without removing
        /// duplicates.
        /// </summary>
        private void simpl_objects()
        {
            if(F == null)
            {
                return;
            }
            if (F.Count > 0)
            {
                int g = 0;
                do
                {
                    
                    simplify_obj(g);
                    g++;
                } while (g < F.Count);
            }

        }

        /// <summary>
        /// Drops consecutive repeated points of F[i] in place, keeping the order. A closed figure
        /// keeps its equal first and last point, and a drill [p, p] stays two points. F.Count
        /// never changes.
        /// </summary>
        void simplify_obj(int i)
        {
            if (F[i].figs == null || F[i].figs.Length < 2) return;
            Point[] src = F[i].figs;
            List<Point> pts = new List<Point>();
            pts.Add(src[0]);
            for (int k = 1; k < src.Length; k++)
            {
                // Each point is compared with the last point kept, so runs collapse but repeats
                // elsewhere in the path stay. For example, [a, a, b, b, a] becomes [a, b, a].
                if (src[k] != pts[pts.Count - 1]) pts.Add(src[k]);
            }
            // all points equal: keep it a drill point
            if (pts.Count == 1) pts.Add(pts[0]);
            // The figure gets a new array only when a point was dropped.
            if (pts.Count != src.Length) F[i].figs = pts.ToArray();
        }

        /// <summary>
        /// Removes every figure whose points equal, in the same order, those of an earlier figure,
        /// so the first copy stays.
        /// </summary>
        void RemoveDuplicateFigures()
        {
            bool removed = false;
            // Walking i downward means RemoveAt(i) shifts only later entries, which have already
            // been checked. A reversed copy of the same path is not equal and stays.
            for (int i = F.Count - 1; i > 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    if (F[i].figs != null && F[j].figs != null && F[i].figs.SequenceEqual(F[j].figs))
                    {
                        if (F[i] == hoverFigure) hoverFigure = null;
                        F.RemoveAt(i);
                        removed = true;
                        break;
                    }
                }
            }
            // F shrank, so the hovered indices may point past its end
            if (removed)
            {
                hover_obekt_indx = -1;
                hover_pt_indx = -1;
            }
        }

            /// <summary>
            /// Same sequence as combifgis_1_Click: snapshot, combine the two selected figures,
            /// simplify all figures, remove duplicates.
            /// </summary>
            private void combifgis_2_Click(object sender, EventArgs e)
            {

                SaveStateForUndo();
                CombineTwoSelectedFigures();

            if (F.Count > 0)
            {
                int g = 0;
                do
                {
                    simplify_obj(g);
                    g++;
                } while (g < F.Count);
                RemoveDuplicateFigures();
            }
        }

        /// <summary>
        /// Called with Point arguments in combineobjects, which convert implicitly to PointF, so
        /// the result is in stored integer units squared rather than world units.
        /// </summary>
        double squared_distance(PointF p1, PointF p2)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// selected keeps the order of F, so selected[0] is the earlier figure and supplies the
        /// settings of the merged figure. A limit of -1 turns off the distance check in
        /// combineobjects.
        /// </summary>
        void CombineTwoSelectedFigures()
        {
            List<Figure> selected = F.Where(f => f.selected).ToList();

            // Must have exactly 2 selected figures
            if (selected.Count != 2)
            {
                MessageBox.Show("2 objects must be selected", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Ensure both have points
            if (selected[0].figs.Length == 0 || selected[1].figs.Length == 0)
            {
                return;
            }
            combineobjects(selected, -1);            
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Picks the closest pair among the four end pairs of the two figures. Ties go to the
        /// earlier pair in the order start-start, end-start, start-end, end-end. It returns 0
        /// without changes when dist ≥ 0 and that pair is farther apart than dist. Otherwise it
        /// replaces both figures with one merged figure and returns 1.
        /// </summary>
        int combineobjects(List<Figure> selected, int dist)
        {
            // Clone point arrays to avoid overwriting
            Point[] p1 = (Point[])selected[0].figs.Clone();
            Point[] p2 = (Point[])selected[1].figs.Clone();

            long dist_start_to_start = (long)squared_distance(p1[0], p2[0]);
            long dist_end_to_start = (long)squared_distance(p1[p1.Length - 1], p2[0]);
            long dist_start_to_end = (long)squared_distance(p1[0], p2[p2.Length - 1]);
            long dist_end_to_end = (long)squared_distance(p1[p1.Length - 1], p2[p2.Length - 1]);

            long[] dist_arr = { dist_start_to_start, dist_end_to_start, dist_start_to_end, dist_end_to_end };
            // IndexOf gives 0 to 3, and +1 turns that into the case number 1 to 4 used below.
            int combined_points = Array.IndexOf(dist_arr, dist_arr.Min()) + 1;

            if (dist >= 0)
            {
                // The product is done in long because, for example, dist = 100000 gives 1e10,
                // beyond the int range. The comparison uses squared values, so no square root is
                // needed.
                long max_dist = (long)dist * dist;
                switch (combined_points)
                {
                    case 1:
                        if (dist_start_to_start > max_dist) { return 0; }
                        break;
                    case 2:
                        if (dist_end_to_start > max_dist) { return 0; }
                        break;
                    case 3:
                        if (dist_start_to_end > max_dist) { return 0; }
                        break;
                    case 4:
                        if (dist_end_to_end > max_dist) { return 0; }
                        break;
                    default:
                        return 0;
                }
            }
            List<Point> combinedPoints = new List<Point>();

            if (combined_points == 1)
            {
                // Case 1 joins start to start: the first path is reversed so it ends at its old
                // start, then the second path follows from its start. Array has no instance
                // Reverse, so this is the LINQ Reverse and p1 itself is not changed.
                combinedPoints.AddRange(p1.Reverse());
                combinedPoints.AddRange(p2);
            }
            if (combined_points == 2)
            {
                combinedPoints.AddRange(p1);
                combinedPoints.AddRange(p2);
            }
            if (combined_points == 3)
            {
                // Case 3 joins the first path's start to the second path's end, so the second path
                // goes first. Case 4 instead appends the second path reversed.
                combinedPoints.AddRange(p2);
                combinedPoints.AddRange(p1);
            }
            if (combined_points == 4)
            {
                combinedPoints.AddRange(p1);
                combinedPoints.AddRange(p2.Reverse());
            }

            // The new figure is a copy of the first figure, so it keeps all its tool and shape
            // settings, with the combined points.
            Figure newFig = CloneFigures(new List<Figure> { selected[0] })[0];
            newFig.selected = false;
            newFig.figs = combinedPoints.ToArray();


            // Remove old figures and add new one
            F.Remove(selected[0]);
            F.Remove(selected[1]);
            F.Add(newFig);
            return 1;
        }


        /// <summary>
        /// Asks for a distance in millimetres, then keeps merging any pair of figures whose nearest
        /// ends are within it until no pair qualifies. Each merge removes two figures and appends
        /// one, so there are at most F.Count − 1 merges.
        /// </summary>
        void ConnectAllCloseFigures()
        {
            if(F.Count < 2)
            {
                MessageBox.Show("There are less than 2 objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            double distanceMm;
            using (var d = new DistanceInputForm())
            {
                if (d.ShowDialog(this) != DialogResult.OK) return;
                distanceMm = d.DistanceMm;
            }
            
            // Millimetres are multiplied by 1000 to match the stored integer units. The (int) cast
            // below then drops any fraction, so for example 0.0004 mm becomes 0.
            double distanceDbUnits = distanceMm * 1000.0;

            // The joins below change F, so it is saved for undo first; the repaint that Invalidate
            // asks for runs once they are done.
            SaveStateForUndo();
            pictureBox1.Invalidate();

            for (int i = 0; i < F.Count - 1; i++)
            {
                if (F.Count < 2) { return; };
                int j = i + 1;
                while (j < F.Count)
                {
                    var selected = new List<Figure> { F[i], F[j] };
                    if(combineobjects(selected, (int)distanceDbUnits) == 1)
                    {
                        // A merge changes F's indices, so the scan starts again: i = -1 becomes 0
                        // after the loop increment.
                        i= -1;
                        break;
                    }
                    else
                    {
                        // No merge for this pair, so the next partner figure is tried.
                        j+=1; 
                    }

                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            ConnectAllCloseFigures();
        }

        private void select_btn_Click(object sender, EventArgs e)
        {
            SelectAllFigures(true);
        }

        private void unselect_btn_Click(object sender, EventArgs e)
        {
            SelectAllFigures(false);
        }
        /// <summary>
        /// Sets every figure's selected flag to the same value and repaints. A null or empty F is
        /// left alone.
        /// </summary>
        private void SelectAllFigures(bool select)
        {

            if (F == null || F.Count == 0)
                return;

            foreach (var fig in F)
            {
                fig.selected = select;
            }

            pictureBox1.Invalidate(); 
        }
    }
}
