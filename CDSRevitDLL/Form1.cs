/*
 * Exports the structural elements selected in the active Revit document to text files for an
 * external structural analysis program, doing all of the work in the form's Load handler. LeggiCDS
 * reads every level into Listalivelli, sorts the levels by elevation and writes them as a header.
 * It then walks the selection and passes each element to readers chosen by its Revit class, its
 * structural type or the TipoCDS type parameter. The readers share the level table, which the
 * beam, column and floor readers use to turn elevations into level indices. They also share four
 * writers opened when the form is constructed: Tw, FormatoInt, FormatoExt and RevitToCDJFile.
 * Lengths go from Revit's internal feet to metres rounded to 3 decimals, and section sizes to
 * centimetres; the button can export a SAT file and then closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using System.IO;
using Autodesk.Revit.DB;
using System.Collections;



namespace CDSRevitDLL
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region Costanti private
        /// <summary>
        /// The output folder is "\ralranor\" on the Windows drive. For example, SystemRoot "C:\Windows"
        /// gives "C:\ralranor\". The folder must exist, because the writers below are opened when the
        /// form is constructed.
        /// </summary>
        static string percorsofile = System.Environment.GetEnvironmentVariable("SystemRoot").Substring(0,1) + ":\\ralranor\\"; 
        /// <summary>
        /// This initializer is replaced in the constructor by application-created options set to
        /// Fine detail. Those options are what get_Geometry uses in LeggiTamponatura and
        /// LeggiImpalcato.
        /// </summary>
        private Options MyOpt = new Autodesk.Revit.DB.Options();
        /// <summary>
        /// Revit returns lengths in feet, and multiplying by this factor gives metres. Most readers
        /// also round to 3 decimals, so 10 ft becomes 3.048 m. A further factor of 100 gives the
        /// centimetre values written for section sizes and thicknesses.
        /// </summary>
        private const double Feet_met  = 0.3048006096012193;
        private const double Inch_met  = 0.0254000508001016;
        /// <summary>
        /// Converts the computed wall area in LeggiTamponatura from square feet to square metres.
        /// </summary>
        private const double Feet_met2_met2 = 0.0929034116132749;
        /// <summary>
        /// Converts the computed wall volume in LeggiTamponatura from cubic feet to cubic metres.
        /// </summary>
        private const double Feet_met3_met3 = 0.0283170164937592;
        private const double IMperial_MetricYoungmodulus = 304800d;
        /// <summary>
        /// In LeggiTamponatura this factor is applied, together with Feet_met, to the sums of layer
        /// width times mass density before they are rounded to 1 decimal.
        /// </summary>
        private const double PesoImperialToKg = 1.0764;
        /// <summary>
        /// This tolerance is compared against metre values in Get_Elevation, so a level matches
        /// when it lies within 1 mm. Orientamento_Trave also uses it as the minimum horizontal
        /// length of a member's axis.
        /// </summary>
        private const double precisioneMetri = 0.001;
        /// <summary>
        /// This tolerance is used wherever raw Revit coordinates, which are in feet, are compared:
        /// closing loops, chaining segments and picking top-face edges.
        /// </summary>
        private const double precisioneFeet = 0.0032808333333333322; // 0.001 metri
        #endregion

        public string discowin;
        private Autodesk.Revit.ApplicationServices.Application MyRevitApp;
        private UIDocument MyDoc;
        /// <summary>
        /// Each StreamWriter here is created with only a path, so it overwrites any existing file
        /// of that name. Tw receives the level header and element blocks that refer to levels by
        /// index.
        /// </summary>
        private TextWriter Tw = new StreamWriter(percorsofile + "OutCadToCds.txt");
        /// <summary>
        /// FormatoInt receives the same level header as Tw, then element blocks with absolute
        /// coordinates in metres and section sizes in metres rather than centimetres.
        /// </summary>
        private TextWriter FormatoInt = new StreamWriter(percorsofile + "OutCadToInterm.txt");
        /// <summary>
        /// FormatoExt receives only "[ID_ELEM&lt;id&gt;]" sections with NAME=value lines for
        /// parameters whose names start with RALRANOR_.
        /// </summary>
        private TextWriter FormatoExt = new StreamWriter(percorsofile + "OutCadToExt.dat");
        /// <summary>
        /// RevitToCDJFile receives one semicolon-separated line per beam or column: element id,
        /// then the two end points in metres, each line ending with a semicolon.
        /// </summary>
        private TextWriter RevitToCDJFile = new StreamWriter(percorsofile + "RevitToCdj.txt");
        /// <summary>
        /// Holds up to 50 levels. After RiordinaLivelli, entries 0 to LevelCounter-1 are in
        /// ascending elevation, so index 0 is the lowest level and every level index written by the
        /// readers refers to this order.
        /// </summary>
        private TMianLivelli[] Listalivelli = new TMianLivelli[50];

        /// <summary>
        /// Number of valid entries in Listalivelli. It starts at 0 and is increased only by
        /// LeggiLivelli; every level search loops up to it.
        /// </summary>
        private int LevelCounter;

        public Form1(Autodesk.Revit.UI.ExternalCommandData aCommand)
        {
            // The designer-created controls must exist before LeggiElementiCDS sets the label
            // texts during Load.
            InitializeComponent();
            MyDoc = aCommand.Application.ActiveUIDocument;
            // These options come from the application's creation object. They are used whenever
            // element geometry is read with get_Geometry.
            MyOpt = aCommand.Application.Application.Create.NewGeometryOptions();
            MyOpt.DetailLevel = ViewDetailLevel.Fine;
            MyRevitApp = aCommand.Application.Application;
        }

        /// <summary>
        /// Off by default. When a caller sets it before the user clicks the button, button1_Click
        /// writes the SAT file before closing.
        /// </summary>
        public bool SATFileExport = false;
        private void SalvaSelezioneSATfile()
        {
            // Default SAT options are used. Only the active view's id is passed, so the export
            // covers that view rather than the current selection.
            Autodesk.Revit.DB.SATExportOptions exportoptions =  new SATExportOptions();
            Autodesk.Revit.DB.View view = MyDoc.Document.ActiveView;
            List<ElementId> MyLista = new List<ElementId>() {view.Id};
            // Writes RevitToCdj.sat into the same output folder as the text files.
            MyDoc.Document.Export(percorsofile, "RevitToCdj.sat",MyLista,exportoptions);
            return;
        }
        /// <summary>
        /// The whole export runs when the window loads, before any click. After this handler every
        /// writer is closed, even when reading fails, so nothing can write to them later.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs the whole export. Any exception thrown while reading elements propagates
                // from here after the finally block has closed the writers.
                LeggiCDS();
            }
            finally
            {
                // LeggiCDS has already closed Tw and FormatoInt when it completes normally.
                // Calling Close again on a closed StreamWriter has no further effect.
                Tw.Close();
                FormatoInt.Close();
                FormatoExt.Close();
                RevitToCDJFile.Close();
            }

        }
        /// <summary>
        /// Returns the index of the first level whose elevation lies within 1 mm of aElevation,
        /// which must be in metres. It returns -1 when no level matches and 0 when the table is
        /// empty. With levels 0.0, 3.2 and 6.4, an input of 3.2004 gives 1 and an input of 3.5
        /// gives -1.
        /// </summary>
        private int Get_Elevation(double aElevation)
        {
            int i;
            int retvalue = 0;
            for (i = 0; i < LevelCounter; i++)
            {
                if (Math.Abs(Listalivelli[i].quota - aElevation) < precisioneMetri)
                {
                    retvalue = i;
                    break;
                }
                // This line is reached only for a level that did not match. A later match
                // overwrites it, and a match breaks out of the loop before this line can reset it.
                retvalue = -1;
            }
            return retvalue;
        }
        /// <summary>
        /// Takes a Z in feet and returns the index of the nearest level. DeltaZ receives the signed
        /// difference in metres, point minus level, so a positive value means the point lies above
        /// the level. With levels 0.0 and 3.0, ZZ = 10 ft gives 3.048 m, index 1 and DeltaZ 0.048.
        /// </summary>
        private int Trova_Livello_Vicino(double ZZ, out double DeltaZ)
        {
            double zquota = 0.0;
            int i;

            int indicemin = 0;
            // This start value ensures the first level always wins the first comparison. With no
            // levels, the method returns index 0 and DeltaZ stays 1e100.
            DeltaZ = 1e+100;
            zquota = Math.Round(ZZ * Feet_met, 3);
            for (i = 0; i < LevelCounter; i++)
            {
                // A strict less-than means that when two levels are equally close, the lower index
                // (the lower level after sorting) is kept.
                if (Math.Abs(zquota - Listalivelli[i].quota) < Math.Abs(DeltaZ))
                {
                    DeltaZ = (zquota - Listalivelli[i].quota);
                    indicemin = i;
                }
            }
            return indicemin;

        }
        private FilteredElementCollector GetElementsOfType(Type type)
        {
            // Builds a new collector over the whole document, not only the active view, so each
            // call iterates all elements of that class again.
            return new FilteredElementCollector(MyDoc.Document).OfClass(type);
        }
        /// <summary>
        /// Linear scan over the collector. If several elements had the same id the last one would
        /// be returned. Returns null when no level has that id.
        /// </summary>
        private Level LivelloDaId(ElementId aID, FilteredElementCollector levels)
        {
            Level level = null;
            foreach (Level l in levels)
            {
                if (l.Id.Equals(aID))
                {
                    level = l;
                }
            }
            return level;
        }
 

        /// <summary>
        /// Loads every Level in the document, in collector order, with its elevation converted to
        /// metres. It must run once per form, because LevelCounter is not reset here and a second
        /// call would append after the existing entries.
        /// </summary>
        private void LeggiLivelli()
        {
            Listalivelli.Initialize();
            Level level = null;
            foreach (Autodesk.Revit.DB.Element elem in GetElementsOfType(typeof(Level)))
            {

                if (elem is Autodesk.Revit.DB.Level)
                {
                    level = elem as Level;
                    // The counter is incremented first, so the new entry is written at index
                    // LevelCounter - 1.
                    LevelCounter++;
                    Listalivelli[LevelCounter - 1].nome = level.Name;
                    Listalivelli[LevelCounter - 1].id_livello = level.Id.IntegerValue;
                    // Elevations are stored in metres rounded to 3 decimals, for example 10 ft
                    // gives 3.048. Get_Elevation and Trova_Livello_Vicino compare against these
                    // rounded values.
                    Listalivelli[LevelCounter - 1].quota = Math.Round(level.Elevation * Feet_met, 3);
                    // Every level is stored with type 0. RiordinaLivelli later marks its own
                    // working copy with -9999 to track which entries have been placed.
                    Listalivelli[LevelCounter - 1].tipolivello = 0;
                }
            }
        }

        /// <summary>
        /// Writes the same header to Tw and FormatoInt: version, separator, level count, then five
        /// lines per level in the sorted order. ToString uses the machine's current culture, so the
        /// decimal separator in these files follows the system locale.
        /// </summary>
        private void HeaderFile_AND_Esporta_livelli()
        {
            Tw.WriteLine("2.0 ' Versione");
            Tw.WriteLine("****************************");
            Tw.WriteLine(LevelCounter.ToString() + "' Numero livelli compreso fondazione");
            for (int i = 0; i < LevelCounter; i++)
            {
                Tw.WriteLine("****************************");
                Tw.WriteLine(Listalivelli[i].nome + "' Nome");
                Tw.WriteLine(Listalivelli[i].id_livello.ToString() + "' Id Livello");
                Tw.WriteLine(Listalivelli[i].quota.ToString() + "' quota");
                Tw.WriteLine(Listalivelli[i].tipolivello.ToString() + "' tipo livello");
            }

            FormatoInt.WriteLine("2.0 ' Versione");
            FormatoInt.WriteLine("****************************");
            FormatoInt.WriteLine(LevelCounter.ToString() + "' Numero livelli compreso fondazione");
            for (int i = 0; i < LevelCounter; i++)
            {
                FormatoInt.WriteLine("****************************");
                FormatoInt.WriteLine(Listalivelli[i].nome + "' Nome");
                FormatoInt.WriteLine(Listalivelli[i].id_livello.ToString() + "' Id Livello");
                FormatoInt.WriteLine(Listalivelli[i].quota.ToString() + "' quota");
                FormatoInt.WriteLine(Listalivelli[i].tipolivello.ToString() + "' tipo livello");
            }
        }
        /// <summary>
        /// Writes one beam or brace. The end points come from the location curve. Both ends are
        /// then shifted by the vertical justification along the local up axis and by the horizontal
        /// justification along the horizontal perpendicular. The shifted points are written to Tw,
        /// FormatoInt and RevitToCDJFile, followed by the analytical point supports in FormatoInt.
        /// </summary>
        private void LeggiTrave(Autodesk.Revit.DB.FamilyInstance Trave)
        {
            int indicevicino = 0;
            int indicemin = 0;
            double deltaz = 0.0;
            double deltazf = 0.0;
            double angolo;
            double[,] matrice;
            double xzero;
            Level LivelloBeam;
            int nparam;
            double[] TavolaParBeam;
            int iseat = 0;
            double Hi, Hs, Bs, Bd;
            double OffsetParallelZ=0.0;
            // Beams and braces have a LocationCurve. Its curve is tessellated, and only the first
            // and last points are kept as the member's ends.
            Autodesk.Revit.DB.LocationCurve curvaTrave = Trave.Location as Autodesk.Revit.DB.LocationCurve;
            // Reads the justification codes. The returned offset is always 0, so the switch below
            // starts from zero.
            Leggi_DatiGiustificazioneTrave(Trave, out OffsetParallelZ, out int GiustVert, out int GiustOriz);
            xzero = 0;
            Autodesk.Revit.DB.XYZ P2, P3;
            RALRANORArrayForRevit.XYZArray ArrNodi = new RALRANORArrayForRevit.XYZArray(curvaTrave.Curve.Tessellate());
            P2 = ArrNodi[0];
            P3 = ArrNodi[ArrNodi.Size - 1];
            // The rows of the matrix are the unit axis, the horizontal perpendicular and the local
            // up direction. For an almost vertical member the whole matrix is zero, and neither
            // shift below moves the points.
            matrice = Orientamento_Trave(P2, P3);
            // Returns the section parameters in centimetres, the form code (1 rectangle, 2 seated
            // or inverted-T section, 5 circle) and the half-depths and half-widths in metres.
            TavolaParBeam = LeggiSezioneBeam(Trave, out nparam, out iseat, out Hi, out Hs, out Bs, out Bd);
            LeggiParametriElementoTrave(Trave, out LivelloBeam, out angolo);
            // Code 1 moves the axis up by the upper half-depth, and code 2 by the full depth. Any
            // other value leaves the offset at 0. For a 0.5 m deep rectangle, Hs = Hi = 0.25, so
            // code 1 gives 0.25 m and code 2 gives 0.5 m.
            switch (GiustVert)
            {
                case 0:
                    {
                         break;
                    }
                case 2:
                    {
                        OffsetParallelZ = OffsetParallelZ + Hs + Hi;
                        break;
                    }
                case 1:
                    {
                        OffsetParallelZ = OffsetParallelZ + Hs;
                        break;
                    }
            }
            // The offset is in metres, so dividing by Feet_met turns it back into feet before it
            // is added to the feet coordinates. For a horizontal beam, row 2 is (0,0,1), and a
            // 0.25 m offset raises Z by about 0.820 ft.
            Autodesk.Revit.DB.XYZ P2n = new Autodesk.Revit.DB.XYZ(P2.X + ((OffsetParallelZ * matrice[2, 0]) / Feet_met), P2.Y + ((OffsetParallelZ * matrice[2, 1]) / Feet_met), P2.Z + ((OffsetParallelZ * matrice[2, 2]) / Feet_met));
            Autodesk.Revit.DB.XYZ P3n = new Autodesk.Revit.DB.XYZ(P3.X + ((OffsetParallelZ * matrice[2, 0]) / Feet_met), P3.Y + ((OffsetParallelZ * matrice[2, 1]) / Feet_met), P3.Z + ((OffsetParallelZ * matrice[2, 2]) / Feet_met));
            // Code 2 shifts by minus the left half-width and code 1 by plus the right half-width,
            // along the horizontal perpendicular. Any other code gives no shift.
            switch (GiustOriz)
            {
                case 0:
                    {
                        break;
                    }
                case 2:
                    {
                        xzero = -Bs;
                        break;
                    }

                case 1:
                    {
                        xzero = Bd;
                        break;
                    }
            }
            Autodesk.Revit.DB.XYZ P0n = new Autodesk.Revit.DB.XYZ(P2n.X + ((xzero * matrice[1, 0]) / Feet_met), P2n.Y + ((xzero * matrice[1, 1]) / Feet_met), P2n.Z + ((xzero * matrice[1, 2]) / Feet_met));
            Autodesk.Revit.DB.XYZ P1n = new Autodesk.Revit.DB.XYZ(P3n.X + ((xzero * matrice[1, 0]) / Feet_met), P3n.Y + ((xzero * matrice[1, 1]) / Feet_met), P3n.Z + ((xzero * matrice[1, 2]) / Feet_met));

            // Both ends are matched to their nearest level. deltaz and deltazf are the heights of
            // each end above that level, in metres.
            indicevicino = Trova_Livello_Vicino(P0n.Z, out deltaz);
            indicemin = Trova_Livello_Vicino(P1n.Z, out deltazf);
            // Only when both ends are nearest to the lowest level and the section is form 2, slot
            // 19 gets the sum of the first three widths. For form 2 that sum is (bp1 + (bp0 -
            // 2*bp1) + bp1)*100 = bp0*100, the full width in centimetres.
            if (indicevicino == 0 & indicemin == 0 && iseat == 2)
            {
                TavolaParBeam[19] = TavolaParBeam[0] + TavolaParBeam[1] + TavolaParBeam[2]; //aggiunge la seduta se è una trave in CA
            }
            // For a rectangular section rotated within 1 degree of 90 or 270, the angle is reset
            // to 0 and base and height are swapped instead. For example, angle 90.4 with b 30 and
            // h 50 is written as angle 0 with 50 and 30.
            if (iseat == 1)
            {
                if ((Math.Abs(angolo - 90) < 1) | (Math.Abs(angolo - 270) < 1))
                {
                    angolo = 0.0;
                    double app = TavolaParBeam[0];
                    TavolaParBeam[0] = TavolaParBeam[1]; //Inversione base e altezza
                    TavolaParBeam[1] = app;
                }
            }
            // The Tw block holds: separator, two header lines, the level index of the end, element
            // type 1, form, nparam section values in centimetres, slot 19, angle, the two level
            // offsets in centimetres, the start and end level indices, then the X and Y of both
            // ends in metres, with no Z.
            Tw.WriteLine("*****************************");
            Scrivi_Header_Elemento(Trave, 1, 1);
            Tw.WriteLine(indicemin.ToString() + " '#Piano");
            Tw.WriteLine((1).ToString() + " 'Tipo ele");
            Tw.WriteLine(iseat.ToString() + " 'forma");
            for (int i = 0; i < nparam; i++)
            {
                Tw.WriteLine(TavolaParBeam[i].ToString() + " 'Par sez " + (i + 1).ToString());
            }
            Tw.WriteLine(TavolaParBeam[19].ToString() + " 'Magrone");
            Tw.WriteLine(angolo.ToString() + " 'Angolo");
            // Level offsets are converted from metres to centimetres, for example 0.048 m gives
            // 4.8.
            Tw.WriteLine(Math.Round(deltaz * 100, 3) + " 'DelzO ");
            Tw.WriteLine(Math.Round(deltazf * 100, 3) + " 'DelzF ");
            Tw.WriteLine(indicevicino + " 'Quota iniziale ");
            Tw.WriteLine(indicemin + " 'Quota Finale");
            Tw.WriteLine(Math.Round(P0n.X * Feet_met, 3));
            Tw.WriteLine(Math.Round(P0n.Y * Feet_met, 3));
            Tw.WriteLine(Math.Round(P1n.X * Feet_met, 3));
            Tw.WriteLine(Math.Round(P1n.Y * Feet_met, 3));
            // The FormatoInt block holds the same section values divided by 100, giving metres,
            // and the full X, Y, Z of both shifted ends. One semicolon-separated line with the id
            // and the six coordinates is then written to RevitToCDJFile.
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Trave, 1, 1);
            FormatoInt.WriteLine((1).ToString() + " 'Tipo ele");
            FormatoInt.WriteLine(iseat.ToString() + " 'forma");
            for (int i = 0; i < nparam; i++)
            {
                FormatoInt.WriteLine((TavolaParBeam[i] / 100).ToString() + " 'Par sez " + (i + 1).ToString());
            }
            FormatoInt.WriteLine((TavolaParBeam[19] / 100).ToString() + " 'Magrone");
            FormatoInt.WriteLine(angolo.ToString() + " 'Angolo");
            FormatoInt.WriteLine((Math.Round(P0n.X * Feet_met, 3)).ToString() + "' Xi ");
            FormatoInt.WriteLine((Math.Round(P0n.Y * Feet_met, 3)).ToString() + "' Yi ");
            FormatoInt.WriteLine((Math.Round(P0n.Z * Feet_met, 3)).ToString() + "' Zi ");
            FormatoInt.WriteLine((Math.Round(P1n.X * Feet_met, 3)).ToString() + "' Xf ");
            FormatoInt.WriteLine((Math.Round(P1n.Y * Feet_met, 3)).ToString() + "' Yf ");
            FormatoInt.WriteLine((Math.Round(P1n.Z * Feet_met, 3)).ToString() + "' Zf ");

            /* emissione stringa  formato xls */
            RevitToCDJFile.WriteLine((Trave.Id.IntegerValue).ToString() + ";" +
                                        Math.Round(P0n.X * Feet_met, 3).ToString() + ";" +
                                        Math.Round(P0n.Y * Feet_met, 3).ToString() + ";" +
                                        Math.Round(P0n.Z * Feet_met, 3).ToString() + ";" +
                                        Math.Round(P1n.X * Feet_met, 3).ToString() + ";" +
                                        Math.Round(P1n.Y * Feet_met, 3).ToString() + ";" +
                                        Math.Round(P1n.Z * Feet_met, 3).ToString() + ";");
            /*** Scrittura Punti supporto *********************************/
            IList<Autodesk.Revit.DB.Structure.AnalyticalModelSupport> supplist = Trave.GetAnalyticalModel()?.GetAnalyticalModelSupports();
            // Counts only point supports. When the element has no analytical model, the
            // null-conditional call leaves supplist null and the count stays 0.
            int npunti = 0;
            if (supplist != null) {
                foreach (AnalyticalModelSupport asupp_p in supplist)
                {
                    if (asupp_p.GetSupportType() == AnalyticalSupportType.PointSupport)
                    {
                        npunti++;
                    }
                }
            }
            Autodesk.Revit.DB.ElementId IdModAnalitico = Trave.GetAnalyticalModelId();
            // The support section is written even when the count is 0: marker, analytical model
            // id, count, then four lines per point support.
            FormatoInt.WriteLine("PUNTISUPPORTI");
            FormatoInt.WriteLine((IdModAnalitico.IntegerValue).ToString() + "' Id Modello analitico");
            FormatoInt.WriteLine(npunti.ToString());
            // A positive count also guarantees that supplist is not null, so the second loop can
            // run without checking again.
            if (npunti > 0)
            {

                foreach (AnalyticalModelSupport asupp_p in supplist)
                {
                    if (asupp_p.GetSupportType() == AnalyticalSupportType.PointSupport)
                    {
                        Autodesk.Revit.DB.ElementId IdPunto = asupp_p.GetSupportingElement();

                        // The support point is converted to metres. The id written before it is
                        // that of the supporting element, not of the support itself.
                        Autodesk.Revit.DB.XYZ p0 = asupp_p.GetPoint();
                        FormatoInt.WriteLine((IdPunto.IntegerValue).ToString() + "' Id ");
                        FormatoInt.WriteLine((Math.Round(p0.X * Feet_met, 3)).ToString() + "' X ");
                        FormatoInt.WriteLine((Math.Round(p0.Y * Feet_met, 3)).ToString() + "' Y ");
                        FormatoInt.WriteLine((Math.Round(p0.Z * Feet_met, 3)).ToString() + "' Z ");
                    }

                }

            }

        }

      
        private void LeggiFondazione_muro()
        {
        }

        /// <summary>
        /// Writes a FormatoInt block for a family instance whose type has TipoCDS 1. Load values
        /// are read by exact parameter name from the type and written as AsDouble returns them,
        /// with no unit conversion. A parameter that is missing keeps its default of 0 or an empty
        /// string.
        /// </summary>
        private void LeggiSolaioCDS(Autodesk.Revit.DB.FamilyInstance Solaio)
        {
            double pp, perm, ccv;
            int idDest;
            double ccn;
            string descrizione;
            int tipotravetto;
            pp = 0;
            perm = 0;
            ccv = 0;
            idDest = 0;
            ccn = 0;
            descrizione = "";
            tipotravetto = 0;

            // The element is treated as line-based. Only the first and last tessellated points of
            // its location curve are kept, and they become the two points written below.
            Autodesk.Revit.DB.LocationCurve SketchCurve = Solaio.Location as Autodesk.Revit.DB.LocationCurve;
            RALRANORArrayForRevit.XYZArray ArrNodi = new RALRANORArrayForRevit.XYZArray(SketchCurve.Curve.Tessellate());
            Autodesk.Revit.DB.XYZ P0, P1;
            P0 = ArrNodi[0];
            P1 = ArrNodi[ArrNodi.Size - 1];

            Autodesk.Revit.DB.ElementId tipoSol = Solaio.GetTypeId();
            Autodesk.Revit.DB.ParameterSet paramSet1 = MyDoc.Document.GetElement(tipoSol).Parameters;
            foreach (Autodesk.Revit.DB.Parameter param in paramSet1)
            {
                if (param.Definition.Name == "Peso proprio")
                {
                    pp = param.AsDouble();
                }
                if (param.Definition.Name == "Carico permanente")
                {
                    perm = param.AsDouble();
                }
                if (param.Definition.Name == "Sovraccarico variabile")
                {
                    ccv = param.AsDouble();
                }
                if (param.Definition.Name == "IdDest")
                {
                    idDest = param.AsInteger();
                }
                if (param.Definition.Name == "Carico neve")
                {
                    ccn = param.AsDouble();
                }
                if (param.Definition.Name == "Descrizione")
                {
                    // AsString can return null for an unset value. String concatenation treats
                    // null as empty, so only the suffix is written in that case.
                    descrizione = param.AsString();
                }
                if (param.Definition.Name == "Tipo Travetto")
                {
                    tipotravetto = param.AsInteger();
                }

            }
            // FormatoInt only: element type 8, a fixed direction angle of 0 and a fixed count of
            // two points, followed by both ends in metres.
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Solaio, 1, 1);
            FormatoInt.WriteLine((8).ToString() + " 'Tipo ele Solaio CDS");
            FormatoInt.WriteLine((pp).ToString() + "' peso proprio ");
            FormatoInt.WriteLine((perm).ToString() + "' permanente ");
            FormatoInt.WriteLine((ccv).ToString() + "' caricovariabile ");
            FormatoInt.WriteLine((idDest).ToString() + "' destinazioneuso ");
            FormatoInt.WriteLine((ccn).ToString() + "' cariconeve ");
            FormatoInt.WriteLine(descrizione + "' descrizione ");
            FormatoInt.WriteLine((tipotravetto).ToString() + "' tipotravetto ");
            FormatoInt.WriteLine((0).ToString() + "' Angolo direzione ");
            FormatoInt.WriteLine((2).ToString() + "' Numero punti ");
            FormatoInt.WriteLine((Math.Round(P0.X * Feet_met, 3)).ToString() + "' Xi ");
            FormatoInt.WriteLine((Math.Round(P0.Y * Feet_met, 3)).ToString() + "' Yi ");
            FormatoInt.WriteLine((Math.Round(P0.Z * Feet_met, 3)).ToString() + "' Zi ");
            FormatoInt.WriteLine((Math.Round(P1.X * Feet_met, 3)).ToString() + "' Xf ");
            FormatoInt.WriteLine((Math.Round(P1.Y * Feet_met, 3)).ToString() + "' Yf ");
            FormatoInt.WriteLine((Math.Round(P1.Z * Feet_met, 3)).ToString() + "' Zf ");



        }
        /// <summary>
        /// Writes one column. Section sizes come from the same type parameters as beams, and top
        /// and bottom elevations come from the base and top level parameters plus their offsets.
        /// The column's level index is the level at its top.
        /// </summary>
        private void LeggiPilastro(Autodesk.Revit.DB.FamilyInstance Pilastro)
        {
            Autodesk.Revit.DB.LocationPoint Ploc = null;
            int nparam = 0;
            int iseat = 0;
            double zsup, zinf, offTop, offBottom;
            Autodesk.Revit.DB.Level LivBot, LivTop;
            double[] TavolaParPilastro;
            int indicevicino = -1;
            double Hi, Hs, Bs, Bd;
            Ploc = Pilastro.Location as Autodesk.Revit.DB.LocationPoint;
            // Columns use the beam section reader, so a type with b and h gives a rectangle and a
            // type with Diam gives a circle.
            TavolaParPilastro = LeggiSezioneBeam(Pilastro, out nparam, out iseat, out Hi, out Hs, out Bs, out Bd);
            Leggi_PianiPil_Top_Bottom(Pilastro, out LivBot, out LivTop, out offBottom, out offTop);
            // Bottom and top in metres are (level elevation + offset) in feet times Feet_met,
            // rounded. A top level at 10 ft with a -1 ft offset gives 9 ft, which is 2.743 m.
            zinf = Math.Round((LivBot.Elevation + offBottom) * Feet_met, 3);
            zsup = Math.Round((LivTop.Elevation + offTop) * Feet_met, 3);
            // The top must lie within 1 mm of a level to get its index. Otherwise -1 is written as
            // the level number.
            indicevicino = Get_Elevation(zsup);
            Tw.WriteLine("*****************************");
            Scrivi_Header_Elemento(Pilastro, 1, 1);
            // The Tw block holds: level index, type 3, form, section values in centimetres, a
            // fixed "Magrone" of 0, rotation in degrees rounded to 5 decimals, then X and Y in
            // metres.
            Tw.WriteLine(indicevicino);
            Tw.WriteLine("3 'Tipo elemento =  (Pilastro)");
            Tw.WriteLine(iseat.ToString() + " 'Forma Sezione");
            for (int i = 0; i < nparam; i++)
            {
                Tw.WriteLine(TavolaParPilastro[i].ToString() + "   'Par sez " + (i + 1).ToString());
            }
            Tw.WriteLine("0 'Magrone");
            Tw.WriteLine(Math.Round(Ploc.Rotation * 180 / Math.PI, 5).ToString() + "  'Rotazione = ");
            Tw.WriteLine(Math.Round(Ploc.Point.X * Feet_met, 3));
            Tw.WriteLine(Math.Round(Ploc.Point.Y * Feet_met, 3));
            // The FormatoInt block divides the section values by 100 and adds Z bottom and Z top.
            // The RevitToCDJFile line that follows puts the top point first and the bottom point
            // second, both at the column's X and Y.
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Pilastro, 1, 1);
            FormatoInt.WriteLine("3 'Tipo elemento =  (Pilastro)");
            FormatoInt.WriteLine(iseat.ToString() + " 'Forma Sezione");
            for (int i = 0; i < nparam; i++)
            {
                FormatoInt.WriteLine((TavolaParPilastro[i] / 100).ToString() + "   'Par sez " + (i + 1).ToString());
            }
            FormatoInt.WriteLine("0 'Magrone");
            FormatoInt.WriteLine((Math.Round(Ploc.Rotation * 180 / Math.PI, 5)).ToString() + "  'Rotazione = ");
            FormatoInt.WriteLine((Math.Round(Ploc.Point.X * Feet_met, 3)).ToString() + "' X ");
            FormatoInt.WriteLine((Math.Round(Ploc.Point.Y * Feet_met, 3)).ToString() + "' Y ");
            FormatoInt.WriteLine((Math.Round(zinf, 3)).ToString() + "' Z bottom");
            FormatoInt.WriteLine((Math.Round(zsup, 3)).ToString() + "' Z Top");
            /* emissione stringa  formato xls */

            RevitToCDJFile.WriteLine((Pilastro.Id.IntegerValue).ToString() + ";" +
                                        Math.Round(Ploc.Point.X * Feet_met, 3).ToString() + ";" +
                                        Math.Round(Ploc.Point.Y * Feet_met, 3).ToString() + ";" +
                                        Math.Round(zsup, 3).ToString() + ";" +
                                        Math.Round(Ploc.Point.X * Feet_met, 3).ToString() + ";" +
                                        Math.Round(Ploc.Point.Y * Feet_met, 3).ToString() + ";" +
                                        Math.Round(zinf, 3).ToString() + ";");
            /*** Scrittura Punti supporto *********************************/
            IList<Autodesk.Revit.DB.Structure.AnalyticalModelSupport> supplist = Pilastro.GetAnalyticalModel()?.GetAnalyticalModelSupports();
            // The point-support section is written exactly as in LeggiTrave, including when the
            // count is zero.
            int npunti = 0;
            if (supplist != null) {
                foreach (AnalyticalModelSupport asupp_p in supplist)
                {
                    if (asupp_p.GetSupportType() == AnalyticalSupportType.PointSupport)
                    {
                        npunti++;
                    }
                }
            }
            Autodesk.Revit.DB.ElementId IdModAnalitico = Pilastro.GetAnalyticalModelId();
            FormatoInt.WriteLine("PUNTISUPPORTI");
            FormatoInt.WriteLine((IdModAnalitico.IntegerValue).ToString() + "' Id Modello analitico");
            FormatoInt.WriteLine(npunti.ToString());
            if (npunti > 0)
            {
                foreach (AnalyticalModelSupport asupp_p in supplist)
                {
                    if (asupp_p.GetSupportType() == AnalyticalSupportType.PointSupport)
                    {
                        Autodesk.Revit.DB.XYZ p0 = asupp_p.GetPoint();
                        Autodesk.Revit.DB.ElementId idElemPunt = asupp_p.GetSupportingElement();
                        FormatoInt.WriteLine((idElemPunt.IntegerValue).ToString() + "' Id ");
                        FormatoInt.WriteLine((Math.Round(p0.X * Feet_met, 3)).ToString() + "' X ");
                        FormatoInt.WriteLine((Math.Round(p0.Y * Feet_met, 3)).ToString() + "' Y ");
                        FormatoInt.WriteLine((Math.Round(p0.Z * Feet_met, 3)).ToString() + "' Z ");
                    }

                }
            }
        }
        public void GetAndTransformCurve(Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.DB.Element element, Options geoOptions)
        {
            GeometryElement geomElement = element.get_Geometry(geoOptions);

            foreach (GeometryObject geomObj in geomElement)
            {
                GeometryInstance geomInstance = geomObj as GeometryInstance;

                if (null != geomInstance)
                {
                    foreach (GeometryObject instObj in geomInstance.SymbolGeometry)
                    {
                        Curve sketchCurve = instObj as Curve;

                        if (sketchCurve != null)
                        {
                            sketchCurve = sketchCurve.CreateTransformed(geomInstance.Transform)
                              as Curve;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles load-bearing walls only and writes a Tw block. Each end is matched to the lowest
        /// level strictly above its Z, and the thickness is written in centimetres. The hole count
        /// is fixed at 0.
        /// </summary>
        private void LeggiSetto(Autodesk.Revit.DB.Wall Muro)
        {
            if (Muro.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralWallUsage.NonBearing)
                return;
            Autodesk.Revit.DB.ElementId laLevelId = Muro.LevelId;
            Autodesk.Revit.DB.XYZ P0, P1;
            int indicemin = 0;
            int indicemax = 0;
            Autodesk.Revit.DB.FilteredElementCollector flevel = GetElementsOfType(typeof(Level));
            Level level = LivelloDaId(laLevelId, flevel);


            // The wall's location line is tessellated. Its first and last points are the two ends,
            // whose X and Y are written in metres.
            RALRANORArrayForRevit.XYZArray ArrNodi = new RALRANORArrayForRevit.XYZArray(((Autodesk.Revit.DB.LocationCurve)Muro.Location).Curve.Tessellate());
            P0 = ArrNodi[0];
            P1 = ArrNodi[ArrNodi.Size - 1];
            // With levels 0, 3 and 6 m and a wall base at 0 m, the result is index 1 (the 3 m
            // level), because a level at the same height is not strictly above.
            indicemin = GetElevation_Setto(P0.Z);
            indicemax = GetElevation_Setto(P1.Z);
            // Width in feet converted to centimetres. A 1 ft wide wall gives 30.48.
            double sp = Math.Round(Muro.Width * Feet_met * 100, 3);
            Tw.WriteLine("*****************************");
            Scrivi_Header_Elemento(Muro, 1, 1);
            Tw.WriteLine(GetElevation_Setto(P0.Z).ToString() + " '# Piano");
            Tw.WriteLine("4 'Tipo Elemento");
            Tw.WriteLine((sp).ToString() + " 'Spessore");
            Tw.WriteLine((indicemin).ToString() + " ' Quota Iniziale xor");
            Tw.WriteLine((indicemax).ToString() + " 'Quota Finale xor");
            Tw.WriteLine(Math.Round(P0.X * Feet_met, 3));
            Tw.WriteLine(Math.Round(P0.Y * Feet_met, 3));
            Tw.WriteLine(Math.Round(P1.X * Feet_met, 3));
            Tw.WriteLine(Math.Round(P1.Y * Feet_met, 3));
            Tw.WriteLine((0).ToString() + " 'Numero Fori Setto");
        }

        /// <summary>
        /// Walks the compound structure's layers and sums their widths in feet. Layers with the
        /// Structure or StructuralDeck function also go into the structural thickness. Width times
        /// material mass density is added to pesoProprio for structural layers and to
        /// pesopermanente for all other layers. All four outputs are 0 when the structure is null
        /// or has no layers.
        /// </summary>
        private void LeggiStratiStruttura(Autodesk.Revit.DB.CompoundStructure aStruct, out double spestotale, out double spesstruttura, out double pesoProprio, out double pesopermanente)
        {
            spestotale = 0;
            spesstruttura = 0;
            pesoProprio = 0;
            pesopermanente = 0;
            if (aStruct == null) return;
            Autodesk.Revit.DB.Material elementMaterial;
            Autodesk.Revit.DB.Parameter lparametro;
            IList<Autodesk.Revit.DB.CompoundStructureLayer> StrutturaVerticale = aStruct.GetLayers() ;
            if (StrutturaVerticale == null) {
                return;
            }

            if (StrutturaVerticale.Count < 1)
            {
                return;
            }
            Autodesk.Revit.DB.ElementId idmat;
            foreach (Autodesk.Revit.DB.CompoundStructureLayer lay in StrutturaVerticale)
            {
                idmat = lay.MaterialId;
                elementMaterial  = MyDoc.Document.GetElement(idmat) as Autodesk.Revit.DB.Material ;

                // Every layer counts towards the total thickness, even one with no material or no
                // density parameter.
                spestotale = spestotale + lay.Width;
                if (lay.Function == MaterialFunctionAssignment.Structure || lay.Function == MaterialFunctionAssignment.StructuralDeck)
                {
                    spesstruttura = spesstruttura + lay.Width;
                }
                lparametro = null;
                if (elementMaterial != null)
                    lparametro = elementMaterial.get_Parameter(BuiltInParameter.STRUCTURAL_MASS_DENSITY);

                // A layer whose material has no STRUCTURAL_MASS_DENSITY parameter adds nothing to
                // either weight.
                if (lparametro != null)
                {
                    if (lay.Function == MaterialFunctionAssignment.Structure || lay.Function == MaterialFunctionAssignment.StructuralDeck)
                    {
                        pesoProprio = pesoProprio + lay.Width * lparametro.AsDouble();
                    }
                    else
                    {
                        pesopermanente = pesopermanente + lay.Width * lparametro.AsDouble();
                    }
                }
            }
        }
        /// <summary>
        /// Writes a FormatoInt block, type 100, for non-bearing walls: total thickness, the two
        /// weights, area, volume, the plan ends and the vertical extent. Walls of any other kind
        /// return at once, so each wall is written by at most one of this method and
        /// LeggiSettoGenerico.
        /// </summary>
        private void LeggiTamponatura(Autodesk.Revit.DB.Wall Muro)
        {
            if (Muro.StructuralUsage != Autodesk.Revit.DB.Structure.StructuralWallUsage.NonBearing)
            { return; }
            RALRANORArrayForRevit.XYZArray ArrNodi = new RALRANORArrayForRevit.XYZArray(((Autodesk.Revit.DB.LocationCurve)Muro.Location).Curve.Tessellate());
            Autodesk.Revit.DB.XYZ P0 = ArrNodi[0];
            Autodesk.Revit.DB.XYZ P1 = ArrNodi[ArrNodi.Size - 1];



            // The model bounding box, with no view, gives the fallback Z range. It is used when
            // the wall's geometry contains no solids or edges.
            Autodesk.Revit.DB.BoundingBoxXYZ bb = Muro.get_BoundingBox(null);
            Autodesk.Revit.DB.XYZ apmin, apmax;
            double pesoProprio = 0.0;
            double pesopermanente = 0.0;
            double spessore = 0.0;
            double spessorestrutturale = 0.0;
            double maxz = bb.Max.Z;
            double minz = bb.Min.Z;
            // When solid or edge geometry is found, its edge end points give a tighter bottom and
            // top than the bounding box.
            if (Leggi_Estensioni_oggetto(Muro.get_Geometry(MyOpt), out apmin, out apmax))
            {
                minz = apmin.Z;
                maxz = apmax.Z;
            }
            // Only basic walls read layer data. For other wall kinds, thickness and weights stay
            // 0.
            if (Muro.WallType.Kind == Autodesk.Revit.DB.WallKind.Basic)
            {
                Autodesk.Revit.DB.CompoundStructure StrutturaVerticale = Muro.WallType.GetCompoundStructure();
                LeggiStratiStruttura(StrutturaVerticale, out spessore, out spessorestrutturale, out pesoProprio, out pesopermanente);
            }
            // Both weights are converted and rounded to 1 decimal, and the thicknesses to metres
            // with 3 decimals.
            pesoProprio = Math.Round(pesoProprio * PesoImperialToKg * Feet_met, 1);
            pesopermanente = Math.Round(pesopermanente * PesoImperialToKg * Feet_met, 1);
            spessore = Math.Round(spessore * Feet_met, 3);
            spessorestrutturale = Math.Round(spessorestrutturale * Feet_met, 3);
            // Area and volume come from Revit's computed host parameters, converted to square and
            // cubic metres.
            double area = Math.Round(Muro.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble() * Feet_met2_met2, 3);
            double volume = Math.Round(Muro.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble() * Feet_met3_met3, 3);

            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Muro, 1, 1);
            FormatoInt.WriteLine((100).ToString() + " 'Tipo tamponatura");
            FormatoInt.WriteLine((spessore).ToString() + " 'spestotale ");
            FormatoInt.WriteLine((pesoProprio).ToString() + " 'Peso proprio kg/mq ");
            FormatoInt.WriteLine((pesopermanente).ToString() + " 'Peso permanente kg/mq ");
            FormatoInt.WriteLine((area).ToString() + " 'Area mq ");
            FormatoInt.WriteLine((volume).ToString() + " 'Volume mc");
            FormatoInt.WriteLine((Math.Round(P0.X * Feet_met, 3)).ToString() + "' Xi ");
            FormatoInt.WriteLine((Math.Round(P0.Y * Feet_met, 3)).ToString() + "' Yi ");
            FormatoInt.WriteLine((Math.Round(P1.X * Feet_met, 3)).ToString() + "' Xf ");
            FormatoInt.WriteLine((Math.Round(P1.Y * Feet_met, 3)).ToString() + "' Yf ");
            FormatoInt.WriteLine((Math.Round(minz * Feet_met, 3)).ToString() + "' Z bottom");
            FormatoInt.WriteLine((Math.Round(maxz * Feet_met, 3)).ToString() + "' Ztop  ");

        }
        /// <summary>
        /// Only shear, combined and bearing walls get here. LeggiTamponatura accepts only
        /// non-bearing walls, so at most one of the two writes a block for a given wall. The last
        /// loop returned by Leggi_AnaliticoSetto is written as the outer perimeter and every
        /// earlier loop as a hole. With 3 loops the outer is loopE[2], the holes are loopE[0] and
        /// loopE[1], and the hole count is 2. A wall with no analytical loops writes nothing.
        /// </summary>
        private void LeggiSettoGenerico(Autodesk.Revit.DB.Wall Muro)
        {
            if ((Muro.StructuralUsage != Autodesk.Revit.DB.Structure.StructuralWallUsage.Shear)
            && (Muro.StructuralUsage != Autodesk.Revit.DB.Structure.StructuralWallUsage.Combined)
            && (Muro.StructuralUsage != Autodesk.Revit.DB.Structure.StructuralWallUsage.Bearing))
            {
                return;
            }
            double sp = 0.0;
            // Thickness in centimetres. It is divided by 100 again when written, so FormatoInt
            // receives metres.
            sp = Math.Round(Muro.Width * Feet_met * 100, 3);
            RALRANORArrayForRevit.XYZArray[] loopE;
            int nloop;
            Autodesk.Revit.DB.XYZ Pe;
            loopE = Leggi_AnaliticoSetto(Muro, out nloop);
            if (nloop == 0) return;
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Muro, 1, 1);
            FormatoInt.WriteLine("4 'Tipo SETTO");
            FormatoInt.WriteLine((sp / 100).ToString() + " 'Spessore ");
            // The last loop is the outer perimeter, because Leggi_AnaliticoSetto has moved the
            // highest loop into that slot.
            int i = nloop - 1;
            FormatoInt.WriteLine((loopE[i].Size).ToString() + " 'NVERTICI PERIMETRO ESTERNO");
            for (int j = 0; j < loopE[i].Size; j++)
            {
                Pe = loopE[i][j];
                // Wall vertices include Z, because the analytical outline is a vertical face.
                FormatoInt.WriteLine(Math.Round(Pe.X * Feet_met, 3).ToString() + " 'X Vertice ");
                FormatoInt.WriteLine(Math.Round(Pe.Y * Feet_met, 3).ToString() + " 'Y Vertice ");
                FormatoInt.WriteLine(Math.Round(Pe.Z * Feet_met, 3).ToString() + " 'Z Vertice ");
            }
            FormatoInt.WriteLine((nloop - 1).ToString() + " 'Numero Fori Setto");
            i = 0;
            for (; i < nloop - 1; i++)
            {
                FormatoInt.WriteLine(loopE[i].Size.ToString() + " 'NVERTICI FORO " + (i + 1).ToString());
                for (int j = 0; j < loopE[i].Size; j++)
                {
                    Pe = loopE[i][j];
                    FormatoInt.WriteLine(Math.Round(Pe.X * Feet_met, 3).ToString() + " 'X Vertice ");
                    FormatoInt.WriteLine(Math.Round(Pe.Y * Feet_met, 3).ToString() + " 'Y Vertice ");
                    FormatoInt.WriteLine(Math.Round(Pe.Z * Feet_met, 3).ToString() + " 'Z Vertice ");
                }
            }
        }
        /// <summary>
        /// Reads a form-13 footing's type parameters by name, in metres. Note the pairing:
        /// "Lunghezza" is written as A and "Larghezza" as B. The overall height H is written as
        /// Spessore plus H, so 0.4 and 0.6 give 1.0.
        /// </summary>
        private void Leggi_Scrivi_DatiPlinto13(Autodesk.Revit.DB.ParameterSet Ps)
        {
            double L = 0.0;
            double B = 0.0;
            double S = 0.0;
            double H = 0.0;
            double b = 0.0;
            double a = 0.0;
            double magrone = 0.0;


            // Missing parameters stay 0. When a name appears more than once, the last one read
            // wins.
            foreach (Autodesk.Revit.DB.Parameter p in Ps)
            {
                if (p.Definition.Name == "Larghezza")
                {
                    L = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "Lunghezza")
                {
                    B = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "Spessore")
                {
                    S = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "H")
                {
                    H = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "b")
                {
                    b = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "a")
                {
                    a = EstraiLunghezzaDaParametro(p);
                }
                if (p.Definition.Name == "magrone")
                {
                    magrone = EstraiLunghezzaDaParametro(p);
                }
            }

            FormatoInt.WriteLine(B.ToString() + "' A ");
            FormatoInt.WriteLine(L.ToString() + "' B ");
            FormatoInt.WriteLine(a.ToString() + "' a ");
            FormatoInt.WriteLine(b.ToString() + "' b ");
            FormatoInt.WriteLine(S.ToString() + "' h ");
            FormatoInt.WriteLine((S + H).ToString() + "' H ");
            FormatoInt.WriteLine(magrone.ToString() + "' magrone ");

        }

        /// <summary>
        /// Pile data for the footing forms grouped as polygonal in LeggiPlinto. Five values in
        /// metres are written in a fixed order, each 0 when its parameter is absent.
        /// </summary>
        private void Leggi_Scrivi_DatiPlintoPolig(Autodesk.Revit.DB.ParameterSet Ps)
        {
            // The lengths come from EstraiLunghezzaDaParametro, which multiplies even
            // integer-stored values by Feet_met.
            double DiaPalo = 0.0;
            double lunghpalo = 0.0;
            double interasse = 0.0;
            double spessore = 0.0;
            double dzattera = 0.0;
            if (!Ps.IsEmpty) {
                foreach (Autodesk.Revit.DB.Parameter p in Ps) {
                    if (p.Definition.Name == "Diametro palo") {
                        DiaPalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Lunghezza palo") {
                        lunghpalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "interasse") {
                        interasse = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Spessore") {
                        spessore = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "d zattera")
                    {
                        dzattera = EstraiLunghezzaDaParametro(p);
                    }
                }
            }
            FormatoInt.WriteLine(DiaPalo.ToString() + "' DiametroPalo ");
            FormatoInt.WriteLine(lunghpalo.ToString() + "' LunghezzaPalo ");
            FormatoInt.WriteLine(interasse.ToString() + "' Interasse ");
            FormatoInt.WriteLine(spessore.ToString() + "' Alt.zatt. ");
            FormatoInt.WriteLine(dzattera.ToString() + "' dzattera  ");
        }

        /// <summary>
        /// Single-pile footing: the same layout as the polygonal case without the centre distance,
        /// so four lines are written.
        /// </summary>
        private void Leggi_Scrivi_DatiPlinto1Palo(Autodesk.Revit.DB.ParameterSet Ps)
        {
            double DiaPalo = 0.0;
            double lunghpalo = 0.0;
            double spessore = 0.0;
            double dzattera = 0.0;
            if (!Ps.IsEmpty) {
                foreach (Autodesk.Revit.DB.Parameter p in Ps) {
                    if (p.Definition.Name == "Diametro palo") {
                        DiaPalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Lunghezza palo") {
                        lunghpalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Spessore") {
                        spessore = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "d zattera") {
                        dzattera = EstraiLunghezzaDaParametro(p);
                    }
                }
            }
            FormatoInt.WriteLine(DiaPalo.ToString() + "' DiametroPalo ");
            FormatoInt.WriteLine(lunghpalo.ToString() + "' LunghezzaPalo ");
            FormatoInt.WriteLine(spessore.ToString() + "' Alt.zatt. ");
            FormatoInt.WriteLine(dzattera.ToString() + "' dzattera  ");
        }
        
        // 2 pali circolari ********************************************************
        private void Leggi_Scrivi_DatiPlinto2Pali(Autodesk.Revit.DB.ParameterSet Ps)
        {
            // Two circular piles: the same five lines as the polygonal case, with a single centre
            // distance.
            double DiaPalo = 0.0;
            double lunghpalo = 0.0;
            double interasse = 0.0;
            double spessore = 0.0;
            double dzattera = 0.0;
            if (!Ps.IsEmpty) {
                foreach (Autodesk.Revit.DB.Parameter p in Ps) {
                    if (p.Definition.Name == "Diametro palo") {
                        DiaPalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Lunghezza palo") {
                        lunghpalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "interasse") {
                        interasse = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Spessore") {
                        spessore = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "d zattera") {
                        dzattera = EstraiLunghezzaDaParametro(p);
                    }
                }
            }
            FormatoInt.WriteLine(DiaPalo.ToString() + "' DiametroPalo ");
            FormatoInt.WriteLine(lunghpalo.ToString() + "' LunghezzaPalo ");
            FormatoInt.WriteLine(interasse.ToString() + "' Interasse ");
            FormatoInt.WriteLine(spessore.ToString() + "' Alt.zatt. ");
            FormatoInt.WriteLine(dzattera.ToString() + "' dzattera  ");
        }
        // 2 pali o 4 pali rettangolari ********************************************************
        private void Leggi_Scrivi_DatiPlintoRettPali(Autodesk.Revit.DB.ParameterSet Ps)
        {
            // Rectangular pile groups have separate centre distances in X and Y, so six lines are
            // written.
            double DiaPalo = 0.0;
            double lunghpalo = 0.0;
            double interasseX = 0.0;
            double interasseY = 0.0;
            double spessore = 0.0;
            double dzattera = 0.0;
            if (!Ps.IsEmpty) {
                foreach (Autodesk.Revit.DB.Parameter p in Ps)
                {
                    if (p.Definition.Name == "Diametro palo")
                    {
                        DiaPalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Lunghezza palo")
                    {
                        lunghpalo = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "interasseX")
                    {
                        interasseX = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "interasseY")
                    {
                        interasseY = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "Spessore")
                    {
                        spessore = EstraiLunghezzaDaParametro(p);
                    }
                    if (p.Definition.Name == "d zattera")
                    {
                        dzattera = EstraiLunghezzaDaParametro(p);
                    }
                }
            }
            FormatoInt.WriteLine(DiaPalo.ToString() + "' DiametroPalo ");
            FormatoInt.WriteLine(lunghpalo.ToString() + "' LunghezzaPalo ");
            FormatoInt.WriteLine(interasseX.ToString() + "' InterasseX ");
            FormatoInt.WriteLine(interasseY.ToString() + "' InterasseY ");
            FormatoInt.WriteLine(spessore.ToString() + "' Alt.zatt. ");
            FormatoInt.WriteLine(dzattera.ToString() + "' dzattera  ");
        }
        /// <summary>
        /// Writes a footing whose type has "Tipo plinto" of at least 1 and returns true, or writes
        /// nothing and returns false. The block holds a common head, a form-specific pile or shape
        /// section, then common dimensions, eccentricities, rotation and position. Z is the host
        /// level's elevation in metres, with no offset.
        /// </summary>
        private bool LeggiPlinto(Autodesk.Revit.DB.FamilyInstance Plinto)
        {
            Autodesk.Revit.DB.LocationPoint Ploc = null;
            double Z_Level;
            double Ax = 0.0, Ay = 0.0;
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            double ScostdF = 0.0;
            int tpPlinto = 0;
            int tpgeotecnico = 0;
            double s1 = 0.0, b1 = 0.0, l1 = 0.0;
            double b, a, s = 0.0, d = 0.0, hs, hsM = 0.0;
            Ploc = Plinto.Location as Autodesk.Revit.DB.LocationPoint;
            // Uses the footing's own level. The elevation in feet is converted to metres and
            // rounded, so 0 ft gives 0.
            Z_Level = Math.Round(((Autodesk.Revit.DB.Level)Plinto.Document.GetElement(Plinto.LevelId)).Elevation * Feet_met, 3);
            Ps = Plinto.Parameters;
            // The eccentricities ex and ey are instance parameters. All other data below comes
            // from the type.
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();

                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    if (param.Definition.Name == "ex")
                    {
                        Ax = EstraiLunghezzaDaParametro(param);
                    }
                    if (param.Definition.Name == "ey")
                    {
                        Ay = EstraiLunghezzaDaParametro(param);
                    }
                }
            }
            Autodesk.Revit.DB.ElementId tipoPlinto = Plinto.GetTypeId();
            Autodesk.Revit.DB.ParameterSet paramSet1 = MyDoc.Document.GetElement(tipoPlinto).Parameters;

            foreach (Autodesk.Revit.DB.Parameter param1 in paramSet1)
            {
                if (param1.Definition.Name == "Tipo plinto")
                {
                    tpPlinto = param1.AsInteger();
                }
                if (param1.Definition.Name == "criterio geotecnico")
                {
                    tpgeotecnico = param1.AsInteger();
                }
                if (param1.Definition.Name == "l1")
                {
                    l1 = EstraiLunghezzaDaParametro(param1);
                }
                if (param1.Definition.Name == "b1")
                {
                    b1 = EstraiLunghezzaDaParametro(param1);
                }
                if (param1.Definition.Name == "S1")
                {
                    s1 = EstraiLunghezzaDaParametro(param1);
                }
                if (param1.Definition.Name == "s2")
                {
                    s = EstraiLunghezzaDaParametro(param1);
                }
                if (param1.Definition.Name == "hs")
                {
                    hsM = EstraiLunghezzaDaParametro(param1);
                }
                if (param1.Definition.Name == "Hfondo")
                {
                    d = EstraiLunghezzaDaParametro(param1);
                }
            }
            // The derived values are: inner height = hs minus Hfondo, first offset = S1 minus s2,
            // and thickness = s2. With hs 1.0, Hfondo 0.3, S1 0.8 and s2 0.3, this gives AltInt
            // 0.7, Scostd1 0.5 and Spess 0.3.
            hs = hsM - d;
            b = s1 - s;
            a = s;
            // The check comes before any write, so a type without a positive form code leaves no
            // partial block. LeggiElementiCDS counts the element only when true is returned.
            if (tpPlinto < 1)
            { return false; }
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(Plinto, 1, 1);
            FormatoInt.WriteLine("7 'Tipo elemento =  (Plinto)");
            FormatoInt.WriteLine(tpPlinto.ToString() + " 'Forma Plinto");
            // Forms 1 to 13 add a specific section. Any other positive value, such as 14, adds
            // nothing here, but the common tail below is still written.
            switch (tpPlinto)
            {
                case 1:
                    {
                        Leggi_Scrivi_DatiPlinto1Palo(paramSet1);
                    }
                    break;
                case 2:
                    {
                        Leggi_Scrivi_DatiPlinto2Pali(paramSet1);
                    }
                    break;
                case 3:
                case 4:
                case 7:
                case 8:
                case 10:
                case 11:
                    {
                        Leggi_Scrivi_DatiPlintoPolig(paramSet1);
                    }
                    break;
                case 5:
                case 6:
                case 9:
                case 12:
                    {
                        Leggi_Scrivi_DatiPlintoRettPali(paramSet1);
                    }
                    break;
                case 13:
                    {
                        Leggi_Scrivi_DatiPlinto13(paramSet1);
                    }
                    break;
                case 0:
                    break;
            }
            FormatoInt.WriteLine(hs.ToString() + " 'AltInt ");
            FormatoInt.WriteLine(hsM.ToString() + " 'AltEst ");
            FormatoInt.WriteLine(b.ToString() + " 'Scostd1 ");
            FormatoInt.WriteLine(a.ToString() + " 'Spess ");
            // The second offset is always written as 0.
            FormatoInt.WriteLine(ScostdF.ToString() + " 'Scostd2 ");
            FormatoInt.WriteLine(l1.ToString() + " 'AltA1 ");
            FormatoInt.WriteLine(b1.ToString() + " 'BaseB1 ");
            FormatoInt.WriteLine(Ax.ToString() + "' Ecc X ");
            FormatoInt.WriteLine(Ay.ToString() + "' Ecc Y ");
            // Rotation is converted from radians to degrees, so pi/2 gives 90.
            FormatoInt.WriteLine((Math.Round(Ploc.Rotation * 180 / Math.PI, 5)).ToString() + "  'Rotazione = ");
            FormatoInt.WriteLine(tpgeotecnico.ToString() + " 'Criterio geotecnico");
            FormatoInt.WriteLine((Math.Round(Ploc.Point.X * Feet_met, 3)).ToString() + "' X ");
            FormatoInt.WriteLine((Math.Round(Ploc.Point.Y * Feet_met, 3)).ToString() + "' Y ");
            FormatoInt.WriteLine((Math.Round(Z_Level, 3)).ToString() + "' Z Top");
            return true;
        }
        /// <summary>
        /// Writes a four-line FormatoInt stub, type 1000 plus the "Tipo Muro" value, for family
        /// instances whose type has TipoCDS 1000. It returns false, writing nothing, when "Tipo
        /// Muro" is missing or below 1.
        /// </summary>
        private bool LeggiMuroCDW(Autodesk.Revit.DB.FamilyInstance MuroCdw)
        {
            Autodesk.Revit.DB.Location Ploc = null;
            double Z_Level;
            double Ax;
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            int tpMuro = 0;
            Ploc = MuroCdw.Location;
            Z_Level = Math.Round((MuroCdw.Document.GetElement(MuroCdw.LevelId) as Autodesk.Revit.DB.Level).Elevation * Feet_met, 3);
            Ps = MuroCdw.Parameters;
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();

                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    // The eccentricity is read but not written to any file.
                    if (param.Definition.Name == "ex")
                    {
                        Ax = EstraiLunghezzaDaParametro(param);
                    }
                }
            }
            Autodesk.Revit.DB.ElementId tipoMuro = MuroCdw.GetTypeId();
            Autodesk.Revit.DB.ParameterSet paramSet1 = MyDoc.Document.GetElement(tipoMuro).Parameters;

            foreach (Autodesk.Revit.DB.Parameter param1 in paramSet1)
            {
                if (param1.Definition.Name == "Tipo Muro")
                {
                    tpMuro = param1.AsInteger();
                }
            }
            if (tpMuro < 1)
            { return false; }
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(MuroCdw, 1, 1);
            FormatoInt.WriteLine("1000 'Tipo elemento =  (Muro)");
            FormatoInt.WriteLine(tpMuro.ToString() + " 'Forma Muro");
            switch (tpMuro)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as LeggiMuroCDW for TipoCDS 2000: element type 2000 and the "Tipo Paratia"
        /// value, or false with nothing written when that value is below 1.
        /// </summary>
        private bool LeggiParatiaCDB(Autodesk.Revit.DB.FamilyInstance ParatiaCDB)
        {
            Autodesk.Revit.DB.Location Ploc = null;
            double Z_Level;
            double Ax;
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            int tpParatia = 0;
            Ploc = ParatiaCDB.Location;
            Z_Level = Math.Round((ParatiaCDB.Document.GetElement(ParatiaCDB.LevelId) as Autodesk.Revit.DB.Level).Elevation * Feet_met, 3);

            Ps = ParatiaCDB.Parameters;
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();

                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    if (param.Definition.Name == "ex")
                    {
                        Ax = EstraiLunghezzaDaParametro(param);
                    }
                }
            }
            Autodesk.Revit.DB.ElementId tipoParatia = ParatiaCDB.GetTypeId();
            Autodesk.Revit.DB.ParameterSet paramSet1 = MyDoc.Document.GetElement(tipoParatia).Parameters;

            foreach (Autodesk.Revit.DB.Parameter param1 in paramSet1)
            {
                if (param1.Definition.Name == "Tipo Paratia")
                {
                    tpParatia = param1.AsInteger();
                }
            }
            if (tpParatia < 1)
            { return false; }
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(ParatiaCDB, 1, 1);
            FormatoInt.WriteLine("2000 'Tipo elemento =  (Paratia)");
            FormatoInt.WriteLine(tpParatia.ToString() + " 'Forma Paratia");
            switch (tpParatia)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }
            return true;
        }
        /// <summary>
        /// Writes a floor as a plate, type 6, to Tw and FormatoInt. The thickness and nearest level
        /// come from the Z range of the floor's first solid. The vertices written come from the
        /// analytical model's first loop.
        /// </summary>
        private void LeggiImpalcato(Autodesk.Revit.DB.Floor impalcato)
        {
           
            RALRANORArrayForRevit.XYZArray[] loopE;
            double zSuperiore, zInferiore;
            int nloop, nloop1;
            int ni;
            double Delz = 0.0;
            double spiastra = 0.0;
            int indicevicino = -1;

            // Sets the top and bottom Z in feet from all edges of the first solid. The loops it
            // returns are replaced on the next line by the analytical loops.
            loopE = Leggi_Loop_estradossoImpalcato(impalcato.get_Geometry(MyOpt), out zSuperiore, out zInferiore, out nloop1);
            // The nearest level to the top face. Delz is not written for floors.
            indicevicino = Trova_Livello_Vicino(zSuperiore, out Delz);
            loopE = Leggi_AnaliticoPiastra(impalcato, out nloop);
            // Thickness in centimetres: a top at 1.0 ft and a bottom at 0.0 ft give 30.48.
            spiastra = Math.Round((zSuperiore - zInferiore) * Feet_met * 100, 3);
            // A floor without an analytical model, or with no curves, is skipped entirely. It is
            // still counted by LeggiElementiCDS.
            if (nloop == 0) return;
            // Only the first analytical loop is written, even when the floor has several.
            if (nloop > 1)
            {
                nloop = 1;
            }
            Tw.WriteLine("*****************************");
            Scrivi_Header_Elemento(impalcato, 1, 1);
            Tw.WriteLine(indicevicino + " 'Quota");
            Tw.WriteLine((6).ToString() + " 'Tipo Elemento PIASTRA");
            Tw.WriteLine((spiastra).ToString() + "' Spessore ");
            ni = 1;
            // ni runs from 1 to nloop, and loopE[ni - 1] is the loop written.
            for (; ni < nloop + 1; ni++)
            {           
                Tw.WriteLine((loopE[ni - 1].Size).ToString() + " 'NVERTICI");
                for (int j = 0; j < loopE[ni - 1].Size; j++)
                {
                    Autodesk.Revit.DB.XYZ P = loopE[ni - 1][j];
                    Tw.WriteLine(Math.Round(P.X * Feet_met, 3).ToString() + " 'X Vertice Piastra/Platea");
                    Tw.WriteLine(Math.Round(P.Y * Feet_met, 3).ToString() + " 'Y Vertice Piastra/Platea");
                    Tw.WriteLine(Math.Round(P.Z * Feet_met, 3).ToString() + " 'Z Vertice Piastra/Platea");
                }
            }
            FormatoInt.WriteLine("*****************************");
            Scrivi_Header_ElementoInternedio(impalcato, 1, 1);
            FormatoInt.WriteLine((6).ToString() + " 'Tipo Elemento PIASTRA");
            FormatoInt.WriteLine((spiastra / 100).ToString() + "' Spessore ");
            ni = 1;
            for (; ni < nloop + 1; ni++)
            {
                FormatoInt.WriteLine((loopE[ni - 1].Size).ToString() + " 'NVERTICI");
                for (int j = 0; j < loopE[ni - 1].Size; j++)
                {
                    Autodesk.Revit.DB.XYZ P = loopE[ni - 1][j];
                    FormatoInt.WriteLine(Math.Round(P.X * Feet_met, 3).ToString() + " 'X Vertice Piastra/Platea");
                    FormatoInt.WriteLine(Math.Round(P.Y * Feet_met, 3).ToString() + " 'Y Vertice Piastra/Platea");
                    FormatoInt.WriteLine(Math.Round(P.Z * Feet_met, 3).ToString() + " 'Z Vertice Piastra/Platea");
                }
            }
        }
        /// <summary>
        /// Dispatches every selected element. The checks on family instances are independent, so
        /// one instance can match several of them, for example a column whose type also has TipoCDS
        /// 1; it is then written once by each matching reader and counted once for each. retvalue
        /// is the count shown to the user.
        /// </summary>
        private void LeggiElementiCDS()
        {
            Autodesk.Revit.UI.Selection.Selection Selezione = MyDoc.Selection;
            int retvalue=0;
            foreach (Autodesk.Revit.DB.ElementId elemId in Selezione.GetElementIds() )
            {
                Autodesk.Revit.DB.Element elem = MyDoc.Document.GetElement(elemId);
                if (elem is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance famIstance1 = elem as Autodesk.Revit.DB.FamilyInstance;
                    if (famIstance1.StructuralType==Autodesk.Revit.DB.Structure.StructuralType.Column)
                    {
                        LeggiPilastro(famIstance1);
                        retvalue++;
                    }
                    if ((famIstance1.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam) || (famIstance1.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Brace))
                    {
                        Autodesk.Revit.DB.ElementId Idtipso = famIstance1.GetTypeId();
                        // Beam and brace families whose name contains AS_EXT_BEAM are skipped and
                        // not counted.
                        if (! (MyDoc.Document.GetElement(Idtipso) as Autodesk.Revit.DB.ElementType).FamilyName.Contains("AS_EXT_BEAM")) {
                            LeggiTrave(famIstance1);
                            retvalue++;
                        }
                    }
                    if (famIstance1.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Footing)
                    { 
                        if (LeggiPlinto(famIstance1)) retvalue++;
                    }
                    // LeggiTipoFamigliaCDS scans the type's parameters again on each of these
                    // three calls. Only the values 1, 1000 and 2000 lead to a reader.
                    if (LeggiTipoFamigliaCDS(famIstance1) == 1) {
                        LeggiSolaioCDS(famIstance1);
                        retvalue++;
                    }
                    if (LeggiTipoFamigliaCDS(famIstance1) == 1000)
                    {
                        if (LeggiMuroCDW(famIstance1)) retvalue++;
                    }
                    if (LeggiTipoFamigliaCDS(famIstance1) == 2000)
                    {
                        if (LeggiParatiaCDB(famIstance1)) retvalue++;
                    }
                    // Extended RALRANOR_ parameters are written for every family instance, whether or
                    // not it was counted above.
                    LeggiParametriEstesiCDS(famIstance1);
               }
                if (elem is Autodesk.Revit.DB.Wall)
                {
                    // Both wall readers are called. Each returns at once unless the wall's
                    // structural usage suits it, so at most one of them writes a block.
                    LeggiSettoGenerico(elem as Autodesk.Revit.DB.Wall);
                    LeggiTamponatura(elem as Autodesk.Revit.DB.Wall);
                    // The wall is counted even when neither reader wrote anything, for example a
                    // load-bearing wall without analytical loops.
                    retvalue++;
                    LeggiParametriEstesiELEMCDS(elem);
                }
                if (elem is Autodesk.Revit.DB.Floor)
                {
                    LeggiImpalcato(elem as Autodesk.Revit.DB.Floor);
                    retvalue++;
                    LeggiParametriEstesiELEMCDS(elem);
                }
            }
            // The end marker goes to Tw only. FormatoInt has no end marker.
            Tw.WriteLine("FINE FILE");
            label1.Text = "Numero elementi strutturali riconosciuti :" + retvalue.ToString();
            label2.Text = "File  :" + percorsofile + "OutCadToInterm.txt";
            // With no recognised elements, both labels are replaced by an error message. The files
            // have already been written with their headers.
            if (retvalue < 1)
            {
                label1.Text = "ERRORE";
                label2.Text = "NESSUN ELEMENTO IDENTIFICATO";
            }

        }

        /// <summary>
        /// Writes "name:enum" for every BuiltInParameter the element has to a fixed file on drive
        /// C. For a parameter the element lacks, get_Parameter returns null and the Definition
        /// access throws. The catch logs that to the console and the loop goes on to the next
        /// value.
        /// </summary>
        private void Stampa_BuiltinParam(Autodesk.Revit.DB.FamilyInstance elem)
        {
            StreamWriter ff = new StreamWriter("C:\\BuiltInParameter.txt");
            foreach (BuiltInParameter p in Enum.GetValues(typeof(BuiltInParameter)))
            {
                try
                {
                    Autodesk.Revit.DB.Parameter value = elem.get_Parameter(p);
                    ff.WriteLine(value.Definition.Name + ":" + p.ToString());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Errore: " + ex.Message);
                }
            }
            ff.Close();
        }
        /// <summary>
        /// Lists the family parameter names of a family document, one per line. Dictionary.Add
        /// throws if two parameters share a name.
        /// </summary>
        private void Stampa_FamilyTypeParam(Autodesk.Revit.UI.UIDocument Uidoc)
        {
            Autodesk.Revit.DB.FamilyManager manager = Uidoc.Document.FamilyManager;
            int numberOfParameters = manager.Parameters.Size;

            StreamWriter ff = new StreamWriter("C:\\FamlyTypeParameter.txt");

            Dictionary<string, Autodesk.Revit.DB.FamilyParameter> dictionary = new Dictionary<string, Autodesk.Revit.DB.FamilyParameter>(numberOfParameters);
            foreach (Autodesk.Revit.DB.FamilyParameter parameter in manager.Parameters)
            {
                string key = parameter.Definition.Name;
                dictionary.Add(key, parameter);
                ff.WriteLine(key);
            }

            List<string> names = new List<string>(dictionary.Keys);
            names.Sort();
            ff.Close();
        }
       
        /// <summary>
        /// Built-in justification parameters take priority over the type parameters "Asse
        /// Allineato" and "Zcor". When neither is present the code stays 0, and LeggiTrave then
        /// applies no shift.
        /// </summary>
        private void Leggi_DatiGiustificazioneTrave(Autodesk.Revit.DB.FamilyInstance aTrave,out double offsetParalleloZ,out int GiustVert, out int GiustOriz)
        {
            GiustVert = 0;
            GiustOriz = 0;
            offsetParalleloZ = 0.0;

            if (aTrave.get_Parameter(BuiltInParameter.Y_JUSTIFICATION) != null)
            {
                // The Y_JUSTIFICATION value becomes the vertical code used by LeggiTrave's first
                // switch: 0 means no shift, 1 means the upper half-depth and 2 means the full
                // depth.
                GiustVert = aTrave.get_Parameter(BuiltInParameter.Y_JUSTIFICATION).AsInteger();
            }
            else
            {
                if (aTrave.Symbol.LookupParameter("Asse Allineato") != null)
                {
                    GiustVert = aTrave.Symbol.LookupParameter("Asse Allineato").AsInteger();
                }
            }
            if (aTrave.get_Parameter(BuiltInParameter.Z_JUSTIFICATION) != null )
            {
                // The Z_JUSTIFICATION value becomes the horizontal code used by LeggiTrave's
                // second switch.
                GiustOriz = aTrave.get_Parameter(BuiltInParameter.Z_JUSTIFICATION).AsInteger() ;
            }
            else if (aTrave.Symbol.LookupParameter("Zcor") != null)
            {
                GiustOriz = aTrave.Symbol.LookupParameter("Zcor").AsInteger();
            }

        }
        /// <summary>
        /// Resolves a family instance's top and base levels and their offsets in feet. A level
        /// parameter that is absent, or whose id matches no level, leaves that output null, and a
        /// missing offset leaves 0.
        /// </summary>
        private void Leggi_PianiPil_Top_Bottom(Autodesk.Revit.DB.FamilyInstance Istanza, out Autodesk.Revit.DB.Level LivelloBottom, out Autodesk.Revit.DB.Level LivelloTop, out double OffBottom, out double OffTop)
        {
            LivelloTop = null;
            LivelloBottom = null;
            OffBottom = 0.0;
            OffTop = 0.0;
            Autodesk.Revit.DB.ElementId IdLivelloTop;
            Autodesk.Revit.DB.ElementId IdLivelloBottom;
            Autodesk.Revit.DB.FilteredElementCollector flevel = GetElementsOfType(typeof(Level));
            //********  Piano Superiore  *************************************
            if (Istanza.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM) != null)
            {
                IdLivelloTop = Istanza.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId();
                LivelloTop = LivelloDaId(IdLivelloTop, flevel);
            }
            if (Istanza.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM) != null)
            {
                OffTop = Istanza.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).AsDouble();
            }
            //********  Piano Inferiore  *************************************
            if (Istanza.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM) != null)
            {
                IdLivelloBottom = Istanza.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM).AsElementId();
                LivelloBottom = LivelloDaId(IdLivelloBottom, flevel);
            }
            if (Istanza.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM) != null)
            {
                OffBottom = Istanza.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).AsDouble();
            }
        }
        /// <summary>
        /// The wall version reads the top level from FAMILY_TOP_LEVEL_PARAM but the base level and
        /// both offsets from wall-specific parameters. The unconnected height is returned in feet.
        /// </summary>
        private void Leggi_PianiWall_Top_Bottom(Autodesk.Revit.DB.Wall Muro, out Autodesk.Revit.DB.Level LivelloBottom, out Autodesk.Revit.DB.Level LivelloTop, out double OffBottom, out double OffTop, out double Hmuro)
        {
            LivelloTop = null;
            LivelloBottom = null;
            OffBottom = 0.0;
            OffTop = 0.0;
            Hmuro = 0.0;
            Autodesk.Revit.DB.ElementId IdLivelloTop;
            Autodesk.Revit.DB.ElementId IdLivelloBottom;
            Autodesk.Revit.DB.FilteredElementCollector flevel = GetElementsOfType(typeof(Level));
            //********  Piano Superiore  *************************************
            if (Muro.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM) != null)
            {
                IdLivelloTop = Muro.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId();
                LivelloTop = LivelloDaId(IdLivelloTop, flevel);
            }
            if (Muro.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET) != null)
            {
                OffTop = Muro.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDouble();
            }
            //********  Piano Inferiore  *************************************
            if (Muro.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT) != null)
            {
                IdLivelloBottom = Muro.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                LivelloBottom = LivelloDaId(IdLivelloBottom, flevel);
            }
            if (Muro.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET) != null)
            {
                OffBottom = Muro.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            }
            if (Muro.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM) != null)
            {
                Hmuro = Muro.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            }
        }
        /// <summary>
        /// Returns the index of the lowest level strictly above the given Z, which is in feet. With
        /// levels 0, 3 and 6 m: Z at 1 m gives index 1, Z at 3 m gives index 2, and Z at 6 m or
        /// above gives 0, because no level qualifies and Index keeps its start value.
        /// </summary>
        private int GetElevation_Setto(double Z_Setto)
        {
            /********************************************************************************
            Valore della quota di Z del setto trasformato in metri */
            double ZS = 0.0;
            int i;
            int Index = 0;
            double Delta = 99999;
            ZS = Math.Round(Z_Setto * Feet_met, 3);
            for (i = 0; i < LevelCounter; i++)
            {
                // The difference must be positive, so a level at exactly the same height is never
                // chosen.
                if (((Listalivelli[i].quota - ZS) < Delta) && ((Listalivelli[i].quota - ZS) > 0))
                {
                    Delta = Listalivelli[i].quota - ZS;
                    Index = i;
                }
            }
            return Index;
        }
        /// <summary>
        /// Double values are taken as radians and returned in degrees rounded to 5 decimals, so pi
        /// gives 180. Integer values are returned unchanged, and any other storage type gives 0.
        /// </summary>
        private double EstraiAngoloDaParametro(Autodesk.Revit.DB.Parameter aParam)
        {
            double retvalue = 0.0;
            if (aParam.StorageType==StorageType.Double)
            { 
                retvalue = Math.Round(aParam.AsDouble() * 180 / Math.PI, 5);
            }
            if (aParam.StorageType==StorageType.Integer)
            { 
                retvalue = aParam.AsInteger();
            }
            return retvalue;
        }
        /// <summary>
        /// Returns 1 for names longer than 9 characters that start with "RALRANOR_" in any letter case.
        /// "ralranor_Classe" qualifies, while "RALRANOR_" on its own does not.
        /// </summary>
        private int Is_parametroExtCDS(Autodesk.Revit.DB.Parameter aParam)
        {
            int retvalue=0;
            string Pname = "";
            Pname = aParam.Definition.Name;
            if (Pname.Length > 9)
            {
                // The prefix is compared after ToUpper, so the stored parameter name may use any
                // letter case.
                if (Pname.Substring(0, 9).ToUpper().Trim() == "RALRANOR_")
                {
                    retvalue = 1;
                }
            }
            return retvalue;
        }
        /// <summary>
        /// Converts a RALRANOR_ parameter value to text. Doubles are rounded to 5 decimals in
        /// Revit's internal units with no conversion, integers are written as they are, and a null
        /// string becomes empty. ElementId and other storage types give an empty string.
        /// </summary>
        private string ParametrtoExtCDS(Autodesk.Revit.DB.Parameter aParam)
        {
            string retvalue="";
            if (aParam.StorageType == StorageType.Double)
            {
                retvalue = Math.Round(aParam.AsDouble(),5).ToString();
            }
            if (aParam.StorageType == StorageType.Integer)
            {
                retvalue = aParam.AsInteger().ToString();
            }
            if (aParam.StorageType == StorageType.String)
            {
                retvalue = aParam.AsString() ?? "";
            }
            return retvalue;
        }

        /// <summary>
        /// Doubles are taken as feet and returned as metres rounded to 3 decimals, so 1.5 ft gives
        /// 0.457. Integer values are multiplied by the same factor, and any other storage type
        /// gives 0.
        /// </summary>
        private double EstraiLunghezzaDaParametro(Autodesk.Revit.DB.Parameter aParam)
        {
            double retvalue = 0.0;
            if (aParam.StorageType == StorageType.Double)
            {
                retvalue = Math.Round(aParam.AsDouble() * Feet_met, 3);
            }
            if (aParam.StorageType==StorageType.Integer)
            { 
                retvalue = Math.Round(aParam.AsInteger()* Feet_met, 3);
            }
            return retvalue;
        }
        /// <summary>
        /// Returns the integer value only for Integer storage. A double or string parameter gives
        /// 0.
        /// </summary>
        private int EstraiInteroDaParametro(Autodesk.Revit.DB.Parameter aParam)
        {
            int retvalue = 0;
            switch (aParam.StorageType)
            {
 		        case StorageType.Integer:
                    retvalue = aParam.AsInteger();
                        break;
            }
            return retvalue;

        }

        /// <summary>
        /// Builds a 20-slot table of section values from the type's parameters. Slots 0 to nparam-1
        /// hold the section parameters in centimetres and slot 19 holds the "Magrone" value. The
        /// half-depths Hi and Hs and the half-widths Bs and Bd, in metres, feed the justification
        /// shifts in LeggiTrave.
        /// </summary>
        private double[] LeggiSezioneBeam(Autodesk.Revit.DB.FamilyInstance beam, out int nparam, out int tiposez, out double Hi, out double Hs, out double Bs, out double Bd)
        {
            double[] TavolaParBeam = new double[20];
            double dp0, dp1, dp2, bp0, bp1;
            double h1p, bp2;
            double magropar;
            Autodesk.Revit.DB.ElementId Idtipso = beam.GetTypeId();
            string familytipo = MyDoc.Document.GetElement(Idtipso).Name.ToLower();
            TavolaParBeam.Initialize();
            bp0 = 0;
            bp1 = 0;
            dp0 = 0;
            dp1 = 0;
            dp2 = 0;
            h1p = 0;
            bp2 = 0;
            magropar = 0;
            Hi = 0.0;
            Hs = 0.0;
            Bs = 0.0;
            Bd = 0.0;
            nparam = 0;
            tiposez = 1;
            Idtipso = beam.GetTypeId();
            // Parameters are matched by exact name, and the form code is set by whichever of Seat,
            // seduta, Ala or Diam is read last. For example, a type with both Ala and Diam ends up
            // as form 2 or form 5 depending on parameter order.
            foreach (Autodesk.Revit.DB.Parameter p in MyDoc.Document.GetElement(Idtipso).Parameters)
            {
                if (p.Definition.Name == "b")
                { bp0 = EstraiLunghezzaDaParametro(p); }
                if (p.Definition.Name == "h")
                { dp0 = EstraiLunghezzaDaParametro(p); }
                if ((p.Definition.Name == "Seat") || (p.Definition.Name == "seduta"))
                { bp1 = EstraiLunghezzaDaParametro(p); tiposez = 2; }
                if (p.Definition.Name == "h1")
                { dp1 = EstraiLunghezzaDaParametro(p); }
                if (p.Definition.Name == "Ala")
                { bp2 = EstraiLunghezzaDaParametro(p); tiposez = 2; }
                if (p.Definition.Name == "Anima")
                { magropar = EstraiLunghezzaDaParametro(p); }
                if (p.Definition.Name == "Nervatura")
                { dp2 = EstraiLunghezzaDaParametro(p); }
                if (p.Definition.Name == "Suola")
                { h1p = EstraiLunghezzaDaParametro(p); }
                if (p.Definition.Name == "Diam")
                { bp0 = EstraiLunghezzaDaParametro(p); tiposez = 5; }
            }
            // A type left as rectangular but missing b or h becomes form 5 with a zero diameter.
            // Its single value is then 0.
            if (((bp0 * dp0) == 0) && (tiposez == 1))
            {
                tiposez = 5;
                bp0 = 0.0;
            }
            switch (tiposez)
            {
                // Rectangle: b 0.3 m and h 0.5 m give slot values of about 30 and 50, with Hi = Hs
                // = 0.25 and Bs = Bd = 0.15.
                case 1:
                    {
                        nparam = 2;
                        Hi = dp0 / 2;
                        Hs = dp0 / 2;
                        Bs = bp0 / 2;
                        Bd = bp0 / 2;
                        TavolaParBeam[0] = bp0 * 100;
                        TavolaParBeam[1] = dp0 * 100;
                        TavolaParBeam[19] = 0.0;
                        break;
                    }
                case 2:
                    {
                        nparam = 6;
                        TavolaParBeam[19] = 0.0;

                        // With an Ala width the section is treated as an inverted T. The width is
                        // Ala, the depth is Suola plus Nervatura, and each side overhang is (Ala
                        // minus Anima)/2. Ala 1.0, Anima 0.3, Suola 0.4 and Nervatura 0.2 give
                        // slots 35, 30, 35, 60, 40, 20 and slot 19 = 100.
                        if (bp2 > 0.0001)   //Trave con sezione a ⊥
                        {
                            bp0 = bp2;
                            dp0 = h1p + dp2;
                            dp1 = dp2;
                            bp1 = (bp2 - magropar) / 2;
                            TavolaParBeam[19] = bp2 * 100;
                        }
                        Hi = dp0 / 2;
                        Hs = dp0 / 2;
                        Bs = bp0 / 2;
                        Bd = bp0 / 2;
                        // For a seated section without Ala, the same six slots hold: seat, b minus
                        // both seats, seat, h, h minus h1, and h1, all in centimetres.
                        TavolaParBeam[0] = bp1 * 100;
                        TavolaParBeam[1] = (bp0 - 2 * bp1) * 100;
                        TavolaParBeam[2] = TavolaParBeam[0];
                        TavolaParBeam[3] = dp0 * 100;
                        TavolaParBeam[4] = (dp0 - dp1) * 100;
                        TavolaParBeam[5] = dp1 * 100;
                        break;
                    }
                // Circle: slot 0 is the radius in centimetres, so Diam 0.4 gives about 20. All
                // four half-dimensions equal the radius in metres.
                case 5:
                    {
                        nparam = 1;
                        Hi = bp0 / 2;
                        Hs = bp0 / 2;
                        Bs = bp0 / 2;
                        Bd = bp0 / 2;
                        TavolaParBeam[0] = bp0 / 2 * 100;
                        TavolaParBeam[19] = 0.0; //magro
                        break;
                    }
                case 0:
                    break;
                case 6:
                    break;

            }
            return TavolaParBeam;
        }

        /// <summary>
        /// Returns the integer TipoCDS type parameter. It returns 0 when the parameter is absent or
        /// not integer-stored, and the last match wins if the name repeats.
        /// </summary>
        private int LeggiTipoFamigliaCDS(Autodesk.Revit.DB.FamilyInstance elementocds) {
            int recValue = 0;
            Autodesk.Revit.DB.ElementId Idtipso = elementocds.GetTypeId();
            foreach (Autodesk.Revit.DB.Parameter p in MyDoc.Document.GetElement(Idtipso).Parameters)
            { 
                if (p.Definition.Name == "TipoCDS") {
                    recValue = EstraiInteroDaParametro(p);
                }
            }
            return recValue;
        }
        /// <summary>
        /// Writes "[ID_ELEM&lt;id&gt;]" only once, and only if the element has at least one RALRANOR_
        /// parameter. Type parameters are written before instance parameters, each as NAME=value
        /// with the name in upper case. A name present on both the type and the instance is written
        /// twice.
        /// </summary>
        private int LeggiParametriEstesiCDS(Autodesk.Revit.DB.FamilyInstance elementocds)
        {
            int elementopostestampato = 0;
            string pNomevalore = "";
            string pname = "";
            string Descrizioneelemento = "";
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            Autodesk.Revit.DB.ElementId Idtipso = elementocds.GetTypeId();
            Autodesk.Revit.DB.Element el1 = MyDoc.Document.GetElement(Idtipso);
            // ****** Parametri di tipo associati alla famiglia  **********
            Descrizioneelemento = "[ID_ELEM" + elementocds.Id.IntegerValue.ToString() +"]";
            foreach (Autodesk.Revit.DB.Parameter p in el1.Parameters)
            {
                if (Is_parametroExtCDS(p)==1)
                {
                    if (elementopostestampato == 0)
                    { 
                        elementopostestampato = 1;
                        FormatoExt.WriteLine(Descrizioneelemento);
                    }
                    pname = p.Definition.Name.ToUpper();
                    pNomevalore = ParametrtoExtCDS(p);
                    FormatoExt.WriteLine(pname+"="+pNomevalore);
                }
            }
            //******* Parametri di istanza famiglia ******************************
            Ps = elementocds.Parameters;
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();
                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    if (Is_parametroExtCDS(param) == 1)
                    {
                        if (elementopostestampato == 0)
                        {
                            elementopostestampato = 1;
                            FormatoExt.WriteLine(Descrizioneelemento);
                        }
                        pname = param.Definition.Name.ToUpper();
                        pNomevalore = ParametrtoExtCDS(param);
                        FormatoExt.WriteLine(pname + "=" + pNomevalore);
                    }
                }
            }
            // Returns 1 whether or not any parameter was written. The caller ignores the value.
            return 1;
        }
        /// <summary>
        /// Same output as LeggiParametriEstesiCDS, but accepts any element, so walls and floors can
        /// have their RALRANOR_ type and instance parameters written to FormatoExt.
        /// </summary>
        private int LeggiParametriEstesiELEMCDS(Autodesk.Revit.DB.Element elementocds)
        {
            int elementopostestampato = 0;
            string pNomevalore = "";
            string pname = "";
            string Descrizioneelemento = "";
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            Autodesk.Revit.DB.ElementId Idtipso = elementocds.GetTypeId();
            Autodesk.Revit.DB.Element el1 = MyDoc.Document.GetElement(Idtipso);
            // ****** Parametri di tipo associati alla famiglia  **********
            Descrizioneelemento = "[ID_ELEM" + elementocds.Id.IntegerValue.ToString() + "]";
            foreach (Autodesk.Revit.DB.Parameter p in el1.Parameters)
            {
                if (Is_parametroExtCDS(p) == 1)
                {
                    if (elementopostestampato == 0)
                    {
                        elementopostestampato = 1;
                        FormatoExt.WriteLine(Descrizioneelemento);
                    }
                    pname = p.Definition.Name.ToUpper();
                    pNomevalore = ParametrtoExtCDS(p);
                    FormatoExt.WriteLine(pname + "=" + pNomevalore);
                }
            }
            //******* Parametri di istanza famiglia ******************************
            Ps = elementocds.Parameters;
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();
                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    if (Is_parametroExtCDS(param) == 1)
                    {
                        if (elementopostestampato == 0)
                        {
                            elementopostestampato = 1;
                            FormatoExt.WriteLine(Descrizioneelemento);
                        }
                        pname = param.Definition.Name.ToUpper();
                        pNomevalore = ParametrtoExtCDS(param);
                        FormatoExt.WriteLine(pname + "=" + pNomevalore);
                    }
                }
            }
            return 1;
        }
        /// <summary>
        /// Scans the instance parameters by their Italian or English name. The angle is converted
        /// to degrees by EstraiAngoloDaParametro, and the reference level is resolved to a Level,
        /// or null when not found.
        /// </summary>
        private void LeggiParametriElementoTrave(Autodesk.Revit.DB.FamilyInstance trave, out Autodesk.Revit.DB.Level LivelloRif, out double angolo)
        {
            Autodesk.Revit.DB.ParameterSet Ps = null;
            Autodesk.Revit.DB.ParameterSetIterator iteratore;
            Autodesk.Revit.DB.Parameter param;
            Autodesk.Revit.DB.ElementId idTmp;
            Autodesk.Revit.DB.FilteredElementCollector flevel = GetElementsOfType(typeof(Level));
            angolo = 0.0;
            LivelloRif = null;
            Ps = trave.Parameters;
            if (!Ps.IsEmpty)
            {
                iteratore = Ps.ForwardIterator();
                while (iteratore.MoveNext())
                {
                    param = iteratore.Current as Autodesk.Revit.DB.Parameter;
                    if (param.Definition.Name == "Angolo" || param.Definition.Name == "Angle")
                    {
                        angolo = EstraiAngoloDaParametro(param);
                    }

                    if (param.Definition.Name == "Livello di riferimento" || param.Definition.Name == "Reference Level")
                    {
                        idTmp = param.AsElementId();
                        LivelloRif = LivelloDaId(idTmp, flevel);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the floor's analytical outline as vertex loops. Curves are taken in the order
        /// Revit returns them, and only each curve's end points are kept, so an arc becomes a
        /// chord. Returns null with nloop 0 when there is no analytical model.
        /// </summary>
        private RALRANORArrayForRevit.XYZArray[] Leggi_AnaliticoPiastra(Autodesk.Revit.DB.Floor piastra, out int nloop)
        {
            RALRANORArrayForRevit.XYZArray[] loopE = new RALRANORArrayForRevit.XYZArray[1000];
            Autodesk.Revit.DB.Structure.AnalyticalModel aM = piastra.GetAnalyticalModel( );
            nloop = 0;
            if (aM == null)
                return null;
            loopE.Initialize();
            Autodesk.Revit.DB.XYZ Pi, Pf, Pold;
            bool nuovoloop = true;
            Pold = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            foreach (Autodesk.Revit.DB.Curve c in aM.GetCurves(AnalyticalCurveType.ActiveCurves))
            {
                RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(c.Tessellate());
                Pi = Arr[0];
                Pf = Arr[Arr.Size - 1];
                // The first curve of each loop adds its start point and records it as the loop's
                // origin in Pold.
                if (nuovoloop)
                {
                    nloop++;
                    loopE[nloop - 1] = new RALRANORArrayForRevit.XYZArray(0);
                    loopE[nloop - 1].Append(Pi);
                    Pold = Pi;
                    nuovoloop = false;
                }
                // A curve ending back at the origin closes the loop without repeating that point,
                // and the next curve starts a new loop. For curves A-B, B-C, C-D and D-A the loop
                // is A, B, C, D.
                if (Distanza3D(Pold, Pf) < precisioneFeet)
                {
                    nuovoloop = true;
                }
                else
                {
                    loopE[nloop - 1].Append(Pf);
                }
            }
            return loopE;
        }
        /// <summary>
        /// Takes the first Solid in the geometry, finds the overall top and bottom Z in feet over
        /// all of its tessellated edge points, then chains the edges lying entirely at the top Z
        /// into loops with the same closing rule as the analytical reader. Without a solid it
        /// returns with nloop 0, zmax -1e100 and zmin 1e100.
        /// </summary>
        private RALRANORArrayForRevit.XYZArray[] Leggi_Loop_estradossoImpalcato(Autodesk.Revit.DB.GeometryElement ObArr, out double zmax,out double zmin, out int nloop)
        {
            RALRANORArrayForRevit.XYZArray[] loopE = new RALRANORArrayForRevit.XYZArray[1000];
            Autodesk.Revit.DB.Solid sol = null;
            loopE.Initialize();
            bool nuovoloop = true;
            nloop = 0;
            zmax = -1e+100;
            zmin = -zmax;
            foreach (GeometryObject g in ObArr)
            {
                if (g is Autodesk.Revit.DB.Solid)
                {
                    sol = g as Autodesk.Revit.DB.Solid;
                    break;
                }
            }
            if (sol == null)
            {
                return loopE;
            }
            foreach (Autodesk.Revit.DB.Edge e in sol.Edges)
            {
                RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(e.Tessellate());
                for (int n = 0; n < Arr.Size; n++)
                {
                    Autodesk.Revit.DB.XYZ P = Arr[n];
                    if (P.Z > zmax)
                        zmax = P.Z;
                    if (P.Z < zmin)
                        zmin = P.Z;
                }
            }

            Autodesk.Revit.DB.XYZ Pi, Pf, Pold;
            Pold = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            foreach (Autodesk.Revit.DB.Edge e in sol.Edges)
            {
                RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(e.Tessellate());
                Pi = Arr[0];
                Pf = Arr[Arr.Size - 1];
                // An edge belongs to the top face only when both of its end points are within
                // about 1 mm of the top Z.
                if ( (Math.Abs(Pi.Z-zmax) < precisioneFeet) && ( (Math.Abs(Pf.Z-zmax) < precisioneFeet)))
                {
                    if (nuovoloop)
                    {
                        nloop++;
                        loopE[nloop - 1] = new RALRANORArrayForRevit.XYZArray(0);
                        loopE[nloop - 1].Append(Pi);
                        Pold = Pi;
                        nuovoloop = false;
                    }
                    if (Distanza3D(Pold, Pf) < precisioneFeet)
                    {
                        nuovoloop = true;
                    }
                    else
                    {
                        loopE[nloop - 1].Append(Pf);
                    }
                }
            }
            return loopE;
        }
        /// <summary>
        /// Computes the axis-aligned minimum and maximum of the end points of every edge of each
        /// Solid and of each bare Edge in the geometry. Returns false, with the outputs left at
        /// plus and minus 1e100, when neither kind of object is present.
        /// </summary>
        private bool Leggi_Estensioni_oggetto(Autodesk.Revit.DB.GeometryElement ObArr, out Autodesk.Revit.DB.XYZ APmin, out Autodesk.Revit.DB.XYZ APmax)
        {
            RALRANORArrayForRevit.MXYZ P1, P2;
            bool retval = false;
            // MXYZ's fields must all be assigned before the struct can be used, so all six start
            // at the opposite extremes.
            P1.X = 1e+100;
            P1.Y = 1e+100;
            P1.Z = 1e+100;
            P2.X = -1e+100;
            P2.Y = -1e+100;
            P2.Z = -1e+100;
            Autodesk.Revit.DB.XYZ Pi;
            foreach (GeometryObject g in ObArr)
            {
                if (g is Autodesk.Revit.DB.Solid)
                {
                    foreach (Autodesk.Revit.DB.Edge e in (g as Autodesk.Revit.DB.Solid).Edges)
                    {
                        RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(e.Tessellate());
                        Pi = Arr[0];
                        retval = true;
                        if (Pi.X < P1.X) { P1.X = Pi.X; }
                        if (Pi.Y < P1.Y) { P1.Y = Pi.Y; }
                        if (Pi.Z < P1.Z) { P1.Z = Pi.Z; }
                        if (Pi.X > P2.X) { P2.X = Pi.X; }
                        if (Pi.Y > P2.Y) { P2.Y = Pi.Y; }
                        if (Pi.Z > P2.Z) { P2.Z = Pi.Z; }
                        Pi = Arr[Arr.Size - 1];
                        if (Pi.X < P1.X) { P1.X = Pi.X; }
                        if (Pi.Y < P1.Y) { P1.Y = Pi.Y; }
                        if (Pi.Z < P1.Z) { P1.Z = Pi.Z; }
                        if (Pi.X > P2.X) { P2.X = Pi.X; }
                        if (Pi.Y > P2.Y) { P2.Y = Pi.Y; }
                        if (Pi.Z > P2.Z) { P2.Z = Pi.Z; }
                    }
                }
                if (g is Autodesk.Revit.DB.Edge)
                {
                    RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray((g as Autodesk.Revit.DB.Edge).Tessellate());
                    Pi = Arr[0];
                    retval = true;
                    if (Pi.X < P1.X) { P1.X = Pi.X; }
                    if (Pi.Y < P1.Y) { P1.Y = Pi.Y; }
                    if (Pi.Z < P1.Z) { P1.Z = Pi.Z; }
                    if (Pi.X > P2.X) { P2.X = Pi.X; }
                    if (Pi.Y > P2.Y) { P2.Y = Pi.Y; }
                    if (Pi.Z > P2.Z) { P2.Z = Pi.Z; }
                    Pi = Arr[Arr.Size - 1];
                    if (Pi.X < P1.X) { P1.X = Pi.X; }
                    if (Pi.Y < P1.Y) { P1.Y = Pi.Y; }
                    if (Pi.Z < P1.Z) { P1.Z = Pi.Z; }
                    if (Pi.X > P2.X) { P2.X = Pi.X; }
                    if (Pi.Y > P2.Y) { P2.Y = Pi.Y; }
                    if (Pi.Z > P2.Z) { P2.Z = Pi.Z; }
                }
            }
            APmin = new Autodesk.Revit.DB.XYZ(P1.X, P1.Y, P1.Z);
            APmax = new Autodesk.Revit.DB.XYZ(P2.X, P2.Y, P2.Z);
            return retval;
        }
        /// <summary>
        /// Rebuilds the wall's analytical outline as closed vertex loops, in the same way as
        /// Leggi_AnaliticoPiastra. It also keeps track of which loop holds the highest Z seen, at a
        /// curve start or end. Before returning, that loop is moved into the last slot, because
        /// LeggiSettoGenerico treats the last loop as the outer perimeter. Returns null with nloop 0
        /// when the wall has no analytical model.
        /// </summary>
        private RALRANORArrayForRevit.XYZArray[] Leggi_AnaliticoSetto(Autodesk.Revit.DB.Wall muro, out int nloop)
        {
            RALRANORArrayForRevit.XYZArray[] loopE = new RALRANORArrayForRevit.XYZArray[1000];
            Autodesk.Revit.DB.Structure.AnalyticalModel aM = muro.GetAnalyticalModel();

            loopE.Initialize();
            nloop = 0;
            if (aM == null)
                return null;
            Autodesk.Revit.DB.XYZ Pi, Pf, Pold;
            bool nuovoloop = true;
            Pold = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            double zmax = -1e+20;
            int nloopMaximun = 0;

            foreach (Autodesk.Revit.DB.Curve c in aM.GetCurves(AnalyticalCurveType.ActiveCurves))
            {
                RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(c.Tessellate());
                Pi = Arr[0];
                Pf = Arr[Arr.Size - 1];
                if (nuovoloop)
                {
                    nloop++;
                    loopE[nloop - 1] = new RALRANORArrayForRevit.XYZArray(0);
                    loopE[nloop - 1].Append(Pi);
                    Pold = Pi;  
                    nuovoloop = false;
                }
                // nloopMaximun records the 1-based number of the loop that contains the highest
                // start or end Z seen so far.
                if (Pi.Z > zmax)
                {
                    zmax = Pi.Z;
                    nloopMaximun = nloop;
                }

                if (Pf.Z > zmax)
                {
                    zmax = Pf.Z;
                    nloopMaximun = nloop;
                }

                if (Distanza3D(Pold, Pf) < precisioneFeet)
                {
                    nuovoloop = true;
                }
                else
                {
                    loopE[nloop - 1].Append(Pf);
                }
            }
            // The two loops are swapped by copying vertex by vertex. With nloop 3 and the highest
            // point in loop 1, loopE[2] receives loop 1's vertices and loopE[0] receives loop 3's.
            // With no curves, both counters are 0 and nothing is swapped.
            if (nloopMaximun != nloop)
            {
                RALRANORArrayForRevit.XYZArray loopMax = new RALRANORArrayForRevit.XYZArray(0);
                for (int i=0; i < loopE[nloop-1].Size; i++)
                {
                    loopMax.Append(loopE[nloop - 1][i]);
                }
                loopE[nloop - 1] = new RALRANORArrayForRevit.XYZArray(0);
                for (int i = 0; i < loopE[nloopMaximun - 1].Size; i++)
                {
                    loopE[nloop - 1].Append(loopE[nloopMaximun- 1][i]);
                }
                loopE[nloopMaximun - 1] = new RALRANORArrayForRevit.XYZArray(0);
                for (int i = 0; i < loopMax.Size; i++)
                {
                    loopE[nloopMaximun - 1].Append(loopMax[i]);
                }
            }
            return loopE;
        }

        /// <summary>
        /// Collects the end points of each curve in the geometry as segments, then chains them into
        /// loops regardless of their order or direction. Chaining needs more than two segments.
        /// Each loop lists the far end of each segment it uses, so triangle segments AB, BC and CA
        /// starting at A give the loop B, C, A.
        /// </summary>
        private RALRANORArrayForRevit.XYZArray[] Leggi_PerimetriSetto(Autodesk.Revit.DB.GeometryElement ObArr, out int nloop)
        {
            RALRANORArrayForRevit.XYZArray[] loopE = new RALRANORArrayForRevit.XYZArray[1000];
            TMianSegmento[] listaSegmenti = new TMianSegmento[1000];
            int indice, nvert;
            bool eseguicerca;
            loopE.Initialize();
            listaSegmenti.Initialize();
            nloop = 0;
            for (indice = 0; indice < listaSegmenti.Length; indice++)
            {
                // Every slot starts inactive. Only slots filled from curves become active and can
                // be picked up by the chaining.
                listaSegmenti[indice].attivo = false;
            }
            nvert = 0;
            Autodesk.Revit.DB.XYZ Pi, Pf;
            foreach (GeometryObject g in ObArr)
            {
                if (g is Autodesk.Revit.DB.Curve)
                {
                    RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(((Autodesk.Revit.DB.Curve)g).Tessellate());
                    Pi = Arr[0];
                    Pf = Arr[Arr.Size - 1];
                    nvert++;
                    listaSegmenti[nvert - 1].attivo = true;
                    listaSegmenti[nvert - 1].P0 = Pi;
                    listaSegmenti[nvert - 1].P1 = Pf;
                }
            }
            eseguicerca = false;
            if (nvert >2)
            { 
                eseguicerca = true;
            }
            // Each pass starts a new loop at an unused segment. It stops once every segment has
            // been used by some loop.
            while (eseguicerca)
            {
                nloop++;
                loopE[nloop - 1] = new RALRANORArrayForRevit.XYZArray(0);
                Pi = EstraiPrimoPunto(listaSegmenti, nvert);
                // A loop ends when no unused segment touches the current point, which happens once
                // the chain has returned to its start.
                while (EstraiSegmentoVicino(ref listaSegmenti, nvert, Pi, out Pf)>=0)
                {
                    loopE[nloop - 1].Append(Pf);
                    Pi = Pf;
                }

                eseguicerca = false;
                for (indice = 0; indice < nvert; indice++)
                {
                    if (listaSegmenti[indice].attivo)
                    {
                        eseguicerca = true;
                    }
                }
            }
            return loopE;
        }
        /// <summary>
        /// Finds the first unused segment that has either end within tolerance of PP, marks it
        /// used, returns its index and puts its other end in PP1. Returns -1, with PP1 at the
        /// origin, when no unused segment touches PP.
        /// </summary>
        private int EstraiSegmentoVicino(ref TMianSegmento[] ArraySegmenti, int nvert, Autodesk.Revit.DB.XYZ PP, out Autodesk.Revit.DB.XYZ PP1)
        { 
            for(int i=0; i<nvert; i++)
            {
                if (ArraySegmenti[i].attivo == true)
                {
                    if (Distanza3D(ArraySegmenti[i].P0, PP) < precisioneFeet)
                    { 
                        PP1 = ArraySegmenti[i].P1;
                        ArraySegmenti[i].attivo = false;
                        return i;
                    }
                    if (Distanza3D(ArraySegmenti[i].P1, PP) < precisioneFeet)
                    {
                        PP1 = ArraySegmenti[i].P0;
                        ArraySegmenti[i].attivo = false;
                        return i;
                    }
                }
            }
            PP1 = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            return -1;
        }
        /// <summary>
        /// Returns the start point of the first unused segment without marking it used. The
        /// chaining call that follows then consumes it from that same point.
        /// </summary>
        private Autodesk.Revit.DB.XYZ EstraiPrimoPunto(TMianSegmento[] ArraySegmenti, int nvert)
        {
            for (int i = 0; i < nvert; i++)
            {
                if (ArraySegmenti[i].attivo == true)
                {
                     return ArraySegmenti[i].P0;
                }
            }
            return new Autodesk.Revit.DB.XYZ(0, 0, 0);
        }
        /// <summary>
        /// Returns the highest Z in metres among the first tessellated points of the solid's edges,
        /// or -99999 when the solid has no edges.
        /// </summary>
        private double Determina_ZMax_Piastra(Autodesk.Revit.DB.GeometryObject Geom_Obj)
        { 
            Autodesk.Revit.DB.Solid sol = Geom_Obj as Autodesk.Revit.DB.Solid;
            double retval = -99999;
            foreach (Autodesk.Revit.DB.Edge e in sol.Edges)
            {
                RALRANORArrayForRevit.XYZArray Arr = new RALRANORArrayForRevit.XYZArray(e.Tessellate());
                if ((Arr[0].Z * Feet_met) > retval)
                {
                    retval = (Arr[0].Z * Feet_met);
                }
            }
            return retval;
        }
        
        /// <summary>
        /// Builds the member's local axes as matrix rows: row 0 is the unit axis, row 1 is that
        /// axis turned 90 degrees in plan and made horizontal, and row 2 is row 0 cross row 1. For
        /// a beam from (0,0,0) to (10,0,0) the rows are (1,0,0), (0,1,0) and (0,0,1).
        /// </summary>
        private double[,] Orientamento_Trave(Autodesk.Revit.DB.XYZ Pi, Autodesk.Revit.DB.XYZ Pf)
        {
            double[,] ret_matrice = new double[3, 3];
            int idir;
            int jdir;
            double px, py, pz, pn, pxy;
            ret_matrice.Initialize();
            px = Pf.X - Pi.X; py = Pf.Y - Pi.Y; pz = Pf.Z - Pi.Z; pn = Math.Sqrt(px * px + py * py + pz * pz); pxy = Math.Sqrt(px * px + py * py);

            idir = 0;
            for (; idir < 3; idir++)
            {
                jdir = 0;
                for (; jdir < 3; jdir++)
                {
                    ret_matrice[idir, jdir] = 0.0;
                }
            }
            // A member whose plan length is below the tolerance, such as a vertical brace, gets an
            // all-zero matrix, so LeggiTrave applies no justification shift to it.
            if (pxy < precisioneMetri)
            {
                return ret_matrice;
            }
            double ax = px/pn;
            double ay = py/pn;
            double az = pz/pn;
            ret_matrice[0, 0] = px / pn;
            ret_matrice[0, 1] = py / pn;
            ret_matrice[0, 2] = pz / pn;

            double bx = -py/pxy;
            double by = px/pxy;
            double bz = 0/pxy;
            ret_matrice[1, 0] = -py / pxy; ret_matrice[1, 1] = px / pxy; ret_matrice[1, 2] = 0 / pxy;
            // The Z component of row 2 works out to plan length divided by full length, which is
            // never negative. The vertical justification therefore never moves a member downward
            // along this axis.
            ret_matrice[2, 0] = ay * bz - az * by;
            ret_matrice[2, 1] = -ax * bz + az * bx;
            ret_matrice[2, 2] = ax * by - ay * bx;
            return ret_matrice;
        }
        private double Distanza3D(Autodesk.Revit.DB.XYZ P0, Autodesk.Revit.DB.XYZ P1)
        { 
            double px = P1.X - P0.X;
            double py = P1.Y - P0.Y;
            double pz = P1.Z - P0.Z;
            return Math.Sqrt(px * px + py * py + pz * pz);
        }
        /// <summary>
        /// Sorts the levels by elevation with a selection sort over a copy of the table. In the
        /// copy, -9999 marks entries already placed. Levels with equal elevations keep their
        /// collector order because the comparison is strict. For example, 3.0, 0.0, 6.0 becomes
        /// 0.0, 3.0, 6.0.
        /// </summary>
        private void RiordinaLivelli()
        {
            int i;
            int j;
            int indicemin = -1;
            double zmin = 1e+100;
            TMianLivelli[] newLivello = new TMianLivelli[50];
            newLivello.Initialize();
            //******  Copia lista in riordina e azzera lista originale  *****************
            for (i = 0; i < newLivello.Length; i++)
            {
                // All 50 slots are copied, but only the first LevelCounter are read back during
                // the sort.
                newLivello[i] = Listalivelli[i];
            }
            Listalivelli.Initialize();
            //*****  Scrittura nella lista livelli ordinata *********************
            for (i = 0; i < LevelCounter; i++)
            {
                zmin = 1.0E+100;
                indicemin = -1;
                for (j = 0; j < LevelCounter; j++)
                {
                    //**********  Esame lista livelli  **************************
                    if ((newLivello[j].tipolivello != -9999)
                    && (newLivello[j].quota < zmin))
                    {
                        indicemin = j;
                        zmin = newLivello[j].quota;
                    }
                }
                if (indicemin >= 0)
                {
                    Listalivelli[i] = newLivello[indicemin];
                    newLivello[indicemin].tipolivello = -9999;
                }
            }
        }

        private void Scrivi_Header_Elemento(Autodesk.Revit.DB.Element elem, int mesh, int submesh)
        {
            Autodesk.Revit.DB.ElementId ide = elem.GetTypeId();
            Autodesk.Revit.DB.Element el1 = MyDoc.Document.GetElement(ide);
            Tw.WriteLine(elem.Category.Name + "=" + el1.Name + "  @Part@" + submesh.ToString() + "/" + mesh.ToString());
            Tw.WriteLine((elem.Id.IntegerValue).ToString() + " 'id Element");
        }

        /// <summary>
        /// The FormatoInt header has the same two lines without the part suffix.
        /// </summary>
        private void Scrivi_Header_ElementoInternedio(Autodesk.Revit.DB.Element elem, int mesh, int submesh)
        {
            Autodesk.Revit.DB.ElementId ide = elem.GetTypeId();
            Autodesk.Revit.DB.Element el1 = MyDoc.Document.GetElement(ide);
            FormatoInt.WriteLine(elem.Category.Name + "=" + el1.Name);
            FormatoInt.WriteLine((elem.Id.IntegerValue).ToString() + " ' id Element");
        }

        private void LeggiCDS()
        {
            // The order matters: levels are read and sorted before the header is written, and the
            // header must precede the element blocks, which refer to levels by their sorted index.
            LeggiLivelli();
            RiordinaLivelli();
            HeaderFile_AND_Esporta_livelli();
            LeggiElementiCDS();
            // Only these two writers are closed here. FormatoExt and RevitToCDJFile stay open
            // until the finally block in Form1_Load.
            FormatoInt.Close();
            Tw.Close();
        }
        private void button1_Click(object sender, EventArgs e)
        {
            if (SATFileExport) { 
               // The SAT export runs after all text files have been written and closed, so it does
               // not depend on them.
               SalvaSelezioneSATfile();
            }
            Close();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }


    }
}
