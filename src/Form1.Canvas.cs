/*
 * Renders the CNC drawing canvas and handles mouse input on it. PictureBox1_Paint draws the rulers
 * in screen pixels, then applies offset and scale so the grid and the figures in F are drawn in
 * world millimetres, with a figure's stored coordinates divided by 1000. It resets the transform
 * before drawing the coordinate boxes and the drag rectangle. The offset and scale fields are
 * shared by painting, ScreenToWorld and the wheel and pan handlers, so screen = offset + world ×
 * scale holds everywhere. The mouse handlers update pan, drag, hover and join state and invalidate
 * the picture box; releasing a button selects or joins figures, or opens the context menu that
 * set_context_menu fills. Each paint of DrawAllFigures also refreshes the side-panel labels and
 * the figure-number list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace vector_cnc
{

    public partial class Form1 : Form

    {
        /// <summary>
        /// Runs inside the world transform set by PictureBox1_Paint, so every size meant to look
        /// constant on screen is divided by scale. For example, at scale 4 a width of 2 / scale is
        /// 0.5 world units, which is 2 pixels. Sizes taken from the figure, such as the tool
        /// diameter, are left in world units so they grow and shrink with the zoom. Besides
        /// drawing, the method writes hover, selection and count state that the mouse handlers and
        /// set_context_menu read later.
        /// </summary>
        private void DrawAllFigures(Graphics g)
        {
            int i = 0, m = 0;
            float pencl = 0.6f;
            Pen pn1 = new Pen(Color.Gray, pencl);

            double shade = 0.0;

            // Ties go to the later figure because the tests use <= and >=. The start values
            // Int32.MaxValue and Int32.MinValue make the first figure with points set both
            // extremes. The stored "counter" is i at that moment, which is the number of non-empty
            // figures before this one, so it is the figure's position among drawn figures.
            int min_pts_conter = 0, max_pts_counter = 0, max_pt_value = Int32.MinValue, min_pt_value=Int32.MaxValue;

            // With no figures the panel is blanked and the method returns before drawing anything
            // or touching obj_num_box or the hover indices.
            if (F == null || F.Count == 0)
            {
                hoverFig_lbl.Text = "";
                fig_count_lbl.Text = "0";
                min_max_pts_lbl.Text = "....";
                selected_figures = false;
                return;

            }

            int j = 0;
            foreach (var f in F)
            {
                ;
                // Figures without points are skipped before i is incremented, so they get no
                // colour, no outline and no entry in obj_num_box. They still record themselves as
                // the minimum with a count of 0.
                if (f.figs == null || f.figs.Length < 1)
                {
                    min_pts_conter = i;
                    if (f.figs == null) { min_pt_value = 0; } else { min_pt_value = f.figs.Length; }
                    continue;
                }
                
                if (f.figs.Length <= min_pt_value)
                {
                    min_pts_conter = i;
                    min_pt_value = f.figs.Length;
                }
                if (f.figs.Length >= max_pt_value)
                {
                    max_pts_counter = i;
                    max_pt_value = f.figs.Length;
                }

                // i counts the drawn figures. m is one more than the hovered figure's index in F,
                // so 0 means "no hovered figure"; the panel code later uses m - 1.
                i++;

                Color c;

                // Selection takes priority over hover, so a figure that is both selected and
                // hovered stays red, or light green in the mill-order status. Yellow marks only an
                // unselected hovered figure. j counts selected figures for selected_figures at the
                // end.
                if (f.selected)
                {
                    j++;
                    if (status_var == status_mill_order)
                        c = Color.LightGreen;
                    else
                        c = Color.Red;
                }

                else if (f == hoverFigure)

                {
                    c = Color.Yellow;
                }

                else
                {
                    c = Color.Blue;

                }

                if (f == hoverFigure) m = F.IndexOf(f) + 1;

                // From here pencl is the tool diameter in world units. It serves as the width of
                // the tool-path pen and as the diameter of the tool-path discs, so the preview
                // shows the real cut width at any zoom. The outline pen pn stays 2 pixels wide.
                pencl = (float)f.tooldiameter;
                Pen pn = new Pen(c, 2.0f / scale);
                Pen hvp = new Pen(Color.Red, 2.0f / scale);

                if (showtoolpath)
                {
                    var minD = F.Min(fig => fig.depth);
                    var maxD = F.Max(fig => fig.depth);

                    if (maxD == minD) shade = 0;
                    else
                    {
                        shade = (f.depth - minD) / (maxD - minD);
                        shade = 1 - shade;
                    }

                    if (f.depth == maxD)
                    {
                        shade = 2;
                    }
                    // shade ends up 1.0 for every figure, so the depth shading computed above has no
                    // effect on the colour passed to GrayFromPercent.
                    shade = 1.0;

                    // Alpha 150 makes the swath translucent, so overlapping passes and the outline
                    // drawn on top stay visible. Round caps and joins make a stroke as wide as the
                    // tool look like the area swept by a round cutter.
                    pn1 = new Pen(Color.FromArgb(150, GrayFromPercent((float)shade)), pencl);
                    pn1.StartCap = pn1.EndCap = System.Drawing.Drawing2D.LineCap.Round;  // NoAnchor or Round or Square etc
                    pn1.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                }

                // Stored coordinates are divided by 1000 to get world millimetres. For example, a
                // stored X of 12500 is drawn at 12.5.
                var pts = new PointF[f.figs.Length];

                for (int idx = 0; idx < f.figs.Length; idx++)

                    pts[idx] = new PointF((float)(f.figs[idx].X / 1000.0), (float)(f.figs[idx].Y / 1000.0));


                // A one-point figure skips this block, so it gets no outline or first-point dot.
                // In tool-path mode it is drawn later as a disc.
                if (f.figs.Length > 1)

                {
                    if (showtoolpath)
                    {

                        PointF p1 = pts[0];
                        PointF p2 = pts[pts.Length - 1];
                        // An open path, whose first and last points differ, is drawn as a swath
                        // along its centre line. A closed path goes through the compensation
                        // branch below.
                        if (p1.X != p2.X || p1.Y != p2.Y)
                        {
                            g.DrawLines(pn1, pts);
                        }
                        else
                        {
                            // Two points with equal ends are one location, so the cut is shown as
                            // a filled disc of tool diameter centred on that point.
                            if(f.figs.Length ==2)
                            {
                                 SolidBrush b1 = new SolidBrush(GrayFromPercent((float)shade));
                                   float d = pencl;
                                    g.FillEllipse(
                                        b1,
                                        pts[0].X - d / 2,
                                        pts[0].Y - d / 2,
                                         d,
                                        pencl);

                            }
                            else 
                            {
                                // nacrtaj ofset
                                var a = new List<List<Point>>();

                                // The diameter is multiplied by 1000 to match the units of f.figs.
                                // tool_d_compensate is passed through with the points. The
                                // resulting paths come back in the same units and are divided by
                                // 1000 below before drawing.
                                generate_ofset_path_array(pencl * 1000f, f.figs.ToList(), f.tool_d_compensate, out a);


                                  if (a.Count > 0)
                                {
                                    for (int k = 0; k < a.Count; k++)
                                    {
                                        if (a[k].Count > 0)
                                        {
                                            // A result path with one point cannot be stroked, so
                                            // it is shown as a disc of tool diameter instead.
                                            if (a[k].Count > 1)

                                            {
                                                var pts1 = new PointF[a[k].Count];

                                                for (int idx = 0; idx < pts1.Length; idx++)

                                                {
                                                    pts1[idx] = new PointF((float)(a[k][idx].X / 1000.0), (float)(a[k][idx].Y / 1000.0));

                                                }
                                                g.DrawLines(pn1, pts1);
                                            }
                                            else
                                                {
                                                    SolidBrush b1 = new SolidBrush(GrayFromPercent((float)shade));
                                                    float d = pencl;
                                                    g.FillEllipse(
                                                        b1,
                                                        a[k][0].X / 1000f - d / 2,
                                                        a[k][0].Y / 1000f - d / 2,
                                                        d,
                                                       pencl);
                                             } 
                                        }
                                    }
                                }
                              
                            }
                        }

                    }

                    // 6 / scale gives a 6-pixel dot for the first point at any zoom.
                    float ptSize1 = 6.0f / scale;
                    SolidBrush p11 = new SolidBrush(c);

                    // When a point or segment of this figure is hovered, its outline and dots turn
                    // blue. The hovered point or segment itself is then drawn in red further down.
                    if (f == hoverFigure && (obj_pt_segment == pt || obj_pt_segment == segment))
                    {
                        p11 = new SolidBrush(Color.Blue);
                        pn = new Pen(Color.Blue, 2f / scale);
                    }

                    // With direction display on, the gradient replaces the plain outline, and pn
                    // is not used for this figure's lines.
                    if (showdirection == false)
                    {
                        g.DrawLines(pn, pts);
                    }
                    else
                    {
                        draw_color_lines_direction(pts, g);
                    }

                    // Draw smaller, filled point at first point
                    g.FillEllipse(
                        p11,
                        pts[0].X - ptSize1 / 2,
                        pts[0].Y - ptSize1 / 2,
                        ptSize1,
                        ptSize1
                    );

                    // In point mode every drawn figure shows all its vertices. Index 0 already has
                    // its dot, so the loop starts at 1.
                    if (obj_pt_segment == pt)
                    {
                       
                            for (int j1 = 1; j1 < pts.Length ; j1++)
                            {
                                g.FillEllipse(
                                p11,
                                pts[j1].X - ptSize1 / 2,
                                pts[j1].Y - ptSize1 / 2,
                                ptSize1,
                                ptSize1
                                );
                                
                            }
                    }

                    if (f == hoverFigure)
                    {
                        if (obj_pt_segment == segment)
                        {
                            // hover_point and hover_point1 are checked against the point count
                            // before indexing pts. pts was built from this same figure, so it has
                            // the same length.
                            if (hover_point < hoverFigure.figs.Length && hover_point1 < hoverFigure.figs.Length)
                            {
                                PointF[] ll = new PointF[2];
                                ll[0] = pts[hover_point];
                                ll[1] = pts[hover_point1];

                                g.DrawLines(hvp, ll);
                               
                                g.FillEllipse(
                                new SolidBrush(Color.Red),
                                ll[0].X - ptSize1 / 2,
                                ll[0].Y - ptSize1 / 2,
                                ptSize1,
                                ptSize1
                                );
                                g.FillEllipse(
                                new SolidBrush(Color.Red),
                                ll[1].X - ptSize1 / 2,
                                ll[1].Y - ptSize1 / 2,
                                ptSize1,
                                ptSize1
                                );
                            }
                        }

                        if (obj_pt_segment == pt)
                        {
                            // The hovered point gets a 6-pixel red dot inside an 18-pixel ring
                            // drawn with a 4-pixel pen.
                            float ptSize2 = 18.0f / scale;
                            if (hover_point < pts.Length)
                            {
                                g.FillEllipse(
                                new SolidBrush(Color.Red),
                                pts[hover_point].X - ptSize1 / 2,
                                pts[hover_point].Y - ptSize1 / 2,
                                ptSize1,
                                ptSize1
                                );

                                g.DrawEllipse(
                                new Pen(Color.Red, 4.0f / scale), pts[hover_point].X - ptSize2 / 2,
                                pts[hover_point].Y - ptSize2 / 2, ptSize2, ptSize2);
                            }
                        }
                    }
                }

                if (showtoolpath)
                {

                

                    // In tool-path mode a one-point figure appears only as a tool-diameter disc.
                    // Without tool-path mode it draws nothing at all.
                    if (f.figs.Length == 1)
                    {
                        SolidBrush b = new SolidBrush(GrayFromPercent((float)shade));
                        float d = pencl;
                        g.FillEllipse(
                            b,
                            pts[0].X - d / 2,
                            pts[0].Y - d / 2,
                            d,
                            pencl);
                    }
                }
                // These pens are created anew for every figure, so they are disposed at the end of
                // each iteration.
                pn.Dispose();
                hvp.Dispose();
            }

            // Point-join mode: after the first click, MouseUp stores Join_obj_indx and
            // Join_obj_pindx. That point is marked in orange, and a rubber-band line follows the
            // mouse. Both indices are checked against the current F, so a stored index that is out
            // of range draws nothing.
            if (status_var == status_point_join_obj)
            {
                if (Join_obj_indx >= 0 && Join_obj_indx < F.Count)
                {
                    if (Join_obj_pindx >= 0 && Join_obj_pindx < F[Join_obj_indx].figs.Length)
                    {
                        float pointSize = 6.0f / scale;
                        float pointSize2 = 18.0f / scale;
           
                        PointF joinPt = new PointF((F[Join_obj_indx].figs[Join_obj_pindx].X /1000f), (F[Join_obj_indx].figs[Join_obj_pindx].Y / 1000f));

                        g.FillEllipse(
                          new SolidBrush(Color.Orange),
                          joinPt.X - pointSize / 2,
                          joinPt.Y - pointSize / 2,
                          pointSize,
                          pointSize
                         );
                        g.DrawEllipse(
                               new Pen(Color.Orange, 4.0f / scale)
                                 , joinPt.X - pointSize2 / 2
                                 , joinPt.Y - pointSize2 / 2, pointSize2, pointSize2);


                        // The Graphics still carries the world transform here, so the mouse is
                        // converted to world coordinates to end the line under the cursor.
                        PointF endpt = ScreenToWorld(currentMouse);
                        g.DrawLine(new Pen(Color.Orange, 2.0f / scale), joinPt, endpt);
                    }
                }
            }

            // For example, "2 indx 3 pts | 5 indx 120 pts" means the figure at position 2 has the
            // fewest points (3) and the one at position 5 has the most (120).
            min_max_pts_lbl.Text = min_pts_conter.ToString() + " indx " + min_pt_value.ToString() + " pts | " + max_pts_counter.ToString() + " indx " + max_pt_value.ToString() + " pts";


            // m is one-based, so m - 1 is the index of the hovered figure in F, also when a figure
            // before it was skipped as empty.
            if (m != 0)
            {
                // The hovered figure's index and point index are copied to hover_obekt_indx and
                // hover_pt_indx, which MouseUp reads for point joining.
                hoverFig_lbl.Text = (m - 1).ToString() + " / " + hover_point.ToString();
                hover_obekt_indx = m - 1;
                hover_pt_indx = hover_point;

                if (F != null)
                {
                    // Only the values 0, 1 and 2 have labels. Any other value leaves the previous
                    // text in toolComp_lbl.
                    switch (F[m - 1].tool_d_compensate)
                    {
                        case 0:
                            toolComp_lbl.Text = "Center Line";
                            break;
                        case 1:
                            toolComp_lbl.Text = "Inside";
                            break;
                        case 2:
                            toolComp_lbl.Text = "Outside";
                            break;

                    }

                    toolDpth_lbl.Text = F[m - 1].depth.ToString("0.000");
                    toolD_lbl.Text = F[m - 1].tooldiameter.ToString("0.000");
                    toolF_lbl.Text = F[m - 1].tool_feed.ToString("0.000");
                    toolP_lbl.Text = F[m - 1].depth_pass.ToString("0.000");
                    // The first and last points of the hovered figure are shown in millimetres
                    // with three decimals.
                    LSpt_xlbl.Text = (F[m - 1].figs[0].X / 1000.0f).ToString("0.000");
                    LSpt_ylbl.Text = (F[m - 1].figs[0].Y / 1000.0f).ToString("0.000");
                    MSpt_xlbl.Text = (F[m - 1].figs[F[m - 1].figs.Length - 1].X / 1000.0f).ToString("0.000");
                    MSpt_ylbl.Text = (F[m - 1].figs[F[m - 1].figs.Length - 1].Y / 1000.0f).ToString("0.000");

                    // The figure may have lost points since the hover was computed.
                    if (hover_point < F[m - 1].figs.Length)
                    {
                        Hpt_xlbl.Text = (F[m - 1].figs[hover_point].X / 1000.0f).ToString("0.000");
                        Hpt_ylbl.Text = (F[m - 1].figs[hover_point].Y / 1000.0f).ToString("0.000");
                    }

                    pts_count_lbl.Text = F[m - 1].figs.Length.ToString();

                    // A figure counts as closed when its first and last points are exactly equal.
                    // This is the same test the tool-path branch uses to choose compensation.
                    if (F[m - 1].figs[0].X == F[m - 1].figs[F[m - 1].figs.Length - 1].X && F[m - 1].figs[0].Y == F[m - 1].figs[F[m - 1].figs.Length - 1].Y)
                    {
                        closelbl.Text = "YES";
                    }
                    else
                    {
                        closelbl.Text = "NO";
                    }

                }
            }

            else
            {
                // -1 tells MouseUp's point-join logic that nothing is under the mouse.
                hover_obekt_indx = -1;
                hover_pt_indx = -1;
            }

            if (i == 0)
            {
                fig_count_lbl.Text = "";
                obj_num_box.Items.Clear();
                selected_figures = false;
            }
            else
            {
                fig_count_lbl.Text = i.ToString();

                // The list is rebuilt only when the count changes, so the user's choice in
                // obj_num_box survives ordinary repaints. A rebuild resets the selection to item
                // 0.
                if (obj_num_box.Items.Count != i)
                {
                    obj_num_box.Items.Clear();

                    for (int t = 0; t < i; t++)
                    {
                        obj_num_box.Items.Add(t);
                    }

                    obj_num_box.SelectedIndex = 0;
                }
                       

                // selected_figures decides which branch set_context_menu uses when no figure is
                // hovered.
                if (j > 0) 
                { 
                    selected_figures = true; }
                else{ 
                    selected_figures = false;
                    }
            }
        }


        /// <summary>
        /// Shows a path's direction with a colour gradient from light green at the start to red at
        /// the end. Pens are 2 / scale wide, which is 2 pixels under the world transform. With
        /// fewer than two points nothing is drawn.
        /// </summary>
        private void draw_color_lines_direction(PointF[] ptsF, Graphics g)
        {

            // Colors
            Color startColor = Color.LightGreen;
            Color endColor = Color.Red;

            if (ptsF.Length > 2)
            {
                // Draw color gradient lines between points

                for (int i = 0; i < ptsF.Length - 1; i++)
                {
                    // With n points there are n - 1 segments, indexed 0 to n - 2. So t runs from 0
                    // on the first segment to exactly 1 on the last. For example, 4 points give t
                    // = 0, 0.5 and 1.
                    float t = i / (float)(ptsF.Length - 2);
                    int r = (int)(startColor.R + (endColor.R - startColor.R) * t);
                    int gCol = (int)(startColor.G + (endColor.G - startColor.G) * t);
                    int b = (int)(startColor.B + (endColor.B - startColor.B) * t);

                    using (var pen = new Pen(Color.FromArgb(r, gCol, b), 2 / scale))
                    {
                        g.DrawLine(pen, ptsF[i], ptsF[i + 1]);
                    }
                }
            }
            else if( ptsF.Length == 2)
            {
                // With two points, n - 2 would be zero in the formula above. The single segment is
                // instead split at its midpoint, green on the first half and red on the second.
                var p1 = ptsF[0];
                var p2 = ptsF[1];

                var midpoint = new PointF((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f);


                using (var pen1 = new Pen(startColor, 2 / scale))
                {
                    g.DrawLine(pen1, p1, midpoint);
                }
                using (var pen2 = new Pen(endColor, 2 / scale))
                {
                    g.DrawLine(pen2, midpoint, p2);
                }
            }

        }


        /// <summary>
        /// Grey of the tool-path preview: p = 0 gives a light grey (200), p = 1 a dark grey (60),
        /// so it always shows on the white canvas. p is clamped to 0..1; NaN counts as 1.
        /// </summary>
        private Color GrayFromPercent(float p)
        {
            if (float.IsNaN(p) || p > 1) p = 1;
            if (p < 0) p = 0;
            // Linear map from 200 down to 60. For example, p = 0.5 gives 200 - 70 = 130.
            int v = (int)Math.Round(200 - 140 * p);
            return Color.FromArgb(v, v, v);
        }

        /// <summary>
        /// Paint order matters: rulers in screen pixels first, then the world transform for the
        /// grid and figures, then ResetTransform so the coordinate boxes, drag rectangle and
        /// symbols use screen pixels again.
        /// </summary>
        private void PictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Rectangle client = pictureBox1.ClientRectangle;

            g.Clear(Color.White);

            // 1. Rulers (rysujemy wszystko w koordynatach ekranowych)
            DrawRulers(g, client);

            // 2. Ruchomy viewport: przesunięcie, skala, linie siatki

            g.TranslateTransform(offset.X, offset.Y);
            // Both calls prepend by default, so a point is first scaled and then translated. This
            // gives screen = world × scale + offset, the inverse of ScreenToWorld.
            g.ScaleTransform(scale, scale);

            DrawGrid(g, client);


            DrawAllFigures(g);
            // Without this reset, the overlays below would be scaled and shifted with the drawing.
            g.ResetTransform();



            // 3. Kursor i współrzędne myszy

            DrawMouseCoords(g, client);

            // 4. Prostokąt dragowania myszy

            if (isDragging)

            {
                // dragStart and dragEnd are screen points, so the rectangle is drawn after the
                // reset. Min and Max normalise it so dragging in any direction gives a positive
                // size.
                Rectangle sel = Rectangle.FromLTRB(
                                Math.Min(dragStart.X, dragEnd.X),
                                Math.Min(dragStart.Y, dragEnd.Y),
                                Math.Max(dragStart.X, dragEnd.X),
                                Math.Max(dragStart.Y, dragEnd.Y));
                using (var selPen = new Pen(Color.FromArgb(120, 0, 180, 0), 1))
                {
                    selPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    g.DrawRectangle(selPen, sel);
                }
            }
            DrawOriginSymbol(g);
            DrawPivotSymbol(g);

          

        }

        /// <summary>
        /// Draws the millimetre grid in world coordinates, so it must be called while the world
        /// transform is active.
        /// </summary>
        private void DrawGrid(Graphics g, Rectangle client)
        {
            // Siatka co 1 mm (aktualnie wyrysowany widok)
            float[] possibleSteps = { 1, 10, 100};
            float gridStep = 1;
            foreach (var step in possibleSteps)
                if (scale * step >= 40) { gridStep = step; break; }

            Pen gp = new Pen(Color.LightGray,1.0f/scale);


            // DodajpCałkowite mm, co gridStep
            float leftMm = (-offset.X) / scale;
            // These four values are the world coordinates at the edges of the picture box, found
            // by inverting the transform. For example, with offset.X = 100, scale = 2 and a width
            // of 500, X runs from -50 to 200.
            float rightMm = (client.Width - offset.X) / scale;
            float topMm = (-offset.Y) / scale;
            float bottomMm = (client.Height - offset.Y) / scale;
            // Flooring to a multiple of the step keeps the lines on round values. For example, a
            // left edge of -47 with step 10 starts at -50.
            float startX = (float)Math.Floor(leftMm / gridStep) * gridStep;
            float startY = (float)Math.Floor(topMm / gridStep) * gridStep;

            for (float xG = startX; xG <= rightMm; xG += gridStep)
                g.DrawLine(gp, xG, topMm, xG, bottomMm);

            for (float yG = startY; yG <= bottomMm; yG += gridStep)
                g.DrawLine(gp, leftMm, yG, rightMm, yG);
           
            

            gp.Dispose();
        }

        /// <summary>
        /// Draws the rulers in screen pixels, before the world transform is applied. Each world
        /// position x is placed at offset + x × scale by hand.
        /// </summary>
        private void DrawRulers(Graphics g, Rectangle client)
        {
            // 1. Przezroczysty pasek tło wzdłuż górnej i lewej krawędzi
            Rectangle hRuler = new Rectangle(rulerSize.Width, 0, client.Width - rulerSize.Width, rulerSize.Height);
            Rectangle vRuler = new Rectangle(0, rulerSize.Height, rulerSize.Width, client.Height - rulerSize.Height);
            SolidBrush barBrush = new SolidBrush(Color.FromArgb(60, 60, 60)); // ciemnoszare

            g.FillRectangle(barBrush, hRuler);
            g.FillRectangle(barBrush, vRuler);

            // 2. Krok linijek zależny od skali 
            float[] possibleSteps = { 0.1f, 1, 10, 100 };
            float rulerStep = 0.1f;
            foreach (var step in possibleSteps)
                if (scale * step >= 40) { rulerStep = step; break; }

            var font = new Font("Arial", 8);
            var tickPen = Pens.White;


            // Znaczniki mm na górnej linijce

            float leftMm = (-offset.X) / scale;
            float rightMm = (client.Width - offset.X) / scale;
            float topMm = (-offset.Y) / scale;
            float bottomMm = (client.Height - offset.Y) / scale;
            float mmx = (float)Math.Floor(leftMm / rulerStep) * rulerStep;
            float mmy = (float)Math.Floor(topMm / rulerStep) * rulerStep;
            string labelFormat = "0";
            for (float x = mmx; x <= rightMm; x += rulerStep)
            {
                // The world-to-screen formula, written out because this Graphics has no transform.
                // For example, with offset.X = 100 and scale 2, x = 10 is drawn at pixel 120.
                float xScreen = offset.X + x * scale;
                g.DrawLine(tickPen, xScreen, 0, xScreen, rulerSize.Height);
                if (rulerStep == 0.1f)    labelFormat = "0.0";
                else    labelFormat = "0";
                // Labels are drawn only when ticks are at least 40 pixels apart, so text does not
                // overlap. Values use one decimal when the step is 0.1.
                if (scale * rulerStep >= 40)
                {
                    g.DrawString(x.ToString(labelFormat), font, Brushes.White, xScreen + 2, 2);
                }
                    
            }

            // Znaczniki mm na bokach linijce
            labelFormat = "0";
            for (float y = mmy; y <= bottomMm; y += rulerStep)
            {
                float yScreen = offset.Y + y * scale;
                if (rulerStep == 0.1f)     labelFormat = "0.0";    else   labelFormat = "0";
                g.DrawLine(tickPen, 0, yScreen, rulerSize.Width, yScreen);
                if (scale * rulerStep >= 40)
                    g.DrawString(y.ToString(labelFormat), font, Brushes.White, 2, yScreen + 2);
            }

            // Markeri linijki na aktualnej pozycji myszy
            PointF mw = ScreenToWorld(currentMouse);
            // Converting currentMouse to world and back gives the mouse pixel again, up to float
            // rounding. The crosshair therefore runs through the cursor.
            float mxs = offset.X + mw.X * scale;  // X w ekranie
            float mys = offset.Y + mw.Y * scale;  // Y w ekranie

            Pen marker = new Pen(Color.LightGray, 2);
            g.DrawLine(marker, mxs, 0, mxs, client.Height);
            g.DrawLine(marker, 0, mys, client.Width, mys);
            marker.Dispose();
            font.Dispose();
            barBrush.Dispose();
        }

        /// <summary>
        /// Draws four boxes stacked at the bottom right in screen pixels: mouse, origin, pivot A
        /// and pivot B. Their bottoms are 70, 50, 30 and 10 pixels above the client edge, so they
        /// sit 20 pixels apart. Each box is sized from the measured text using the form's font.
        /// </summary>
        private void DrawMouseCoords(Graphics g, Rectangle client)
        {
            // 1. X/Y myszy w mm
            PointF mouseWorld = ScreenToWorld(currentMouse);
            string mouseText = string.Format("Mouse: X: {0:0.00} mm   Y: {1:0.00} mm",
                mouseWorld.X, mouseWorld.Y);

            // Rozmiar tekstu
            SizeF mouseSize = g.MeasureString(mouseText, this.Font);

            // Pozycja w prawym-dolnym rogu ekranu
            RectangleF mouseBackRect = new RectangleF(
                client.Width - mouseSize.Width - 10,                // odstęp od prawej o 10px
                client.Height - mouseSize.Height - 70,              // odstęp od dołu o 70px
                mouseSize.Width + 6,                                // mały padding wokół tekstu
                mouseSize.Height + 4
            );

            // Jasne tło (np. jasnoszare)
            SolidBrush mouseBackBrush = new SolidBrush(Color.FromArgb(230, 230, 230));
            g.FillRectangle(mouseBackBrush, mouseBackRect);
            mouseBackBrush.Dispose();

            // Rysowanie podstawy ramki i tekstu współrzędnych myszy
            g.DrawRectangle(Pens.Gray, mouseBackRect.X, mouseBackRect.Y, mouseBackRect.Width, mouseBackRect.Height);
            g.DrawString(mouseText, this.Font, Brushes.Black, mouseBackRect.X + 3, mouseBackRect.Y + 2);

            // 2. Ofset w mm

            string originText = string.Format("Origin: X: {0:0.00} mm   Y: {1:0.00} mm",
                  originWorld.X, originWorld.Y);

            // The origin box reuses the measure-and-place steps, 20 pixels lower than the mouse
            // box.
            mouseSize = g.MeasureString(originText, this.Font);
            mouseBackRect = new RectangleF(
                client.Width - mouseSize.Width - 10,                // odstęp od prawej o 10px
                client.Height - mouseSize.Height - 50,              // odstęp od dołu o 50px
                mouseSize.Width + 6,                                // mały padding wokół tekstu
                mouseSize.Height + 4
            );


            mouseBackBrush = new SolidBrush(Color.Green);
            g.FillRectangle(mouseBackBrush, mouseBackRect);
            mouseBackBrush.Dispose();

            // Rysowanie podstawy ramki i tekstu współrzędnych myszy
            g.DrawRectangle(Pens.Green, mouseBackRect.X, mouseBackRect.Y, mouseBackRect.Width, mouseBackRect.Height);
            g.DrawString(originText, this.Font, Brushes.White, mouseBackRect.X + 3, mouseBackRect.Y + 2);

            //  Stefa pozycija A

            string pivotText = string.Format("Pivot A: X: {0:0.00} mm   Y: {1:0.00} mm",
                  pivotWorld.X, pivotWorld.Y);

            mouseSize = g.MeasureString(pivotText, this.Font);
            mouseBackRect = new RectangleF(
                client.Width - mouseSize.Width - 10,                // odstęp od prawej o 10px
                client.Height - mouseSize.Height - 30,              // odstęp od dołu o 30px
                mouseSize.Width + 6,                                // mały padding wokół tekstu
                mouseSize.Height + 4
            );


            mouseBackBrush = new SolidBrush(Color.Firebrick);
            g.FillRectangle(mouseBackBrush, mouseBackRect);
            mouseBackBrush.Dispose();

            // Rysowanie podstawy ramki i tekstu współrzędnych myszy
            g.DrawRectangle(Pens.Green, mouseBackRect.X, mouseBackRect.Y, mouseBackRect.Width, mouseBackRect.Height);
            g.DrawString(pivotText, this.Font, Brushes.White, mouseBackRect.X + 3, mouseBackRect.Y + 2);
            // Stefa pozycija B

            pivotText = string.Format("Pivot B: X: {0:0.00} mm   Y: {1:0.00} mm",
                  pivotGoWorld.X, pivotGoWorld.Y);

            mouseSize = g.MeasureString(pivotText, this.Font);
            mouseBackRect = new RectangleF(
                client.Width - mouseSize.Width - 10,                // odstęp od prawej o 10px
                client.Height - mouseSize.Height - 10,              // odstęp od dołu o 10px
                mouseSize.Width + 6,                                // mały padding wokół tekstu
                mouseSize.Height + 4
            );


            mouseBackBrush = new SolidBrush(Color.DarkOrange);
            g.FillRectangle(mouseBackBrush, mouseBackRect);
            mouseBackBrush.Dispose();

            // Rysowanie podstawy ramki i tekstu współrzędnych myszy
            g.DrawRectangle(Pens.Green, mouseBackRect.X, mouseBackRect.Y, mouseBackRect.Width, mouseBackRect.Height);
            g.DrawString(pivotText, this.Font, Brushes.White, mouseBackRect.X + 3, mouseBackRect.Y + 2);
        }

        private void PictureBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            // The world point under the cursor is taken before scale changes. This lets the zoom
            // stay anchored at the cursor.
            PointF w2 = ScreenToWorld(e.Location);

            // Each wheel notch multiplies or divides the scale by 1.1. The result is clamped to
            // the range 0.01 to 1000.
            float zoom = (e.Delta > 0) ? 1.1f : 1f / 1.1f;

            scale *= zoom;

            if (scale < 0.01f) scale = 0.01f;
            if (scale > 1000.0f) scale = 1000.0f;


            // Solves offset so the saved world point maps back to the cursor. For example, at
            // scale 2 with offset 0 and cursor at 200, the world point is 100. After zoom the
            // scale is 2.2, and offset = 200 - 220 = -20.
            offset.X = e.X - w2.X * scale;
            offset.Y = e.Y - w2.Y * scale;

            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Inverse of the paint transform: world = (screen - offset) / scale, with scale kept at
        /// 0.01 or more by the wheel handler. For example, with offset (100, 50) and scale 4, pixel
        /// (300, 250) maps to (50, 50).
        /// </summary>
        private PointF ScreenToWorld(Point p)
        {
            return new PointF((p.X - offset.X) / scale, (p.Y - offset.Y) / scale);
        }

        private void PictureBox1_MouseDown(object sender, MouseEventArgs e)
        {

            // Focus lets the picture box receive the MouseWheel events that drive zooming.
            pictureBox1.Focus();

            // The context menu is detached on every press, so a right click does not open it by
            // default. MouseUp reattaches and shows it only when a figure is hovered.
            pictureBox1.ContextMenuStrip = null;

            if (e.Button == MouseButtons.Left)
            {

              

                dragStart = e.Location;
                dragEnd = e.Location;

                // In the mill-order status, a left press records the start point but never begins
                // a drag rectangle. That status also returns before the pivot handling below.
                if (status_var != status_mill_order)
                {
                    isDragging = true;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                panning = true;
                lastMouse = e.Location;
                Cursor = Cursors.Hand;
            }

            if (status_var == status_mill_order)
            {
                return;
            }

            // The pivots use currentMouse, the last position seen by MouseMove, not e.Location.
            // Any button sets them. If both options are checked, both pivots move to the same
            // point.
            PointF pw = ScreenToWorld(currentMouse);

            if (click_pivotA.Checked)
            {
                pivotWorld = new PointF(pw.X, pw.Y);
                pictureBox1.Invalidate();
            }

            if (click_pivotB.Checked)
            {
                pivotGoWorld = new PointF(pw.X, pw.Y);
                pictureBox1.Invalidate();
            }


        }

        private void PictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is stored and the canvas repainted on every move, because the ruler
            // crosshair and mouse readout follow the cursor even when nothing else changes.
            currentMouse = e.Location;
            pictureBox1.Invalidate();

            if (panning)
            {
                // Panning adds the pixel movement since the last event to offset, so the drawing
                // moves with the cursor. lastMouse is then advanced for the next delta.
                offset.X += (e.X - lastMouse.X);
                offset.Y += (e.Y - lastMouse.Y);
                lastMouse = e.Location;
                pictureBox1.Invalidate();
            }
            else if (isDragging)

            {
                dragEnd = e.Location;
                pictureBox1.Invalidate();
            }

            // Hover detection runs on every move, including during pan and drag. The mill-order
            // status then forces the cross cursor.
            draw_hover_object(e);

            if (status_var == status_mill_order)
            {
                Cursor = Cursors.Cross;
                return;
            }

            if (!panning)
            {
                Cursor = Cursors.Default;
            }

        }

        private void PictureBox1_MouseUp(object sender, MouseEventArgs e)
        {

            // Only a left release that ends a drag started in MouseDown is handled here. In the
            // mill-order status no drag is started, so nothing happens.
            if (e.Button == MouseButtons.Left && isDragging && status_var != status_mill_order)
            {
                isDragging = false;

                if (obj_pt_segment == obj)
                {

                    // A release within DragThreshold pixels on both axes counts as a click, so no
                    // rectangle selection or join is done.
                    if ((Math.Abs(dragEnd.X - dragStart.X) > DragThreshold) || (Math.Abs(dragEnd.Y - dragStart.Y) > DragThreshold))
                    {
                        // select or join figures in rectangle
                        if (status_var != status_select_join_obj)
                        {
                            SelectFiguresInRectangle();
                        }
                        else
                        {
                            JoinFiguresInRectangle();
                        }
                    }

                    pictureBox1.Invalidate();
                }

                if (obj_pt_segment == pt)
                {
                    // Joining takes two clicks. The first stores the hovered figure and point. The
                    // second tries the join and then clears the stored pair whether or not the
                    // join happened.
                    if (status_var == status_point_join_obj)
                    {
                        // join figures at point
                        if (hover_obekt_indx != -1 && hover_pt_indx!=-1)
                        {
                            if (Join_obj_indx == -1 || Join_obj_pindx == -1)
                            {
                                Join_obj_indx = hover_obekt_indx;
                                Join_obj_pindx = hover_pt_indx;
                            }
                            else
                            {
                                List<int> join_figs = new List<int>();
                                int q = 1;
                                // Same figure: the two points must differ and both must be the
                                // first or last point. The figure's own ends are then joined, with
                                // 0, 0 passed as the point arguments.
                                if (Join_obj_indx == hover_obekt_indx)
                                {
                                    join_figs.Add(Join_obj_indx);

                                    if (Join_obj_pindx != hover_pt_indx)
                                    {
                                        if (Join_obj_pindx == 0 || Join_obj_pindx == F[Join_obj_indx].figs.Length - 1)
                                        {
                                            if (hover_pt_indx == 0 || hover_pt_indx == F[Join_obj_indx].figs.Length - 1)
                                            {
                                                join_objects_points(join_figs, 0, 0);
                                                q = 0;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Two figures: each chosen point must be the first or last
                                    // point of its own figure. The point indices are passed on
                                    // with the figure indices in the same order.
                                    join_figs.Add(Join_obj_indx);
                                    join_figs.Add(hover_obekt_indx);

                                    if (Join_obj_pindx == 0 || Join_obj_pindx == F[Join_obj_indx].figs.Length - 1)
                                    {
                                        if (hover_pt_indx == 0 || hover_pt_indx == F[hover_obekt_indx].figs.Length - 1)
                                        {
                                            join_objects_points(join_figs, Join_obj_pindx, hover_pt_indx);
                                            q = 0;
                                        }
                                    }


                                }

                                // q stays 1 whenever the endpoint conditions fail, including a
                                // second click on the same point of the same figure, so a warning
                                // is shown.
                                if (q != 0)
                                {
                                    MessageBox.Show("Selected points are not end points", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                
                                Join_obj_indx = -1;
                                Join_obj_pindx = -1;
                            }


                        }
                    }

                }
            }

            else if (e.Button == MouseButtons.Right && panning)
            {
                panning = false;
                Cursor = Cursors.Default;

                // Every right press starts panning, so a plain right click also ends here. The
                // menu appears only if a figure is under the mouse at release.
                if (hoverFigure != null)
                {
                    pictureBox1.ContextMenuStrip = Points_menu;
                    set_context_menu();
                    Points_menu.Show(pictureBox1, e.Location);
                }

                return;
            }

            else if (e.Button == MouseButtons.Right)
            {
            }
        }
        

        /// <summary>
        /// Fills menubox with text entries for the actions that apply now, and sets menu_available.
        /// 0 means no figures, 1 means a figure is hovered, 2 means figures are selected, and 3
        /// means figures exist but none are selected. In the hover case it also shows only the
        /// Points_menu branch that matches obj_pt_segment.
        /// </summary>
        private void set_context_menu()
        {
 
            menubox.Items.Clear();
            if (hoverFigure == null)
            {
                if (selected_figures)
                {
                    // The object submenu's item texts are copied so the list mirrors the menu
                    // entries, followed by the keyboard shortcut entries.
                    menubox.Items.Add("Menu Shortcut keys");
                    menubox.Items.Add("All selected objects");
                    menubox.Items.Add(" ");
                    var fileMenu = Points_menu.Items["objectToolStripMenuItem"] as ToolStripMenuItem;
                    if (fileMenu != null)
                    {
                        foreach (ToolStripItem item in fileMenu.DropDownItems)
                        {
                            menubox.Items.Add(item.Text );
                        }
                    }

                    menubox.Items.Add("All size - A");
                    menubox.Items.Add("Select drills - L");
                    menubox.Items.Add("Select non drills - O");
                    menubox.Items.Add("Select All - X");
                    menubox.Items.Add("UnSelect All - Z");


                    menu_available = 2;
                }

                else
                {
                    if (F != null)
                    {
                        if (F.Count > 0)
                        {
                            menu_available = 3;
                            menubox.Items.Add("Menu Shortcut keys");
                            menubox.Items.Add(" ");
                            menubox.Items.Add("Select drills - L");
                            menubox.Items.Add("Select non drills - O");
                            menubox.Items.Add("Select All - X");
                            menubox.Items.Add("UnSelect All - Z");

                        }
                        else
                        {
                            menu_available = 0;
                        }
                    }
                    else
                    {
                        menu_available = 0;
                    }



                    if (menu_available == 0)
                    {
                        menubox.Items.Add("No menu available");
                    }
                }


            }
            else
            {
                menubox.Items.Add("Menu Shortcut keys");
                menubox.Items.Add("Objects in mouse range");
                menubox.Items.Add(" ");
                menu_available = 1;
                // Each of the three Points_menu entries, found by name key, is visible only in its
                // matching hover mode: points for pt, delete for segment, object for obj. Exactly
                // one of them is shown.
                if (obj_pt_segment != pt)
            
                {
                    Points_menu.Items[Points_menu.Items.IndexOfKey("pointsToolStripMenuItem")].Visible = false;
                }
                else
                {
                    var fileMenu = Points_menu.Items["pointsToolStripMenuItem"] as ToolStripMenuItem;
                    fileMenu.Visible = true;

                    if (fileMenu != null)
                    {
                        foreach (ToolStripItem item in fileMenu.DropDownItems)
                        {
                            menubox.Items.Add(item.Text);

                        }
                    }
                }

                if (obj_pt_segment != segment)
                {
                    Points_menu.Items[Points_menu.Items.IndexOfKey("deleteToolStripMenuItem1")].Visible = false;

                }
                else
                {
                   var fileMenu1 = Points_menu.Items["deleteToolStripMenuItem1"] as ToolStripMenuItem;
                    fileMenu1.Visible = true;
                    if (fileMenu1 != null)
                    {

                            menubox.Items.Add(fileMenu1.Text);
                    }

                }

                if (obj_pt_segment != obj)
                {
                    Points_menu.Items[Points_menu.Items.IndexOfKey("objectToolStripMenuItem")].Visible = false;

                }
                else
                {
                    var fileMenu = Points_menu.Items["objectToolStripMenuItem"] as ToolStripMenuItem;
                    fileMenu.Visible = true;

                    if (fileMenu != null)
                    {
                        foreach (ToolStripItem item in fileMenu.DropDownItems)
                        {
                            menubox.Items.Add(item.Text );

                        }
                    }
                }


            }
        }

        /// <summary>
        /// Adds figures inside the dragged rectangle to the selection. Figures already selected
        /// stay selected, because this never clears the flag.
        /// </summary>
        private void SelectFiguresInRectangle()
        {
            Rectangle sel = Rectangle.FromLTRB(
                Math.Min(dragStart.X, dragEnd.X),
                Math.Min(dragStart.Y, dragEnd.Y),
                Math.Max(dragStart.X, dragEnd.X),
                Math.Max(dragStart.Y, dragEnd.Y));

            // The screen corners are converted to world coordinates, so the test runs in the same
            // units the figures are drawn in.
            PointF wTopLeft = ScreenToWorld(new Point(sel.Left, sel.Top));
            PointF wBottomRight = ScreenToWorld(new Point(sel.Right, sel.Bottom));
            RectangleF selRect = new RectangleF(Math.Min(wTopLeft.X, wBottomRight.X), Math.Min(wTopLeft.Y, wBottomRight.Y), Math.Abs(wBottomRight.X - wTopLeft.X), Math.Abs(wBottomRight.Y - wTopLeft.Y));

            // Every figure in F is tested, including ones without points.
            foreach (var f in F)
                if (FigureInsideRectangle(f, selRect))
                    f.selected = true;
        }


     
    }
 }
