/*
 * Runs the command through Host the way its host would. One test checks that the toolbar form is
 * reused and that closing it only hides it; the others click the export buttons and check Form1's
 * labels and the files written to the output folder. One model holds every kind of element the
 * export recognises, and the last test covers selections with nothing recognised. The toolbar form
 * outlives each test, since Execute always finds the same instance.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;
using static CDSRevitDLL.Tests.Model;

namespace CDSRevitDLL.Tests
{
    /// <summary>
    /// End to end, through the command, the toolbar and its buttons as the host starts them.
    /// </summary>
    public class ToolbarTests
    {
        [Fact]
        public void ExecuteShowsTheSameToolbarWhichCloseOnlyHides()
        {
            RALRANORToolForm first = Host.Execute(new Model());
            // Close runs on the UI thread and Visible is read right after; the form must be
            // hidden, not disposed, for the next Execute to show it again.
            Assert.False(Host.OnUi(() => { first.Close(); return first.Visible; }));
            RALRANORToolForm second = Host.Execute(new Model());
            // Because this is the same instance, anything one test leaves on the form is still
            // there in the next.
            Assert.Same(first, second);
            Assert.True(Host.OnUi(() => second.Visible));
        }

        [Fact]
        public void StructureExportWritesTheFourFiles()
        {
            Model m = new Model();
            Level top = m.Level(3), bottom = m.Level(0);
            m.Column(bottom, top, 0);
            string[] labels = Host.Export(m);
            // The file label uses backslashes, while Host.Folder uses slashes for the same folder.
            Assert.Equal(new[] { "Numero elementi strutturali riconosciuti :1", "File  :C:\\ralranor\\OutCadToInterm.txt" }, labels);
            Assert.Equal("FINE FILE", Host.Lines("OutCadToCds.txt").Last());
            Assert.Contains("3 'Tipo elemento =  (Pilastro)", Host.Lines("OutCadToInterm.txt"));
            // RevitToCdj.txt has a single line for the column: its id, then ';'-separated values
            // ending in ';'.
            Assert.Equal(m.Sel[0].IntegerValue + ";1;2;3;1;2;0;", Host.Lines("RevitToCdj.txt").Single());
            // OutCadToExt.dat must exist even when empty, or ReadAllLines throws.
            Assert.Empty(Host.Lines("OutCadToExt.dat"));
            // The default structure button writes no .sat file; ToolExportCDJ writes one, as the
            // next test checks.
            Assert.False(File.Exists(Host.Folder + "RevitToCdj.sat"));
        }

        [Fact]
        public void NodeExportAlsoWritesTheSatFile()
        {
            Model m = new Model();
            m.Level(0);
            m.Select(new Floor { Geometry = { Solid.Box(P(0, 0, -0.2), P(4, 4, 0)) }, AnalyticalModel = Loops(new[] { P(0, 0, 0), P(4, 0, 0), P(4, 4, 0), P(0, 4, 0) }) },
                m.Type(new ElementType { Name = "S" }), "Pavimenti");
            Host.Export(m, "ToolExportCDJ");
            Assert.Contains("6 'Tipo Elemento PIASTRA", Host.Lines("OutCadToCds.txt"));
            // The .sat file for one square floor is checked only by its line count.
            Assert.Equal(13, Host.Lines("RevitToCdj.sat").Length);
        }

        [Fact]
        public void EveryElementKindWritesItsBlock()
        {
            // One element of every recognised kind. The FamilyInstances in Solai, Muri and Paratie
            // are told apart by their TipoCDS type value.
            Model m = new Model();
            Level l0 = m.Level(0), l1 = m.Level(3);
            m.Column(l0, l1, 0);
            m.Beam("b=0.3;h=0.5", P(0, 0, 3), P(5, 0, 3));
            m.Select(new FamilyInstance { StructuralType = StructuralType.Brace, Location = new LocationCurve { Curve = new Curve(P(0, 0, 0), P(5, 0, 3)) }, AnalyticalModel = new AnalyticalModel() },
                m.Type(new FamilySymbol { Name = "D" }, "Diam=0.2"), "Controventi");
            m.Select(new FamilyInstance { StructuralType = StructuralType.Footing, LevelId = l0.Id, Location = new LocationPoint { Point = P(0, 0, 0) } },
                m.Type(new FamilySymbol { Name = "F" }, "Tipo plinto=13"), "Fondazioni");
            // Peso proprio is set directly as 3.5, not through Pars, so no conversion applies and
            // "3.5' peso proprio " is expected.
            m.Select(new FamilyInstance { Location = new LocationCurve { Curve = new Curve(P(0, 0, 3), P(5, 0, 3)) } },
                m.Type(new FamilySymbol { Name = "Sol", Parameters = { new Parameter("Peso proprio", 3.5) } }, "TipoCDS=1;Descrizione=Latero"), "Solai");
            m.Select(new FamilyInstance { LevelId = l0.Id }, m.Type(new FamilySymbol { Name = "M" }, "TipoCDS=1000;Tipo Muro=2"), "Muri");
            m.Select(new FamilyInstance { LevelId = l0.Id }, m.Type(new FamilySymbol { Name = "Pa" }, "TipoCDS=2000;Tipo Paratia=1"), "Paratie");
            m.Select(new Wall { StructuralUsage = StructuralWallUsage.Shear, Width = Ft(0.3), Location = new LocationCurve { Curve = new Curve(P(0, 5, 0), P(5, 5, 0)) },
                AnalyticalModel = Loops(new[] { P(0, 5, 0), P(5, 5, 0), P(5, 5, 3), P(0, 5, 3) }) }, m.Type(new WallType { Name = "W" }), "Muri");
            // A curtain type with HOST_AREA 5 by 3 m gives "15 'Area mq", and the solid's top of 3
            // m gives the Ztop line.
            m.Select(new Wall { StructuralUsage = StructuralWallUsage.NonBearing, Location = new LocationCurve { Curve = new Curve(P(5, 0, 0), P(5, 5, 0)) },
                Geometry = { Solid.Box(P(4.9, 0, 0), P(5.1, 5, 3)) } }, m.Type(new WallType { Name = "Tw", Kind = WallKind.Curtain }), "Muri",
                new Parameter(BuiltInParameter.HOST_AREA_COMPUTED, Ft(5) * Ft(3)), new Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED, 0.0));
            m.Select(new Floor { Geometry = { Solid.Box(P(0, 0, 2.75), P(5, 5, 3)) }, AnalyticalModel = Loops(new[] { P(0, 0, 3), P(5, 0, 3), P(5, 5, 3), P(0, 5, 3) }) },
                m.Type(new ElementType { Name = "S" }), "Pavimenti");

            Assert.Equal("Numero elementi strutturali riconosciuti :10", Host.Export(m)[0]);
            string[] inter = Host.Lines("OutCadToInterm.txt");
            foreach (string block in new[] { "3 'Tipo elemento =  (Pilastro)", "7 'Tipo elemento =  (Plinto)", "8 'Tipo ele Solaio CDS", "3.5' peso proprio ",
                "Latero' descrizione ", "1000 'Tipo elemento =  (Muro)", "2 'Forma Muro", "2000 'Tipo elemento =  (Paratia)", "4 'Tipo SETTO",
                "100 'Tipo tamponatura", "15 'Area mq ", "3' Ztop  ", "6 'Tipo Elemento PIASTRA", "0.25' Spessore " })
                Assert.Contains(block, inter);
            Assert.Equal(2, inter.Count(l => l == "1 'Tipo ele"));
            // The brace's Diam type gives the round 5 'forma, as in SectionShapes.
            Assert.Contains("5 'forma", inter);
            // The floor is 0.25 m thick, from 2.75 to 3 m: OutCadToInterm writes 0.25 and
            // OutCadToCds writes 25.
            Assert.Contains("25' Spessore ", Host.Lines("OutCadToCds.txt"));
        }

        [Fact]
        public void NothingRecognisedShowsErrore()
        {
            Model m = new Model();
            m.Level(0);
            // A non-structural element and a footing with shape code 0 are both left out, so
            // nothing is recognised.
            m.Select(new FamilyInstance { StructuralType = StructuralType.NonStructural }, m.Type(new FamilySymbol { Name = "Arredo" }), "Arredi");
            m.Select(new FamilyInstance { StructuralType = StructuralType.Footing, Location = new LocationPoint { Point = P(0, 0, 0) }, LevelId = m.Doc.Elements.OfType<Level>().First().Id },
                m.Type(new FamilySymbol { Name = "F" }, "Tipo plinto=0"), "Fondazioni");
            Assert.Equal(new[] { "ERRORE", "NESSUN ELEMENTO IDENTIFICATO" }, Host.Export(m));
            // An empty model with no selection gives the same two labels.
            Assert.Equal(new[] { "ERRORE", "NESSUN ELEMENTO IDENTIFICATO" }, Host.Export(new Model()));
        }
    }
}
