/*
 * Drives the form's analysis import end to end through ImportWindow, which copies the data folder,
 * points TS_MODEL_FILE at a model file and answers the dialogs from a timer. Each test chooses
 * answers by dialog caption and runs one or more form handlers. It then checks the returned
 * message lines and the binary files written under cds/dati. xUnit builds a new instance for every
 * test, so each test starts from its own fresh copy of the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MisaLin.Tests
{
    /// <summary>
    /// The analysis import as the window runs it.
    /// </summary>
    public class AnalysisTests : ImportWindow
    {
        /// <summary>
        /// Sets the model every test uses unless it calls Model first.
        /// </summary>
        public AnalysisTests() : base("analysis.model") { }

        /// <summary>
        /// Opens the form with the choice "Analysis" and disposes it once the handlers return. With
        /// no handlers given, the base runs only buttonImp_Click.
        /// </summary>
        static List<string> Run(Dictionary<string, string> picks, Func<TSOptimizationOptionsForm, DialogResult> options = null, params string[] handlers)
        {
            using (var form = Open("Analysis"))
                return Run(form, picks, options, handlers);
        }

        /// <summary>
        /// The answer to the Missing Section list dialog used by most tests.
        /// </summary>
        static readonly Dictionary<string, string> PickHEA200 = new Dictionary<string, string> { { "Missing Section", "HEA200" } };

        /// <summary>
        /// Aste.dat as records of 14 Int16 values.
        /// </summary>
        short[][] Bars()
        {
            byte[] b = File.ReadAllBytes(Data("Aste.dat"));
            // b.Length / 28 drops any trailing partial record. Value i of record r is read at
            // offset r * 28 + i * 2, in the machine's byte order.
            return Enumerable.Range(0, b.Length / 28).Select(r => Enumerable.Range(0, 14).Select(i => BitConverter.ToInt16(b, r * 28 + i * 2)).ToArray()).ToArray();
        }

        [Fact]
        public void ImportWritesNodesBarsAndTheCatalogueAndASecondImportAddsNothing()
        {
            // Both imports run in the same window, as the completion message invites.
            List<string> seen = Run(PickHEA200, null, "buttonImp_Click", "buttonImp_Click");

            // Message boxes come before list box lines in seen, so seen[0] is the first
            // confirmation box.
            Assert.Equal("Starting the Import Process...: Do you want to import the analysis model of the model Frame from TS 2019.0?", seen[0]);
            Assert.Contains("Report: Analysis model read: Frame-Analysis\nNumber of nodes written: 10\nNumber of bars written: 10 (node links: 1)\n" +
                "Members not imported: 0\nConcrete sections added to the catalogue: 3\nOutput files: cds/dati/Nodi.dat, cds/dati/Aste.dat\n", seen);
            // Nodes as x, y, z floats: the end at z = 3000.4 is merged into node 2 within 1 mm.
            byte[] nodes = File.ReadAllBytes(Data("Nodi.dat"));
            // Ten nodes, each three 4-byte floats, so 12 bytes per node.
            Assert.Equal(10 * 12, nodes.Length);
            // Offsets 12, 16 and 20 are x, y and z of the second node.
            Assert.Equal(new[] { 0f, 0f, 3000f }, new[] { 12, 16, 20 }.Select(i => BitConverter.ToSingle(nodes, i)));
            // Concrete ids 1..6 (4..6 appended), steel ids from PROFILI.DAT, the rigid link last.
            Assert.Equal(new[] { 1, 2, 4, 5, 6, 1, 1, 2, 2, 10000 }, Bars().Select(r => (int)r[3]));
            // Bars() rereads the file on each call, and index 5 is the sixth record.
            Assert.Equal(new short[] { 1, 2, 7, 1, 90, 0, 0, 0, 0, 0, 0, 0, 0, 1 }, Bars()[5]);
            Assert.Equal(new short[] { 1, 8, 9, 10000, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 }, Bars()[9]);
            // The second import finds the appended sections again, the circular one included.
            Assert.Contains(seen, s => s.Contains("Concrete sections added to the catalogue: 0\n"));
            // These lengths are read after both imports, so anything the second import appended
            // would show up as a longer file.
            Assert.Equal(7 * 96, new FileInfo(Data("ASCEM.DAT")).Length);
            Assert.Equal(6 * 20, new FileInfo(Data("INERZIE.DAT")).Length);
        }

        [Theory]
        [InlineData("HEB200", 10, 3)]
        [InlineData(null, 9, 2)]
        public void MissingSectionDialogNamesTheSectionUsed(string pick, int bars, int seventh)
        {
            // A null pick makes the helper answer the dialog with Cancel.
            List<string> seen = Run(new Dictionary<string, string> { { "Missing Section", pick } });

            Assert.Contains("Missing Section: HEA200,IPE300,HEB200,TUBO 193.7X8", seen);
            // Member 202 (HE200A) is the seventh bar with the picked section; Cancel leaves it out.
            Assert.Equal(bars, Bars().Length);
            // Field 3 of the seventh record is its section id.
            Assert.Equal(seventh, Bars()[6][3]);
            Assert.Equal(pick == null, seen.Any(s => s.EndsWith("WARNING: Member 202 (HE200A, S275) not imported: no CDS Win section")));
        }

        [Theory]
        [InlineData("Wind", "Number of bars written: 2")]
        [InlineData(null, "ERROR: No analysis model selected!")]
        public void AnalysisModelChoiceReadsThePickedModel(string pick, string message)
        {
            // Switches TS_MODEL_FILE before the form opens; ModelFile.Load rereads the file on
            // every call.
            Model("two-models.model");
            List<string> seen = Run(new Dictionary<string, string> { { "Analytic Models", pick } });

            Assert.Contains("Analytic Models: Gravity,Wind", seen);
            Assert.Contains(seen, s => s.Contains(message));
            // After Cancel no import writes Aste.dat, so the fresh copy must not hold one.
            Assert.Equal(pick != null, File.Exists(Data("Aste.dat")));
        }

        [Theory]
        [InlineData(DialogResult.OK, "Number of nodes written: 11")]
        [InlineData(DialogResult.Cancel, "Number of nodes written: 10")]
        public void OptionsOkKeepsTheNodeToleranceAndCancelDropsIt(DialogResult answer, string nodes)
        {
            // A tolerance of 0 keeps the column end at z = 3000.4 apart from the node at z = 3000.
            List<string> seen = Run(PickHEA200, opt =>
            {
                // The options group's first control holds exactly one NumericUpDown; Single throws
                // if there are none or several.
                opt.GetOptGroupBox().Controls[0].Controls.OfType<NumericUpDown>().Single().Text = "0";
                return answer;
            }, "buttonOptions_Click", "buttonImp_Click");

            Assert.Contains(seen, s => s.Contains(nodes));
        }

        [Fact]
        public void StopDuringTheImportWritesNothing()
        {
            // The size before the run, so the test can show that STOP leaves the catalogue
            // unchanged.
            long ascem = new FileInfo(Data("ASCEM.DAT")).Length;
            // With "STOP", the helper calls buttonStopImport_Click first and then cancels the
            // dialog.
            List<string> seen = Run(new Dictionary<string, string> { { "Missing Section", "STOP" } });

            Assert.DoesNotContain(seen, s => s.StartsWith("Report"));
            Assert.False(File.Exists(Data("Nodi.dat")) || File.Exists(Data("Aste.dat")));
            Assert.Equal(ascem, new FileInfo(Data("ASCEM.DAT")).Length);
        }
    }
}
