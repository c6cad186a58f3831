// Stand-in for the CAD program's model database (the program itself can't be had here).
// The model comes from a plain text file named by the environment variable TS_MODEL_FILE.
// Each line is one record: a kind, then key=value pairs, e.g. "Beam id=3 profile=HEA200 start=0,0,0 end=0,0,3000".
// Values hold no spaces; points are x,y,z in mm. Blank lines and lines starting with # are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Tekla.Structures
{
    public class ModelRecord
    {
        public string Kind;
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public string Get(string key, string def = "")
        {
            return Values.TryGetValue(key, out string v) ? v : def;
        }

        public double Number(string key, double def = 0)
        {
            return Values.TryGetValue(key, out string v) ? double.Parse(v, CultureInfo.InvariantCulture) : def;
        }

        public double[] Numbers(string key)
        {
            string v = Get(key);
            return v == "" ? new double[0] : Array.ConvertAll(v.Split(','), s => double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public static class ModelFile
    {
        public const string Variable = "TS_MODEL_FILE";

        /// <summary>
        /// Reads the file on every call. Null when the variable is unset or the file is missing,
        /// as when the CAD program is not running.
        /// </summary>
        public static List<ModelRecord> Load()
        {
            string path = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            var records = new List<ModelRecord>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var record = new ModelRecord { Kind = parts[0] };
                for (int i = 1; i < parts.Length; i++)
                {
                    int eq = parts[i].IndexOf('=');
                    record.Values[parts[i].Substring(0, eq)] = parts[i].Substring(eq + 1);
                }
                records.Add(record);
            }
            return records;
        }
    }
}
