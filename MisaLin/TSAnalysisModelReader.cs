using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;

namespace MisaLin
{
    /// <summary>
    /// Reads the analysis model of the open model: members become bars between shared nodes, rigid
    /// links become node links. Writes the nodes and the bars into the data folder and appends the
    /// new concrete sections to the concrete catalogue.
    /// </summary>
    class TSAnalysisModelReader : TSBaseReader
    {
        List<Node> nodes_ = new List<Node>();
        List<Bar> bars_ = new List<Bar>();
        List<NodeLink> node_links_ = new List<NodeLink>();
        List<string> missing_sections_ = new List<string>();     // steel sections with no match, asked once each
        string analysis_model_name_ = "";
        string output_path_ = "";
        int skipped_members_;
        int new_concrete_sections_;

        public TSAnalysisModelReader(TSImportForm imp_form)
            : base(imp_form)
        {
            // Member ends closer than this share one node. Disabled, only equal points do.
            options_.Add(new Option("Node merge tolerance [mm]", "1", true));
        }

        // return a string with the name of the imported object
        public override string ToString()
        {
            return "analysis model";
        }

        // assert if the Tekla Strucutre database is linked with the program model object
        public override bool CheckConnection()
        {
            return model_.GetConnectionStatus();
        }

        // build a string with the imported data report
        public override string ResultMessage()
        {
            return ("Analysis model read: " + analysis_model_name_ + "\n" +
                    "Number of nodes written: " + nodes_.Count + "\n" +
                    "Number of bars written: " + bars_.Count + " (node links: " + node_links_.Count + ")\n" +
                    "Members not imported: " + skipped_members_ + "\n" +
                    "Concrete sections added to the catalogue: " + new_concrete_sections_ + "\n" +
                    "Output files: " + output_path_ + "Nodi.dat, " + output_path_ + "Aste.dat\n");
        }

        // clear the data of a previous import
        public override bool Init()
        {
            nodes_.Clear();
            bars_.Clear();
            node_links_.Clear();
            missing_sections_.Clear();
            analysis_model_name_ = "";
            output_path_ = "";
            skipped_members_ = 0;
            new_concrete_sections_ = 0;
            return true;
        }

        // get data from the analysis model
        protected override void Execute()
        {
            imp_form_.ResetListBoxErrorMessages();

            List<AnalysisModel> models = AnalysisModel.GetModels();
            if (models.Count == 0)
            {
                imp_form_.AddErrorMessage("ERROR: The model has no analysis model!");
                return;
            }
            AnalysisModel analysis_model = models[0];
            if (models.Count > 1)   // the user chooses which one to import
            {
                List<string> names = models.ConvertAll(m => m.Name);
                string name = imp_form_.ShowSelectAnalyticModel(GetPhisicalModelName(), names);
                analysis_model = models.Find(m => m.Name == name);
                if (analysis_model == null)
                {
                    imp_form_.AddErrorMessage("ERROR: No analysis model selected!");
                    return;
                }
            }
            analysis_model_name_ = analysis_model.Name;

            List<AnalysisMember> members = analysis_model.GetMembers();
            List<AnalysisRigidLink> links = analysis_model.GetRigidLinks();
            double tolerance = options_[0].enabled ? double.Parse(options_[0].value_opt, CultureInfo.InvariantCulture) : 0;

            imp_form_.SetProgresBar(members.Count + links.Count, 1);
            imp_form_.LabelTextVisible(true);

            int i = 0;
            foreach (AnalysisMember member in members)
            {
                if (ThreadStopped())
                    return;
                imp_form_.UpdateReadingStatus("Analysis members ", i++, members.Count);

                Profile profile = null;
                Bar.Material material = Bar.Material.OTHER;
                if (member.MaterialType == AnalysisMaterialType.STEEL)
                {
                    material = Bar.Material.STEEL;
                    profile = GetSteelProfile(member.Profile);
                }
                else if (member.MaterialType == AnalysisMaterialType.CONCRETE)
                {
                    material = Bar.Material.CONCRETE;
                    profile = GetConcreteProfile(member.Profile);
                }

                if (profile == null)
                {
                    imp_form_.AddErrorMessage("WARNING: Member " + member.Id + " (" + member.Profile + ", " + member.Material + ") not imported: no CDS Win section");
                    skipped_members_++;
                }
                else
                    AddBar(member.Id, member.StartPoint, member.EndPoint, member.Rotation, profile, material, tolerance);
                imp_form_.IncrementProgressBar();
            }

            i = 0;
            foreach (AnalysisRigidLink link in links)
            {
                if (ThreadStopped())
                    return;
                imp_form_.UpdateReadingStatus("Rigid links ", i++, links.Count);

                Bar bar = AddBar(link.Id, link.StartPoint, link.EndPoint, 0, new NodeLinkProfile(), Bar.Material.OTHER, tolerance);
                node_links_.Add(new NodeLink(node_links_.Count + 1, link.Id, bar.node1, bar.node2, NodeLink.FatherObjType.OTHER, NodeLink.FatherObjType.OTHER));
                imp_form_.IncrementProgressBar();
            }

            if (ThreadStopped())
                return;

            output_path_ = OutPutDataPath();
            Write(output_path_);
            if (!cds_concrete_archive_.Write())
                imp_form_.AddErrorMessage("ERROR: The concrete catalogue was not fully updated!");

            imp_form_.ResetProgressBarAndLabelText();
        }

        // a bar between the nodes at the two points, merged with the existing nodes within tolerance
        private Bar AddBar(int father_id, Point start, Point end, double rotation, Profile profile, Bar.Material material, double tolerance)
        {
            Node n1 = GetNode(start, tolerance);
            Node n2 = GetNode(end, tolerance);
            Bar bar = new Bar(bars_.Count + 1, father_id, n1.id, n2.id, rotation, ref profile, false, material);
            bar.node1_cds = n1.id;
            bar.node2_cds = n2.id;

            // vertical when the ends differ in plan by no more than the node tolerance
            double x, y, z;
            bar.BarVector(n1, n2, out x, out y, out z);
            bar.vertical = Math.Sqrt(x * x + y * y) <= tolerance;
            bars_.Add(bar);
            return bar;
        }

        private Node GetNode(Point p, double tolerance)
        {
            Node node = nodes_.Find(n => Math.Sqrt((n.x - p.X) * (n.x - p.X) + (n.y - p.Y) * (n.y - p.Y) + (n.z - p.Z) * (n.z - p.Z)) <= tolerance);
            if (node == null)
            {
                node = new Node(nodes_.Count + 1, p.X, p.Y, p.Z);
                nodes_.Add(node);
            }
            return node;
        }

        // the steel catalogue section with the same name; with no match the user can pick one
        private Profile GetSteelProfile(string section)
        {
            string name = section.ToUpper().Trim();
            int id = cds_steel_archive_.GetId(ref name);
            if (id < 0 && !missing_sections_.Contains(name))
            {
                missing_sections_.Add(name);
                imp_form_.ShowNoMatchingSection(name, cds_steel_archive_.GetList());
                id = cds_steel_archive_.GetId(ref name);
            }
            if (id < 0)
                return null;
            return new SteelProfile(name, id);
        }

        // concrete sections: "D<d>" circular, "<h>*<b>" rectangular, "T<h>*<b>*<s>*<t>" T section (mm);
        // a section the catalogue lacks is added to it
        private Profile GetConcreteProfile(string section)
        {
            string[] values = section.TrimStart('D', 'T').Split('*');
            double[] v = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
                if (!double.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
                    return null;

            string name;
            if (section.StartsWith("D") && v.Length == 1)
                name = CircularConcreteProfile.ToString(v[0], 0);
            else if (section.StartsWith("T") && v.Length == 4)
                name = TConcreteProfile.ToString(v[0], v[2], v[3], v[1], 0);
            else if (v.Length == 2)
                name = RectangularConcreteProfile.ToString(v[0], v[1], 0);
            else
                return null;

            int count = cds_concrete_archive_.Count();
            int id = cds_concrete_archive_.GetId(ref name);
            if (cds_concrete_archive_.Count() > count)
                new_concrete_sections_++;

            ConcreteProfile profile;
            if (v.Length == 1)
                profile = new CircularConcreteProfile("Circular", id, v[0]);
            else if (v.Length == 4)
                profile = new TConcreteProfile("T", id, v[0], v[1], v[2], v[3], false);
            else
                profile = new RectangularConcreteProfile("Rectangular", id, v[0], v[1]);
            cds_concrete_archive_.AddInertiaData(profile);
            return profile;
        }

        // Nodi.dat: x, y, z of each node as floats in mm, node n as record n.
        // Aste.dat: one Bar.WriteCDSBinFormat record per bar, node links last.
        private bool Write(string output_path)
        {
            try
            {
                using (BinaryWriter bf = new BinaryWriter(File.Open(output_path + "Nodi.dat", FileMode.Create)))
                {
                    foreach (Node node in nodes_)
                    {
                        bf.Write(Convert.ToSingle(node.x));
                        bf.Write(Convert.ToSingle(node.y));
                        bf.Write(Convert.ToSingle(node.z));
                    }
                }
                using (BinaryWriter bf = new BinaryWriter(File.Open(output_path + "Aste.dat", FileMode.Create)))
                {
                    foreach (Bar bar in bars_)
                        bar.WriteCDSBinFormat(bf);
                }
                return true;
            }
            catch (IOException e)
            {
                imp_form_.AddErrorMessage("ERROR: Impossible to write output files. CdsWin output files can not be written:");
                imp_form_.AddErrorMessage(e.Message);
                return false;
            }
        }
    }
}
