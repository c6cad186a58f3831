// Stand-in for the CAD host's API (Autodesk.Revit.DB): a model held in memory, only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public readonly int IntegerValue;

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }
    }

    public class Category
    {
        public string Name = "";
    }

    public class Element
    {
        public ElementId Id = ElementId.InvalidElementId;
        public string Name = "";
        public Document Document;
        public Category Category = new Category();
        public ElementId LevelId = ElementId.InvalidElementId;
        public ElementId TypeId = ElementId.InvalidElementId;
        public Location Location;
        public ParameterSet Parameters = new ParameterSet();
        public List<GeometryObject> Geometry = new List<GeometryObject>();
        public AnalyticalModel AnalyticalModel;

        public ElementId GetTypeId()
        {
            return TypeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return Parameters.Find(p => p.Definition.BuiltInParameter == parameterId);
        }

        public Parameter LookupParameter(string name)
        {
            return Parameters.Find(p => p.Definition.Name == name);
        }

        /// <summary>
        /// The options are ignored here and the element's own object list is returned. Revit
        /// applies the options, such as the detail level, to the geometry it returns.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            return new GeometryElement(Geometry);
        }

        /// <summary>
        /// The box around every tessellated point of the element's geometry; null without geometry.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view is ignored here, whereas Revit gives the box of the element as it appears
            // in that view. Only solid edges, edges and curves count toward the box, so geometry
            // instances add nothing.
            List<XYZ> points = new List<XYZ>();
            foreach (GeometryObject g in Geometry)
            {
                if (g is Solid) foreach (Edge e in ((Solid)g).Edges) points.AddRange(e.Tessellate());
                if (g is Edge) points.AddRange(((Edge)g).Tessellate());
                if (g is Curve) points.AddRange(((Curve)g).Tessellate());
            }
            if (points.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        public AnalyticalModel GetAnalyticalModel()
        {
            return AnalyticalModel;
        }

        public ElementId GetAnalyticalModelId()
        {
            return AnalyticalModel == null ? ElementId.InvalidElementId : AnalyticalModel.Id;
        }
    }

    public class ElementType : Element
    {
        public string FamilyName = "";
    }

    public class FamilySymbol : ElementType
    {
    }

    public class Level : Element
    {
        public double Elevation;
    }

    public class View : Element
    {
    }

    public class Material : Element
    {
    }

    public class FamilyInstance : Element
    {
        public StructuralType StructuralType;

        public FamilySymbol Symbol
        {
            get { return Document.GetElement(TypeId) as FamilySymbol; }
        }
    }

    public class Wall : Element
    {
        public StructuralWallUsage StructuralUsage;
        public double Width;

        public WallType WallType
        {
            get { return Document.GetElement(TypeId) as WallType; }
        }
    }

    public class Floor : Element
    {
    }

    public enum WallKind
    {
        Basic,
        Curtain
    }

    public class WallType : ElementType
    {
        public WallKind Kind;
        public CompoundStructure CompoundStructure;

        public CompoundStructure GetCompoundStructure()
        {
            return CompoundStructure;
        }
    }

    public enum MaterialFunctionAssignment
    {
        Structure,
        Finish1,
        StructuralDeck
    }

    public class CompoundStructureLayer
    {
        public double Width;
        public MaterialFunctionAssignment Function;
        public ElementId MaterialId = ElementId.InvalidElementId;
    }

    public class CompoundStructure
    {
        public List<CompoundStructureLayer> Layers = new List<CompoundStructureLayer>();

        public IList<CompoundStructureLayer> GetLayers()
        {
            return Layers;
        }
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        public XYZ Point;
        public double Rotation;
    }

    public class LocationCurve : Location
    {
        public Curve Curve;
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        STRUCTURAL_MASS_DENSITY,
        HOST_AREA_COMPUTED,
        HOST_VOLUME_COMPUTED,
        Y_OFFSET_VALUE,
        Z_OFFSET_VALUE,
        Y_JUSTIFICATION,
        Z_JUSTIFICATION,
        FAMILY_TOP_LEVEL_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM,
        FAMILY_BASE_LEVEL_PARAM,
        FAMILY_BASE_LEVEL_OFFSET_PARAM,
        WALL_BASE_CONSTRAINT,
        WALL_TOP_OFFSET,
        WALL_BASE_OFFSET,
        WALL_USER_HEIGHT_PARAM
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    public class Definition
    {
        public string Name;
        public BuiltInParameter BuiltInParameter = BuiltInParameter.INVALID;
    }

    /// <summary>
    /// The storage type follows the value given: double, int, string or ElementId.
    /// </summary>
    public class Parameter
    {
        public Definition Definition;
        public StorageType StorageType;
        public object Value;

        public Parameter(string name, object value)
        {
            Definition = new Definition { Name = name };
            Value = value;
            StorageType = value is double ? StorageType.Double : value is int ? StorageType.Integer
                : value is string ? StorageType.String : value is ElementId ? StorageType.ElementId : StorageType.None;
        }

        public Parameter(BuiltInParameter parameterId, object value) : this(parameterId.ToString(), value)
        {
            Definition.BuiltInParameter = parameterId;
        }

        public double AsDouble()
        {
            return Value is double ? (double)Value : 0.0;
        }

        public int AsInteger()
        {
            return Value is int ? (int)Value : 0;
        }

        public string AsString()
        {
            return Value as string;
        }

        public ElementId AsElementId()
        {
            return Value as ElementId ?? ElementId.InvalidElementId;
        }
    }

    public class ParameterSet : List<Parameter>
    {
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public ParameterSetIterator ForwardIterator()
        {
            return new ParameterSetIterator(this);
        }
    }

    public class ParameterSetIterator
    {
        private readonly ParameterSet set;
        private int index = -1;

        public ParameterSetIterator(ParameterSet set)
        {
            this.set = set;
        }

        public bool MoveNext()
        {
            index++;
            return index < set.Count;
        }

        public object Current
        {
            get { return set[index]; }
        }
    }

    public class FamilyParameter
    {
        public Definition Definition;
    }

    public class FamilyParameterSet : List<FamilyParameter>
    {
        public int Size
        {
            get { return Count; }
        }
    }

    public class FamilyManager
    {
        public FamilyParameterSet Parameters = new FamilyParameterSet();
    }

    public class ElementSet : List<Element>
    {
    }

    public enum ViewDetailLevel
    {
        Fine
    }

    public class Options
    {
        public ViewDetailLevel DetailLevel;
    }

    public class SATExportOptions
    {
    }

    public class Document
    {
        public List<Element> Elements = new List<Element>();
        public View ActiveView;
        public FamilyManager FamilyManager = new FamilyManager();
        public Autodesk.Revit.Creation.Document Create = new Autodesk.Revit.Creation.Document();
        private int nextId = 100;

        /// <summary>
        /// Puts the element (and its analytical model) in the document with a new id.
        /// </summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            Elements.Add(element);
            if (element.AnalyticalModel != null && element.AnalyticalModel.Document != this)
            {
                Add(element.AnalyticalModel);
            }
            return element;
        }

        public Element GetElement(ElementId id)
        {
            return Elements.Find(e => e.Id.Equals(id));
        }

        /// <summary>
        /// Writes the solid edges of the model seen in the given views to folder\name, one edge a
        /// line: element id, then the tessellated points in feet.
        /// </summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, SATExportOptions options)
        {
            // Revit writes an ACIS SAT file of the given views and reports whether it succeeded.
            // This stub instead writes a plain-text list of every element's solid edges, whatever
            // the views and options are, and always returns true.
            using (StreamWriter w = new StreamWriter(Path.Combine(folder, name)))
            {
                w.WriteLine("SAT " + views.Count + " view(s)");
                foreach (Element e in Elements)
                {
                    foreach (Solid s in e.Geometry.OfType<Solid>())
                    {
                        foreach (Edge edge in s.Edges)
                        {
                            w.WriteLine("edge " + e.Id.IntegerValue + " " + string.Join(" ", edge.Tessellate().Select(p => p.X + " " + p.Y + " " + p.Z)));
                        }
                    }
                }
            }
            return true;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private List<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = new List<Element>(document.Elements);
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.FindAll(e => type.IsInstanceOfType(e));
            return this;
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return elements.GetEnumerator();
        }
    }
}
