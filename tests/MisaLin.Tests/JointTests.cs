/*
 * Checks how TSSteelJointReader turns the elements of a selected joint into binary records. Each
 * test writes a small text model into its own temporary folder and points TS_MODEL_FILE at it. The
 * Write helper then takes the selection from ModelObjectSelector, puts each child into the
 * reader's private lists by reflection, and calls the reader's private Write with two in-memory
 * writers. It decodes the bytes back into Record and Archive objects, which the tests compare
 * against the bolt, weld, stud and profile-name rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Xunit;

namespace MisaLin.Tests
{
    /// <summary>
    /// The steel joint rules: the elements of a selected joint (from a model file) go through
    /// TSSteelJointReader's Write into the record file (400 bytes a record) and the archive file
    /// (100 bytes a record).
    /// </summary>
    public class JointTests : IDisposable
    {
        /// <summary>
        /// Lets reflection reach the reader's private instance fields and methods.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder and a
        /// fresh reader whose lists start empty.
        /// </summary>
        readonly string dir_ = Path.Combine(Path.GetTempPath(), "misalin-joint-" + Guid.NewGuid().ToString("N"));
        readonly string cwd_ = Environment.CurrentDirectory;
        readonly TSSteelJointReader reader_ = new TSSteelJointReader(null);

        public JointTests()
        {
            Directory.CreateDirectory(dir_);
            Environment.CurrentDirectory = dir_;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd_;
            // Environment variables are process-wide, so the model path is cleared before the
            // folder is deleted.
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", null);
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// Decodes one 400-byte record: 6 shorts (12 bytes), 14 floats (56), 180 zero bytes, 6
        /// floats (24), 68 skipped bytes, the Torque short (2) and 58 skipped bytes, which adds up
        /// to exactly 400.
        /// </summary>
        class Record
        {
            public short[] Header = new short[6];
            public float[] Frame = new float[14];
            public float[] P1P2 = new float[6];
            public short Torque;
        }

        /// <summary>
        /// Decodes one 100-byte archive record: 1, Shape, 4f, Diameter, Hole, one skipped float,
        /// Length, 300, 8 skipped bytes, WeldHeight and 64 trailing bytes.
        /// </summary>
        class Archive
        {
            public short Shape;
            public float Diameter, Hole, Length;
            public short WeldHeight;
        }

        /// <summary>
        /// Sorts the joint's elements into the reader's lists as Execute does, then writes them.
        /// </summary>
        void Write(string elements, out List<Record> records, out List<Archive> archive)
        {
            File.WriteAllText("j.model", "Model name=J\nConnection id=1 selected=1\n" + elements + "\n");
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", Path.Combine(dir_, "j.model"));
            var selected = new ModelObjectSelector().GetSelectedObjects();
            selected.MoveNext();
            var children = selected.Current.GetChildren();
            while (children.MoveNext())
            {
                // Any child that is not a BoltArray, Weld or PolyBeam, for example a BooleanPart,
                // goes into boolean_part_studs_.
                string list = children.Current is BoltArray ? "bolt_arrays_" : children.Current is Weld ? "welds_"
                    : children.Current is PolyBeam ? "poly_beam_studs_" : "boolean_part_studs_";
                ((IList)typeof(TSSteelJointReader).GetField(list, Any).GetValue(reader_)).Add(children.Current);
            }
            var bf = new MemoryStream();
            var bfa = new MemoryStream();
            // The explicit parameter types select the overload that takes the record writer first
            // and the archive writer second.
            typeof(TSSteelJointReader).GetMethod("Write", Any, null, new[] { typeof(BinaryWriter), typeof(BinaryWriter) }, null)
                .Invoke(reader_, new object[] { new BinaryWriter(bf), new BinaryWriter(bfa) });

            Assert.Equal(0, bf.Length % 400);
            Assert.Equal(0, bfa.Length % 100);
            records = new List<Record>();
            var r = new BinaryReader(new MemoryStream(bf.ToArray()));
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                var rec = new Record();
                for (int i = 0; i < 6; i++) rec.Header[i] = r.ReadInt16();
                for (int i = 0; i < 14; i++) rec.Frame[i] = r.ReadSingle();
                Assert.All(r.ReadBytes(180), b => Assert.Equal(0, b));
                for (int i = 0; i < 6; i++) rec.P1P2[i] = r.ReadSingle();
                r.ReadBytes(4 + 60 + 4);
                rec.Torque = r.ReadInt16();
                r.ReadBytes(2 + 56);
                records.Add(rec);
            }
            archive = new List<Archive>();
            r = new BinaryReader(new MemoryStream(bfa.ToArray()));
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                // The constants 1, 4f and 300 must appear in every archive record, whatever
                // element produced it.
                Assert.Equal(1, r.ReadInt16());
                var a = new Archive { Shape = r.ReadInt16() };
                Assert.Equal(4f, r.ReadSingle());
                a.Diameter = r.ReadSingle();
                a.Hole = r.ReadSingle();
                r.ReadSingle();
                a.Length = r.ReadSingle();
                Assert.Equal(300, r.ReadInt16());
                r.ReadBytes(2 + 4 + 2);
                a.WeldHeight = r.ReadInt16();
                r.ReadBytes(64);
                archive.Add(a);
            }
        }

        [Fact]
        public void BoltsGetOneRecordEachAlongThePlaneNormalAndShareArchiveRecordsBySize()
        {
            // Arrays 2 to 4 give 2 + 1 + 1 = 4 bolt records. Array 5 has bolt=0 and the positions
            // (1,2,3), (1,2,3), (4,5,6), so it writes no record and keeps two distinct points.
            Write("BoltArray id=2 parent=1 size=20 tolerance=2 positions=100,0,0,200,0,0 axisx=1,0,0 axisy=0,0,1\n" +
                  "BoltArray id=3 parent=1 size=20 tolerance=2 positions=300,0,0\n" +
                  "BoltArray id=4 parent=1 size=16 tolerance=1 positions=400,0,0\n" +
                  "BoltArray id=5 parent=1 bolt=0 size=16 positions=1,2,3,1,2,3,4,5,6",
                  out var records, out var archive);

            // Header[2] follows the archive record a bolt shares: the size-20 arrays get 1 and the
            // size-16 array gets 2.
            Assert.Equal(new short[] { 1, 1, 1, 2 }, records.ConvertAll(r => r.Header[2]));
            Assert.Equal(new short[] { 1, 1, 1, 0, 0, 0 }, records[0].Header);
            // The plane X-Z has normal -Y: the frame moves 30 along it, head and tail sit 30 either side.
            Assert.Equal(new float[] { 0, 1, 0, -30, -30, -30, 0, 0, 1, 100, 0, 0, 0, 0 }, records[0].Frame);
            Assert.Equal(new float[] { 100, 30, 0, 100, -30, 0 }, records[0].P1P2);
            Assert.Equal(0, records[0].Torque);
            Assert.Equal(2, archive.Count);
            // Hole is size plus tolerance: 20 + 2 = 22 and 16 + 1 = 17.
            Assert.Equal(new[] { 20f, 22f, 16f, 17f }, new[] { archive[0].Diameter, archive[0].Hole, archive[1].Diameter, archive[1].Hole });
            Assert.Equal(1, archive[0].Shape);
            // An array without bolts keeps its distinct positions as stud points.
            Assert.Equal(2, ((IList)typeof(TSSteelJointReader).GetField("stud_points_", Any).GetValue(reader_)).Count);
        }

        /// <summary>
        /// The height is the smaller nonzero value, truncated: min(6, 4.2) gives 4, and a zero
        /// throat leaves size 5. When both are 0, nothing is written.
        /// </summary>
        [Theory]
        [InlineData(6, 4.2, 4)]
        [InlineData(5, 0, 5)]
        [InlineData(3, 6, 3)]
        [InlineData(0, 0, 0)]
        public void WeldsGetOneRecordPerPolygonSegmentAtTheSmallerOfSizeAndThroat(double size, double throat, int height)
        {
            // A weld without geometry is skipped.
            Write("Weld id=3 parent=1 typeabove=WELD_TYPE_FILLET sizeabove=6\n" +
                  "Weld id=2 parent=1 typeabove=WELD_TYPE_FILLET sizeabove=" + size + " throatabove=" + throat +
                  " above=0,0,0,100,0,0,100,100,0,0,100,0 origin=0,0,10", out var records, out var archive);

            if (height == 0)
            {
                Assert.Empty(records);
                return;
            }
            // The four polygon points give three open segments, and records[1] runs from (100,0,0)
            // to (100,100,0).
            Assert.Equal(3, records.Count);
            Assert.Equal(new float[] { 100, 0, 0, 100, 100, 0 }, records[1].P1P2);
            Assert.Equal(new float[] { 0, 1, 1, 10, 10, 10 }, new[] { records[1].Frame[0], records[1].Frame[1], records[1].Frame[5], records[1].Frame[6], records[1].Frame[7], records[1].Frame[11] });
            Assert.Equal(3, records[0].Header[1]);
            Assert.Equal(1, records[2].Torque);
            Assert.Single(archive);
            Assert.Equal(height, archive[0].WeldHeight);
        }

        [Theory]
        [InlineData("RB20", 20)]
        [InlineData("BARRA_M16", 16)]
        [InlineData("ROD8", 8)]
        [InlineData("TIRAFON_M12", 12)]
        [InlineData("TONDO10", 10)]
        [InlineData("D19", 19)]
        [InlineData("HEA200", 0)]
        public void StudDiameterComesFromTheProfileName(string profile, float diameter)
        {
            // Reads the digits after a stud prefix, so BARRA_M16 gives 16, while HEA200 is not a
            // stud profile and gives 0.
            Assert.Equal(diameter, typeof(TSSteelJointReader).GetMethod("ProfileDiameter", Any).Invoke(reader_, new object[] { profile }));
        }

        /// <summary>
        /// The counts are worked examples: one vertical leg followed by a horizontal one gives a
        /// stud, two full-height legs give two, and a horizontal start or a single segment gives
        /// none.
        /// </summary>
        [Theory]
        [InlineData("0,0,0,0,0,150,20,0,150", 1)]
        [InlineData("0,0,0,0,0,100,50,0,100,50,0,0", 2)]
        [InlineData("0,0,0,0,0,100,50,0,100,50,0,50", 1)]
        [InlineData("0,0,0,100,0,0,100,0,50", 0)]
        [InlineData("0,0,0,0,0,100", 0)]
        public void PolyBeamStudsAreWrittenOnlyForVerticalContours(string contour, int count)
        {
            Write("PolyBeam id=2 parent=1 profile=D19 contour=" + contour, out var records, out var archive);

            Assert.Equal(count, records.Count);
            if (count == 0)
                return;
            Assert.Single(archive);
            Assert.Equal(new[] { 2f, 19f, 20f }, new[] { archive[0].Shape, archive[0].Diameter, archive[0].Hole });
            Assert.All(records, r => Assert.Equal(1, r.Header[2]));
            Assert.Equal(new float[] { 0, 0, 1 }, new[] { records[0].Frame[1], records[0].Frame[4], records[0].Frame[7] });
            // The second stud stands on its own leg, at the end nearest the first stud's point.
            if (count == 2)
                Assert.Equal(new float[] { 50, 0, 1, 50, 0, -1 }, records[1].P1P2);
            // The four-point contours expect the first stud's points at z -1 and 1. The
            // three-point contour instead checks the archive length of 150, its leg from z 0 to
            // 150.
            if (contour.Split(',').Length == 12)
                Assert.Equal(new float[] { 0, 0, -1, 0, 0, 1 }, records[0].P1P2);
            else
                Assert.Equal(150f, archive[0].Length);
        }

        /// <summary>
        /// father must name Beam 3 with a stud profile. father=2 points at the boolean part itself,
        /// and HEA200 gives diameter 0. Beam 4's D32 never sets the 20 diameter.
        /// </summary>
        [Theory]
        [InlineData(3, "RB20", 1)]
        [InlineData(2, "RB20", 0)]
        [InlineData(3, "HEA200", 0)]
        public void BooleanStudsNeedABeamAxisWithAStudProfile(int father, string profile, int count)
        {
            Write("BooleanPart id=2 parent=1 father=" + father + " operative=4\n" +
                  "Beam id=3 profile=" + profile + " start=0,0,0 end=0,0,150\n" +
                  "Beam id=4 profile=D32 start=0,0,140 end=0,0,160", out var records, out var archive);

            Assert.Equal(count, records.Count);
            if (count == 1)
                Assert.Equal(new[] { 20f, 20f }, new[] { archive[0].Diameter, archive[0].Hole });
        }
    }
}
