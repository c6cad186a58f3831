/*
 * Builds small models with the Model helpers, exports them through Host.Export and checks the
 * written text files line by line. The tests cover level order and element levels, beam section
 * lines, justification offsets, wall outlines and holes, infill walls, footing blocks and the
 * extended-parameter file. Expected lines carry their exact spacing, quotes and rounding, so any
 * change to the export's formatting shows up here. Tests run one at a time because they share the
 * output folder and the UI thread.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;
using static CDSRevitDLL.Tests.Model;

namespace CDSRevitDLL.Tests
{
    /// <summary>
    /// The rules the export rests on, read back from the written files.
    /// </summary>
    public class RuleTests
    {
        static void AssertBlock(string file, params string[] lines)
        {
            // Joins both sides with "\n" and searches for a substring, so the lines must appear
            // consecutively and in this order. The first and last expected lines may also match
            // just the end or start of a file line.
            Assert.Contains(string.Join("\n", lines), string.Join("\n", Host.Lines(file)));
        }

        static string[] Vertici(params XYZ[] pts)
        {
            // Divides by Ft(1) to get metres back, rounds to three decimals and writes X, Y and Z
            // of each point in turn. For example, P(6, 5, 3) gives "6 'X Vertice ", "5 'Y Vertice
            // " and "3 'Z Vertice ".
            return pts.SelectMany(p => new[] { p.X, p.Y, p.Z }.Select((v, i) => Math.Round(v / Ft(1), 3) + " '" + "XYZ"[i] + " Vertice ")).ToArray();
        }

        [Fact]
        public void LevelsAreSortedAndElementsFindTheirLevel()
        {
            Model m = new Model();
            // L6 is added before L0 and L3, yet the file must list the levels by elevation.
            m.Level(6);
            Level l0 = m.Level(0), l3 = m.Level(3);
            FamilyInstance onLevel = m.Column(l0, l3, 0);
            FamilyInstance offLevel = m.Column(l0, l3, 0.5);
            m.Beam("b=0.3;h=0.5", P(0, 0, 3.048), P(5, 0, 5.9));
            Host.Export(m);
            string[] cds = Host.Lines("OutCadToCds.txt");
            Assert.Equal(new[] { "L0' Nome", "L3' Nome", "L6' Nome" }, cds.Where(l => l.EndsWith("' Nome")));
            Assert.Equal(new[] { "0' quota", "3' quota", "6' quota" }, cds.Where(l => l.EndsWith("' quota")));
            // The line after an element's id holds its level: 1 for the column ending exactly on
            // L3, and -1 for the one whose top is 0.5 m above it.
            Assert.Equal("1", cds[Array.IndexOf(cds, onLevel.Id.IntegerValue + " 'id Element") + 1]);
            Assert.Equal("-1", cds[Array.IndexOf(cds, offLevel.Id.IntegerValue + " 'id Element") + 1]);
            // In this model, the beam's ends at 3.048 m and 5.9 m are written as offsets in
            // centimetres from L3 and L6: 4.8 above start level 1 and 10 below end level 2.
            AssertBlock("OutCadToCds.txt", "4.8 'DelzO ", "-10 'DelzF ", "1 'Quota iniziale ", "2 'Quota Finale");
        }

        /// <summary>
        /// Each row gives a type spec, a rotation in degrees, the height of both ends and the
        /// expected lines, split at '|'. Sizes come out in centimetres. b 0.3 and h 0.6 give 30 and
        /// 60, swapped at 90 degrees. b 0.7, Seat 0.2, h 0.6, h1 0.2 give seat 20, web 30, height
        /// 60, 60 less h1 40, h1 20 and Magrone 70. Diam 0.4 gives radius 20, and a missing Diam
        /// gives 0.
        /// </summary>
        [Theory]
        [InlineData("b=0.3;h=0.6", 0, 3, "1 'forma|30 'Par sez 1|60 'Par sez 2|0 'Magrone|0 'Angolo")]
        [InlineData("b=0.3;h=0.6", 90, 3, "1 'forma|60 'Par sez 1|30 'Par sez 2|0 'Magrone|0 'Angolo")]
        [InlineData("b=0.7;Seat=0.2;h=0.6;h1=0.2", 0, 0, "2 'forma|20 'Par sez 1|30 'Par sez 2|20 'Par sez 3|60 'Par sez 4|40 'Par sez 5|20 'Par sez 6|70 'Magrone")]
        [InlineData("Ala=1.0;Anima=0.3;Suola=0.5;Nervatura=0.2", 0, 3, "2 'forma|35 'Par sez 1|30 'Par sez 2|35 'Par sez 3|70 'Par sez 4|50 'Par sez 5|20 'Par sez 6|100 'Magrone")]
        [InlineData("Diam=0.4", 0, 3, "5 'forma|20 'Par sez 1|0 'Magrone")]
        [InlineData("b=0.3", 0, 3, "5 'forma|0 'Par sez 1|0 'Magrone")]
        public void SectionShapes(string type, double angle, double z, string expected)
        {
            Model m = new Model();
            m.Level(0);
            m.Level(3);
            // The angle is stored in radians, so 90 degrees becomes about 1.571.
            m.Beam(type, P(0, 0, z), P(5, 0, z), new Parameter("Angolo", angle * Math.PI / 180));
            Host.Export(m);
            AssertBlock("OutCadToCds.txt", expected.Split('|'));
        }

        /// <summary>
        /// A value of -1 means that code is not set. On a 0.6 m deep beam at 3 m, Y_JUSTIFICATION 1
        /// and 2 raise Zi by half and by the full depth, and Z_JUSTIFICATION 1 and 2 move Yi by
        /// plus and minus half the 0.3 m width. The type's Asse Allineato and Zcor act only when
        /// neither code is set.
        /// </summary>
        [Theory]
        [InlineData(1, -1, "", "3.3' Zi ", "0' Yi ")]
        [InlineData(2, -1, "", "3.6' Zi ", "0' Yi ")]
        [InlineData(-1, 1, "", "3' Zi ", "0.15' Yi ")]
        [InlineData(-1, 2, "", "3' Zi ", "-0.15' Yi ")]
        [InlineData(-1, -1, "Asse Allineato=2;Zcor=1", "3.6' Zi ", "0.15' Yi ")]
        [InlineData(0, 0, "Asse Allineato=2;Zcor=1", "3' Zi ", "0' Yi ")]
        public void BeamJustification(int vert, int oriz, string type, string zi, string yi)
        {
            Model m = new Model();
            m.Level(3);
            // Beams always carry the offset lengths beside the justification codes.
            FamilyInstance beam = m.Beam("b=0.3;h=0.6;" + type, P(0, 0, 3), P(5, 0, 3),
                new Parameter(BuiltInParameter.Y_OFFSET_VALUE, 0.0), new Parameter(BuiltInParameter.Z_OFFSET_VALUE, 0.0));
            // Codes are added only when non-negative, so the last two rows test a beam with none
            // and one with both set to 0.
            if (vert >= 0) beam.Parameters.Add(new Parameter(BuiltInParameter.Y_JUSTIFICATION, vert));
            if (oriz >= 0) beam.Parameters.Add(new Parameter(BuiltInParameter.Z_JUSTIFICATION, oriz));
            Host.Export(m);
            // Assert.Contains on an array needs an exact whole line, trailing space included.
            string[] inter = Host.Lines("OutCadToInterm.txt");
            Assert.Contains(zi, inter);
            Assert.Contains(yi, inter);
        }

        [Fact]
        public void WallOutlineIsTheHighestLoopAndTheOthersAreHoles()
        {
            // The wall lies in the plane y = 5 m: a 6 by 3 m outline, a 1 by 1 m hole h1 and a 1
            // by 2 m hole h2.
            XYZ[] outer = { P(0, 5, 0), P(6, 5, 0), P(6, 5, 3), P(0, 5, 3) };
            XYZ[] h1 = { P(1, 5, 1), P(2, 5, 1), P(2, 5, 2), P(1, 5, 2) };
            XYZ[] h2 = { P(4, 5, 0.5), P(5, 5, 0.5), P(5, 5, 2.5), P(4, 5, 2.5) };
            Model m = new Model();
            m.Level(0);
            m.Select(new Wall { StructuralUsage = StructuralWallUsage.Combined, Width = Ft(0.25), AnalyticalModel = Loops(outer, h1, h2) },
                m.Type(new WallType { Name = "W" }), "Muri");
            Host.Export(m);
            // Thickness and vertices are written in metres here. The holes come out as h2 then h1,
            // not in the order Loops was given them.
            AssertBlock("OutCadToInterm.txt", new[] { "4 'Tipo SETTO", "0.25 'Spessore ", "4 'NVERTICI PERIMETRO ESTERNO" }.Concat(Vertici(outer))
                .Concat(new[] { "2 'Numero Fori Setto", "4 'NVERTICI FORO 1" }).Concat(Vertici(h2)).Concat(new[] { "4 'NVERTICI FORO 2" }).Concat(Vertici(h1)).ToArray());
        }

        [Fact]
        public void ElementsWithTheAnalyticalModelOffAreExportedWithoutIt()
        {
            Model m = new Model();
            Level l0 = m.Level(0), l1 = m.Level(3);
            m.Column(l0, l1, 0).AnalyticalModel = null;
            m.Beam("b=0.3;h=0.5", P(0, 0, 3), P(5, 0, 3)).AnalyticalModel = null;
            m.Select(new Wall { StructuralUsage = StructuralWallUsage.Bearing, Width = Ft(0.3) }, m.Type(new WallType { Name = "W" }), "Muri");
            // All three elements count as recognised. The column and beam write -1 as their
            // analytical model id, and the wall without one writes no SETTO block.
            Assert.Equal("Numero elementi strutturali riconosciuti :3", Host.Export(m)[0]);
            string[] inter = Host.Lines("OutCadToInterm.txt");
            Assert.Equal(2, inter.Count(l => l == "-1' Id Modello analitico"));
            Assert.DoesNotContain("4 'Tipo SETTO", inter);
        }

        [Fact]
        public void InfillWallAddsUpItsLayers()
        {
            Model m = new Model();
            m.Level(0);
            Material cls = m.Doc.Add(new Material { Parameters = { new Parameter(BuiltInParameter.STRUCTURAL_MASS_DENSITY, 1000.0) } });
            Material gesso = m.Doc.Add(new Material { Parameters = { new Parameter(BuiltInParameter.STRUCTURAL_MASS_DENSITY, 2000.0) } });
            // The layers of 0.2, 0.05 and 0.03 m add up to the expected 0.28 'spestotale; the
            // third layer has no material.
            WallType type = m.Type(new WallType { Name = "Tw", Kind = WallKind.Basic, CompoundStructure = new CompoundStructure { Layers = {
                new CompoundStructureLayer { Width = Ft(0.2), Function = MaterialFunctionAssignment.Structure, MaterialId = cls.Id },
                new CompoundStructureLayer { Width = Ft(0.05), Function = MaterialFunctionAssignment.Finish1, MaterialId = gesso.Id },
                new CompoundStructureLayer { Width = Ft(0.03), Function = MaterialFunctionAssignment.Finish1 } } } });
            // The solid spans -0.5 to 2.7 m, giving Z bottom and Ztop. Area and volume are passed
            // in square and cubic feet: 4 by 3.2 m is 12.8 mq, and 12.8 × 0.28 is 3.584 mc.
            m.Select(new Wall { StructuralUsage = StructuralWallUsage.NonBearing, Location = new LocationCurve { Curve = new Curve(P(0, 0, 0), P(4, 0, 0)) },
                Geometry = { Solid.Box(P(0, -0.14, -0.5), P(4, 0.14, 2.7)) } }, type, "Muri",
                new Parameter(BuiltInParameter.HOST_AREA_COMPUTED, Ft(4) * Ft(3.2)), new Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED, Ft(4) * Ft(3.2) * Ft(0.28)));
            Host.Export(m);
            AssertBlock("OutCadToInterm.txt", "100 'Tipo tamponatura", "0.28 'spestotale ", "215.3 'Peso proprio kg/mq ", "107.6 'Peso permanente kg/mq ",
                "12.8 'Area mq ", "3.584 'Volume mc", "0' Xi ", "0' Yi ", "4' Xf ", "0' Yf ", "-0.5' Z bottom", "2.7' Ztop  ");
        }

        /// <summary>
        /// Each row gives a shape code, extra type parameters and the shape's own lines, which sit
        /// between the Forma Plinto line and the common block; shape 14 has none. In shape 13, H is
        /// written as Spessore plus H: 0.5 + 0.3 = 0.8.
        /// </summary>
        [Theory]
        [InlineData(1, "Diametro palo=0.6;Lunghezza palo=12.0;Spessore=0.8;d zattera=0.1", "0.6' DiametroPalo |12' LunghezzaPalo |0.8' Alt.zatt. |0.1' dzattera  ")]
        [InlineData(2, "Diametro palo=0.6;interasse=1.8", "0.6' DiametroPalo |0' LunghezzaPalo |1.8' Interasse |0' Alt.zatt. |0' dzattera  ")]
        [InlineData(10, "interasse=1.8;Spessore=0.8", "0' DiametroPalo |0' LunghezzaPalo |1.8' Interasse |0.8' Alt.zatt. |0' dzattera  ")]
        [InlineData(5, "interasseX=1.8;interasseY=1.2", "0' DiametroPalo |0' LunghezzaPalo |1.8' InterasseX |1.2' InterasseY |0' Alt.zatt. |0' dzattera  ")]
        [InlineData(13, "Lunghezza=2.0;Larghezza=1.5;Spessore=0.5;H=0.3;a=0.4;b=0.3", "2' A |1.5' B |0.4' a |0.3' b |0.5' h |0.8' H |0' magrone ")]
        [InlineData(14, "", "")]
        public void FootingShapes(int shape, string type, string block)
        {
            Model m = new Model();
            Level l = m.Level(-1);
            // The rotation of pi/2 comes out as 90, the location as X 1, Y 2, Z Top -1, and the
            // instance parameter ex as Ecc X 0.1.
            m.Select(new FamilyInstance { StructuralType = StructuralType.Footing, LevelId = l.Id, Location = new LocationPoint { Point = P(1, 2, -1), Rotation = Math.PI / 2 } },
                m.Type(new FamilySymbol { Name = "F" }, "Tipo plinto=" + shape + ";hs=1.0;Hfondo=0.2;S1=0.8;s2=0.3;l1=0.5;b1=0.6;criterio geotecnico=2;" + type),
                "Fondazioni", Pars("ex=0.1"));
            Host.Export(m);
            // An empty block drops its '|' so that no empty line is expected.
            AssertBlock("OutCadToInterm.txt", (shape + " 'Forma Plinto|" + block + (block == "" ? "" : "|") + "0.8 'AltInt |1 'AltEst |0.5 'Scostd1 |0.3 'Spess |0 'Scostd2 |"
                + "0.5 'AltA1 |0.6 'BaseB1 |0.1' Ecc X |0' Ecc Y |90  'Rotazione = |2 'Criterio geotecnico|1' X |2' Y |-1' Z Top").Split('|'));
        }

        [Fact]
        public void ExtendedParametersGoToTheExtFile()
        {
            Model m = new Model();
            m.Level(0);
            // Names that start with RALRANOR_ in any case are written uppercased with their value;
            // the bare "RALRANOR_" and "Altro" are left out.
            FamilyInstance beam = m.Beam("RALRANOR_Classe=C25/30;RALRANOR_=1;Altro=2", P(0, 0, 0), P(4, 0, 0), new Parameter("ralranor_Fc", 2.5), new Parameter("RALRANOR_N", 3));
            // A column with no such parameter writes no section.
            m.Column(m.Level(3), m.Level(3), 0);
            Floor floor = m.Select(new Floor { Geometry = { Solid.Box(P(0, 0, -0.2), P(4, 4, 0)) }, AnalyticalModel = Loops(new[] { P(0, 0, 0), P(4, 0, 0), P(4, 4, 0) }) },
                m.Type(new ElementType { Name = "S" }), "Pavimenti", Pars("RALRANOR_Tipo=X"));
            Host.Export(m);
            // Sections follow selection order, keyed by element id, with type parameters before
            // instance ones.
            Assert.Equal(new[] { "[ID_ELEM" + beam.Id.IntegerValue + "]", "RALRANOR_CLASSE=C25/30", "RALRANOR_FC=2.5", "RALRANOR_N=3",
                "[ID_ELEM" + floor.Id.IntegerValue + "]", "RALRANOR_TIPO=X" }, Host.Lines("OutCadToExt.dat"));
        }
    }
}
