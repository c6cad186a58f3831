// Stand-in for the CAD program's model objects: parts, boolean cuts, bolt arrays, welds and joints (components).
using System.Collections;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Profile
    {
        public string ProfileString = "";
    }

    public class Contour
    {
        public ArrayList ContourPoints = new ArrayList();
    }

    public class Polygon
    {
        public ArrayList Points = new ArrayList();
    }

    public abstract class Part : ModelObject
    {
        public string Name = "";
        public Profile Profile = new Profile();
    }

    public class Beam : Part
    {
        public Point StartPoint;
        public Point EndPoint;
    }

    public class PolyBeam : Part
    {
        public Contour Contour = new Contour();
    }

    public class ContourPlate : Part
    {
        public Contour Contour = new Contour();
    }

    /// <summary>
    /// A cut or fitting applied to the part Father.
    /// </summary>
    public abstract class Boolean : ModelObject
    {
        public ModelObject Father;
    }

    /// <summary>
    /// A cut made with the part OperativePart.
    /// </summary>
    public class BooleanPart : Boolean
    {
        public Part OperativePart;
    }

    /// <summary>
    /// Bolts (Bolt true) or bare holes at BoltPositions; size and tolerance in mm.
    /// </summary>
    public class BoltArray : ModelObject
    {
        public bool Bolt = true;
        public double BoltSize;
        public double Tolerance;
        public ArrayList BoltPositions = new ArrayList();
    }

    public abstract class BaseWeld : ModelObject
    {
        public enum WeldTypeEnum
        {
            WELD_TYPE_NONE = 0,
            WELD_TYPE_FILLET = 10
        }

        public WeldTypeEnum TypeAbove;
        public WeldTypeEnum TypeBelow;
        public double SizeAbove;
        public double SizeBelow;
        public double EffectiveThroatAbove;
        public double EffectiveThroatBelow;
        internal ArrayList Geometries = new ArrayList();

        /// <summary>
        /// One geometry per welded side: above first, then below.
        /// </summary>
        public ArrayList GetWeldGeometries()
        {
            return Geometries;
        }
    }

    public class Weld : BaseWeld
    {
    }

    public abstract class BaseComponent : ModelObject
    {
    }

    public class Connection : BaseComponent
    {
    }

    public class Detail : BaseComponent
    {
    }
}

namespace Tekla.Structures.Model.Welding
{
    public class WeldGeometry
    {
        public ArrayList Polygons = new ArrayList();
    }
}
