// Stand-in for the CAD host's API (Autodesk.Revit.UI, .UI.Selection): the command interface, the active document and its selection.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Only Succeeded exists in this stub; Revit's Result also has Failed and Cancelled.
    /// </summary>
    public enum Result
    {
        Succeeded
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application;
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument;
        public Autodesk.Revit.ApplicationServices.Application Application = new Autodesk.Revit.ApplicationServices.Application();
    }

    public class UIDocument
    {
        public Document Document;
        public Autodesk.Revit.UI.Selection.Selection Selection = new Autodesk.Revit.UI.Selection.Selection();
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>(ids);
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            ids = new List<ElementId>(elementIds);
        }
    }
}
