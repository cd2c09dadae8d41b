// Stand-in for the CAD program's curves: only open polylines of straight segments (no arcs, bulges,
// widths or closed polylines), in the XY plane; parameter i lies at vertex i.
using System;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public abstract class Curve : Entity
    {
        public abstract double StartParam { get; }
        public abstract double EndParam { get; }
        public Point3d StartPoint => GetPointAtParameter(StartParam);

        public abstract Point3d GetPointAtParameter(double param);
        public abstract double GetDistanceAtParameter(double param);
        public abstract double GetDistAtPoint(Point3d point);
        public abstract Point3d GetPointAtDist(double dist);
        public abstract Point3d GetClosestPointTo(Point3d point, bool extend);
        public abstract void IntersectWith(Entity entity, Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker);
        public abstract DBObjectCollection GetSplitCurves(Point3dCollection points);
        public abstract Vector3d GetSecondDerivative(double param);
    }

    public class Polyline : Curve
    {
        readonly List<Point2d> vertices = new List<Point2d>();

        internal override string DxfName => "LWPOLYLINE";

        public int NumberOfVertices => vertices.Count;

        // Bulge and widths are not kept.
        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            AssertWriteEnabled();
            vertices.Insert(index, point);
        }

        public override double StartParam => 0;
        public override double EndParam => vertices.Count - 1;

        Point3d Vertex(int i) => new Point3d(vertices[i].X, vertices[i].Y, 0);

        // The segment that a parameter lies on; the end parameter lies on the last one.
        int Segment(double param) => Math.Max(0, Math.Min((int)Math.Floor(param), vertices.Count - 2));

        public override Point3d GetPointAtParameter(double param)
        {
            int i = Segment(param);
            return Vertex(i) + Vertex(i).GetVectorTo(Vertex(i + 1)).MultiplyBy(param - i);
        }

        public override double GetDistanceAtParameter(double param)
        {
            int i = Segment(param);
            double dist = 0;
            for (int j = 0; j < i; j++)
                dist += Vertex(j).DistanceTo(Vertex(j + 1));
            return dist + Vertex(i).DistanceTo(Vertex(i + 1)) * (param - i);
        }

        public override double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(ParameterAt(point));

        public override Point3d GetPointAtDist(double dist)
        {
            for (int i = 0; ; i++)
            {
                double length = Vertex(i).DistanceTo(Vertex(i + 1));
                if (dist <= length || i == vertices.Count - 2)
                    return GetPointAtParameter(i + (length == 0 ? 0 : dist / length));
                dist -= length;
            }
        }

        /// <summary>
        /// The extend flag is ignored in this stub, so the point always lies on the polyline; in
        /// the host, true lets the point fall on the curve's extension.
        /// </summary>
        public override Point3d GetClosestPointTo(Point3d point, bool extend) => GetPointAtParameter(ParameterAt(point));

        // The parameter of the curve's point closest to the given point.
        double ParameterAt(Point3d point)
        {
            double best = 0, bestDist = double.MaxValue;
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                Vector3d segment = Vertex(i).GetVectorTo(Vertex(i + 1));
                Vector3d toPoint = Vertex(i).GetVectorTo(point);
                double lengthSquared = segment.X * segment.X + segment.Y * segment.Y;
                double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, (toPoint.X * segment.X + toPoint.Y * segment.Y) / lengthSquared));
                double dist = GetPointAtParameter(i + t).DistanceTo(point);
                if (dist < bestDist)
                {
                    bestDist = dist;
                    best = i + t;
                }
            }
            return best;
        }

        // Only crossings within both curves are found, each point once; parallel segments give none.
        public override void IntersectWith(Entity entity, Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker)
        {
            // Any entity other than a Polyline throws an InvalidCastException in this stub, and
            // intersectType is ignored, so extended intersections are never found; the host
            // intersects any curve and extends it as the mode asks.
            Polyline other = (Polyline)entity;
            for (int i = 0; i < vertices.Count - 1; i++)
                for (int j = 0; j < other.vertices.Count - 1; j++)
                {
                    Point2d a = vertices[i], b = vertices[i + 1], c = other.vertices[j], d = other.vertices[j + 1];
                    double rX = b.X - a.X, rY = b.Y - a.Y, sX = d.X - c.X, sY = d.Y - c.Y;
                    double cross = rX * sY - rY * sX;
                    if (cross == 0)
                        continue;
                    double t = ((c.X - a.X) * sY - (c.Y - a.Y) * sX) / cross;
                    double u = ((c.X - a.X) * rY - (c.Y - a.Y) * rX) / cross;
                    const double eps = 1e-12;
                    if (t < -eps || t > 1 + eps || u < -eps || u > 1 + eps)
                        continue;
                    Point3d point = GetPointAtParameter(i + Math.Max(0, Math.Min(1, t)));
                    if (!points.Any(p => p.DistanceTo(point) < 1e-9))
                        points.Add(point);
                }
        }

        // The pieces run in order along the curve, each ending where the next begins.
        public override DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            DBObjectCollection pieces = new DBObjectCollection();
            Polyline piece = new Polyline();
            piece.vertices.Add(vertices[0]);
            int next = 1;
            foreach (double param in points.Select(ParameterAt).OrderBy(p => p))
            {
                for (; next < param; next++)
                    piece.vertices.Add(vertices[next]);
                if (next == param)
                    next++;
                Point3d split = GetPointAtParameter(param);
                piece.vertices.Add(new Point2d(split.X, split.Y));
                pieces.Add(piece);
                piece = new Polyline();
                piece.vertices.Add(new Point2d(split.X, split.Y));
            }
            for (; next < vertices.Count; next++)
                piece.vertices.Add(vertices[next]);
            pieces.Add(piece);
            return pieces;
        }

        // Straight segments do not bend.
        public override Vector3d GetSecondDerivative(double param) => new Vector3d();
    }
}
