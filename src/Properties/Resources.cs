/*
 * Supplies the toolbar button images as static properties, each building an empty 24 by 24 bitmap
 * through one shared helper.
 */
using System.Drawing;

namespace vector_cnc.Properties
{
    /// <summary>
    /// The button images. The art is not part of the project: each is a blank placeholder image.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// A new bitmap is made on each call, so two reads of the same property give two distinct
        /// objects. Each caller owns what it gets, and disposing one image leaves later reads
        /// unaffected.
        /// </summary>
        static Bitmap Blank() => new Bitmap(24, 24);

        internal static Bitmap notoolpath => Blank();
        internal static Bitmap toolpath => Blank();
        internal static Bitmap j1 => Blank();
        internal static Bitmap j2 => Blank();
        internal static Bitmap j3 => Blank();
        internal static Bitmap j4 => Blank();
        internal static Bitmap direction => Blank();
        internal static Bitmap nodirection => Blank();
        internal static Bitmap order => Blank();
        internal static Bitmap orderp => Blank();
        internal static Bitmap obj => Blank();
        internal static Bitmap objp => Blank();
        internal static Bitmap point => Blank();
        internal static Bitmap pointp => Blank();
        internal static Bitmap segm => Blank();
        internal static Bitmap segmp => Blank();
    }
}
