using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ClipperLib;
using System.Text; // pentru StringBuilder

namespace vector_cnc
{
    public partial class Form1

    {

        /// <summary>
        /// Închide o figură deschisă prin adăugarea primului punct la sfârșit.
        /// Funcționează pentru orice primitivă teoretică (ca linia).
        /// </summary>
        private void CloseOpenContourExtended()
        {
            var selected = F.Where(f => f.selected).ToList();
            if (selected.Count != 1)
            {
                MessageBox.Show(
                    $"Only one object must be selected! (Selected: {selected.Count})",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            Figure fig = selected[0];

            if (fig.figs == null)
            {
                MessageBox.Show(
                    "Object empty!",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
                return;
            }


            // Fewer than three points cannot enclose an area once closed.
            if (fig.figs.Length < 3)
            {
                MessageBox.Show(
                    $"Object has very few points ({fig.figs.Length}). Min. 3 points required !",
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            // Verificăm dacă nu este deja închis
            if (IsContourClosed(fig))
            {
                MessageBox.Show(
                    "Object already closed!",
                    "Information",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
                return;
            }

            // Salvam starea pentru undo
            SaveStateForUndo();

            // Închidem contururile
            var points = new List<Point>(fig.figs);
            // Closing repeats the first point at the end, which is what IsContourClosed tests for.
            points.Add(points[0]);
            fig.figs = points.ToArray();
            pictureBox1.Invalidate();

            MessageBox.Show(
                $"The loop has been closed successfully! New length: {fig.figs.Length} points.",
                "Success",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
        }

        private bool IsContourClosed(Figure fig)
        {
            // Fewer than three points counts as not closed, even when the first and last match.
            if (fig.figs == null || fig.figs.Length < 3)
                return false;


            Point firstPoint = fig.figs[0];
            Point lastPoint = fig.figs[fig.figs.Length - 1];

            // Comparăm punctele
            return (firstPoint.X == lastPoint.X && firstPoint.Y == lastPoint.Y);
        }



        private void close_contur_btn_Click(object sender, EventArgs e)
        {

            CloseOpenContourExtended();
        }



        /// <summary>
        /// Edit: position&amp;size, centres etc.
        /// </summary>
        /// <param name="context_menu">0 - from drop menu, 1 - from context menu</param>
        private void EditSelectedFigures(int context_menu)
        {
            List<Form1.Figure> testfig = new List<Figure>();
            if (Form1.F == null || Form1.F.Count == 0)
            {
                MessageBox.Show("There are not objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (context_menu == 0)
                testfig = F.Where(f => f.selected).ToList();
            else
            {
                // From the context menu only hoverFigure is edited, whether it is selected or not.
                testfig.Add(hoverFigure);
            }

            if (testfig.Count == 0)
            {
                MessageBox.Show("There are not selected objects", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            //calc centering
            double minX = double.MaxValue, minY = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue;
            foreach (var f in testfig)
            {

                // Figures with no points are skipped; if none has points the bounds keep their
                // starting extremes and the dialog gets those values.
                if (f.figs == null) continue;// in caz de celipse fara puncte
                foreach (var p in f.figs)
                {
                    // Points are stored as integers in 1e-3 mm, so dividing by 1000 gives
                    // millimetres for the dialog.
                    double x = p.X / 1000.0;
                    double y = p.Y / 1000.0;
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;
                }
            }

            // A zero width or height keeps its scale at 1, so a selection that is a vertical or
            // horizontal line only moves on that axis.
            double widthM = maxX - minX;
            double heightM = maxY - minY;
            double centerX = minX + widthM / 2.0;
            double centerY = minY + heightM / 2.0;

            using (var dlg = new TransformDialog(minX, minY, maxX, maxY, centerX, centerY, pivotWorld.X, pivotWorld.Y, pivotGoWorld.X, pivotGoWorld.Y))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;

                double newMinX = dlg.MinX;
                double newMinY = dlg.MinY;
                double newMaxX = dlg.MaxX;
                double newMaxY = dlg.MaxY;

                double runitX = newMaxX - newMinX;
                double runitY = newMaxY - newMinY;

                // scaling factors
                double scaleX = widthM == 0 ? 1.0 : runitX / widthM;
                double scaleY = heightM == 0 ? 1.0 : runitY / heightM;

                SaveStateForUndo();
                foreach (var f in testfig)
                {
                    if (f.figs == null) continue;//  in caz de elipse fara poin
                    for (int i = 0; i < f.figs.Length; i++)
                    {
                        double origX = f.figs[i].X / 1000.0;
                        double origY = f.figs[i].Y / 1000.0;
                        // Each point keeps its place relative to the old box corner and is
                        // stretched to the new box; for example with old minX 10, new minX 20 and
                        // scale 2, x 15 becomes 30.
                        double newX = newMinX + (origX - minX) * scaleX;
                        double newY = newMinY + (origY - minY) * scaleY;
                        f.figs[i] = new Point((int)Math.Round(newX * 1000.0), (int)Math.Round(newY * 1000.0));
                    }
                }
                pictureBox1.Invalidate();
            }
        }

        private void size_pos_btn_Click(object sender, EventArgs e)
        {

            EditSelectedFigures(0);
        }
        /// <summary>
        /// Copy selected figures to clipboardFigures (deep copy).
        /// </summary>
        private void CopySelectedFigures(int cutcopy)
        {
            if (F == null || F.Count == 0)
            {
                MessageBox.Show("No figures available.", "Copy", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var sel = F.Where(f => f.selected).ToList();
            if (sel.Count == 0)
            {
                MessageBox.Show("No figures are selected.", "Copy", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The previous clipboard is replaced, not extended.
            clipboardFigures.Clear();

            foreach (var f in sel)
            {
                // deep copy points array
                Point[] pts = null;
                if (f.figs != null)
                {
                    pts = new Point[f.figs.Length];
                    // Points are copied one by one so later edits to the figure do not change the
                    // clipboard.
                    for (int i = 0; i < f.figs.Length; i++)
                        pts[i] = new Point(f.figs[i].X, f.figs[i].Y);
                }

                var copy = new Figure
                {
                    selected = false,           // pe clipboard nu trebuie selectat
                    tooldiameter = f.tooldiameter,
                    tool_feed = f.tool_feed,
                    tool_d_compensate = f.tool_d_compensate,
                    depth = f.depth,
                    depth_pass = f.depth_pass,
                    x_centre = f.x_centre,
                    y_centre = f.y_centre,
                    x_size = f.x_size,
                    y_size = f.y_size,
                    figure = f.figure,
                    figs = pts,                // deep copied
                    radius = f.radius,
                    start_angle = f.start_angle,
                    end_angle = f.end_angle
                };

                clipboardFigures.Add(copy);

                // Copy (0) deselects the sources; any other value leaves them selected.
                if (cutcopy == 0)
                { // 0 - copy
                    f.selected = false;

                }

            }

            pictureBox1.Invalidate();
            MessageBox.Show($"{clipboardFigures.Count} figure(s) copied to memory.", "Copy", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        private void copy_btn_Click(object sender, EventArgs e)
        {
            CopySelectedFigures(0);
        }
        /// <summary>
        /// Paste clipboard figures into F:
        /// - unselect current
        /// - append deep-copied clipboard entries
        /// - mark pasted entries as selected
        /// </summary>
        private void PasteClipboardFigures()
        {
            if (clipboardFigures.Count == 0)
            {
                MessageBox.Show("Clipboard is empty.", "Paste", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (F == null) F = new List<Figure>();

            // unselect existing
            SaveStateForUndo();
            // The pasted figures become the only selection, so EditSelectedFigures(0) below
            // applies to them alone.
            foreach (var f in F) f.selected = false;

            foreach (var src in clipboardFigures)
            {
                Point[] pts = null;
                if (src.figs != null)
                {
                    // Each paste copies the points again, so pasting twice gives figures that do
                    // not share arrays.
                    pts = new Point[src.figs.Length];
                    for (int i = 0; i < src.figs.Length; i++)
                        pts[i] = new Point(src.figs[i].X, src.figs[i].Y);
                }

                var copy = new Figure
                {
                    selected = true,           // după paste, cele lipite apar selecte
                    tooldiameter = src.tooldiameter,
                    tool_feed = src.tool_feed,
                    tool_d_compensate = src.tool_d_compensate,
                    depth = src.depth,
                    depth_pass = src.depth_pass,
                    x_centre = src.x_centre,
                    y_centre = src.y_centre,
                    x_size = src.x_size,
                    y_size = src.y_size,
                    figure = src.figure,
                    figs = pts,
                    radius = src.radius,
                    start_angle = src.start_angle,
                    end_angle = src.end_angle
                };

                F.Add(copy);
            }
            // Pasted figures land on the copied ones, so the transform dialog opens right away to
            // move them.
            EditSelectedFigures(0);
            pictureBox1.Invalidate();
        }
        private void Paste_btn_Click(object sender, EventArgs e)
        {
            PasteClipboardFigures();
        }
        private PointF WorldToScreen(PointF w)
        {
            // World units are scaled and shifted to screen pixels; there is no Y flip here.
            return new PointF(w.X * scale + offset.X, w.Y * scale + offset.Y);
        }
        //draw simbol origin 0,0
        private void DrawOriginSymbol(Graphics g)
        {
            PointF s = WorldToScreen(originWorld);
            float sizeOrigin = 10f;

            // Define a rectangle for the circle (it covers the quadrants)
            RectangleF targetRect = new RectangleF(s.X - sizeOrigin, s.Y - sizeOrigin, sizeOrigin * 2, sizeOrigin * 2);

            // Optional: enable anti-aliasing for smooth edges
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Define colors (solid and transparent quadrants alternate)
            using (Brush solidGreen = new SolidBrush(Color.FromArgb(220, Color.Green)))
            using (Brush transGreen = new SolidBrush(Color.FromArgb(100, Color.Green)))
            using (Brush solidGreenD = new SolidBrush(Color.FromArgb(220, Color.Green)))
            using (Brush transGreenD = new SolidBrush(Color.FromArgb(100, Color.Green)))
            using (Pen circlePen = new Pen(Color.DarkGreen, 1f))
            {
                // FillPie uses screen coordinates (Y down), angles run clockwise from the positive X axis.

                // 1. Draw 0 to 90 degrees quadrant (solid)
                g.FillPie(solidGreen, Rectangle.Round(targetRect), 0, 90);

                // 2. Draw 90 to 180 degrees quadrant (transparent)
                g.FillPie(transGreen, Rectangle.Round(targetRect), 90, 90);

                // 3. Draw 180 to 270 degrees quadrant (solid)
                g.FillPie(solidGreenD, Rectangle.Round(targetRect), 180, 90);

                // 4. Draw 270 to 360 degrees quadrant (transparent)
                g.FillPie(transGreenD, Rectangle.Round(targetRect), 270, 90);

                // 5. Draw surrounding circle outline
                g.DrawEllipse(circlePen, targetRect);
            }
        }
        //draw simbol pivot
        private void DrawPivotSymbol(Graphics g)
        {
            PointF s = WorldToScreen(pivotWorld);
            float sizeOrigin = 5f;

            // Define a rectangle for the circle (it covers the quadrants)

            // Optional: enable anti-aliasing for smooth edges
            if (!show_pivotA_box.Checked)
            {
                RectangleF targetRect = new RectangleF(s.X - sizeOrigin, s.Y - sizeOrigin, sizeOrigin * 2, sizeOrigin * 2);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // Define colors (solid and transparent quadrants alternate)
                using (Brush solidRed = new SolidBrush(Color.FromArgb(220, Color.Red)))
                using (Brush transRed = new SolidBrush(Color.FromArgb(100, Color.Red)))
                using (Brush solidRedD = new SolidBrush(Color.FromArgb(220, Color.Red)))
                using (Brush transRedD = new SolidBrush(Color.FromArgb(100, Color.Red)))
                using (Pen circlePen = new Pen(Color.DarkRed, 1f))
                {
                    // FillPie uses screen coordinates (Y down), angles run clockwise from the positive X axis.

                    // 1. Draw 0 to 90 degrees quadrant (solid)
                    g.FillPie(solidRed, Rectangle.Round(targetRect), 0, 90);

                    // 2. Draw 90 to 180 degrees quadrant (transparent)
                    g.FillPie(transRed, Rectangle.Round(targetRect), 90, 90);

                    // 3. Draw 180 to 270 degrees quadrant (solid)
                    g.FillPie(solidRedD, Rectangle.Round(targetRect), 180, 90);

                    // 4. Draw 270 to 360 degrees quadrant (transparent)
                    g.FillPie(transRedD, Rectangle.Round(targetRect), 270, 90);

                    // 5. Draw surrounding circle outline
                    g.DrawEllipse(circlePen, targetRect);
                }
            }
            // ------------------------------------------------------------
            s = WorldToScreen(pivotGoWorld);
            if (!show_pivotB_box.Checked)
            {
                RectangleF targetRect = new RectangleF(s.X - sizeOrigin, s.Y - sizeOrigin, sizeOrigin * 2, sizeOrigin * 2);
                g.SmoothingMode = SmoothingMode.AntiAlias;


                using (Brush solidOrange = new SolidBrush(Color.FromArgb(220, Color.Orange)))
                using (Brush transOrange = new SolidBrush(Color.FromArgb(100, Color.Orange)))
                using (Brush solidOrangeD = new SolidBrush(Color.FromArgb(220, Color.Orange)))
                using (Brush transOrangeD = new SolidBrush(Color.FromArgb(100, Color.Orange)))
                using (Pen circlePen = new Pen(Color.DarkRed, 1f))
                {
                    // 1. Draw 0 to 90 degrees quadrant (solid)
                    g.FillPie(solidOrange, Rectangle.Round(targetRect), 0, 90);

                    // 2. Draw 90 to 180 degrees quadrant (transparent)
                    g.FillPie(transOrange, Rectangle.Round(targetRect), 90, 90);

                    // 3. Draw 180 to 270 degrees quadrant (solid)
                    g.FillPie(solidOrangeD, Rectangle.Round(targetRect), 180, 90);

                    // 4. Draw 270 to 360 degrees quadrant (transparent)
                    g.FillPie(transOrangeD, Rectangle.Round(targetRect), 270, 90);

                    // 5. Draw surrounding circle outline
                    g.DrawEllipse(circlePen, targetRect);
                }
            }
        }
        /// <summary>
        /// Calculează punctul de intersecție dintre două segmente (dacă există).
        /// </summary>
        private bool TryGetSegmentIntersection(PointF p1, PointF p2, PointF p3, PointF p4, out PointF intersection)
        {
            intersection = PointF.Empty;
            // The denominator is the cross product of the two direction vectors; near zero means
            // parallel or collinear segments, which report no crossing.
            float denominator = (p4.Y - p3.Y) * (p2.X - p1.X) - (p4.X - p3.X) * (p2.Y - p1.Y);

            if (Math.Abs(denominator) < 1e-9f) return false; // Paralele sau coincid

            float ua = ((p4.X - p3.X) * (p1.Y - p3.Y) - (p4.Y - p3.Y) * (p1.X - p3.X)) / denominator;
            float ub = ((p2.X - p1.X) * (p1.Y - p3.Y) - (p2.Y - p1.Y) * (p1.X - p3.X)) / denominator;

            // Intersecția se produce strict în interiorul ambelor segmente
            if (ua > 0 && ua < 1 && ub > 0 && ub < 1)
            {
                intersection = new PointF(p1.X + ua * (p2.X - p1.X), p1.Y + ua * (p2.Y - p1.Y));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Procesează o figură :  get figs-> PointF[] world_pt , then check intersection -> find intersections 
        /// </summary>
        /// <param name="in_or_out">0 -internal intersect,1- external intersect</param>
        private bool FixInternalIntersections(Figure fig, int in_or_out)
        {
            // A polyline needs at least three segments, so four points, before two segments that
            // are not neighbours can cross.
            if (fig == null || fig.figs == null || fig.figs.Length < 4) return false;

            bool changed = false;
            bool foundNewIntersection;

            // Repetăm căutarea în cazul în care găsim o intersecție
            // deoarece tăierea schimbă structura geometriei
            do
            {
                foundNewIntersection = false;
                var pts = fig.figs;
                int n = pts.Length;

                // Comparăm fiecare segment i cu alt segment j
                for (int i = 0; i < n - 1 && !foundNewIntersection; i++)
                {
                    PointF p1 = new PointF(pts[i].X / 1000f, pts[i].Y / 1000f);
                    PointF p2 = new PointF(pts[i + 1].X / 1000f, pts[i + 1].Y / 1000f);

                    // Sărim peste segmentele imediate (i, i+1) și (i+1, i+2)
                    // pentru că acestea au un punct comun firesc (capătul) în polilinii
                    for (int j = i + 2; j < n - 1; j++)
                    {
                        if (j == i - 1 || j == i + 1) continue;

                        PointF p3 = new PointF(pts[j].X / 1000f, pts[j].Y / 1000f);
                        PointF p4 = new PointF(pts[j + 1].X / 1000f, pts[j + 1].Y / 1000f);

                        if (TryGetSegmentIntersection(p1, p2, p3, p4, out PointF inter))
                        {
                            Point interPoint = new Point(
                                (int)Math.Round(inter.X * 1000.0),
                                (int)Math.Round(inter.Y * 1000.0)
                            );

                            var newPoints = new List<Point>();
                            // Mode 0 drops the loop between the two segments and joins them at the
                            // crossing; for example crossing segments 1 and 4 of 7 points keep
                            // points 0..1, the crossing, then 5..6.
                            if (in_or_out == 0)
                            {
                                //generates internal
                                // Construim un nou traseu:
                                // 1. Punctele de la 0 la i
                                for (int k = 0; k <= i; k++)
                                    newPoints.Add(pts[k]);

                                // 2. Adăugăm punctul de intersecție (capăt nou pentru i ... j)
                                newPoints.Add(interPoint);

                                // 3. Punctele de la j+1 la sfârșit
                                for (int k = j + 1; k < n; k++)
                                    newPoints.Add(pts[k]);
                            }
                            else
                            {
                                //generate external
                                newPoints.Add(interPoint);

                                // 1. Add points from i+1 up to and including j (draws the outer loop)
                                for (int k = i + 1; k <= j; k++)
                                {
                                    newPoints.Add(pts[k]);
                                }

                                // 2. Add the intersection point again to close the outer loop
                                newPoints.Add(interPoint);
                            }

                            // Înlocuim array-ul de figs
                            fig.figs = newPoints.ToArray();

                            changed = true;
                            foundNewIntersection = true;
                            break; // Ieșim din bucla pentru j, reîncepem scanarea întregii figuri actualizate
                        }
                    }
                }
            } while (foundNewIntersection);

            return changed;
        }

        /// <summary>
        /// Caută și taie intersecțiile pentru toate figurile de pe suprafața de desen.
        /// </summary>
        private void FixAllFiguresIntersections(int in_or_out)
        {
            if (F == null || F.Count == 0) return;

            SaveStateForUndo();

            bool globalChange = false;
            foreach (var fig in F)
            {
                if (FixInternalIntersections(fig, in_or_out))
                {
                    globalChange = true;
                }
            }

            if (globalChange)
            {
                pictureBox1.Invalidate();
            }
            else
            {
                MessageBox.Show("No internal intersections found.", "Intersection Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private void intersect_btn_Click(object sender, EventArgs e)
        {
            FixAllFiguresIntersections(0);
        }

        private void intersect_1_btn_Click(object sender, EventArgs e)
        {
            FixAllFiguresIntersections(1);
        }

        /// <summary>
        /// Offset an existing closed figure by offsetMm (mm) using ClipperLib.
        /// outside == true -> outward offset, false -> inward offset.
        /// Does not modify original figure. All intermediate coordinates are in millimeters (mm) except the offset argument which is mm.
        /// Returns list of created Form1.Figure items (also appended to F if addToToolpath==false, otherwise appended to toolpath).
        /// </summary>
        private List<Form1.Figure> OffsetFigureWithClipper(Form1.Figure source, double offsetMm, bool outside, bool addToToolpath)
        {
            var resultList = new List<Figure>();


            if ((F == null || F.Count == 0) && !addToToolpath)
            {
                MessageBox.Show("No figures available.", "Offset", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return resultList;
            }

            if (source == null || source.figs == null || source.figs.Length < 3)
            {
                MessageBox.Show("No valid closed figure selected.", "Offset", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return resultList;
            }

            // Convert source points (in 1e-3 mm) to Clipper IntPoint pairs (X,Y are also 1e-3 mm)
            var path = new List<ClipperLib.IntPoint>(source.figs.Length);
            foreach (Point p in source.figs)
            {
                path.Add(new ClipperLib.IntPoint(p.X, p.Y));
            }
            // ensure path closed (first == last)
            if (path.Count > 0)
            {
                ClipperLib.IntPoint first = path[0];
                ClipperLib.IntPoint last = path[path.Count - 1];
                if (first.X != last.X || first.Y != last.Y)
                    path.Add(new ClipperLib.IntPoint(first.X, first.Y));
            }

            // Clipper uses integer coordinates; here we keep 1e-3 mm ints directly
            var co = new ClipperLib.ClipperOffset(2.0, 100);
            co.AddPath(path, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon);

            // The offset in millimetres becomes 1e-3 mm units; outside grows the shape, inside
            // shrinks it.
            double deltaIntDouble = offsetMm * 1000.0 * (outside ? +1.0 : -1.0);

            var solutionPaths = new List<List<ClipperLib.IntPoint>>();
            co.Execute(ref solutionPaths, deltaIntDouble);

            // Convert results back to Form1.Figure
            foreach (var sp in solutionPaths)
            {
                if (sp == null || sp.Count < 3) continue;

                // drop a duplicated closing point before conversion
                var pathCopy = new List<ClipperLib.IntPoint>(sp);
                // Any duplicated closing point is removed so the closing step below adds exactly
                // one.
                if (pathCopy.Count > 1 && pathCopy[0].X == pathCopy[pathCopy.Count - 1].X && pathCopy[0].Y == pathCopy[pathCopy.Count - 1].Y)
                    pathCopy.RemoveAt(pathCopy.Count - 1);

                // Convert Clipper integer points back to Point (both in 1e-3 mm)
                var pointsList = pathCopy
                    .Select(ip => new System.Drawing.Point((int)ip.X, (int)ip.Y))
                    .ToList();

                if (pointsList.Count > 0)
                {
                    Point first = pointsList[0];
                    Point last = pointsList[pointsList.Count - 1];

                    if (first != last)
                        pointsList.Add(first); // Închidere fizică
                }
                // After closing, a ring needs four points, three distinct ones plus the repeat.
                if (pointsList.Count < 4) continue;
                Form1.Figure f = new Form1.Figure
                {
                    selected = false,
                    figs = pointsList.ToArray(),

                    // Move cutting parameters and shape references
                    figure = source.figure,           // Copy figure type (use actual declared C# type)
                    tooldiameter = source.tooldiameter,
                    tool_feed = source.tool_feed,
                    tool_d_compensate = source.tool_d_compensate,
                    depth = source.depth,
                    depth_pass = source.depth_pass,            // New: preserve pass depth
                    radius = source.radius,           // New: preserve circular radius
                    start_angle = source.start_angle,       // New: preserve arc information
                    end_angle = source.end_angle
                };

                resultList.Add(f);
            }

            // Append results to the proper destination

            if (resultList.Count > 0)
            {
                // Results go either to toolpath or to F, never to both.
                if (addToToolpath)
                    toolpath.AddRange(resultList);
                else
                    F.AddRange(resultList);
            }

            return resultList;
        }


        private void ofs_btn_Click(object sender, EventArgs e)
        {
            List<List<Point>> ofset = new List<List<Point>>();
            List<Form1.Figure> offsetedlist = new List<Figure>();
            if (F.Count == 0)
            { MessageBox.Show("No objects on board"); return; }

            // Folosim F fiind colecția globală de figuri
            var selected = F.Where(f => f.selected).ToList();
            // Every count other than one is rejected, including zero, even though the message
            // speaks of more than one.
            if (selected.Count != 1)
            {
                MessageBox.Show($"More than 1 object selected! (count: {selected.Count})", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Găsim indexul figurii selectione
            int ind = F.FindIndex(f => f.selected == true);
            // Luăm referința la figura selectată
            Form1.Figure selectedFig = F.FirstOrDefault(f => f.selected == true);
            if (selectedFig == null)
            {
                MessageBox.Show("Select a figure first.");
                return;
            }
            using (var tool = new Tool_D_comp_From(4))
            {
                if (tool.ShowDialog(this) == DialogResult.OK)
                {
                    double dtool = tool.FtoolD;

                    // Generăm calea de offset
                    ofset = this.generate_ofset_path(F[ind], dtool * 1000, tool.flag);
                }
            }

            // Convertim rezultatul în obiecte Form1.Figure
            if (ofset.Count > 0)
            {
                for (int i = 0; i < ofset.Count; i++)
                {
                    // Empty offset paths make no figure.
                    if (ofset[i].Count > 0)
                    {
                        Form1.Figure newFig = new Form1.Figure
                        {
                            selected = false,
                            figs = ofset[i].ToArray(),
                            // Copiem proprietățile de tăiere
                            figure = F[ind].figure,
                            tooldiameter = F[ind].tooldiameter,
                            tool_feed = F[ind].tool_feed,
                            tool_d_compensate = F[ind].tool_d_compensate,
                            depth = F[ind].depth,
                            depth_pass = F[ind].depth_pass,
                            radius = F[ind].radius,
                            start_angle = F[ind].start_angle,
                            end_angle = F[ind].end_angle
                        };

                        offsetedlist.Add(newFig);
                    }
                }
            }

            // Adăugăm noile figuri în suprafața de desen
            if (offsetedlist.Count > 0)
            {
                SaveStateForUndo();
                F.AddRange(offsetedlist);
            }
            pictureBox1.Invalidate();
        }
        /// <summary>
        /// Builds the offset paths of a figure for tool compensation.
        /// </summary>
        /// <param name="dtool">in mm!!!</param>
        /// <param name="posoka">0- init og, 1 -inside, 2- outside offset</param>
        private List<List<Point>> generate_ofset_path(Form1.Figure source, double dtool, int posoka)
        {
            List<List<Point>> result = new List<List<Point>>();
            if (source == null || source.figs == null || source.figs.Length < 3)
            {
                MessageBox.Show("No valid closed figure selected.", "Fill", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return result;
            }
            // Coordinates are passed to Clipper unchanged, so the offset delta must be in the same
            // 1e-3 mm units; ofs_btn_Click passes the tool diameter times 1000, and half of it is
            // applied.
            ClipperLib.ClipperOffset co = new ClipperLib.ClipperOffset(25.0, 0.0);
            List<ClipperLib.IntPoint> path = new List<ClipperLib.IntPoint>(source.figs.Length);
            ClipperLib.IntPoint p;
            List<List<ClipperLib.IntPoint>> ofsets = new List<List<ClipperLib.IntPoint>>();
            List<Point> newlist = new List<Point>();
            int inpos = 0;
            int n, m;
            /// convert Point int[x,y] to List ClipperLib.IntPoint[x,y]
            n = 0;
            do
            {
                p = new ClipperLib.IntPoint();
                p.X = source.figs[n].X;
                p.Y = source.figs[n].Y;
                path.Add(p);
                n++;
            } while (n < source.figs.Length);
            Point ss = source.figs[0];
            Point ff = source.figs[source.figs.Length - 1];
            // An open figure is offset as a line with square ends and is always grown outward: the
            // chosen direction is kept in inpos and posoka is forced to 2, which decides the
            // branch taken after the offset.
            if (ss.X != ff.X || ss.Y != ff.Y)
            {
                co.AddPath(path, ClipperLib.JoinType.jtSquare, ClipperLib.EndType.etOpenSquare);
                inpos = posoka;
                posoka = 2;
            }
            else
            {
                co.AddPath(path, ClipperLib.JoinType.jtSquare, ClipperLib.EndType.etClosedPolygon);
            }
            switch (posoka)
            {
                case 0:
                    // A zero delta gives back the outline as Clipper rebuilds it, with no offset.
                    co.Execute(ref ofsets, 0);

                    break;
                case 1:
                    // A negative delta shrinks the closed polygon by half the tool diameter; for
                    // example a 6 mm tool arrives as 6000 and moves the edge by 3000 units, which
                    // is 3 mm.
                    co.Execute(ref ofsets, -dtool / 2.0);

                    break;
                case 2:
                    co.Execute(ref ofsets, dtool / 2.0);

                    break;
            }



            // An inward offset larger than the shape leaves no path, and the caller then adds no
            // figure.
            if (ofsets.Count == 0)
            {
                /// ofset empty
                return result;
            }


            // free..just return offset
            if (ss.X == ff.X && ss.Y == ff.Y)
            {
                n = 0;
                do
                {
                    newlist = new List<Point>();
                    m = 0;

                    do
                    {
                        Point s = new Point();
                        p = ofsets[n][m];
                        s.X = (int)p.X;
                        s.Y = (int)p.Y;
                        newlist.Add(s);

                        m++;
                    } while (m < ofsets[n].Count);
                    /// insert copy last point at begining //close isle counter
                    if (newlist[0] != newlist[(newlist.Count - 1)])
                    {
                        Point last_s = newlist[(newlist.Count - 1)];
                        newlist.Insert(0, last_s);
                    }

                    result.Add(newlist);
                    n++;
                } while (n < ofsets.Count);

                return result;
            }
            //start point of toolpath is firstx last y
            p = ofsets[0][0];
            double Xmin = p.X;
            int pointer = 0;
            // find shortlist
            n = 0;
            do
            {
                m = 0;
                do
                {

                    p = ofsets[n][m];
                    if (Xmin > p.X)
                    {
                        Xmin = p.X;
                        pointer = n;
                    }
                    m++;
                } while (m < ofsets[n].Count);


                n++;
            } while (n < ofsets.Count);

            newlist = new List<Point>();

            m = 0;
            do
            {
                Point s = new Point();
                p = ofsets[pointer][m];
                s.X = (int)p.X;
                s.Y = (int)p.Y;
                newlist.Add(s);

                m++;
            } while (m < ofsets[pointer].Count);
            /// insert copy last point at begining //close isle counter
            if (newlist[0] != newlist[(newlist.Count - 1)])
            {
                // For an open source figure the ring is built by repeating its last point at the
                // front, giving it the same first and last point.
                Point last_s = newlist[(newlist.Count - 1)];
                newlist.Insert(0, last_s);
            }
            //outside
            if (inpos == 0)
            {
                // With inpos 0 (centre line) the result is the open figure itself, point by
                // point; the offset ring built above is not used.
                newlist = new List<Point>();
                n = 0;
                do
                {
                    Point s = new Point();
                    s.X = source.figs[n].X;
                    s.Y = source.figs[n].Y;
                    newlist.Add(s);
                    n++;
                } while (n < source.figs.Length);

                result.Add(newlist);
                return result;
            }
            else
            {
                // With inpos not 0 on an open figure, the ring built around the line is returned.
                result.Add(newlist);
                return result;
            }
        }


    }
}
