// Stand-in for the CAD host's API (Autodesk.Revit.DB geometry): points, curves, edges, solids and boxes, coordinates in feet.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class Transform
    {
        public XYZ Origin = new XYZ(0, 0, 0);
        public XYZ BasisX = new XYZ(1, 0, 0);
        public XYZ BasisY = new XYZ(0, 1, 0);
        public XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ OfPoint(XYZ p)
        {
            return new XYZ(Origin.X + p.X * BasisX.X + p.Y * BasisY.X + p.Z * BasisZ.X,
                           Origin.Y + p.X * BasisX.Y + p.Y * BasisY.Y + p.Z * BasisZ.Y,
                           Origin.Z + p.X * BasisX.Z + p.Y * BasisY.Z + p.Z * BasisZ.Z);
        }
    }

    public class GeometryObject
    {
    }

    public class GeometryElement : List<GeometryObject>
    {
        public GeometryElement()
        {
        }

        public GeometryElement(IEnumerable<GeometryObject> objects) : base(objects)
        {
        }
    }

    public class GeometryInstance : GeometryObject
    {
        public GeometryElement SymbolGeometry = new GeometryElement();
        public Transform Transform = new Transform();
    }

    /// <summary>
    /// A curve held as its tessellation: a line has two points, an arc more.
    /// </summary>
    public class Curve : GeometryObject
    {
        public List<XYZ> Points;

        /// <summary>
        /// Revit's Curve is abstract and is made through Line or Arc factory methods. Here any
        /// point list makes a curve, and Tessellate gives back exactly those points.
        /// </summary>
        public Curve(params XYZ[] points)
        {
            Points = new List<XYZ>(points);
        }

        public IList<XYZ> Tessellate()
        {
            return new List<XYZ>(Points);
        }

        public Curve CreateTransformed(Transform transform)
        {
            return new Curve(Points.Select(transform.OfPoint).ToArray());
        }
    }

    public class Edge : GeometryObject
    {
        public List<XYZ> Points;

        public Edge(params XYZ[] points)
        {
            Points = new List<XYZ>(points);
        }

        public IList<XYZ> Tessellate()
        {
            return new List<XYZ>(Points);
        }
    }

    public class Solid : GeometryObject
    {
        public List<Edge> Edges = new List<Edge>();

        /// <summary>
        /// A box: the bottom loop, the top loop (each edge starting where the last ended), then
        /// the four vertical edges.
        /// </summary>
        public static Solid Box(XYZ min, XYZ max)
        {
            Solid s = new Solid();
            foreach (double z in new[] { min.Z, max.Z })
            {
                XYZ[] c = { new XYZ(min.X, min.Y, z), new XYZ(max.X, min.Y, z), new XYZ(max.X, max.Y, z), new XYZ(min.X, max.Y, z) };
                for (int i = 0; i < 4; i++) s.Edges.Add(new Edge(c[i], c[(i + 1) % 4]));
            }
            for (int i = 0; i < 4; i++) s.Edges.Add(new Edge(s.Edges[i].Points[0], s.Edges[i + 4].Points[0]));
            return s;
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min;
        public XYZ Max;
    }
}
