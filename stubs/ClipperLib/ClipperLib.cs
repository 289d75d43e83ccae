// Stand-in for the Clipper 6 polygon library (ClipperLib), which no package registry serves
// here. It holds only the members that PRO CNC Draw calls and hands the polygon work on to the
// Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }
    public enum PolyType { ptSubject, ptClip }
    public enum PolyFillType { pftEvenOdd, pftNonZero }
    public enum JoinType { jtSquare, jtMiter }
    public enum EndType { etClosedPolygon, etOpenSquare }

    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x; Y = y;
        }
    }

    static class Convert
    {
        internal static Path64 ToPath64(List<IntPoint> path) => new Path64(path.Select(p => new Point64(p.X, p.Y)));

        internal static void Fill(List<List<IntPoint>> target, Paths64 paths)
        {
            target.Clear();
            target.AddRange(paths.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()));
        }
    }

    public class Clipper
    {
        readonly Clipper64 clipper = new Clipper64();

        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            Path64 p = Convert.ToPath64(path);
            if (!closed) clipper.AddOpenSubject(new Paths64 { p });
            else if (polyType == PolyType.ptSubject) clipper.AddSubject(p);
            else clipper.AddClip(p);
            // This stub returns true for any path and adds every open path as a subject, whatever
            // polyType says. Clipper 6 returns false for a path with too few points and throws
            // when an open path is added as a clip.
            return true;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution) =>
            Execute(clipType, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

        /// <summary>Clipper2 takes one fill rule for both sets; the subject's is used.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var result = new Paths64();
            bool ok = clipper.Execute(
                clipType == ClipType.ctIntersection ? Clipper2Lib.ClipType.Intersection
                : clipType == ClipType.ctUnion ? Clipper2Lib.ClipType.Union
                : clipType == ClipType.ctDifference ? Clipper2Lib.ClipType.Difference
                : Clipper2Lib.ClipType.Xor,
                subjFillType == PolyFillType.pftNonZero ? FillRule.NonZero : FillRule.EvenOdd,
                result);
            Convert.Fill(solution, result);
            return ok;
        }
    }

    public class ClipperOffset
    {
        readonly Clipper2Lib.ClipperOffset offset;

        public ClipperOffset(double miterLimit, double arcTolerance)
        {
            offset = new Clipper2Lib.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            offset.AddPath(Convert.ToPath64(path),
                joinType == JoinType.jtMiter ? Clipper2Lib.JoinType.Miter : Clipper2Lib.JoinType.Square,
                endType == EndType.etOpenSquare ? Clipper2Lib.EndType.Square : Clipper2Lib.EndType.Polygon);
        }

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            var result = new Paths64();
            offset.Execute(delta, result);
            Convert.Fill(solution, result);
        }
    }
}
