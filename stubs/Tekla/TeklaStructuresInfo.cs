// Stand-in for the CAD program's version query: the version comes from the model file's "Model ... version=..." record.
namespace Tekla.Structures
{
    public static class TeklaStructuresInfo
    {
        public static string GetCurrentProgramVersion()
        {
            var records = ModelFile.Load();
            if (records != null)
                foreach (ModelRecord r in records)
                    if (r.Kind == "Model")
                        return r.Get("version");
            return "";
        }
    }
}
