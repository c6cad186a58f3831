/*
 * Tests the MisaLin concrete and steel catalogues, the section key strings, inertia records and
 * the binary bar record. Each test gets a fresh copy of the data files in its own temp folder, and
 * Dispose deletes it, so tests that rewrite PROFILI.DAT, INERZIE.DAT or ASCEM.DAT cannot affect
 * each other. Catalogue ids are one-based record positions. GetId finds a section by its key, and
 * for steel it follows a picked match and rewrites the name passed by ref.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MisaLin.Tests
{
    /// <summary>
    /// The catalogues, section keys and bar records beneath the analysis import, on a copy of the
    /// stand-in data folder.
    /// </summary>
    public class ArchiveTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own Guid folder; the trailing
        /// '/' lets paths be built with +.
        /// </summary>
        readonly string dir_ = Path.Combine(Path.GetTempPath(), "misalin-cat-" + Guid.NewGuid().ToString("N")) + "/";

        public ArchiveTests()
        {
            string data = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until stubs/data is found. The first step only
            // strips BaseDirectory's trailing separator, and at the root GetDirectoryName returns
            // null, so Path.Combine throws.
            while (!Directory.Exists(Path.Combine(data, "stubs", "data")))
                data = Path.GetDirectoryName(data);
            Directory.CreateDirectory(dir_);
            // Only the top-level files of cds/dati are copied.
            foreach (string f in Directory.GetFiles(Path.Combine(data, "stubs", "data", "cds", "dati")))
                File.Copy(f, dir_ + Path.GetFileName(f));
        }

        public void Dispose()
        {
            Directory.Delete(dir_, true);
        }

        [Fact]
        public void LoadReadsBothCataloguesWithRecordPositionsAsIds()
        {
            var concrete = new ConcreteArchive();
            Assert.True(concrete.Load(dir_));
            // The circular record holds the radius 20 cm, read back as the diameter 400 mm.
            Assert.Equal(new[] { "Rett.: 300; 500; 0", "Circ.: 400; 0", "T.: 350; 300; 350; 600; 200; 400; 0" }, concrete.GetList());
            Assert.Equal(4, concrete.last_id_);

            var steel = new SteelArchive();
            Assert.True(steel.Load(dir_));
            Assert.Equal(new[] { "HEA200", "IPE300", "HEB200", "TUBO 193.7X8" }, steel.GetList());
            string name = "TUBO 193.7X8";
            // The tube is the fourth record, so its id is 4.
            Assert.Equal(4, steel.GetId(ref name));

            // A deleted section (first flag 0) is skipped and the ones after it still load.
            using (var f = File.OpenWrite(dir_ + "PROFILI.DAT"))
            {
                // Zeroing this byte deletes IPE300, the second record. The tube keeps id 4 because
                // positions do not shift.
                f.Position = 111;
                f.WriteByte(0);
            }
            steel = new SteelArchive();
            Assert.True(steel.Load(dir_));
            Assert.Equal(new[] { "HEA200", "HEB200", "TUBO 193.7X8" }, steel.GetList());
            Assert.Equal(4, steel.GetId(ref name));
        }

        [Fact]
        public void SteelLookupFollowsThePickedMatch()
        {
            var steel = new SteelArchive();
            steel.Load(dir_);
            string name = "HE200A";
            Assert.Equal(-1, steel.GetId(ref name));

            // Once HE200A is paired with HEB200, the lookup returns HEB200's id 3 and rewrites
            // name to the match.
            steel.AddMissingMacth("HE200A", "HEB200");
            Assert.Equal(3, steel.GetId(ref name));
            Assert.Equal("HEB200", name);
        }

        /// <summary>
        /// Sizes are in millimetres and every id is -1. The T with true carries 4000 as its last
        /// value, and "T1" is the same T with false.
        /// </summary>
        static ConcreteProfile Section(string kind)
        {
            switch (kind)
            {
                case "R": return new RectangularConcreteProfile("Rectangular", -1, 600, 300);
                case "C": return new CircularConcreteProfile("Circular", -1, 500);
                case "T": return new TConcreteProfile("T", -1, 800, 1200, 300, 250, true, 4000);
                default: return new TConcreteProfile("T", -1, 800, 1200, 300, 250, false);
            }
        }

        [Theory]
        [InlineData("R")]
        [InlineData("C")]
        [InlineData("T")]
        [InlineData("T1")]
        public void WrittenSectionIsFoundAgainAfterReloadingWithItsInertia(string kind)
        {
            ConcreteProfile p = Section(kind);
            var archive = new ConcreteArchive();
            archive.Load(dir_);
            string key = p.ToString();
            // Unlike the steel lookup, this unknown key yields 4, one past the three listed
            // sections, and Write stores the section there.
            Assert.Equal(4, archive.GetId(ref key));
            archive.AddInertiaData(p);
            Assert.True(archive.Write());

            var again = new ConcreteArchive();
            again.Load(dir_);
            Assert.Equal(key, again.GetList().Last());
            Assert.Equal(4, again.GetId(ref key));
            Assert.Equal(4, again.Count());

            // INERZIE.DAT record 4: ixg, iyg, ixy, area in cm and the mid-span length in cm.
            double ixg, iyg, ixy, aa;
            p.MomentOfIntertia(out ixg, out iyg, out ixy, out aa);
            byte[] inertia = File.ReadAllBytes(dir_ + "INERZIE.DAT");
            // Four records of five floats, 20 bytes each, so record 4 starts at byte 60.
            Assert.Equal(4 * 20, inertia.Length);
            Assert.Equal(new[] { (float)ixg, (float)iyg, (float)ixy, (float)aa, (float)(p.l_mgr / 10) },
                Enumerable.Range(0, 5).Select(i => BitConverter.ToSingle(inertia, 60 + i * 4)));
            Assert.Equal(5 * 96, new FileInfo(dir_ + "ASCEM.DAT").Length);
        }

        [Theory]
        [InlineData("R", "Rett.: 300; 600; 0", 540000, 135000, 1800)]
        [InlineData("C", "Circ.: 500; 0", 306796.2, 306796.2, 1963.5)]
        [InlineData("T", "T.: 450; 300; 450; 800; 250; 550; 4000", 2275413.3, 3723750, 4650)]
        [InlineData("T1", "T1.: 450; 300; 450; 250; 550; 0", 2275413.3, 3723750, 4650)]
        public void SectionKeysAndInertiaInCm(string kind, string key, double ixg, double iyg, double area)
        {
            ConcreteProfile p = Section(kind);
            Assert.Equal(key, p.ToString());
            // The reader builds the key without a profile: the static forms give the same string.
            string built = kind == "R" ? RectangularConcreteProfile.ToString(600, 300, 0)
                : kind == "C" ? CircularConcreteProfile.ToString(500, 0)
                : TConcreteProfile.ToString(800, 300, 250, 1200, p.l_mgr, kind == "T");
            Assert.Equal(key, built);

            double x, y, xy, a;
            p.MomentOfIntertia(out x, out y, out xy, out a);
            Assert.Equal(ixg, x, 1);
            Assert.Equal(iyg, y, 1);
            // The sections are symmetric, so the product of inertia is zero.
            Assert.Equal(0, xy, 6);
            Assert.Equal(area, a, 1);
        }

        [Fact]
        public void BarRecordIsFourteenInt16WithIdsRotationAndOffsets()
        {
            Profile steel = new SteelProfile("HEA200", 1);
            var bar = new Bar(1, 201, 2, 7, 2.5, ref steel, true, Bar.Material.STEEL) { node1_cds = 2, node2_cds = 7, dx_node1 = 50, dx_node2 = -50 };
            Profile link = new NodeLinkProfile();
            var node_link = new Bar(2, 301, 8, 9, 0, ref link, true, Bar.Material.OTHER) { node1_cds = 8, node2_cds = 9 };
            var stream = new MemoryStream();
            using (var bw = new BinaryWriter(stream))
            {
                bar.WriteCDSBinFormat(bw);
                node_link.WriteCDSBinFormat(bw);
            }
            byte[] b = stream.ToArray();
            // Two records of 14 Int16 values, 28 bytes each.
            Assert.Equal(56, b.Length);
            // Rotation 2.5 rounds to even.
            Assert.Equal(new short[] { 1, 2, 7, 1, 2, 50, 0, 0, -50, 0, 0, 0, 0, 1, 1, 8, 9, 10000, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 },
                Enumerable.Range(0, 28).Select(i => BitConverter.ToInt16(b, i * 2)));
            Assert.True(bar.IsColumn());
            Assert.False(node_link.IsColumn());

            double x, y, z;
            // x is 1000 − dx_node1 + dx_node2 = 1000 − 50 − 50 = 900, while y and z keep the node
            // difference.
            bar.BarVector(new Node(1, 0, 0, 0), new Node(2, 1000, 0, 3000), out x, out y, out z);
            Assert.Equal(new[] { 900.0, 0, 3000 }, new[] { x, y, z });
        }
    }
}
