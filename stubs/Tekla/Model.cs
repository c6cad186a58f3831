// Stand-in for the CAD program's model connection: the open model and its objects come from the model file (ModelFile).
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class ModelInfo
    {
        public string ModelName = "";
    }

    /// <summary>
    /// Connected when the model file exists. The "Model name=..." record names the open
    /// model; without it, or with an empty name, no model is open.
    /// </summary>
    public class Model
    {
        public bool GetConnectionStatus()
        {
            // In Tekla's Model this tells whether the running application accepted the connection.
            // Here it depends only on whether the model file loads.
            return ModelFile.Load() != null;
        }

        public ModelInfo GetInfo()
        {
            ModelInfo info = new ModelInfo();
            var records = ModelFile.Load();
            if (records != null)
                foreach (ModelRecord r in records)
                    if (r.Kind == "Model")
                        info.ModelName = r.Get("name");
            return info;
        }
    }

    public class Identifier
    {
        public int ID;
    }

    public class ModelObject
    {
        public Identifier Identifier = new Identifier();
        internal ModelRecord Record;
        internal List<ModelObject> Children = new List<ModelObject>();

        public ModelObjectEnumerator GetChildren()
        {
            return new ModelObjectEnumerator(Children);
        }

        /// <summary>
        /// From the record's origin, axisx and axisy (x,y,z each); the global system when absent.
        /// </summary>
        public CoordinateSystem GetCoordinateSystem()
        {
            CoordinateSystem cs = new CoordinateSystem();
            if (Record.Get("origin") != "") cs.Origin = ModelObjects.Points(Record, "origin")[0];
            if (Record.Get("axisx") != "") cs.AxisX = new Vector(ModelObjects.Points(Record, "axisx")[0]);
            if (Record.Get("axisy") != "") cs.AxisY = new Vector(ModelObjects.Points(Record, "axisy")[0]);
            return cs;
        }
    }

    public class ModelObjectEnumerator : IEnumerator
    {
        private readonly List<ModelObject> objects_;
        private int index_ = -1;

        internal ModelObjectEnumerator(List<ModelObject> objects)
        {
            objects_ = objects;
        }

        public int GetSize()
        {
            return objects_.Count;
        }

        public bool MoveNext()
        {
            return ++index_ < objects_.Count;
        }

        public void Reset()
        {
            index_ = -1;
        }

        public ModelObject Current { get { return index_ >= 0 && index_ < objects_.Count ? objects_[index_] : null; } }

        object IEnumerator.Current { get { return Current; } }
    }

    /// <summary>
    /// Builds the model objects from the model file's records. Each record with an id becomes one
    /// object; "parent=<id>" makes it a child of that object (a joint's bolts, welds, parts),
    /// "selected=1" puts it in the user's selection. Kinds this file does not know are skipped.
    /// </summary>
    internal static class ModelObjects
    {
        internal static List<Point> Points(ModelRecord r, string key)
        {
            double[] n = r.Numbers(key);
            var points = new List<Point>();
            for (int i = 0; i + 2 < n.Length; i += 3)
                points.Add(new Point(n[i], n[i + 1], n[i + 2]));
            return points;
        }

        internal static List<ModelObject> Load()
        {
            var objects = new List<ModelObject>();
            var records = ModelFile.Load();
            if (records == null)
                return objects;
            var by_id = new Dictionary<int, ModelObject>();
            foreach (ModelRecord r in records)
            {
                ModelObject o = Create(r);
                if (o == null)
                    continue;
                o.Record = r;
                o.Identifier.ID = (int)r.Number("id");
                by_id[o.Identifier.ID] = o;
                objects.Add(o);
            }
            foreach (ModelObject o in objects)
            {
                if (by_id.TryGetValue((int)o.Record.Number("parent", -1), out ModelObject parent))
                    parent.Children.Add(o);
                if (o is Boolean b)
                    b.Father = Find(by_id, o.Record, "father");
                if (o is BooleanPart bp)
                    bp.OperativePart = Find(by_id, o.Record, "operative") as Part;
            }
            return objects;
        }

        private static ModelObject Find(Dictionary<int, ModelObject> by_id, ModelRecord r, string key)
        {
            by_id.TryGetValue((int)r.Number(key, -1), out ModelObject o);
            return o;
        }

        private static ModelObject Create(ModelRecord r)
        {
            switch (r.Kind)
            {
                case "Connection": return new Connection();
                case "Detail": return new Detail();
                case "Beam":
                    return new Beam
                    {
                        Name = r.Get("name"),
                        Profile = { ProfileString = r.Get("profile") },
                        StartPoint = Points(r, "start")[0],
                        EndPoint = Points(r, "end")[0]
                    };
                case "PolyBeam":
                    var poly = new PolyBeam { Name = r.Get("name"), Profile = { ProfileString = r.Get("profile") } };
                    poly.Contour.ContourPoints.AddRange(Points(r, "contour"));
                    return poly;
                case "ContourPlate":
                    var plate = new ContourPlate { Name = r.Get("name"), Profile = { ProfileString = r.Get("profile") } };
                    plate.Contour.ContourPoints.AddRange(Points(r, "contour"));
                    return plate;
                case "BooleanPart": return new BooleanPart();
                case "BoltArray":
                    var bolts = new BoltArray
                    {
                        Bolt = r.Get("bolt", "1") == "1",
                        BoltSize = r.Number("size"),
                        Tolerance = r.Number("tolerance")
                    };
                    bolts.BoltPositions.AddRange(Points(r, "positions"));
                    return bolts;
                case "Weld":
                    var weld = new Weld
                    {
                        TypeAbove = (BaseWeld.WeldTypeEnum)System.Enum.Parse(typeof(BaseWeld.WeldTypeEnum), r.Get("typeabove", "WELD_TYPE_NONE")),
                        TypeBelow = (BaseWeld.WeldTypeEnum)System.Enum.Parse(typeof(BaseWeld.WeldTypeEnum), r.Get("typebelow", "WELD_TYPE_NONE")),
                        SizeAbove = r.Number("sizeabove"),
                        SizeBelow = r.Number("sizebelow"),
                        EffectiveThroatAbove = r.Number("throatabove"),
                        EffectiveThroatBelow = r.Number("throatbelow")
                    };
                    foreach (string side in new[] { "above", "below" })
                        if (r.Get(side) != "")
                        {
                            var geometry = new Welding.WeldGeometry();
                            var polygon = new Polygon();
                            polygon.Points.AddRange(Points(r, side));
                            geometry.Polygons.Add(polygon);
                            weld.Geometries.Add(geometry);
                        }
                    return weld;
            }
            return null;
        }
    }
}
