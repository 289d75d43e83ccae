/*
 * Reads Gerber and drill files picked in a file dialog and turns their pads, tracks and holes into
 * Figure entries appended to F. Every coordinate is converted to millimetres and stored as integer
 * thousandths of a millimetre. import_gerber first collects %ADD aperture definitions, then walks
 * the lines with a current position, calling plot_apertura for flashes and building track
 * outlines, while draw_circle supplies every circle. import_drill reads tool sizes before the '%'
 * line and holes after it. The gerb_* and drl_* fields steer both imports; they are edited in the
 * settings dialog and persisted through Properties.Settings. Other handlers edit pivot B, tool
 * compensation and cut depth for selected figures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace vector_cnc
{
    public partial class Form1
    {
        /// <summary>
        /// Flashes aperture aprt[current_aperture] centred at current_x, current_y (mm) by
        /// appending figures to F. C and P add one circle. O adds a closed rectangle plus two end
        /// circles. R adds a closed five-point rectangle tagged Fpad. current_aperture is a list
        /// position, not the D number. figs_cur is replaced with a fresh list on entry, so any
        /// points a caller left in it are dropped.
        /// </summary>
        private void plot_apertura(int current_aperture, List<Aperture> aprt, float current_x, float current_y)
        {
            figs_cur = new List<Point>();
            float circle_radius;
            switch (aprt[current_aperture].figura)
            {
                case "P":
                case "C":
                    // import_gerber always stores a C aperture's x as a radius, so C uses it as is
                    // and P halves it; e.g. P defined as "P,1.2X6*" has x 1.2 and gives radius
                    // 0.6.
                    if (aprt[current_aperture].figura == "C") circle_radius = aprt[current_aperture].x;
                    else circle_radius = aprt[current_aperture].x / 2;
                    // plot circle
                    draw_circle(current_x, current_y, circle_radius, 0, 360);
                    break;

                // O is an obround: a rectangle covering the straight part plus a circle at each
                // end, each with a radius of half the shorter side.
                case "O":
                    // plot rectangle with arc circle at ends
                    float circle_radius_circle;
                    float height;
                    // The longer side decides the orientation: if x < y the end circles sit above
                    // and below the centre, otherwise left and right; equal sides take the else
                    // branch with a zero offset.
                    if (aprt[current_aperture].x < aprt[current_aperture].y)
                    {
                        circle_radius_circle = aprt[current_aperture].x / 2;
                        height = aprt[current_aperture].y;
                    }
                    else
                    {
                        circle_radius_circle = aprt[current_aperture].y / 2;
                        height = aprt[current_aperture].x;
                    }
                    // plot circle
                    float height_offset = height - 2 * circle_radius_circle;
                    // The offset from the centre to each end-circle centre is half of (long side −
                    // short side). Example x 1, y 3: radius 0.5, height 3, offset (3 − 1) / 2 = 1,
                    // so the circles are centred at current_y ± 1.
                    height_offset = Math.Abs(height_offset);
                    height_offset /= 2;
                    Point aux;

                    if (aprt[current_aperture].x < aprt[current_aperture].y)
                    {
                        // Corners run top-left, top-right, bottom-right, bottom-left and back to
                        // top-left, each scaled by 1000 and truncated by the int cast. For the
                        // example above at (10, 5) that gives (9500, 6000), (10500, 6000), (10500,
                        // 4000), (9500, 4000), (9500, 6000).
                        aux = new Point((int)((current_x - aprt[current_aperture].x / 2) * 1000), (int)((current_y + height_offset) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x + aprt[current_aperture].x / 2) * 1000), (int)((current_y + height_offset) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x + aprt[current_aperture].x / 2) * 1000), (int)((current_y - height_offset) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x - aprt[current_aperture].x / 2) * 1000), (int)((current_y - height_offset) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x - aprt[current_aperture].x / 2) * 1000), (int)((current_y + height_offset) * 1000));
                        figs_cur.Add(aux);

                        // The rectangle is stored before the two circles, so the three end up as
                        // the last three entries of F, which the index arithmetic after the
                        // branches relies on.
                        Figure tmp = new Figure();
                        tmp.figs = figs_cur.ToArray();
                        F.Add(tmp);
                        // delete temporary track
                        figs_cur.Clear();

                        // The circle centres are the midpoints of the rectangle's short edges, and
                        // each circle's diameter equals the rectangle's width, so the outline
                        // closes smoothly.
                        draw_circle(current_x, current_y + height_offset, circle_radius_circle, 0, 360);
                        draw_circle(current_x, current_y - height_offset, circle_radius_circle, 0, 360);

                       
                    }
                    else
                    {
                        // Horizontal obround: the rectangle spans height_offset either side of the
                        // centre in x and the full y height.
                        aux = new Point((int)((current_x - height_offset) * 1000), (int)((current_y + aprt[current_aperture].y / 2) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x + height_offset) * 1000), (int)((current_y + aprt[current_aperture].y / 2) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x + height_offset) * 1000), (int)((current_y - aprt[current_aperture].y / 2) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x - height_offset) * 1000), (int)((current_y - aprt[current_aperture].y / 2) * 1000));
                        figs_cur.Add(aux);
                        aux = new Point((int)((current_x - height_offset) * 1000), (int)((current_y + aprt[current_aperture].y / 2) * 1000));
                        figs_cur.Add(aux);

                        Figure tmp = new Figure();
                        tmp.figs = figs_cur.ToArray();
                        F.Add(tmp);
                        // delete temporary track
                        figs_cur.Clear();

                        draw_circle(current_x + height_offset, current_y, circle_radius_circle, 0, 360);
                        draw_circle(current_x - height_offset, current_y, circle_radius_circle, 0, 360);
                    }





                    // s1, s2 and s3 are the rectangle and the two circles just added. F.Count is
                    // read again for the second CombineObjectsGerber call, so that call's first
                    // argument depends on how many entries F holds after the first call.
                    int s1 = F.Count - 3;
                    int s2 = F.Count - 2;
                    int s3 = F.Count - 1;
                    CombineObjectsGerber(s1, s3, Ftrack, false, 0, 0);
                    CombineObjectsGerber(F.Count - 1, s2 - 1, Ftrack, false, 0, 0);
                    break;

                // R: the flash is a closed outline of the full x by y rectangle. Unlike O it is
                // tagged Fpad, which the pad-with-track merging pass of import_gerber looks for.
                case "R":
                    // plot rectangle with 4 track
                    Point aux1;
                    double temp_X, tmp_y;



                    // Each corner is computed in double, scaled to thousandths of a millimetre and
                    // truncated toward zero by the int cast. Example x 2, y 1 at (10, 5): (9000,
                    // 5500), (11000, 5500), (11000, 4500), (9000, 4500), then back to (9000,
                    // 5500).
                    temp_X = current_x - aprt[current_aperture].x / 2;
                    temp_X *= 1000;
                    tmp_y = current_y + aprt[current_aperture].y / 2;
                    tmp_y *= 1000;

                    aux1 = new Point((int)temp_X, (int)tmp_y);
                    figs_cur.Add(aux1);

                    temp_X = current_x + aprt[current_aperture].x / 2;
                    temp_X *= 1000;
                    tmp_y = current_y + aprt[current_aperture].y / 2;
                    tmp_y *= 1000;

                    aux1 = new Point((int)temp_X, (int)tmp_y);
                    figs_cur.Add(aux1);

                    temp_X = current_x + aprt[current_aperture].x / 2;
                    temp_X *= 1000;
                    tmp_y = current_y - aprt[current_aperture].y / 2;
                    tmp_y *= 1000;

                    aux1 = new Point((int)temp_X, (int)tmp_y);
                    figs_cur.Add(aux1);

                    temp_X = current_x - aprt[current_aperture].x / 2;
                    temp_X *= 1000;
                    tmp_y = current_y - aprt[current_aperture].y / 2;
                    tmp_y *= 1000;

                    aux1 = new Point((int)temp_X, (int)tmp_y);
                    figs_cur.Add(aux1);

                    temp_X = current_x - aprt[current_aperture].x / 2;
                    temp_X *= 1000;
                    tmp_y = current_y + aprt[current_aperture].y / 2;
                    tmp_y *= 1000;

                    aux1 = new Point((int)temp_X, (int)tmp_y);
                    figs_cur.Add(aux1);

                    // Within plot_apertura only this figure gets its figure field set; the O and C
                    // figures keep the Figure default.
                    Figure tmp10 = new Figure();
                    tmp10.figs = figs_cur.ToArray();
                    tmp10.figure = Fpad;
                    F.Add(tmp10);
                    // delete temporary track
                    figs_cur.Clear();

                    break;


                // Any other shape letter adds no figure, though figs_cur has still been replaced
                // by an empty list.
                default:
                    break;
            }
        }


        /// <summary>
        /// Adds one circle (or arc) centred at xc, yc with radius r, all in mm, to F as a polyline
        /// whose chords are about LcircleD long, with at least 16 of them. A full circle ends on
        /// its first point. A radius below one stored unit gives a drill point [p, p].
        /// </summary>
        private void draw_circle(double xc, double yc, double r, double startDeg, double endDeg)
        {
            List<Point> pts = new List<Point>();
            // The centre and all points are rounded to the nearest thousandth of a millimetre,
            // unlike the truncating int casts elsewhere here; 1.2346 mm becomes 1235 in this
            // method but 1234 under a plain cast.
            Point c = new Point((int)Math.Round(xc * 1000), (int)Math.Round(yc * 1000));
            double sweep = endDeg - startDeg;
            // A zero sweep, like a tiny radius, also gives the two-point mark at the centre rather
            // than an empty figure.
            if (Math.Round(r * 1000) < 1 || sweep == 0)
            {
                pts.Add(c);
                pts.Add(c);
            }
            else
            {
                // A sweep beyond one turn is clamped to exactly ±360 and keeps its sign; a
                // negative sweep steps the angle downward.
                bool full = Math.Abs(sweep) >= 360;
                if (full) sweep = sweep > 0 ? 360 : -360;
                // The chord count is the arc length divided by LcircleD, rounded up. Example: r 5,
                // full circle, if LcircleD were 0.5: 31.416 / 0.5 = 62.83, so n = 63. A 0.2 mm
                // radius gives far fewer chords and is raised to 16.
                int n = (int)Math.Ceiling(r * Math.Abs(sweep) * Math.PI / 180 / LcircleD);
                if (n < 16) n = 16;
                // a full circle stops one step short and is closed on its first point below
                int last = full ? n - 1 : n;
                // For a full circle, k runs 0..n−1 so the point at 360° is not computed a second
                // time; the closing point below copies pts[0] exactly and avoids a rounding
                // mismatch. An arc runs 0..n and so reaches endDeg.
                for (int k = 0; k <= last; k++)
                {
                    // Angles are in degrees from the +x axis and are converted to radians for Cos
                    // and Sin.
                    double a = (startDeg + sweep * k / n) * Math.PI / 180;
                    Point p = new Point((int)Math.Round((xc + r * Math.Cos(a)) * 1000), (int)Math.Round((yc + r * Math.Sin(a)) * 1000));
                    // rounding can repeat a point on very small circles
                    if (pts.Count == 0 || p != pts[pts.Count - 1]) pts.Add(p);
                }
                // The first point is appended only when deduplication has not already left the
                // last point equal to it.
                if (full && pts[pts.Count - 1] != pts[0]) pts.Add(pts[0]);
            }
            Figure circ = new Figure();
            circ.figs = pts.ToArray();
            // The exact centre, radius and angles are kept with the point list, so the figure
            // still carries its true geometry after rounding.
            circ.radius = r;
            circ.x_centre = xc;
            circ.y_centre = yc;
            circ.start_angle = startDeg;
            circ.end_angle = endDeg;
            F.Add(circ);
        }

        /// <summary>
        /// Reads the number that starts just after line[pos], usually an X or Y letter, taking
        /// digits, '-', '.' and ',' until any other character or the end of the line. With deli the
        /// text is an integer with deli_value implied decimals; inch converts to millimetres.
        /// Example: "X12345Y-678D01*" with pos at X and deli_value 3 reads "12345", giving 12.345,
        /// or 313.563 with inch.
        /// </summary>
        private float return_value_from_string(string line, int pos, bool deli, int deli_value, bool inch)
        {
            // format 2.3  return values in mm
            int last_i = -1;
            int i;
            char tmp_char;
            i = pos + 1;
            do
            {
                // Reaching the end of the line also stops the scan; i is then line.Length and the
                // number runs to the end.
                if (i >= line.Length)
                {
                    last_i = i;
                }
                else
                {
                    tmp_char = line[i];
                    if (!char.IsDigit(tmp_char) && (line.Substring(i, 1) != "-") && (line.Substring(i, 1) != ".") && (line.Substring(i, 1) != ","))
                    {
                        last_i = i;
                    }
                }
                // The loop stops with i on the first rejected character without stepping past it,
                // so the substring below excludes that character.
                if (last_i != i)
                {
                    i++;
                }
            } while (last_i != i);

            string s_line = line.Substring(pos + 1, i - pos - 1);
            float result = 0;
            double d_result;
            // Parsing uses the current culture; text that fails to parse, such as an empty
            // coordinate, leaves result at 0.
            float.TryParse(s_line, out result);
            if (deli)
            {
                // Dividing by 10^deli_value inserts the implied decimal point: 12345 with 3 gives
                // 12.345.
                d_result = result / (Math.Pow(10, deli_value));
            }
            else
            {
                d_result = result;
            }
            if (inch) d_result *= 25.4;
            return (float)d_result;
        }

        /// <summary>
        /// Lets the user pick a Gerber file and appends its flashes and tracks to F. The whole file
        /// is split into non-empty lines and processed in up to three passes: aperture definitions,
        /// then drawing commands, then, only when gerb_track_import is 3, repeated merging of
        /// tracks and pads with CombineObjectsGerber. Cancelling the dialog adds nothing.
        /// </summary>
        public void import_gerber()
        {
            string[] lines = new string[1];
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "PRO CNC|*.*";
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (open.FileName != null)
                {
                    // The file is read in one go and split on both '\n' and '\r', so CRLF, LF and
                    // CR endings all give one entry per line, with blank lines dropped.
                    StreamReader sfile = new StreamReader(open.FileName);
                    string line = sfile.ReadToEnd();
                    sfile.Close();
                    lines = line.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                    // read Gerber apertures D10+


                    string tmp_s;
                    int commad_index;
                    int i = 0, x, char_index;
                    float tmp_f;
                    bool is_it_int;

                    // current_aperture is a position in aperturis and starts at 0, so drawing
                    // before any D10+ select uses the first stored definition.
                    int current_aperture = 0;
                    List<Aperture> aperturis = new List<Aperture>();

                    int aperture_index = 0;

                    i = 0;

                    // Pass 1 strips spaces from every line, keeping the change in lines for pass
                    // 2, and turns each line that starts with "%ADD" into an Aperture.
                    do
                    {
                        lines[i] = lines[i].Replace(" ", string.Empty);
                        if (lines[i].Length >= 4)
                        {
                            tmp_s = lines[i].Substring(0, 4);
                            if (tmp_s == "%ADD")
                            {
                                // check if %ADDD codes with 2 digit or 3 digit

                                tmp_s = lines[i].Substring(4, 3);
                                // The aperture number is tried as three characters first and then
                                // two: "%ADD10C,0.8*%" gives "10C", which fails, and then "10";
                                // "%ADD100C,..." gives 100.
                                is_it_int = int.TryParse(tmp_s, out aperture_index);
                                if (!is_it_int)
                                {
                                    tmp_s = lines[i].Substring(4, 2);
                                    is_it_int = int.TryParse(tmp_s, out aperture_index);
                                }

                                // parse line and put in aperturis an entrance with id , figura ca string, x , y
                                commad_index = lines[i].IndexOf(",");
                                // Definitions without a comma are not stored.
                                if (commad_index != -1)
                                {
                                    // The shape letter is the single character just before the
                                    // comma, e.g. 'C', 'R', 'O' or 'P'.
                                    Aperture tmp_apertura = new Aperture();
                                    // identify figura , line select with index const commad_index - 1 , char figura
                                    tmp_apertura.figura = lines[i].Substring(commad_index - 1, 1);
                                    // select x
                                    x = lines[i].IndexOf("X");
                                    if (x != -1)
                                    {
                                        // With an X separator, the first size lies between the
                                        // comma and the X and the second between the X and the
                                        // first '*'; e.g. "%ADD11R,2.0X1.0*%" gives x 2.0 and y
                                        // 1.0.
                                        tmp_s = lines[i].Substring(commad_index + 1, x - commad_index - 1);
                                        is_it_int = float.TryParse(tmp_s, out tmp_f);
                                        // Aperture sizes get no implied-decimal scaling, only the
                                        // inch-to-millimetre conversion, unlike the coordinates
                                        // read in pass 2.
                                        if (gerb_inch) tmp_f = (float)(tmp_f * 25.4);
                                        // A circle with a hole size ("C,0.8X0.3*") keeps its
                                        // radius in x, as a circle without one does.
                                        tmp_apertura.x = tmp_apertura.figura == "C" ? tmp_f / 2 : tmp_f;

                                        // select y
                                        char_index = lines[i].IndexOf("*");
                                        if (char_index != -1)
                                        {
                                            tmp_s = lines[i].Substring(x + 1, char_index - x - 1);
                                            is_it_int = float.TryParse(tmp_s, out tmp_f);
                                            if (gerb_inch) tmp_f = (float)(tmp_f * 25.4);
                                            tmp_apertura.y = tmp_f;
                                        }
                                    }
                                    else
                                    {
                                        // A single size with no X is always halved, whatever the
                                        // shape, and y is not assigned; "C,0.8*" gives x 0.4.
                                        char_index = lines[i].IndexOf("*");
                                        if (char_index != -1)
                                        {
                                            tmp_s = lines[i].Substring(commad_index + 1, char_index - commad_index - 1);
                                            is_it_int = float.TryParse(tmp_s, out tmp_f);
                                            if (gerb_inch) tmp_f = (float)(tmp_f * 25.4);
                                            tmp_apertura.x = tmp_f / 2;
                                        }
                                    }
                                    // index_ap keeps the D number, which is the value
                                    // get_current_aperture_index receives when a D10+ select is
                                    // met.
                                    tmp_apertura.index_ap = aperture_index;
                                    aperturis.Add(tmp_apertura);
                                }
                            }
                        }
                        i++;
                    } while (i < lines.Length);


                    // Pass 2: x_position and y_position hold the current point in millimetres.
                    // They start at the origin and are updated by any coordinate a D01, D02, D03
                    // or bare coordinate line gives; an omitted X or Y keeps its old value.
                    float x_position = 0, y_position = 0;
                    bool skip_this_line;
                    int a;
                    i = 0;
                    do
                    {
                        skip_this_line = false;
                        lines[i] = lines[i].Replace(" ", string.Empty);
                        if (lines[i].Length >= 3)
                        {
                            // G36 starts a region. Every line up to and including the next G37 is
                            // skipped, so filled polygons are not imported.
                            if (lines[i].Substring(0, 3) == "G36")
                            {
                                // polygon fill mode
                                a = i;
                                bool found_end = false;
                                do
                                {
                                    lines[a] = lines[a].Replace(" ", string.Empty);
                                    if (lines[a].Length >= 3)
                                    {
                                        if (lines[a].Substring(0, 3) == "G37")
                                        {
                                            found_end = true;
                                        }
                                    }
                                    a++;
                                } while (a < (lines.Length) && !found_end);

                                // Without a G37 before the end of the lines, the whole pass stops
                                // here and nothing after the G36 is drawn.
                                if (a >= lines.Length) break;

                                // a − 1 is the G37 line, so the i++ at the bottom of the loop
                                // moves on to the line after it.
                                i = a - 1;

                                skip_this_line = true;
                            }
                            // A G04 line is a comment and draws nothing.
                            if (lines[i].Substring(0, 3) == "G04") skip_this_line = true;
                            // G54 only announces the aperture select that follows it ("G54D30*").
                            if (lines[i].StartsWith("G54D")) lines[i] = lines[i].Substring(3);
                        }

                        if (!skip_this_line)
                        {
                            // Lines that hold only a D code: D10 and above select an aperture, D03
                            // flashes at the current position, and other codes below 10 do nothing
                            // because no coordinates come with them.
                            if (lines[i].Substring(0, 1) == "D")
                            {
                                char_index = lines[i].IndexOf("*");
                                if (char_index != -1)
                                {
                                    // find the D code
                                    tmp_s = lines[i].Substring(1, char_index - 1);
                                    // If the text between D and '*' does not parse, x becomes 0
                                    // and the line has no effect.
                                    is_it_int = int.TryParse(tmp_s, out x);
                                    if (x >= 10)
                                    {
                                        // select new aperture
                                        // position that the aperture on db
                                        get_current_aperture_index(aperturis, x, out current_aperture);
                                    }
                                    else
                                    {
                                        if (x == 3)
                                        {
                                            // flash
                                            plot_apertura(current_aperture, aperturis, x_position, y_position);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Coordinate lines: the D code may appear anywhere in the line.
                                // The checks run D01, D02, D03 in order, so the last match wins,
                                // and the short forms D1, D2 and D3 count too; e.g.
                                // "X1000Y2000D2*" is a move. Lines containing "ADD" or "%" get no
                                // code.
                                if (lines[i].Length >= 3)
                                {
                                    tmp_s = "";
                                    if (lines[i].IndexOf("ADD") == -1 && lines[i].IndexOf("%") == -1)
                                    {
                                        if (lines[i].IndexOf("D01") != -1) tmp_s = "D01";
                                        if (lines[i].IndexOf("D1") != -1) tmp_s = "D01";
                                        if (lines[i].IndexOf("D02") != -1) tmp_s = "D02";
                                        if (lines[i].IndexOf("D2") != -1) tmp_s = "D02";
                                        if (lines[i].IndexOf("D03") != -1) tmp_s = "D03";
                                        if (lines[i].IndexOf("D3") != -1) tmp_s = "D03";
                                    }

                                    // D02 moves the current point without drawing. Because the
                                    // position is already updated here, the track test further
                                    // down finds no change for this line and draws nothing, even
                                    // though the line starts with X or Y.
                                    if (tmp_s == "D02")
                                    {
                                        char_index = lines[i].IndexOf("X");
                                        if (char_index != -1)
                                        {
                                            x_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }
                                        char_index = lines[i].IndexOf("Y");
                                        if (char_index != -1)
                                        {
                                            y_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }
                                    }

                                    // flash new x,y position
                                    if (tmp_s == "D03")
                                    {
                                        // The flash uses the new position; as with D02, the track
                                        // test below then finds the old and new positions equal.
                                        char_index = lines[i].IndexOf("X");
                                        if (char_index != -1)
                                        {
                                            x_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }
                                        char_index = lines[i].IndexOf("Y");
                                        if (char_index != -1)
                                        {
                                            y_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }
                                        // flash
                                        plot_apertura(current_aperture, aperturis, x_position, y_position);
                                    }

                                    // new track from old x,y to new x,y position; a coordinate line
                                    // (X, Y or G first) without a D code draws one too, while
                                    // aperture macro lines do not
                                    if (tmp_s == "D01" || (lines[i].Substring(lines[i].Length - 1, 1) == "*" && "XYG".IndexOf(lines[i][0]) != -1))
                                    {
                                        Point aux = new Point();

                                        // The previous position is saved before this line's
                                        // coordinates are read, so the segment runs from where the
                                        // last command left off.
                                        float old_x_position = x_position;
                                        float old_y_position = y_position;

                                        char_index = lines[i].IndexOf("X");
                                        if (char_index != -1)
                                        {
                                            x_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }
                                        char_index = lines[i].IndexOf("Y");
                                        if (char_index != -1)
                                        {
                                            y_position = return_value_from_string(lines[i], char_index, true, gerb_dec_val, gerb_inch);
                                        }

                                        float new_x_position = x_position;
                                        float new_y_position = y_position;

                                        // A line that changes neither coordinate, such as "G75*"
                                        // or a repeated point, draws nothing.
                                        if (old_x_position != new_x_position || old_y_position != new_y_position)
                                        {
                                            // Any gerb_track_import value except 1 builds a solid
                                            // outline: a rectangle around the segment, as wide as
                                            // twice the aperture's x, plus a circle at each end,
                                            // which are then combined. The value 1 keeps only the
                                            // centre line.
                                            if (gerb_track_import != 1)
                                            {
                                                // plot drawing ok for circular and format Aperture X = Y 
                                                // plot drawing square Aperture == inner lines

                                                double angle;
                                                if (old_x_position != new_x_position)
                                                {
                                                    // Atan of dy/dx gives the segment direction folded
                                                    // into −90°..90°. That is enough because the offset
                                                    // only needs to be perpendicular, not to point a
                                                    // particular way. Vertical segments take 90°
                                                    // directly to avoid dividing by zero.
                                                    angle = Math.Atan((old_y_position - new_y_position) / (old_x_position - new_x_position));
                                                }
                                                else
                                                {
                                                    angle = Math.PI / 2;
                                                }

                                                if (old_y_position == new_y_position)
                                                {
                                                    angle = 0;
                                                }

                                                // The offset (r·sin, −r·cos) is perpendicular to the
                                                // direction (cos, sin), with r the aperture's x.
                                                // Example: (0,0) to (10,0) with r 0.2 gives angle 0
                                                // and offsets 0 and 0.2, so the corners are
                                                // (0,−200), (10000,−200), (10000,200), (0,200) and
                                                // back to (0,−200).
                                                double temp_factor_x = aperturis[current_aperture].x * Math.Sin(angle);
                                                double temp_factor_y = aperturis[current_aperture].x * Math.Cos(angle);

                                                figs_cur = new List<Point>();

                                                // up right polygon coordonates
                                                aux = new Point((int)((old_x_position + (float)temp_factor_x) * 1000), (int)((old_y_position - (float)temp_factor_y) * 1000));
                                                figs_cur.Add(aux);
                                                // down right polygon coordonates
                                                aux = new Point((int)((new_x_position + (float)temp_factor_x) * 1000), (int)((new_y_position - (float)temp_factor_y) * 1000));
                                                figs_cur.Add(aux);
                                                // down left polygon coordonates
                                                aux = new Point((int)((new_x_position - (float)temp_factor_x) * 1000), (int)((new_y_position + (float)temp_factor_y) * 1000));
                                                figs_cur.Add(aux);
                                                // up left polygon coordonates
                                                aux = new Point((int)((old_x_position - (float)temp_factor_x) * 1000), (int)((old_y_position + (float)temp_factor_y) * 1000));
                                                figs_cur.Add(aux);
                                                aux = new Point((int)((old_x_position + (float)temp_factor_x) * 1000), (int)((old_y_position - (float)temp_factor_y) * 1000));
                                                figs_cur.Add(aux);

                                                Figure tmp2 = new Figure();
                                                tmp2.figs = figs_cur.ToArray();
                                                F.Add(tmp2);
                                                // delete temporary track
                                                figs_cur.Clear();
                                                // End circles of radius x, centred on both
                                                // endpoints, give the track round ends.
                                                draw_circle(old_x_position, old_y_position, aperturis[current_aperture].x, 0, 360);
                                                draw_circle(new_x_position, new_y_position, aperturis[current_aperture].x, 0, 360);

                                                // As in plot_apertura, the three new figures are the
                                                // last entries of F, and F.Count is read again
                                                // between the two CombineObjectsGerber calls.
                                                int s1 = F.Count - 3;
                                                int s2 = F.Count - 2;
                                                int s3 = F.Count - 1;
                                                CombineObjectsGerber(s1, s3, Ftrack, false, 0, 0);
                                                CombineObjectsGerber(F.Count - 1, s2 - 1, Ftrack, false, 0, 0);
                                            }
                                            else
                                            {
                                                // Centre-line mode: a two-point polyline from the
                                                // old position to the new one, with no aperture
                                                // width and no figure tag set.
                                                figs_cur = new List<Point>();
                                                aux = new Point((int)(old_x_position * 1000), (int)(old_y_position * 1000));
                                                figs_cur.Add(aux);
                                                aux = new Point((int)(new_x_position * 1000), (int)(new_y_position * 1000));
                                                figs_cur.Add(aux);

                                                Figure tmp3 = new Figure();
                                                tmp3.figs = figs_cur.ToArray();
                                                F.Add(tmp3);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        i++;
                    } while (i < lines.Length);












                    // step 3 comnine tracks and plot tracks on pad ok
                    if (gerb_track_import != 3) return;
                    // With fewer than two figures there is nothing to merge.
                    if (F.Count <= 1) return;

                    /////////////////////
                    bool success = false;
                    // first combine the polyline
                    success = false;
                    // First track pass: each Ftrack figure t is tried against figures m until
                    // CombineObjectsGerber reports success. After any success the scan restarts at
                    // t 0, so the pass ends only when a whole sweep finds nothing more to combine.
                    int t = 0;
                    int m = 1;
                    do
                    {
                        if (F[t].figure == Ftrack)
                        {
                            // this is a polyline
                            do
                            {
                                success = false;
                                // A figure is never offered to itself. Only the very first sweep
                                // starts m at 1; later sweeps start it at 0, so figures before t
                                // are tried too.
                                if (t != m)
                                {
                                    if (F[m].figure == Ftrack)
                                    {
                                        success = CombineObjectsGerber(t, m, Ftrack, false, 0, 0);
                                    }
                                }
                                m++;
                            } while (m < F.Count && !success);
                        }
                        else
                        {
                            success = false;
                        }
                        if (success)
                        {
                            t = 0;
                            m = 1;
                        }
                        else
                        {
                            t++;
                            m = 0;
                        }
                    } while (t < F.Count - 1);

                    /////////////////////

                    success = false;
                    // second combine the pad with 1 track
                    t = 0;
                    m = 0;
                    // Pad pass: each Fpad figure is offered every Ftrack figure, with the fourth
                    // argument true instead of false, and the scan restarts after each success as
                    // above. Here m always starts at 0, there is no t != m check, and t runs up to
                    // the last figure rather than stopping one short.
                    do
                    {
                        if (F[t].figure == Fpad)
                        {
                            do
                            {
                                success = false;
                                if (F[m].figure == Ftrack)
                                {
                                    success = CombineObjectsGerber(t, m, Ftrack, true, 0, 0);
                                }
                                m++;
                            } while (m < F.Count && !success);
                        }
                        else
                        {
                            success = false;
                        }
                        if (success)
                        {
                            t = 0;
                            m = 0;
                        }
                        else
                        {
                            t++;
                            m = 0;
                        }
                    } while (t < F.Count);


                    /////////////////////

                    success = false;
                    // 3 combine all polyline and single lines
                    t = 0;
                    // The track-with-track pass runs again after pads have been combined, with the
                    // same restart rule.
                    m = 1;
                    do
                    {
                        if (F[t].figure == Ftrack)
                        {
                            // this is a polyline
                            do
                            {
                                success = false;
                                if (t != m)
                                {
                                    if (F[m].figure == Ftrack)
                                    {
                                        success = CombineObjectsGerber(t, m, Ftrack, false, 0, 0);
                                    }
                                }
                                m++;
                            } while (m < F.Count && !success);
                        }
                        else
                        {
                            success = false;
                        }
                        if (success)
                        {
                            t = 0;
                            m = 1;
                        }
                        else
                        {
                            t++;
                            m = 0;
                        }
                    } while (t < F.Count - 1);
                }
            }
        }

        /// <summary>
        /// Menu handler that starts the drill import.
        /// </summary>
        private void importDrillToolStripMenuItem_Click(object sender, EventArgs e)
        {
            import_drill();
        }

        /// <summary>
        /// Lets the user pick a drill file and appends one figure per hole to F. T lines before a
        /// line holding only '%' fill res_drill with hole radii in millimetres. After that line, T
        /// lines select a tool and X/Y lines place holes according to drl_holes_import: 1 a dot, 2
        /// a circle of the hole radius, 3 a circle shrunk for the milling tool. Any other value
        /// adds nothing.
        /// </summary>
        void import_drill()
        {
            string[] lines = new string[1];
            Point aux;
            int current_size = 0;
            List<double> res_drill = new List<double>();
            double holes_resolution;
            int i, z;
            double x_current = 0;
            double y_current = 0;
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "PRO CNC|*.*";
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (open.FileName != null)
                {
                    StreamReader sfile = new StreamReader(open.FileName);
                    string line = sfile.ReadToEnd();
                    lines = line.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    sfile.Close();

                    string tmp_s;
                    int char_index;

                    i = 0;
                    do
                    {
                        // Only header lines have their spaces removed.
                        lines[i] = lines[i].Replace(" ", string.Empty);
                        if (lines[i].Length >= 2)
                        {
                            tmp_s = lines[i].Substring(0, 1);
                            // A tool definition such as "T2C1.0" gives tool number 2, read up to
                            // the C, and diameter 1.0, which is stored as radius 0.5 mm, or 12.7
                            // mm with drl_inch.
                            if (tmp_s == "T")
                            {
                                z = (int)return_value_from_string_nomer(lines[i], 0, false);
                                // T0, and T lines whose number fails to parse, are not taken as
                                // definitions.
                                if (z != 0)
                                {
                                    char_index = lines[i].IndexOf("C");
                                    if (char_index != -1)
                                    {
                                        tmp_s = lines[i].Substring(char_index + 1, lines[i].Length - char_index - 1);
                                        double.TryParse(tmp_s, out holes_resolution);
                                        if (drl_inch) holes_resolution *= 25.4;
                                        holes_resolution /= 2;
                                        // res_drill is filled in definition order, but the body
                                        // looks tool Tn up as res_drill[n − 1], so tools must be
                                        // defined as T1, T2, … with no gaps for the right size to
                                        // be used.
                                        res_drill.Add(holes_resolution);
                                    }
                                }
                            }
                        }
                        tmp_s = "";
                        // The header ends at the first line consisting of just '%'; after the i++
                        // below, i points at the line after it.
                        if (lines[i].Length == 1)
                        {
                            tmp_s = lines[i].Substring(0, 1);
                        }
                        i++;
                    } while (i < lines.Length && tmp_s != "%");

                    // Without a '%' line there is no body, so nothing is drawn.
                    if (i >= lines.Length) return;

                    do
                    {
                        // Only the first character decides: T selects a tool, X or Y places a
                        // hole, and anything else is ignored.
                        switch (lines[i].Substring(0, 1))
                        {
                            case "T":
                                z = (int)return_value_from_string_nomer(lines[i], 0, false);
                                if (z != 0)
                                {
                                    // T0 keeps the previous tool; before any T line the first
                                    // defined tool is used.
                                    current_size = z - 1;
                                }
                                break;
                            case "X":
                            case "Y":

                                // X and Y are modal, so a line giving only one axis keeps the
                                // other from the previous hole. With drl_inc_abs each coordinate
                                // given is added to the current one.
                                char_index = lines[i].IndexOf("X");
                                if (char_index != -1)
                                {
                                    x_current = (drl_inc_abs ? x_current : 0) + return_value_from_string_dril(lines[i], char_index);
                                }
                                char_index = lines[i].IndexOf("Y");
                                if (char_index != -1)
                                {
                                    y_current = (drl_inc_abs ? y_current : 0) + return_value_from_string_dril(lines[i], char_index);
                                }
                                // Case 1 and the fallback of case 3 add Fline figures. Case 2 and
                                // the rest of case 3 add circles from draw_circle, which turns a
                                // radius below 0.0005 mm into a two-point mark.
                                switch (drl_holes_import)
                                {
                                    case 1:
                                        //dot
                                        figs_cur = new List<Point>();
                                        // Case 1: a degenerate two-point polyline at the hole
                                        // centre, rounded to the nearest thousandth of a
                                        // millimetre.
                                        aux = new Point((int)Math.Round(x_current * 1000), (int)Math.Round(y_current * 1000));
                                        figs_cur.Add(aux);
                                        aux = new Point((int)Math.Round(x_current * 1000), (int)Math.Round(y_current * 1000));
                                        figs_cur.Add(aux);
                                        Figure tmp3 = new Figure();
                                        tmp3.figure = Fline;
                                        tmp3.figs = figs_cur.ToArray();
                                        F.Add(tmp3);
                                        figs_cur.Clear();
                                        break;
                                    case 2:
                                        draw_circle(x_current, y_current, res_drill[current_size], 0, 360);
                                        break;
                                    // Case 3: the tool centre must stay drl_tool_diam/2 inside the
                                    // hole edge. A 1.0 mm hole (radius 0.5) with a 0.8 mm tool
                                    // gives a path radius of 0.5 − 0.4 = 0.1 mm.
                                    case 3:
                                        // calculate real  drill diameter
                                        double final_drill_diam = res_drill[current_size] - drl_tool_diam / 2;
                                        // A tool as wide as the hole or wider leaves no room to
                                        // move, so only the centre is marked, here as a one-point
                                        // figure.
                                        if (final_drill_diam <= 0)
                                        {
                                            // plot just a point
                                            figs_cur = new List<Point>();
                                            aux = new Point((int)Math.Round(x_current * 1000), (int)Math.Round(y_current * 1000));
                                            figs_cur.Add(aux);

                                            tmp3 = new Figure();
                                            tmp3.figure = Fline;
                                            tmp3.figs = figs_cur.ToArray();
                                            F.Add(tmp3);
                                            figs_cur.Clear();


                                        }
                                        else
                                        {
                                            draw_circle(x_current, y_current, final_drill_diam, 0, 360);
                                        }
                                        break;
                                }
                                break;
                            // not recognised
                            default:
                                break;
                        }
                        i++;
                    } while (i < lines.Length);

                }
            }
        }

        /// <summary>
        /// Reads a drill coordinate after line[pos], accepting digits, '+', '-', '.' and ','. The
        /// text is padded with nine zeros and cut to drl_int_val + drl_dec_val characters, so
        /// missing digits count as trailing zeros, and the value is then divided by 10^drl_dec_val.
        /// Example with 2 integer and 4 decimal digits: "X0125" becomes "012500", which is 12500
        /// and gives 1.25 mm, or 31.75 with drl_inch.
        /// </summary>
        float return_value_from_string_dril(string line, int pos)
        {
            // format 2.3  return values in mm
            int last_i = -1;
            int i;
            char tmp_char;
            i = pos + 1;
            do
            {
                if (i >= line.Length)
                {
                    last_i = i;
                }
                else
                {
                    tmp_char = line[i];
                    if (!char.IsDigit(tmp_char) && (line.Substring(i, 1) != "-") && (line.Substring(i, 1) != "+") && (line.Substring(i, 1) != ".") && (line.Substring(i, 1) != ","))
                    {
                        last_i = i;
                    }
                }
                if (last_i != i)
                {
                    i++;
                }
            } while (last_i != i);

            string s_line = line.Substring(pos + 1, i - pos - 1);

            // A leading sign uses one character of the cut, so it is allowed one extra; "-0125"
            // keeps "-012500".
            int string_length = drl_int_val + drl_dec_val;
            s_line += "000000000";
            if (s_line.Substring(0, 1) == "-" || s_line.Substring(0, 1) == "+")
            {
                s_line = s_line.Substring(0, string_length + 1);
            }
            else
            {
                s_line = s_line.Substring(0, string_length);
            }
            float result = 0;
            double new_d_result = 0;
            float.TryParse(s_line, out result);
            new_d_result = result;
            // Scaling for inches before the decimal shift gives the same result as scaling after
            // it.
            if (drl_inch) new_d_result *= 25.4f;

            new_d_result /= (float)Math.Pow(10, drl_dec_val);
            return (float)new_d_result;
        }


        /// <summary>
        /// Uses the same scan as return_value_from_string but does no unit handling; with deli it
        /// divides by a fixed 1000. import_drill calls it with pos 0 to read the tool number after
        /// T.
        /// </summary>
        private float return_value_from_string_nomer(string line, int pos, bool deli)
        {
            // format 2.3  return values in mm
            int last_i = -1;
            int i;
            char tmp_char;
            i = pos + 1;
            do
            {
                if (i >= line.Length)
                {
                    last_i = i;
                }
                else
                {
                    tmp_char = line[i];
                    if (!char.IsDigit(tmp_char) && (line.Substring(i, 1) != "-") && (line.Substring(i, 1) != ".") && (line.Substring(i, 1) != ","))
                    {
                        last_i = i;
                    }
                }
                if (last_i != i)
                {
                    i++;
                }
            } while (last_i != i);

            string s_line = line.Substring(pos + 1, i - pos - 1);
            float result = 0;
            double d_result = 0;
            float.TryParse(s_line, out result);
            if (deli)
            {
                d_result = result / 1000.0f;   // select decimals
            }
            else
            {
                d_result = result;
            }
            return (float)d_result;
        }

        /// <summary>
        /// Key filter for the pivot B X box: any key other than a control key, a digit, ',', '.',
        /// '-' or '+' is marked handled, which stops it from reaching the text.
        /// </summary>
        private void xpivotB_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar)
                && !char.IsDigit(e.KeyChar)
                && (e.KeyChar != ',')
                && (e.KeyChar != '.')
                && (e.KeyChar != '-')
                && (e.KeyChar != '+'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same key filter for the pivot B Y box.
        /// </summary>
        private void ypivotB_box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar)
                && !char.IsDigit(e.KeyChar)
                && (e.KeyChar != ',')
                && (e.KeyChar != '.')
                && (e.KeyChar != '-')
                && (e.KeyChar != '+'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the pivot dialog for pivot B. When check_if_there_are_selected_objects(false)
        /// returns 1, the bounding box of every point of the selected figures is computed in
        /// millimetres and passed along with its centre. Otherwise use_selected is false and the
        /// box values stay at their initial extremes, with the centre at zero.
        /// </summary>
        private void set_pivotB_pos_btn_Click(object sender, EventArgs e)
        {
            bool use_selected = false;
            double selection_min_x = Double.MaxValue;
            double selection_min_y = Double.MaxValue;
            double selection_max_x = Double.MinValue;
            double selection_max_y = Double.MinValue;
            double selection_width = 0;
            double selection_height = 0;
            double selection_middle_x = 0;
            double selection_middle_y = 0;

            if (check_if_there_are_selected_objects(false) == 1)
            {
                // select objects and calculate rect cadran

                List<Figure> selectedF = F.Where(f => f.selected).ToList();
                foreach (Figure f in selectedF)
                {
                    // Figures without points are skipped; if every selected figure is like that,
                    // the box keeps its initial extremes while use_selected is still true.
                    if (f.figs == null) continue;


                    foreach (Point p in f.figs)
                    {
                        // Stored coordinates are thousandths of a millimetre, so dividing by
                        // 1000.0 gives millimetres; 12500 becomes 12.5.
                        double x = p.X / 1000.0;
                        double y = p.Y / 1000.0;
                        if (x < selection_min_x) selection_min_x = x;
                        if (x > selection_max_x) selection_max_x = x;
                        if (y < selection_min_y) selection_min_y = y;
                        if (y > selection_max_y) selection_max_y = y;
                    }
                }
                selection_width = selection_max_x - selection_min_x;
                selection_height = selection_max_y - selection_min_y;
                // Centre of the box: a minimum of 2 and a maximum of 10 give width 8 and middle 6.
                selection_middle_x = selection_min_x + selection_width / 2;
                selection_middle_y = selection_min_y + selection_height / 2;
                use_selected = true;
            }

            using (pivot pivotgo = new pivot(selection_min_x, selection_min_y, selection_max_x, selection_max_y, selection_middle_x, selection_middle_y, pivotGoWorld.X, pivotGoWorld.Y, use_selected, "Pivot B"))
            {
                if (pivotgo.ShowDialog(this) == DialogResult.OK)
                {
                    // Only OK replaces pivotGoWorld; the invalidate then triggers a repaint.
                    pivotGoWorld = new PointF((float)pivotgo.pform_x, (float)pivotgo.pform_y);
                    pictureBox1.Invalidate();

                }
            }

        }

        /// <summary>
        /// Only requests a repaint of pictureBox1.
        /// </summary>
        private void show_pivotA_box_CheckedChanged(object sender, EventArgs e)
        {
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Only requests a repaint of pictureBox1.
        /// </summary>
        private void show_pivotB_box_CheckedChanged(object sender, EventArgs e)
        {
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Shows the settings dialog seeded with the current Gerber and drill values. On OK all ten
        /// fields are copied back and persisted by save_gerber_par; on cancel nothing changes. The
        /// imports read these fields when they run, so new values apply to later imports.
        /// </summary>
        private void gerberSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (GerberDialog gspec = new GerberDialog(gerb_inch, gerb_int_val, gerb_dec_val, gerb_track_import, drl_inch, drl_int_val, drl_dec_val, drl_inc_abs, drl_holes_import, drl_tool_diam))
            {
                if (gspec.ShowDialog(this) == DialogResult.OK)
                {
                    gerb_inch = gspec.Dgerb_inch;
                    gerb_int_val = gspec.Dgerb_int_val;
                    gerb_dec_val = gspec.Dgerb_dec_val;
                    drl_inch = gspec.Ddrl_inch;
                    drl_int_val = gspec.Ddrl_int_val;
                    drl_dec_val = gspec.Ddrl_dec_val;
                    drl_inc_abs = gspec.Ddrl_inc_abs;
                    gerb_track_import = gspec.Dgerb_track_import;
                    drl_holes_import = gspec.Ddrl_holes_import;
                    drl_tool_diam = gspec.Ddrl_tool_diam;
                    save_gerber_par();
                }
            }
        }

        /// <summary>
        /// Copies the persisted Gerber and drill settings into the fields that the imports read.
        /// </summary>
        private void load_gerber_par()
        {
            gerb_inch = Properties.Settings.Default.gerb_INCH_MM;
            gerb_int_val = Properties.Settings.Default.gerb_INT;
            gerb_dec_val = Properties.Settings.Default.gerb_DEC;
            drl_inch = Properties.Settings.Default.drl_INCH_MM;
            drl_int_val = Properties.Settings.Default.drl_INT;
            drl_dec_val = Properties.Settings.Default.drl_DEC;
            drl_inc_abs = Properties.Settings.Default.drl_INCR_ABS;
            gerb_track_import = Properties.Settings.Default.TrackImp;
            drl_holes_import = Properties.Settings.Default.HolesImp;
            drl_tool_diam = Properties.Settings.Default.DtoolDrl;
        }

        /// <summary>
        /// Writes the same ten fields back under the same setting names and saves them, so
        /// load_gerber_par can restore them later.
        /// </summary>
        private void save_gerber_par()
        {
            Properties.Settings.Default.gerb_INCH_MM = gerb_inch;
            Properties.Settings.Default.gerb_INT = gerb_int_val;
            Properties.Settings.Default.gerb_DEC = gerb_dec_val;
            Properties.Settings.Default.drl_INCH_MM = drl_inch;
            Properties.Settings.Default.drl_INT = drl_int_val;
            Properties.Settings.Default.drl_DEC = drl_dec_val;
            Properties.Settings.Default.drl_INCR_ABS = drl_inc_abs;
            Properties.Settings.Default.TrackImp = gerb_track_import;
            Properties.Settings.Default.HolesImp = drl_holes_import;
            Properties.Settings.Default.DtoolDrl = drl_tool_diam;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Applies tool compensation to the selected figures (menu 0).
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            toolD_comp_btn(0);
        }

        /// <summary>
        /// Sets tool_d_compensate for the selected figures when menu is 0, or for hoverFigure alone
        /// for any other value. With exactly one figure the dialog opens on that figure's current
        /// flag; with several it opens with 3. Undo state is saved only after OK and before any
        /// flag changes.
        /// </summary>
        private void toolD_comp_btn(int menu)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                List<int> Figs = new List<int>();
                int sel_flags;

                if (menu == 0)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i].selected) Figs.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        // Matching is by reference, so only the exact hovered object counts, and
                        // the search stops at its first occurrence.
                        if (ReferenceEquals(F[i], hoverFigure))
                        {
                            Figs.Add(i);
                            break;
                        }
                    }
                }

                if (Figs.Count == 0)
                {
                    MessageBox.Show("There are not selected objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    sel_flags = 3;
                    if (Figs.Count == 1)
                    {
                        sel_flags = F[Figs[0]].tool_d_compensate;
                    }

                    using (Tool_D_comp_From d_compens = new Tool_D_comp_From(sel_flags))
                    {
                        if (d_compens.ShowDialog(this) == DialogResult.OK)
                        {
                            SaveStateForUndo();

                            sel_flags = d_compens.flag;
                            for (int i = 0; i < Figs.Count; i++)
                            {
                                F[Figs[i]].tool_d_compensate = sel_flags;
                            }

                            // The label has names for flags 0, 1 and 2 only; any other flag leaves
                            // its previous text.
                            switch (sel_flags)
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
                        }
                    }
                    // The repaint happens whether or not the dialog was confirmed.
                    pictureBox1.Invalidate();
                }
            }
        }

        /// <summary>
        /// Same flow as toolD_comp_btn, but for cut depth. One figure opens the dialog with its own
        /// depth and several open it with −1. On OK undo state is saved, every chosen figure gets
        /// depth.Fdepth, and the view is repainted either way.
        /// </summary>
        private void dept_btn(int menu)
        {
            if (F.Count == 0)
            {
                MessageBox.Show("There are no objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                List<int> Figs = new List<int>();
                double m;

                if (menu == 0)
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (F[i].selected) Figs.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < F.Count; i++)
                    {
                        if (ReferenceEquals(F[i], hoverFigure))
                        {
                            Figs.Add(i);
                            break;
                        }
                    }
                }

                if (Figs.Count == 0)
                {
                    MessageBox.Show("There are not selected objects", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    m = -1;
                    if (Figs.Count == 1)
                    {
                        m = F[Figs[0]].depth;
                    }

                    using (depthform depth = new depthform(m))
                    {
                        if (depth.ShowDialog(this) == DialogResult.OK)
                        {
                            SaveStateForUndo();

                            m = depth.Fdepth;
                            for (int i = 0; i < Figs.Count; i++)
                            {
                                F[Figs[i]].depth = m;
                            }
                            // The label shows three decimals: 1.5 becomes "1.500".
                            toolDpth_lbl.Text = m.ToString("0.000");
                        }
                    }
                    pictureBox1.Invalidate();
                }
            }
        }

        /// <summary>
        /// Toolbar button: edits the depth of the selected figures.
        /// </summary>
        private void tooldepthbtn_Click(object sender, EventArgs e)
        {
            dept_btn(0);
        }




    }
}
