// Stand-in for the CAD program's user selection: the model file's objects marked "selected=1".
namespace Tekla.Structures.Model.UI
{
    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetSelectedObjects()
        {
            var selected = new System.Collections.Generic.List<ModelObject>();
            foreach (ModelObject o in ModelObjects.Load())
                if (o.Record.Get("selected") == "1")
                    selected.Add(o);
            return new ModelObjectEnumerator(selected);
        }
    }
}
