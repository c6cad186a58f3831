// Stand-in for the CAD program's component insertion: Insert records the component; ExportIFC writes a small file at OutputFile naming its attributes.
using System.Collections.Generic;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class ComponentInput
    {
        internal List<Point> Positions = new List<Point>();

        public void AddOneInputPosition(Point p)
        {
            Positions.Add(p);
        }
    }

    public class Component : BaseComponent
    {
        public string Name = "";
        public int Number;
        private readonly ComponentInput input_;
        private readonly List<KeyValuePair<string, object>> attributes_ = new List<KeyValuePair<string, object>>();

        public Component(ComponentInput input)
        {
            input_ = input;
        }

        public void SetAttribute(string name, string value) { attributes_.Add(new KeyValuePair<string, object>(name, value)); }
        public void SetAttribute(string name, int value) { attributes_.Add(new KeyValuePair<string, object>(name, value)); }
        public void SetAttribute(string name, double value) { attributes_.Add(new KeyValuePair<string, object>(name, value)); }

        /// <summary>
        /// False when the CAD program is not running. The component runs in the CAD program, so its
        /// own failure (ExportIFC's folder missing) is not reported here.
        /// </summary>
        public bool Insert()
        {
            if (ModelFile.Load() == null)
                return false;
            if (Name == "ExportIFC")
            {
                string file = "";
                var lines = new List<string> { "ExportIFC " + Number };
                foreach (var a in attributes_)
                {
                    lines.Add(a.Key + "=" + a.Value);
                    if (a.Key == "OutputFile")
                        file = ((string)a.Value).Replace('\\', Path.DirectorySeparatorChar);
                }
                string folder = Path.GetDirectoryName(file);
                if (file != "" && (folder == "" || Directory.Exists(folder)))
                    File.WriteAllLines(file, lines);
            }
            return true;
        }
    }
}
