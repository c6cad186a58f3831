// Stand-in for the CAD program's 3D geometry types (points, vectors, coordinate systems), with only the members the callers use.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// This stub defines no equality operator or Equals override, so == between two Points compares
    /// references; the Tekla Point overloads == to compare coordinates.
    /// </summary>
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point() { }

        public Point(double x, double y, double z)
        {
            X = x; Y = y; Z = z;
        }

        public Point(Point p) : this(p.X, p.Y, p.Z) { }

        public static Vector operator -(Point a, Point b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }

    public class Vector : Point
    {
        public Vector() { }

        public Vector(double x, double y, double z) : base(x, y, z) { }

        public Vector(Point p) : base(p) { }

        public double GetLength()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vector to unit length and returns the old length (a zero vector stays zero).
        /// </summary>
        public double Normalize()
        {
            double length = GetLength();
            if (length > 0)
            {
                X /= length; Y /= length; Z /= length;
            }
            return length;
        }

        public Vector GetNormal()
        {
            Vector v = new Vector(this);
            v.Normalize();
            return v;
        }

        public double Dot(Vector v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public Vector Cross(Vector v)
        {
            return new Vector(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        public static Vector operator *(double d, Vector v)
        {
            return new Vector(d * v.X, d * v.Y, d * v.Z);
        }

        public static Vector operator *(Vector v, double d)
        {
            return d * v;
        }
    }

    public class CoordinateSystem
    {
        public Point Origin;
        public Vector AxisX;
        public Vector AxisY;

        public CoordinateSystem() : this(new Point(0, 0, 0), new Vector(1, 0, 0), new Vector(0, 1, 0)) { }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = origin;
            AxisX = axisX;
            AxisY = axisY;
        }
    }
}
