using System;
using System.Drawing;

namespace vector_cnc
{
    public partial class Form1
    {
        /// <summary>
        /// One drawn object: its points in thousandths of a millimetre and the milling values that
        /// go with it. A new figure gets working tool values, so an imported board exports cutting
        /// moves without editing every figure.
        /// </summary>
        public class Figure
        {
            public Point[] figs = new Point[0];
            public bool selected;
            public int figure = Fpolygon;
            public int tool_d_compensate;
            public double tooldiameter = 1;
            public double tool_feed = 100;
            public double depth = 1;
            public double depth_pass = 1;
            public double x_centre, y_centre, x_size, y_size;
            public double radius, start_angle, end_angle;
        }

        /// <summary>A Gerber aperture: its D number, its shape letter and its sizes in mm.</summary>
        public class Aperture
        {
            public string figura;
            public float x, y;
            public int index_ap;
        }
    }

    public class Point3D
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3D(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }
    }

    public class IntChangedEventArgs : EventArgs
    {
        public int OldValue { get; }
        public int NewValue { get; }

        public IntChangedEventArgs(int oldValue, int newValue)
        {
            OldValue = oldValue; NewValue = newValue;
        }
    }

    public enum this_status
    {
        neutral_status = 0,
        selecting_all_climbing = 1
    }
}
