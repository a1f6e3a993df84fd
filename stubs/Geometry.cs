// The Revit stand-in (not Autodesk's code): plain geometry on real numbers (points, lines, arcs,
// splines, distances) for the parts of Revit's geometry API that the add-in calls. Lengths in feet.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public static XYZ Zero { get { return new XYZ(0, 0, 0); } }
        public static XYZ BasisX { get { return new XYZ(1, 0, 0); } }
        public static XYZ BasisZ { get { return new XYZ(0, 0, 1); } }

        public XYZ Add(XYZ source) { return this + source; }
        public XYZ Subtract(XYZ source) { return this - source; }
        public XYZ Multiply(double value) { return this * value; }
        public double GetLength() { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        public double DistanceTo(XYZ source) { return (this - source).GetLength(); }
        public XYZ CrossProduct(XYZ s) { return new XYZ(Y * s.Z - Z * s.Y, Z * s.X - X * s.Z, X * s.Y - Y * s.X); }
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? Zero : this / l; }
        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;
        }

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static XYZ operator -(XYZ a, XYZ b) { return new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static XYZ operator *(XYZ a, double v) { return new XYZ(a.X * v, a.Y * v, a.Z * v); }
        public static XYZ operator /(XYZ a, double v) { return new XYZ(a.X / v, a.Y / v, a.Z / v); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.000}, {1:0.000}, {2:0.000})", X, Y, Z);
        }
    }

    public class Transform
    {
        public XYZ Origin { get; set; }
        /// <summary>The first derivative along the curve at the point.</summary>
        public XYZ BasisX { get; set; }
    }

    public class Plane
    {
        public Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XYZ other = Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            XVec = other.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }
    }

    public class GeometryObject { }

    public class GeometryElement : Collection<GeometryObject> { }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance(GeometryElement symbolGeometry) { SymbolGeometry = symbolGeometry; }
        public GeometryElement SymbolGeometry { get; private set; }
    }

    public class Solid : GeometryObject
    {
        internal Solid(int faces, Element owner) { Faces = new FaceArray(); for (int i = 0; i < faces; i++) Faces.Append(new Face { Owner = owner }); }
        public FaceArray Faces { get; private set; }
    }

    public class Face : GeometryObject { internal Element Owner { get; set; } }

    public class FaceArray
    {
        readonly List<Face> items = new List<Face>();
        public int Size { get { return items.Count; } }
        public Face this[int index] { get { return items[index]; } }
        public void Append(Face face) { items.Add(face); }
    }

    public class ReferencePointArray
    {
        internal readonly List<ReferencePoint> Items = new List<ReferencePoint>();
        public int Size { get { return Items.Count; } }
        public void Append(ReferencePoint point) { Items.Add(point); }
    }

    public class ReferenceArray
    {
        internal readonly List<Reference> Items = new List<Reference>();
        public int Size { get { return Items.Count; } }
        public void Append(Reference reference) { Items.Add(reference); }
    }

    public class ReferenceArrayArray
    {
        internal readonly List<ReferenceArray> Items = new List<ReferenceArray>();
        public int Size { get { return Items.Count; } }
        public void Append(ReferenceArray array) { Items.Add(array); }
    }

    /// <summary>A curve on a parameter that runs from 0 to 1 (Revit's normalised parameter).</summary>
    public abstract class Curve : GeometryObject
    {
        protected abstract XYZ At(double t);

        public Reference Reference { get; internal set; }

        /// <summary>
        /// This sums 1000 equal-parameter chords, so on a curved spline it falls slightly short of
        /// the true length, where Revit returns the exact length; Line and Arc override it with
        /// exact values.
        /// </summary>
        public virtual double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i <= 1000; i++) length += At(i / 1000.0).DistanceTo(At((i - 1) / 1000.0));
                return length;
            }
        }

        /// <summary>
        /// normalized is ignored and the parameter is always read on 0 to 1, whereas Revit takes a
        /// raw curve parameter when it is false.
        /// </summary>
        public XYZ Evaluate(double parameter, bool normalized) { return At(parameter); }

        /// <summary>
        /// Only Origin and a finite-difference BasisX are filled in and normalized is ignored,
        /// whereas Revit fills BasisY and BasisZ as well and reads a raw parameter when normalized
        /// is false.
        /// </summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            const double h = 1e-6;
            double a = Math.Max(0, parameter - h), b = Math.Min(1, parameter + h);
            return new Transform { Origin = At(parameter), BasisX = (At(b) - At(a)) / (b - a) };
        }

        /// <summary>Shortest distance from the point to the curve.</summary>
        public double Distance(XYZ point)
        {
            const int n = 400;
            int best = Enumerable.Range(0, n + 1).OrderBy(i => At((double)i / n).DistanceTo(point)).First();
            double lo = Math.Max(0, (best - 1.0) / n), hi = Math.Min(1, (best + 1.0) / n);
            for (int i = 0; i < 60; i++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (At(m1).DistanceTo(point) < At(m2).DistanceTo(point)) hi = m2; else lo = m1;
            }
            return At((lo + hi) / 2).DistanceTo(point);
        }
    }

    public class Line : Curve
    {
        XYZ start, end;

        /// <summary>Refuses a line shorter than Revit's short-curve tolerance.</summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            if (endpoint1.DistanceTo(endpoint2) < 1.0 / 256)
                throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line { start = endpoint1, end = endpoint2 };
        }

        protected override XYZ At(double t) { return start + (end - start) * t; }
        public override double Length { get { return start.DistanceTo(end); } }
    }

    public class Arc : Curve
    {
        Plane plane;
        double radius, startAngle, endAngle;

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            if (radius <= 0 || endAngle <= startAngle) throw new Exceptions.ArgumentException("The arc's radius and angles are not valid.");
            return new Arc { plane = plane, radius = radius, startAngle = startAngle, endAngle = endAngle };
        }

        protected override XYZ At(double t)
        {
            double a = startAngle + (endAngle - startAngle) * t;
            return plane.Origin + plane.XVec * (radius * Math.Cos(a)) + plane.YVec * (radius * Math.Sin(a));
        }

        public override double Length { get { return radius * (endAngle - startAngle); } }
    }

    /// <summary>A cubic Hermite spline through the points, one equal parameter step a segment.</summary>
    public class HermiteSpline : Curve
    {
        List<XYZ> points;

        /// <summary>
        /// periodic is ignored, so the spline is never closed, whereas Revit builds a periodic
        /// spline when it is true.
        /// </summary>
        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            if (controlPoints.Count < 2) throw new Exceptions.ArgumentException("A spline needs at least two points.");
            return new HermiteSpline { points = controlPoints.ToList() };
        }

        XYZ Tangent(int i)
        {
            int last = points.Count - 1;
            return i == 0 ? points[1] - points[0] : i == last ? points[last] - points[last - 1] : (points[i + 1] - points[i - 1]) / 2;
        }

        protected override XYZ At(double t)
        {
            int segments = points.Count - 1;
            int i = Math.Min((int)Math.Floor(t * segments), segments - 1);
            double s = t * segments - i, s2 = s * s, s3 = s2 * s;
            return points[i] * (2 * s3 - 3 * s2 + 1) + Tangent(i) * (s3 - 2 * s2 + s)
                + points[i + 1] * (-2 * s3 + 3 * s2) + Tangent(i + 1) * (s3 - s2);
        }
    }

    /// <summary>A clamped NURBS of degree 3 (less with fewer points) on the control points.</summary>
    public class NurbSpline : Curve
    {
        List<XYZ> points;
        List<double> weights, knots;
        int degree;

        public static NurbSpline Create(IList<XYZ> controlPoints, IList<double> weights)
        {
            if (controlPoints.Count < 2 || controlPoints.Count != weights.Count)
                throw new Exceptions.ArgumentException("The control points and weights do not match.");
            NurbSpline s = new NurbSpline { points = controlPoints.ToList(), weights = weights.ToList() };
            int n = s.points.Count;
            s.degree = Math.Min(3, n - 1);
            s.knots = Enumerable.Repeat(0.0, s.degree + 1)
                .Concat(Enumerable.Range(1, n - s.degree - 1).Select(i => (double)i / (n - s.degree)))
                .Concat(Enumerable.Repeat(1.0, s.degree + 1)).ToList();
            return s;
        }

        protected override XYZ At(double t)
        {
            int p = degree, k = p;
            while (k < points.Count - 1 && t >= knots[k + 1]) k++;
            XYZ[] d = new XYZ[p + 1];
            double[] w = new double[p + 1];
            for (int j = 0; j <= p; j++)
            {
                w[j] = weights[j + k - p];
                d[j] = points[j + k - p] * w[j];
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double alpha = (t - knots[j + k - p]) / (knots[j + 1 + k - r] - knots[j + k - p]);
                    d[j] = d[j - 1] * (1 - alpha) + d[j] * alpha;
                    w[j] = w[j - 1] * (1 - alpha) + w[j] * alpha;
                }
            return d[p] / w[p];
        }
    }
}
