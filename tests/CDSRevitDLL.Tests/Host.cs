/*
 * Lets the toolbar command run as it would under its host. The static constructor moves the
 * process into a temp working folder, creates the output folder and starts a background STA thread
 * whose message loop owns a hidden Control. OnUi sends delegates to that thread with BeginInvoke,
 * waits up to a minute and rethrows any exception that Application.ThreadException caught in the
 * meantime. Execute runs the command on that thread and returns the one open toolbar form. Export
 * clears the output folder, clicks a toolbar button and answers the Form1 dialog with a timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CDSRevitDLL;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CDSRevitDLL.Tests
{
    /// <summary>
    /// Plays the host: one command data kept across runs (the toolbar keeps the first one), a UI
    /// thread with its message loop, and the output folder C:\ralranor\ under a temp folder.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// The same instance, and so the same UIApplication, is passed to every Execute call, and
        /// each call replaces its ActiveUIDocument.
        /// </summary>
        public static readonly ExternalCommandData Data = new ExternalCommandData { Application = new UIApplication() };
        // Form1 writes to "C:\ralranor\"; under MONO_IOMAP=all that is this folder.
        public static readonly string Folder = "C:/ralranor/";
        /// <summary>
        /// The control is created on the UI thread, and its handle is what routes BeginInvoke calls
        /// into that thread's message loop.
        /// </summary>
        static Control ui;
        /// <summary>
        /// The ThreadException handler sets this, and each OnUi call clears it on entry, so an
        /// exception is reported by the OnUi call that is waiting when it is caught.
        /// </summary>
        static Exception uiError;

        static Host()
        {
            // SetCurrentDirectory needs the folder to exist, hence the CreateDirectory first;
            // every relative path then resolves under it.
            string work = Path.Combine(Path.GetTempPath(), "cdsrevit-tests");
            Directory.CreateDirectory(work);
            Directory.SetCurrentDirectory(work);
            Environment.SetEnvironmentVariable("SystemRoot", "C:\\Windows");
            // CreateDirectory does nothing when the folder already exists, so a rerun works
            // unchanged.
            Directory.CreateDirectory(Folder);
            // The thread must not touch Host's static fields before this constructor ends.
            ManualResetEvent ready = new ManualResetEvent(false);
            // The UI thread writes c, and the constructor reads it only after ready is signalled,
            // which orders the write before the read.
            Control c = null;
            Thread t = new Thread(() =>
            {
                // With the invariant culture, numbers formatted on this thread use a dot, as the
                // expected lines such as "4.8 'DelzO " assume.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // CatchException routes exceptions from UI event handlers to ThreadException
                // instead of ending the process, so OnUi can rethrow them on the test thread.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (s, e) => SetError(e.Exception);
                c = new Control();
                // Reading Handle creates the window now, on this thread; BeginInvoke on a control
                // with no handle would throw.
                IntPtr h = c.Handle;
                ready.Set();
                // The loop runs with no main form, so it serves BeginInvoke for as long as the
                // process lives; IsBackground lets the process exit regardless.
                Application.Run();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Once the constructor returns, ui always has a live handle.
            ready.WaitOne();
            ui = c;
        }

        static void SetError(Exception e)
        {
            uiError = e;
        }

        /// <summary>
        /// An exception thrown by f itself comes back through EndInvoke. One thrown in a click or
        /// timer handler during the call lands in uiError and is thrown after the result arrives.
        /// </summary>
        public static T OnUi<T>(Func<T> f)
        {
            uiError = null;
            IAsyncResult ar = ui.BeginInvoke(f);
            // If the loop is stuck, for example in a dialog nobody closes, the test fails after a
            // minute instead of hanging.
            if (!ar.AsyncWaitHandle.WaitOne(60000)) throw new TimeoutException("The UI thread did not answer");
            T r = (T)ui.EndInvoke(ar);
            if (uiError != null) throw uiError;
            return r;
        }

        /// <summary>
        /// The caller must be off the UI thread, because OnUi blocks while waiting. A fresh
        /// UIDocument makes the command see m's document with exactly m.Sel selected.
        /// </summary>
        public static RALRANORToolForm Execute(Model m)
        {
            return OnUi(() =>
            {
                UIDocument uidoc = new UIDocument { Document = m.Doc };
                uidoc.Selection.SetElementIds(m.Sel);
                Data.Application.ActiveUIDocument = uidoc;
                string message = "";
                // Single() fails unless exactly one toolbar form is open, so a rerun that opened a
                // second form would fail here.
                Assert.Equal(Result.Succeeded, new RALRANORTollbar().Execute(Data, ref message, new ElementSet()));
                return Application.OpenForms.OfType<RALRANORToolForm>().Single();
            });
        }

        /// <summary>
        /// Runs the command, clicks a toolbar button and, once Form1 shows, reads its two labels and
        /// clicks "Trasferisci Dati". Returns the labels.
        /// </summary>
        public static string[] Export(Model m, string button = "toolButtesportaCDS")
        {
            // Deleting earlier outputs first means a file this export does not write is missing,
            // not stale.
            foreach (string f in Directory.GetFiles(Folder)) File.Delete(f);
            RALRANORToolForm tool = Execute(m);
            return OnUi(() =>
            {
                string[] labels = null;
                // PerformClick returns only when its handler ends. The timer can therefore set
                // labels only if Form1 appears while that handler runs a message loop of its own,
                // such as a shown dialog.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    // A Form1 that exists but is hidden does not count.
                    Form1 f = Application.OpenForms.OfType<Form1>().FirstOrDefault(x => x.Visible);
                    if (f == null) return;
                    // Stopping first keeps a later tick from clicking again while button1's
                    // handler runs.
                    timer.Stop();
                    labels = new[] { f.Controls["label1"].Text, f.Controls["label2"].Text };
                    ((Button)f.Controls["button1"]).PerformClick();
                };
                timer.Start();
                ((ToolStrip)tool.Controls["toolCDSWin"]).Items[button].PerformClick();
                // If no Form1 became visible, labels is still null here and the caller's
                // assertions fail on it.
                timer.Dispose();
                return labels;
            });
        }

        public static string[] Lines(string file)
        {
            // Folder ends with '/', so Lines("OutCadToCds.txt") reads
            // "C:/ralranor/OutCadToCds.txt".
            return File.ReadAllLines(Folder + file);
        }
    }

    /// <summary>
    /// A model built as the host holds it: lengths given in metres are stored in feet.
    /// </summary>
    class Model
    {
        public Document Doc = new Document();
        /// <summary>
        /// Select appends every element's id here in order, and Execute selects exactly these.
        /// </summary>
        public List<ElementId> Sel = new List<ElementId>();

        public Model()
        {
            Doc.ActiveView = Doc.Add(new Autodesk.Revit.DB.View());
        }

        /// <summary>
        /// Turns metres into the stored unit. Ft(3) is about 9.84, and every length given to the
        /// model passes through here.
        /// </summary>
        public static double Ft(double m) { return m / 0.3048006096012193; }
        public static XYZ P(double x, double y, double z) { return new XYZ(Ft(x), Ft(y), Ft(z)); }

        public Level Level(double m)
        {
            // Level(6) is named "L6" and stored at Ft(6): the name keeps the metre value and the
            // elevation is converted.
            return Doc.Add(new Level { Name = "L" + m, Elevation = Ft(m) });
        }

        /// <summary>
        /// "name=value;...": an integer stays an integer, a decimal is a length in metres, anything
        /// else a string.
        /// </summary>
        public static Parameter[] Pars(string spec)
        {
            // RemoveEmptyEntries makes an empty spec or a trailing ';' give no parameters. Each
            // entry needs an '=', otherwise kv[1] throws. For example, "n=2;hs=1.0;C=C25/30" gives
            // the integer 2, the length Ft(1) and the string "C25/30".
            return spec.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s =>
            {
                string[] kv = s.Split('=');
                int i; double d;
                // Integers are tried first, so "2" stays 2 while "2.0" becomes Ft(2).
                if (int.TryParse(kv[1], out i)) return new Parameter(kv[0], i);
                // With the invariant culture, "0.3" reads with a dot whatever the thread's
                // culture.
                if (double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new Parameter(kv[0], Ft(d));
                return new Parameter(kv[0], kv[1]);
            }).ToArray();
        }

        /// <summary>
        /// Each call registers a new type, even when the spec repeats an earlier one.
        /// </summary>
        public T Type<T>(T type, string spec = "") where T : ElementType
        {
            type.Parameters.AddRange(Pars(spec));
            return Doc.Add(type);
        }

        /// <summary>
        /// Links e to its type, names its category, adds the instance parameters and records it in
        /// Sel so that Execute selects it.
        /// </summary>
        public T Select<T>(T e, Element type, string category, params Parameter[] ps) where T : Element
        {
            e.TypeId = type.Id;
            e.Category.Name = category;
            e.Parameters.AddRange(ps);
            Sel.Add(Doc.Add(e).Id);
            return e;
        }

        public FamilyInstance Beam(string typeSpec, XYZ a, XYZ b, params Parameter[] ps)
        {
            return Select(new FamilyInstance { StructuralType = StructuralType.Beam, Location = new LocationCurve { Curve = new Curve(a, b) }, AnalyticalModel = new AnalyticalModel() },
                Type(new FamilySymbol { Name = "T" }, typeSpec), "Travi", ps);
        }

        /// <summary>
        /// Every column stands at (1, 2) m on a 0.3 by 0.5 type and refers to its levels by id;
        /// topOffset is in metres.
        /// </summary>
        public FamilyInstance Column(Level bottom, Level top, double topOffset)
        {
            return Select(new FamilyInstance { StructuralType = StructuralType.Column, Location = new LocationPoint { Point = P(1, 2, 0) }, AnalyticalModel = new AnalyticalModel() },
                Type(new FamilySymbol { Name = "P" }, "b=0.3;h=0.5"), "Pilastri",
                new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, bottom.Id), new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, top.Id),
                new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, Ft(topOffset)));
        }

        /// <summary>
        /// An analytical model with one closed loop of line curves per array.
        /// </summary>
        public static AnalyticalModel Loops(params XYZ[][] loops)
        {
            AnalyticalModel am = new AnalyticalModel();
            // The modulo closes each loop: four points give four curves, and the last one runs
            // from l[3] back to l[0].
            foreach (XYZ[] l in loops)
                for (int i = 0; i < l.Length; i++) am.Curves.Add(new Curve(l[i], l[(i + 1) % l.Length]));
            return am;
        }
    }
}
