/*
 * Describes concrete cross-sections of three shapes (rectangle, circle and T), each holding its
 * dimensions in mm along with a midspan length. Each shape supplies what the catalog code relies
 * on. ToString gives a text key whose prefix and '; '-separated values are parsed back when the
 * catalog is written; MomentOfIntertia gives section properties in cm; WriteConcreteSection1 gives
 * a 96-byte geometry record. Rectangles and T shapes describe their outline as a list of corner
 * points and pass it to the shared polygon routine in the base class, while circles use closed
 * formulas. The static ToString overloads build the same key from raw dimensions without creating
 * a profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace MisaLin
{
    //// Classi profilo
    public abstract class ConcreteProfile : Profile
    {
        private ProfileType profile_type_;
        private double l_mgr_; // lunghezza mezzeria

        /// <summary>
        /// These values are the type codes stored as floats in the catalog file;
        /// ConcreteArchive.Load also reads codes 6 and 7, which have no member here.
        /// </summary>
        public enum ProfileType
        {
            R = 1,
            T = 2,
            C = 5,
        }

        protected ConcreteProfile(string name, int id_archive, ProfileType profile_type, double l_mgr = 0)
            : base(name, id_archive)
        {
            profile_type_ = profile_type;
            l_mgr_ = l_mgr;
        }

        //// Inerzia : x, y assi principali e a = area
        public abstract void MomentOfIntertia(out double ixg, out double iyg, out double ixy, out double aa);

        //// Getter e setter
        public ProfileType profile_type
        {
            get { return profile_type_; }
        }
        
        public double l_mgr
        {
            get { return l_mgr_; }
            set { l_mgr_ = value; }
        }

        //// Metodi

        // Scrive primo pezzo sezione in cds5 in relazione al profilo
        public abstract void WriteConcreteSection1(BinaryWriter bf);

        // Scrive secondo pezzo sezione in cds5 relativo alla lunghezza mezzeria comune per tutti i profili
        public virtual void WriteConcreteSection2(BinaryWriter bf)
        {
            // Writes 20 bytes: 16 zero bytes in the place where an INERZIE.DAT record holds the
            // four inertia values, then the midspan length as a float.
            byte[] b = new byte[16];
            bf.Write(b);
            bf.Write(Convert.ToSingle(l_mgr));
        }

        //// Utility 

        // Calcolo della area, inerzia della generica sezione a partire dai punti
        public void MomentOfIntertia(ref List<Tuple<double, double>> xy_tpl, out double ixg, out double iyg, out double ixy, out double aa)
        {
            // Sums area and first and second moments edge by edge over the points (x and y in cm),
            // then moves the second moments to the centroid with the parallel axis rule. The edge
            // from the last point back to the first is never visited, so the outline must start
            // and end on y = 0, where that edge adds nothing. Points must run clockwise with y
            // pointing up to give a positive area. An empty or zero-area list leaves aa at zero,
            // and the divisions then give NaN or infinity.
            double xi, xp, yi, yp, ai, xgs, ygs, xgi, ygi, ixgs, iygs, ixys, ixgi, iygi, ixyi = 0;


            ai = 0; aa = 0; xgs = 0; ygs = 0; xgi = 0; ygi = 0; ixgs = 0; iygs = 0; ixys = 0; ixgi = 0; iygi = 0; ixyi = 0;

            //// Calcola il perimetro della sezione in cls considerando la "larghezza di raccordo" pari a 0
            for (int i = 0; i < xy_tpl.Count - 1; i++)
            {
                xi = xy_tpl[i].Item1;
                xp = xy_tpl[i + 1].Item1;
                yi = xy_tpl[i].Item2;
                yp = xy_tpl[i + 1].Item2;
                // Signed area of the triangle formed by the origin and edge i. For a 30 × 50 cm
                // rectangle given as (0,0), (0,50), (30,50), (30,0), the three edges give 0, 750
                // and 750, so aa = 1500.
                ai = (xp * yi - xi * yp) / 2;
                aa = aa + ai;
                // xgs sums the moment about the x axis (weighted by y) and ygs the moment about
                // the y axis, which is why the centroid below takes ygi from xgs and xgi from ygs.
                xgs = xgs + ai * (yi + yp) / 3;
                ygs = ygs + ai * (xi + xp) / 3;
                ixgs = ixgs + ai * (yi * yi + yi * yp + yp * yp) / 6;
                iygs = iygs + ai * (xi * xi + xi * xp + xp * xp) / 6;
                ixys = ixys + ai * (xi * yi + xi * yp / 2 + xp * yi / 2 + xp * yp) / 6;
            }

            // Continuing the rectangle: xgs = 37500 gives ygi = 25 and ygs = 22500 gives xgi = 15.
            // With ixgs = 1,250,000, ixgi = 1,250,000 − 1500 × 25² = 312,500, which equals 30 ×
            // 50³ / 12.
            xgi = ygs / aa;
            ygi = xgs / aa;
            ixgi = ixgs - aa * ygi * ygi;
            iygi = iygs - aa * xgi * xgi;
            ixyi = ixys - aa * xgi * ygi;

            ixg = ixgi;
            iyg = iygi;
            ixy = ixyi;
        }
    }
    
    public class RectangularConcreteProfile : ConcreteProfile
    {
        double h_;
        double b_;

        public RectangularConcreteProfile(string name, int id_archive, double h, double b, double l_mgr = 0)
            : base(name, id_archive, ProfileType.R, l_mgr)
        {
            h_ = h;
            b_ = b;
            this.l_mgr = l_mgr;
        }

        // Calcola [cm] inerzia per profilo rettangolare da inserire nel file INERZIE.DAT
        public override void MomentOfIntertia(out double ixg, out double iyg, out double ixy, out double aa)
        {
            // Corners in cm run clockwise from the origin and end on y = 0, as the polygon routine
            // requires; height runs along y and width along x.
            List<Tuple<double, double>> xy_tpl = new List<Tuple<double, double>>();
            xy_tpl.Add(new Tuple<double, double>(0, 0));
            xy_tpl.Add(new Tuple<double, double>(0, h_ / 10));
            xy_tpl.Add(new Tuple<double, double>(b_ / 10, h_ / 10));
            xy_tpl.Add(new Tuple<double, double>(b_ / 10, 0));

            MomentOfIntertia(ref xy_tpl, out ixg, out iyg, out ixy, out aa);
            
        }

        public double h
        {
            get { return h_; }
        }

        public double b
        {
            get { return b_; }
        }

        public override void WriteConcreteSection1(BinaryWriter bf)
        {
            // Width is written before height, as stored with no unit conversion: 4 + 8 + 84 = 96
            // bytes.
            bf.Write((float)profile_type);
            bf.Write(Convert.ToSingle(b_));
            bf.Write(Convert.ToSingle(h_));
            byte[] zeros = new byte[84];
            bf.Write(zeros);
        }

        public override string ToString()
        {
            // This is the key format ConcreteArchive.Write parses: width, height and midspan
            // length, for example 'Rett.: 300; 500; 0'. The static overload below takes height
            // first but prints the same order.
            return "Rett.: " + b_ + "; " + h_ + "; " + l_mgr;
        }
        
        public static string ToString(double lh, double lb, double ll_mgr)
        {
            return "Rett.: " + lb + "; " + lh + "; " + ll_mgr;
        }
    }

    public class CircularConcreteProfile : ConcreteProfile
    {
        double d_;

        public CircularConcreteProfile(string name, int id_archive, double d, double l_mgr = 0)
            : base(name, id_archive, ProfileType.C)
        {
            d_ = d;
            this.l_mgr = l_mgr;
        }

        // Calcola [cm] inertia per profilo circolare da inserire nel file INERZIE.DAT
        public override void MomentOfIntertia(out double ixg, out double iyg, out double ixy, out double aa)
        {
            // d is in mm, so d / 20 is the radius in cm. For d = 400 the radius is 20 cm, the area
            // is about 1256.6 cm² and each moment is about 125,664 cm⁴; the product of inertia is
            // zero by symmetry.
            aa = Math.PI * Math.Pow(d / 20, 2);
            iyg = ixg = Math.PI * Math.Pow(d / 20, 4) / 4;
            ixy = 0;
        }

        public double d
        {
            get { return d_; }
        }

        public override void WriteConcreteSection1(BinaryWriter bf)
        {
            // The diameter is written as stored: 4 + 4 + 88 = 96 bytes.
            bf.Write((float)profile_type);
            bf.Write(Convert.ToSingle(d_));
            byte[] zeros = new byte[88];
            bf.Write(zeros);
        }

        public override string ToString()
        {
            return "Circ.: " + d_ + "; " + l_mgr;
        }

        public static string ToString(double ld, double ll_mgr)
        {
            return "Circ.: " + ld + "; " + ll_mgr;
        }
    }

    public class TConcreteProfile : ConcreteProfile
    {
        /// <summary>
        /// A positive b6 marks the footing layout, with the wide part at the bottom; b6 = -1 marks
        /// a T with the flange on top. ToString, MomentOfIntertia and WriteConcreteSection1 all
        /// branch on this sign.
        /// </summary>
        double b1_, b2_, b3_, b4_, b5_, b6_;    // Per sezione di tipo 'T' esisono due gruppi di parametri

        public TConcreteProfile(string name, int id_archive, double h, double b, double s, // int h=altezzaAnima+H1; int b=larghezzaSoletta; int s=spessoreAnima
                                double t, bool footing, double l_mgr = 0)     //bool footing = asse=footing(piedritto);asse=zsoletta(soletta) int t=altezzaSoletta/spessore footing;H1
            : base(name, id_archive, ProfileType.T, l_mgr)  // H1=altezza(h) - t 
        {
            CdsParam(h, b, s, t, footing, out b1_, out b2_, out b3_, out b4_, out b5_, out b6_);
            this.l_mgr = l_mgr;
        }

        // B1 chiama il TConcreteProfile con 5 parametri mentre B2 con 6, facendo così non si forza l'utente a specificare l'ultimo valore
        public TConcreteProfile(string name, int id_archive, double b1, double b2, double b3, double b4, double b5, double l_mgr = 0)
            : base(name, id_archive, ProfileType.T, l_mgr)
        {
            b1_ = b1;
            b2_ = b2;
            b3_ = b3;
            b4_ = b4;
            b5_ = b5;
            b6_ = -1;
            this.l_mgr = l_mgr;
        }

        public TConcreteProfile(string name, int id_archive, double b1, double b2, double b3, double b4, double b5, double b6, double l_mgr = 0)
            : base(name, id_archive, ProfileType.T, l_mgr)
        {
            b1_ = b1;
            b2_ = b2;
            b3_ = b3;
            b4_ = b4;
            b5_ = b5;
            b6_ = b6;
            this.l_mgr = l_mgr;
        }

        /// <summary>
        /// Without footing, b4 is the flange thickness t, b5 the web height h − t, b1 and b3 the
        /// two equal overhangs, b2 the web width, and b6 = -1. Example: h = 600, b = 1000, s = 300,
        /// t = 150 give b1 = b3 = 350, b2 = 300, b4 = 150 and b5 = 450. With footing, b4 = h, b5 =
        /// t and b6 = h − t, which is positive whenever t &lt; h.
        /// </summary>
        protected static void CdsParam(double h, double b, double s, double t, bool footing, out double b1, out double b2, out double b3, out double b4, out double b5, out double b6)
        {
            if (!footing)
            {
                b4 = t;
                b5 = h - t;
                b1 = (b - s) / 2;
                b3 = b1;
                b2 = s;
                b6 = -1;
            }
            else
            {
                b4 = h;
                b5 = t;
                b6 = b4 - b5;
                b2 = s;
                b1 = b3 = (b - s) / 2;
            }
        }

        public double b1
        {
            get { return b1_; }
        }

        public double b2
        {
            get { return b2_; }
        }

        public double b3
        {
            get { return b3_; }
        }
        public double b4
        {
            get { return b4_; }
        }
        public double b5
        {
            get { return b5_; }
        }
        public double b6
        {
            get { return b6_; }
        }

        public override void MomentOfIntertia(out double ixg, out double iyg, out double ixy, out double aa)
        {
            List<Tuple<double, double>> xy_tpl = new List<Tuple<double, double>>();
            // Footing layout: a bottom slab b1 + b2 + b3 wide and b5 high, with a web b2 wide
            // rising to b4. When b6 = b4 − b5, as CdsParam sets it, the point at height b4 − b6
            // lies at b5 and the step is square; any other value slopes that edge.
            if (b6 > 0)
            {
                xy_tpl.Add(new Tuple<double, double>(0, 0));
                xy_tpl.Add(new Tuple<double, double>(0, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>(b1_ / 10, (b4_ - b6_) / 10));
                xy_tpl.Add(new Tuple<double, double>(b1_ / 10, b4_ / 10));
                xy_tpl.Add(new Tuple<double, double>((b1_ + b2_) / 10, b4_ / 10));
                xy_tpl.Add(new Tuple<double, double>((b1_ + b2_) / 10, (b4_ - b6_) / 10));
                xy_tpl.Add(new Tuple<double, double>((b1_ + b2_ + b3_) / 10, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>((b1_ + b2_ + b3_) / 10, 0));
            }
            else
            {
                // Flange-on-top layout built around the web: the web runs from x = 0 to b2 with
                // height b5, and the flange runs from −b1 to b2 + b3 with thickness b4 above it.
                xy_tpl.Add(new Tuple<double, double>(0, 0));
                xy_tpl.Add(new Tuple<double, double>(0, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>(-b1_ / 10, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>(-b1_ / 10, (b4_ + b5) / 10));
                xy_tpl.Add(new Tuple<double, double>((b2_ + b3_) / 10, (b4_ + b5) / 10));
                xy_tpl.Add(new Tuple<double, double>((b2_ + b3_) / 10, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>(b2_ / 10, b5_ / 10));
                xy_tpl.Add(new Tuple<double, double>(b2_ / 10, 0));

                // Shifts the outline so that its smallest coordinates become zero. With
                // non-negative dimensions min_y stays 0 and every x moves right by b1; the first
                // and last points still lie on y = 0, as the polygon routine requires.
                double min_x = 0;
                double min_y = 0;
                for (int i = 0; i < xy_tpl.Count; i++)
                {
                    if (xy_tpl[i].Item1 < 0)
                    {
                        if (min_x > xy_tpl[i].Item1)
                        {
                            min_x = xy_tpl[i].Item1;
                        }
                    }
                    if (xy_tpl[i].Item2 < 0)
                    {
                        if (min_y > xy_tpl[i].Item2)
                        {
                            min_y = xy_tpl[i].Item2;
                        }
                    }
                }
                for (int i = 0; i < xy_tpl.Count; i++)
                {
                    xy_tpl[i] = new Tuple<double, double>(xy_tpl[i].Item1 + Math.Abs(min_x), xy_tpl[i].Item2 + Math.Abs(min_y));
                }
            }

            MomentOfIntertia(ref xy_tpl, out ixg, out iyg, out ixy, out aa);
        }

        public override void WriteConcreteSection1(BinaryWriter bf)
        {
            // Six parameters follow the type code, with b6 written as 0 when it is not positive: 4
            // + 24 + 68 = 96 bytes.
            bf.Write((float)profile_type);
            bf.Write(Convert.ToSingle(b1_));
            bf.Write(Convert.ToSingle(b2_));
            bf.Write(Convert.ToSingle(b3_));
            bf.Write(Convert.ToSingle(b4_));
            bf.Write(Convert.ToSingle(b5_));
            bf.Write(Convert.ToSingle(b6 > 0 ? b6 : 0));
            byte[] zeros = new byte[68];
            bf.Write(zeros);
        }

        public override string ToString()
        {
            // A positive b6 keeps six values under prefix 'T'; otherwise five values go under
            // 'T1', which ConcreteArchive.Write stores in the type-6 layout. The CdsParam example
            // gives 'T1.: 350; 300; 350; 150; 450; 0'.
            if (b6 > 0)
            {
                return "T.: " + b1 + "; " + b2 + "; " + b3 + "; " + b4 + "; " + b5 + "; " + b6 + "; " + l_mgr;
            }
            return "T1.: " + b1 + "; " + b2 + "; " + b3 + "; " + b4 + "; " + b5 + "; "  + l_mgr;
        }
        
        /// <summary>
        /// Takes dimensions in a different order from the first constructor (h, s, t, b) and treats
        /// rotation as the footing flag, so it yields the same key that a profile built from the
        /// same values would give.
        /// </summary>
        public static string ToString(double h, double s, double t, double b, double l_mgr, bool rotation = false)
        {
            double b1, b2, b3, b4, b5, b6;
            CdsParam(h, b, s, t, rotation, out b1, out b2, out b3, out b4, out b5, out b6);
            if(b6 > 0)
            {
                return "T.: " + b1 + "; " + b2 + "; " + b3 + "; " + b4 + "; " + b5 + "; " + b6 + "; " + l_mgr;
            }
            return "T1.: " + b1 + "; " + b2 + "; " + b3 + "; " + b4 + "; " + b5 + "; " + l_mgr;
        }
        
    }

}
