/*
 * Builds the test model with three helpers. P turns metre coordinates into a point. Add sets an
 * element's category, type and parameters and then lets the document give it an id. Loops turns
 * closed point rings into an analytical model. Levels and types are added before the elements that
 * refer to them, because an id exists only once Document.Add has run, and it is then copied into
 * TypeId and into parameters. The ids of the six structural elements become the selection, which
 * is set before the command runs.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace HostExample
{
    /// <summary>
    /// The host's part: a small model in memory, everything selected, then the plug-in's command
    /// and the host's message loop. Lengths are given in metres and stored in feet, as the host does.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Divides by the length of a foot in metres, so Ft(3) is about 9.8425 and Ft(0) stays 0.
        /// </summary>
        static double Ft(double m) { return m / 0.3048006096012193; }
        /// <summary>
        /// Converts each coordinate on its own, so P(5, 0, 3) is about (16.404, 0, 9.8425).
        /// </summary>
        static XYZ P(double x, double y, double z) { return new XYZ(Ft(x), Ft(y), Ft(z)); }

        /// <summary>
        /// Returns the same element, now holding its id, so a call can end in .Id. Type elements
        /// pass null for the type and keep the invalid TypeId.
        /// </summary>
        static T Add<T>(Document doc, T e, string category, Element type, params Parameter[] ps) where T : Element
        {
            e.Category.Name = category;
            if (type != null) e.TypeId = type.Id;
            e.Parameters.AddRange(ps);
            return doc.Add(e);
        }

        /// <summary>
        /// Each ring closes on itself: with n points, curve i runs from point i to point (i + 1) %
        /// n. A four-point ring therefore gives four curves, and the last one runs back to the
        /// first point. Rings are appended in the order given.
        /// </summary>
        static AnalyticalModel Loops(params XYZ[][] loops)
        {
            AnalyticalModel am = new AnalyticalModel();
            foreach (XYZ[] loop in loops)
                for (int i = 0; i < loop.Length; i++) am.Curves.Add(new Curve(loop[i], loop[(i + 1) % loop.Length]));
            return am;
        }

        /// <summary>
        /// Windows Forms runs the message loop that ends Main, and it expects a single-threaded
        /// apartment for dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Document doc = new Document();
            doc.ActiveView = doc.Add(new View { Name = "3D" });
            // Piano 1 is at 3 m, about 9.84 ft, and Fondazione is at 0. Elements refer to these
            // levels by id, so the levels are added first.
            Level l1 = doc.Add(new Level { Name = "Piano 1", Elevation = Ft(3) });
            Level l0 = doc.Add(new Level { Name = "Fondazione", Elevation = 0 });
            // Only the six structural elements go in. The view, levels, types, material and
            // analytical models stay unselected.
            List<ElementId> sel = new List<ElementId>();

            FamilySymbol pil = Add(doc, new FamilySymbol { Name = "Pilastro 30x60", FamilyName = "Pilastro" }, "Tipi", null,
                new Parameter("b", Ft(0.3)), new Parameter("h", Ft(0.6)));
            // Document.Add also adds the column's analytical model. Ids count up from 100, so the
            // column gets 104 and its model 105.
            sel.Add(Add(doc, new FamilyInstance { StructuralType = StructuralType.Column, Location = new LocationPoint { Point = P(0, 0, 0) },
                AnalyticalModel = new AnalyticalModel { Supports = { new AnalyticalModelSupport { SupportType = AnalyticalSupportType.PointSupport, Point = P(0, 0, 0) } } } },
                "Pilastri strutturali", pil, new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, l0.Id), new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, l1.Id)).Id);

            FamilySymbol tra = Add(doc, new FamilySymbol { Name = "Trave 30x50", FamilyName = "Trave" }, "Tipi", null,
                new Parameter("b", Ft(0.3)), new Parameter("h", Ft(0.5)), new Parameter("RALRANOR_Classe", "C25/30"));
            // A 5 m beam along x at 3 m. Its level is given only by the Livello di riferimento
            // parameter, so LevelId stays invalid, and its analytical model has no curves.
            sel.Add(Add(doc, new FamilyInstance { StructuralType = StructuralType.Beam, Location = new LocationCurve { Curve = new Curve(P(0, 0, 3), P(5, 0, 3)) },
                AnalyticalModel = new AnalyticalModel() }, "Telaio strutturale", tra,
                new Parameter("Livello di riferimento", l1.Id), new Parameter("Angolo", 0.0), new Parameter(BuiltInParameter.Y_JUSTIFICATION, 1)).Id);

            // Tipo plinto is an integer; the other parameters are lengths in feet, so Lunghezza
            // 1.5 m is about 4.92.
            FamilySymbol pli = Add(doc, new FamilySymbol { Name = "Plinto 150x150", FamilyName = "Plinto" }, "Tipi", null,
                new Parameter("Tipo plinto", 13), new Parameter("Lunghezza", Ft(1.5)), new Parameter("Larghezza", Ft(1.5)),
                new Parameter("Spessore", Ft(0.5)), new Parameter("H", Ft(0.3)), new Parameter("hs", Ft(0.8)));
            // Without an analytical model, GetAnalyticalModelId gives the invalid id for the
            // footing.
            sel.Add(Add(doc, new FamilyInstance { StructuralType = StructuralType.Footing, LevelId = l0.Id, Location = new LocationPoint { Point = P(0, 0, 0) } },
                "Fondazioni strutturali", pli).Id);

            // This type has no compound structure, so GetCompoundStructure returns null for it.
            WallType cls = Add(doc, new WallType { Name = "Setto 30", Kind = WallKind.Basic }, "Tipi", null);
            // The wall is 0.3 m thick and centred on y = 5, so its box runs from 4.85 to 5.15 in y
            // and is 3 m high. Its analytical model holds the inner 1 m square ring first, then
            // the outer 5 by 3 m ring, eight curves in all.
            sel.Add(Add(doc, new Wall { StructuralUsage = StructuralWallUsage.Bearing, Width = Ft(0.3), LevelId = l0.Id,
                Location = new LocationCurve { Curve = new Curve(P(0, 5, 0), P(5, 5, 0)) },
                AnalyticalModel = Loops(new[] { P(2, 5, 1), P(3, 5, 1), P(3, 5, 2), P(2, 5, 2) }, new[] { P(0, 5, 0), P(5, 5, 0), P(5, 5, 3), P(0, 5, 3) }),
                Geometry = { Solid.Box(P(0, 4.85, 0), P(5, 5.15, 3)) } }, "Muri", cls).Id);

            Material lat = Add(doc, new Material { Name = "Laterizio" }, "Materiali", null, new Parameter(BuiltInParameter.STRUCTURAL_MASS_DENSITY, 50.0));
            // The two layers, 0.22 m and 0.03 m, add up to the 0.25 m width of the wall below.
            // Only the structure layer names a material; the finish layer keeps the invalid id.
            WallType tam = Add(doc, new WallType { Name = "Tamponatura 25", Kind = WallKind.Basic, CompoundStructure = new CompoundStructure { Layers = {
                new CompoundStructureLayer { Width = Ft(0.22), Function = MaterialFunctionAssignment.Structure, MaterialId = lat.Id },
                new CompoundStructureLayer { Width = Ft(0.03), Function = MaterialFunctionAssignment.Finish1 } } } }, "Tipi", null);
            // Area and volume are set in advance: about 16.40 × 9.84 ≈ 161.5 square feet, and
            // times 0.82 ft of thickness about 132.4 cubic feet. This wall has no analytical
            // model.
            sel.Add(Add(doc, new Wall { StructuralUsage = StructuralWallUsage.NonBearing, Width = Ft(0.25), LevelId = l0.Id,
                Location = new LocationCurve { Curve = new Curve(P(5, 0, 0), P(5, 5, 0)) }, Geometry = { Solid.Box(P(4.875, 0, 0), P(5.125, 5, 3)) } },
                "Muri", tam, new Parameter(BuiltInParameter.HOST_AREA_COMPUTED, Ft(5) * Ft(3)), new Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED, Ft(5) * Ft(3) * Ft(0.25))).Id);

            ElementType sol = Add(doc, new ElementType { Name = "Piastra 20" }, "Tipi", null);
            // The slab box runs from 2.8 m to 3 m, and its analytical ring lies at 3 m, on the top
            // face.
            sel.Add(Add(doc, new Floor { LevelId = l1.Id, Geometry = { Solid.Box(P(0, 0, 2.8), P(5, 5, 3)) },
                AnalyticalModel = Loops(new[] { P(0, 0, 3), P(5, 0, 3), P(5, 5, 3), P(0, 5, 3) }) }, "Pavimenti", sol).Id);

            UIDocument uidoc = new UIDocument { Document = doc };
            // The selection keeps a copy of the list, so later changes to sel would not reach it.
            uidoc.Selection.SetElementIds(sel);
            ExternalCommandData data = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uidoc } };
            string message = "";
            // The returned result and any message written back are not used, and the element set
            // passed is empty.
            new CDSRevitDLL.RALRANORTollbar().Execute(data, ref message, new ElementSet());
            // Application.Run with no form keeps the message loop going until Application.Exit or
            // ExitThread is called, so Main does not return before then.
            System.Windows.Forms.Application.Run();
        }
    }
}
