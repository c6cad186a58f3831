// Stand-in for the CAD host's API (Autodesk.Revit.DB.Structure): structural kinds and analytical models.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
        Beam,
        Brace,
        Column,
        Footing
    }

    public enum StructuralWallUsage
    {
        NonBearing,
        Bearing,
        Shear,
        Combined
    }

    public enum AnalyticalCurveType
    {
        ActiveCurves
    }

    public enum AnalyticalSupportType
    {
        PointSupport,
        CurveSupport
    }

    public class AnalyticalModelSupport
    {
        public AnalyticalSupportType SupportType;
        public ElementId SupportingElement = ElementId.InvalidElementId;
        public XYZ Point;

        public AnalyticalSupportType GetSupportType()
        {
            return SupportType;
        }

        public ElementId GetSupportingElement()
        {
            return SupportingElement;
        }

        public XYZ GetPoint()
        {
            return Point;
        }
    }

    /// <summary>
    /// The analytical curves, in the order they were given, and the supports.
    /// </summary>
    public class AnalyticalModel : Element
    {
        public List<Curve> Curves = new List<Curve>();
        public List<AnalyticalModelSupport> Supports = new List<AnalyticalModelSupport>();

        public IList<Curve> GetCurves(AnalyticalCurveType curveType)
        {
            // The curve type is ignored here, and all curves are returned; Revit returns the
            // curves of the type asked for.
            return Curves;
        }

        public IList<AnalyticalModelSupport> GetAnalyticalModelSupports()
        {
            return Supports;
        }
    }
}
