// Stand-in for the CAD program's Teigha.Geometry: only the members that BcLineBreak and its example call.
using System;
using System.Collections.Generic;

namespace Teigha.Geometry
{
    public struct Point2d
    {
        public readonly double X, Y;

        public Point2d(double x, double y) { X = x; Y = y; }
    }

    public struct Point3d
    {
        public readonly double X, Y, Z;

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public Vector3d GetVectorTo(Point3d point) => new Vector3d(point.X - X, point.Y - Y, point.Z - Z);

        public double DistanceTo(Point3d point) => GetVectorTo(point).Length;

        public static Point3d operator +(Point3d point, Vector3d vector) => new Point3d(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);
    }

    public struct Vector3d
    {
        public readonly double X, Y, Z;

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>
        /// Tests for exact zero here, whereas the host's IsZeroLength and vector == allow for the
        /// global tolerance, so nearly zero vectors differ.
        /// </summary>
        public bool IsZeroLength() => Length == 0;

        public Vector3d Negate() => MultiplyBy(-1);

        public Vector3d MultiplyBy(double factor) => new Vector3d(X * factor, Y * factor, Z * factor);

        // A zero vector has no direction and is left as it is.
        public Vector3d GetNormal() => IsZeroLength() ? this : MultiplyBy(1 / Length);

        // Components are compared exactly.
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Vector3d && this == (Vector3d)obj;

        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
    }

    public class Point3dCollection : List<Point3d>
    {
    }
}
