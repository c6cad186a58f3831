/*
 * Keeps host points in a list that is read through Size and a zero-based indexer and grown by
 * Append. It starts either as a copy of a given list or empty with a set capacity. MXYZ is three
 * plain coordinates.
 */
using System.Collections.Generic;

namespace RALRANORArrayForRevit
{
    /// <summary>
    /// A growable list of points, filled from a tessellation or empty from new XYZArray(0).
    /// </summary>
    public class XYZArray
    {
        private List<Autodesk.Revit.DB.XYZ> punti;

        public XYZArray(IList<Autodesk.Revit.DB.XYZ> aPunti)
        {
            punti = new List<Autodesk.Revit.DB.XYZ>(aPunti);
        }

        public XYZArray(int capacita)
        {
            punti = new List<Autodesk.Revit.DB.XYZ>(capacita);
        }

        public int Size
        {
            get { return punti.Count; }
        }

        public Autodesk.Revit.DB.XYZ this[int indice]
        {
            // Reading an index outside 0 to Size − 1 throws ArgumentOutOfRangeException from the
            // list.
            get { return punti[indice]; }
        }

        public void Append(Autodesk.Revit.DB.XYZ aPunto)
        {
            punti.Add(aPunto);
        }
    }

    public struct MXYZ
    {
        public double X;
        public double Y;
        public double Z;
    }
}
