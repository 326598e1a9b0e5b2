// Stand-in of RhinoCommon's geometry and document objects (see Rhino.cs): points, polylines and the
// objects that the document keeps with their attributes.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Geometry
{
    // the plug-in makes one in a method that nothing calls, and reads none
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
        }
    }

    // the plug-in's points all lie in the plane z = 0: z is not kept
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class Polyline : List<Point3d>
    {
    }

    public class PolylineCurve
    {
        private readonly Point3d[] m_points;

        public PolylineCurve(Polyline polyline)
        {
            m_points = polyline.ToArray();
        }

        public int PointCount { get { return m_points.Length; } }

        public Point3d Point(int index)
        {
            return m_points[index];
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource
    {
        ColorFromObject
    }

    public enum ObjectLinetypeSource
    {
        LinetypeFromObject
    }

    public class ObjectAttributes
    {
        public ObjectColorSource ColorSource { get; set; }
        public ObjectLinetypeSource LinetypeSource { get; set; }
        public int LinetypeIndex { get; set; }
        public System.Drawing.Color ObjectColor { get; set; }

        public ObjectAttributes Duplicate()
        {
            return (ObjectAttributes)MemberwiseClone();
        }
    }

    public class RhinoObject
    {
        private readonly PolylineCurve m_geometry;
        private readonly ObjectAttributes m_attributes;

        public RhinoObject(PolylineCurve geometry, ObjectAttributes attributes)
        {
            m_geometry = geometry;
            m_attributes = attributes;
        }

        public PolylineCurve Geometry { get { return m_geometry; } }
        public ObjectAttributes Attributes { get { return m_attributes; } }
    }
}
