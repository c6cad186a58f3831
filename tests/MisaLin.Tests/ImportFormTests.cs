/*
 * Drives the import window end to end through the base class, which is built on the model file
 * "joint.model". Each test opens the form with a choice argument, reads private fields and
 * controls by name with Get, and collects the shown messages with Run. The tests check which
 * reader the argument selects, the files a steel joint import writes, that Stop ends a running
 * import, and that each broken input gives its own error message.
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
    /// The window's Load reads the settings; Import runs the chosen reader against the model file.
    /// </summary>
    public class ImportFormTests : ImportWindow
    {
        /// <summary>
        /// EachErrorShowsItsMessage rewrites or deletes this same relative "joint.model" to break
        /// the model the window reads.
        /// </summary>
        public ImportFormTests() : base("joint.model") { }

        /// <summary>
        /// Resolves an output file inside the NODIFEM folder through Data, so Nodifem("Tekla.ifc")
        /// becomes Data(Path.Combine("NODIFEM", "Tekla.ifc")).
        /// </summary>
        string Nodifem(string file)
        {
            return Data(Path.Combine("NODIFEM", file));
        }

        /// <summary>
        /// A named choice fixes the reader and disables the other radio button, while an empty
        /// choice defaults to the analysis reader and leaves both buttons enabled.
        /// </summary>
        [Theory]
        [InlineData("Joint", typeof(TSSteelJointReader), false, true)]
        [InlineData("Analysis", typeof(TSAnalysisModelReader), true, false)]
        [InlineData("", typeof(TSAnalysisModelReader), true, true)]
        public void ArgumentFixesTheChoiceAndLoadReadsTheSettings(string choice, Type reader, bool am_enabled, bool sj_enabled)
        {
            using (var form = Open(choice))
            {
                Assert.IsType(reader, Get(form, "reader_"));
                Assert.Equal(am_enabled, ((RadioButton)Get(form, "radioButtonAM")).Enabled);
                Assert.Equal(sj_enabled, ((RadioButton)Get(form, "radioButtonSJ")).Enabled);
                Assert.Equal("cds/", Get(form, "cdswin_path_"));
            }
        }

        [Fact]
        public void SteelJointImportWritesTheIfcExportAndTheNodifemFiles()
        {
            List<string> seen;
            using (var form = Open("Joint"))
                seen = Run(form);

            // The confirmation prompt is compared character for character, so any change in its
            // wording fails this assertion.
            Assert.Equal("Starting the Import Process...: Do you want to import the selected Steel Joint  of the model BasePlateJoint from TS 2019.0?", seen[0]);
            Assert.Contains("Report: Number of bolt arrays read: 2\nNumber of studs read: 2\nNumber of welds read: 1\n", seen);
            Assert.Contains(seen, s => s.Contains("WARNING: Tekla.Structures.Model.Detail steel joint element not imported"));
            Assert.Contains("OutputFile=cds/dati/NODIFEM\\Tekla.ifc", File.ReadAllLines(Nodifem("Tekla.ifc")));
            // 4 bolts, 3 weld segments and 2 studs of 400 bytes; bolt, weld and two stud archive records of 100.
            Assert.Equal(9 * 400, new FileInfo(Nodifem("NodoFEMbulloni_XX.dat")).Length);
            Assert.Equal(4 * 100, new FileInfo(Nodifem("ArchBullTiraf_XX.dat")).Length);
        }

        [Fact]
        public void StopEndsTheRunningImportBeforeAnythingIsWritten()
        {
            List<string> seen;
            bool? choice = null;
            using (var form = Open("Joint"))
            {
                // The joint's last element gives a warning: Stop is clicked while the reader shows it.
                ((ListBox)Get(form, "listBoxMessages")).SelectedIndexChanged += (s, e) =>
                {
                    // The ?? keeps only the group box state seen at the first selection change,
                    // while the import is still running, so later changes cannot overwrite it.
                    choice = choice ?? ((GroupBox)Get(form, "groupBoxObjImp")).Enabled;
                    Call(form, "buttonStopImport_Click");
                };
                seen = Run(form);
                Assert.False(choice);
                // Once stopped, the object group and the Import button are enabled again and Stop
                // is disabled.
                Assert.True(((GroupBox)Get(form, "groupBoxObjImp")).Enabled);
                Assert.True(((Button)Get(form, "buttonImp")).Enabled);
                Assert.False(((Button)Get(form, "buttonStopImport")).Enabled);
            }
            Assert.DoesNotContain(seen, s => s.StartsWith("Report"));
            Assert.False(File.Exists(Nodifem("NodoFEMbulloni_XX.dat")));
        }

        [Theory] // the file is rewritten with text, or removed when text is null
        [InlineData("Analysis", "ralranor/RalranorInstallazione.ini", "[CDS]", "Error: Failed to load CDSWin Archive.")]
        [InlineData("Analysis", "cds/dati/PROFILI.DAT", null, "Error: Failed to load CDSWin Archive.")]
        [InlineData("Joint", "joint.model", null, "Error: Failed to connect to Tekla Structure! Run Tekla Structure.")]
        [InlineData("Joint", "joint.model", "Model name=", "No model found: No model to read. Please, load a project with a valid analysis model or select a steel joint!")]
        [InlineData("Joint", "joint.model", "Model name=J\nConnection id=1", "ERROR: No Steel Joint selected!")]
        [InlineData("Joint", "cds/dati/NODIFEM", null, "ERROR: Impossible to find cds/dati/NODIFEM/ . CdsWin output files can not be written!")]
        public void EachErrorShowsItsMessage(string choice, string file, string text, string message)
        {
            // Text is written with a trailing newline. For example, "Connection id=1" carries no
            // selected=1 flag, unlike the model JointTests writes, so no joint is selected. A
            // directory such as cds/dati/NODIFEM is removed recursively, and any other path is
            // deleted as a file.
            if (text != null)
                File.WriteAllText(file, text + "\n");
            else if (Directory.Exists(file))
                Directory.Delete(file, true);
            else
                File.Delete(file);

            using (var form = Open(choice))
                Assert.Contains(Run(form), s => s.EndsWith(message));
        }
    }
}
