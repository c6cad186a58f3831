// Stand-in for the CAD program's analysis-model API: the analysis models of the open model, read from the model file.
// Records: "AnalysisModel name=N", "AnalysisMember model=N id=I start=x,y,z end=x,y,z profile=P material=M material_type=STEEL|CONCRETE rotation=R",
// "AnalysisRigidLink model=N id=I start=x,y,z end=x,y,z".
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Analysis
{
    public enum AnalysisMaterialType
    {
        STEEL,
        CONCRETE,
        OTHER
    }

    public class AnalysisMember
    {
        public int Id;
        public Point StartPoint;
        public Point EndPoint;
        public string Profile;
        public string Material;
        public AnalysisMaterialType MaterialType;
        public double Rotation;
    }

    public class AnalysisRigidLink
    {
        public int Id;
        public Point StartPoint;
        public Point EndPoint;
    }

    public class AnalysisModel
    {
        public string Name;

        /// <summary>
        /// The analysis models of the open model, in file order; empty when the CAD program is not running.
        /// </summary>
        public static List<AnalysisModel> GetModels()
        {
            var models = new List<AnalysisModel>();
            foreach (ModelRecord r in ModelFile.Load() ?? new List<ModelRecord>())
                if (r.Kind == "AnalysisModel")
                    models.Add(new AnalysisModel { Name = r.Get("name") });
            return models;
        }

        public List<AnalysisMember> GetMembers()
        {
            var members = new List<AnalysisMember>();
            foreach (ModelRecord r in Records("AnalysisMember"))
            {
                AnalysisMaterialType type;
                if (!System.Enum.TryParse(r.Get("material_type"), true, out type))
                    type = AnalysisMaterialType.OTHER;
                members.Add(new AnalysisMember
                {
                    Id = (int)r.Number("id"),
                    StartPoint = PointOf(r, "start"),
                    EndPoint = PointOf(r, "end"),
                    Profile = r.Get("profile"),
                    Material = r.Get("material"),
                    MaterialType = type,
                    Rotation = r.Number("rotation")
                });
            }
            return members;
        }

        public List<AnalysisRigidLink> GetRigidLinks()
        {
            var links = new List<AnalysisRigidLink>();
            foreach (ModelRecord r in Records("AnalysisRigidLink"))
                links.Add(new AnalysisRigidLink { Id = (int)r.Number("id"), StartPoint = PointOf(r, "start"), EndPoint = PointOf(r, "end") });
            return links;
        }

        List<ModelRecord> Records(string kind)
        {
            var records = new List<ModelRecord>();
            foreach (ModelRecord r in ModelFile.Load() ?? new List<ModelRecord>())
                if (r.Kind == kind && r.Get("model") == Name)
                    records.Add(r);
            return records;
        }

        static Point PointOf(ModelRecord r, string key)
        {
            return Tekla.Structures.Model.ModelObjects.Points(r, key)[0];
        }
    }
}
