using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MisaLin.Tests
{
    /// <summary>
    /// The window as Program starts it, from a copy of stubs/data as working folder: its Load reads
    /// the settings, Import runs the chosen reader against the model file named by TS_MODEL_FILE.
    /// </summary>
    public class ImportFormTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        readonly string dir_ = Path.Combine(Path.GetTempPath(), "misalin-form-" + Guid.NewGuid().ToString("N"));
        readonly string cwd_ = Environment.CurrentDirectory;

        public ImportFormTests()
        {
            string data = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(data, "stubs", "data")))
                data = Path.GetDirectoryName(data);
            data = Path.Combine(data, "stubs", "data");
            foreach (string f in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                string to = dir_ + f.Substring(data.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            Environment.CurrentDirectory = dir_;
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", Path.Combine(dir_, "joint.model"));
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd_;
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", null);
            Directory.Delete(dir_, true);
        }

        static object Get(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, Any).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Clicks Import, answering each message box with Yes. Returns the boxes as "caption: text",
        /// then the list box lines.
        /// </summary>
        static List<string> Import(TSImportForm form)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        seen.Add(f.Text + ": " + Get(f, "msgbox_text"));
                        f.DialogResult = DialogResult.Yes;
                    }
            };
            timer.Start();
            Call(form, "buttonImp_Click");
            timer.Stop();
            seen.AddRange(((ListBox)Get(form, "listBoxMessages")).Items.Cast<string>());
            return seen;
        }

        static TSImportForm Open(string choice)
        {
            var form = new TSImportForm(choice);
            form.Show();
            Application.DoEvents();
            return form;
        }

        string Nodifem(string file)
        {
            return Path.Combine(dir_, "cds", "dati", "NODIFEM", file);
        }

        [Fact] // the settings reader behind Load
        public void IniFileReadsWritesAndDeletesThroughKernel32()
        {
            var ini = new Ini.IniFile("sub\\a.ini");
            Directory.CreateDirectory("sub");
            Assert.Equal("", ini.IniReadValue("S", "k"));
            ini.IniWriteValue("S", "k", "1");
            ini.IniWriteValue("T", "k", "2");
            ini.IniWriteValue("S", "k", "3");
            ini.IniWriteValue("S", "long", new string('x', 300));
            Assert.Equal("[S]\nk=3\nlong=" + new string('x', 300) + "\n[T]\nk=2\n", File.ReadAllText("sub/a.ini"));
            Assert.Equal(254, ini.IniReadValue("S", "long").Length);
            Assert.Equal("2", ini.IniReadValue("T", "k"));
            ini.IniWriteValue("S", "k", null);
            Assert.Equal("", ini.IniReadValue("S", "k"));
            ini.IniWriteValue("S", null, null);
            Assert.Equal("[T]\nk=2\n", File.ReadAllText("sub/a.ini"));
        }

        [Theory] // T1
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

        [Fact] // T3
        public void SteelJointImportWritesTheIfcExportAndTheNodifemFiles()
        {
            List<string> seen;
            using (var form = Open("Joint"))
                seen = Import(form);

            Assert.Equal("Starting the Import Process...: Do you want to import the selected Steel Joint  of the model BasePlateJoint from TS 2019.0?", seen[0]);
            Assert.Contains("Report: Number of bolt arrays read: 2\nNumber of studs read: 2\nNumber of welds read: 1\n", seen);
            Assert.Contains(seen, s => s.Contains("WARNING: Tekla.Structures.Model.Detail steel joint element not imported"));
            Assert.Contains("OutputFile=cds/dati/NODIFEM\\Tekla.ifc", File.ReadAllLines(Nodifem("Tekla.ifc")));
            // 4 bolts, 3 weld segments and 2 studs of 400 bytes; bolt, weld and two stud archive records of 100.
            Assert.Equal(9 * 400, new FileInfo(Nodifem("NodoFEMbulloni_XX.dat")).Length);
            Assert.Equal(4 * 100, new FileInfo(Nodifem("ArchBullTiraf_XX.dat")).Length);
        }

        [Fact] // T7
        public void StopEndsTheRunningImportBeforeAnythingIsWritten()
        {
            List<string> seen;
            using (var form = Open("Joint"))
            {
                // The joint's last element gives a warning: Stop is clicked while the reader shows it.
                ((ListBox)Get(form, "listBoxMessages")).SelectedIndexChanged += (s, e) => Call(form, "buttonStopImport_Click");
                seen = Import(form);
                Assert.True(((Button)Get(form, "buttonImp")).Enabled);
                Assert.False(((Button)Get(form, "buttonStopImport")).Enabled);
            }
            Assert.DoesNotContain(seen, s => s.StartsWith("Report"));
            Assert.False(File.Exists(Nodifem("NodoFEMbulloni_XX.dat")));
        }

        [Theory] // T8: the file is rewritten with text, or removed when text is null
        [InlineData("Analysis", "ralranor/RalranorInstallazione.ini", "[CDS]", "Error: Failed to load CDSWin Archive.")]
        [InlineData("Joint", "joint.model", null, "Error: Failed to connect to Tekla Structure! Run Tekla Structure.")]
        [InlineData("Joint", "joint.model", "Model name=", "No model found: No model to read. Please, load a project with a valid analysis model or select a steel joint!")]
        [InlineData("Joint", "joint.model", "Model name=J\nConnection id=1", "ERROR: No Steel Joint selected!")]
        [InlineData("Joint", "cds/dati/NODIFEM", null, "ERROR: Impossible to find cds/dati/NODIFEM/ . CdsWin output files can not be written!")]
        public void EachErrorShowsItsMessage(string choice, string file, string text, string message)
        {
            if (text != null)
                File.WriteAllText(file, text + "\n");
            else if (Directory.Exists(file))
                Directory.Delete(file, true);
            else
                File.Delete(file);

            using (var form = Open(choice))
                Assert.Contains(Import(form), s => s.EndsWith(message));
        }
    }
}
