using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MisaLin.Tests
{
    /// <summary>
    /// The window as Program starts it, from a copy of stubs/data as working folder, with the model
    /// file named by TS_MODEL_FILE; the dialogs are answered from a timer as a user would.
    /// </summary>
    public abstract class ImportWindow : IDisposable
    {
        protected const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        protected readonly string dir_ = Path.Combine(Path.GetTempPath(), "misalin-" + Guid.NewGuid().ToString("N"));
        readonly string cwd_ = Environment.CurrentDirectory;

        protected ImportWindow(string model)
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
            Model(model);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = cwd_;
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", null);
            Directory.Delete(dir_, true);
        }

        protected void Model(string file)
        {
            Environment.SetEnvironmentVariable("TS_MODEL_FILE", Path.Combine(dir_, file));
        }

        protected string Data(string file)
        {
            return Path.Combine(dir_, "cds", "dati", file);
        }

        protected static object Get(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        protected static void Call(object o, string name)
        {
            o.GetType().GetMethod(name, Any).Invoke(o, new object[] { null, EventArgs.Empty });
        }

        protected static TSImportForm Open(string choice)
        {
            var form = new TSImportForm(choice);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Runs the handlers in turn (Import by default) and answers the dialogs meanwhile: message
        /// boxes with Yes, a list dialog with the name given for its caption (Cancel for null, Stop
        /// then Cancel for "STOP"), the Options dialog with the given edit. Returns the message boxes
        /// as "caption: text", then the list box lines.
        /// </summary>
        protected static List<string> Run(TSImportForm form, Dictionary<string, string> picks = null, Func<TSOptimizationOptionsForm, DialogResult> options = null, params string[] handlers)
        {
            var seen = new List<string>();
            var done = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!done.Add(f))
                        continue;
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        seen.Add(f.Text + ": " + Get(f, "msgbox_text"));
                        f.DialogResult = DialogResult.Yes;
                    }
                    else if (f is TSNotMachingSection)
                    {
                        string pick = picks[f.Text];
                        if (pick == "STOP")
                            Call(form, "buttonStopImport_Click");
                        var list = f.Controls.OfType<ListBox>().Single();
                        list.SelectedIndex = pick == null ? -1 : list.Items.IndexOf(pick);
                        seen.Add(f.Text + ": " + string.Join(",", list.Items.Cast<string>()));
                        f.DialogResult = list.SelectedIndex < 0 ? DialogResult.Cancel : DialogResult.OK;
                    }
                    else if (f is TSOptimizationOptionsForm)
                        f.DialogResult = options((TSOptimizationOptionsForm)f);
                }
            };
            timer.Start();
            foreach (string handler in handlers.Length > 0 ? handlers : new[] { "buttonImp_Click" })
                Call(form, handler);
            timer.Stop();
            seen.AddRange(((ListBox)Get(form, "listBoxMessages")).Items.Cast<string>());
            return seen;
        }
    }
}
