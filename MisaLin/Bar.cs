/*
 * Holds one member of the structural model as it is passed to Cdswin: its two end nodes under both
 * model and Cdswin numbering, per-end offsets, rotation, profile and material, and packs them into
 * binary records. The Cdswin node ids start at -1 and must be assigned through node1_cds and
 * node2_cds before WriteCDSBinFormat, which writes them as they stand. The per-end offsets shift
 * each node in BarVector and go into both record formats; ResetDeltaNode1 and ResetDeltaNode2 set
 * them to zero. A bar whose profile is a NodeLinkProfile counts as a link and never as a column.
 */
using System;
using Tekla.Structures.Model;
using System.IO;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Analysis;


namespace MisaLin
{
    public class Bar
    {
        // Contiene i dati di una asta
        #region Atributes
        bool vertical_;                         // true se asta è pilastro / verticale
        int bar_id_;                            
        int bar_father_id_;                     // id asta genitore
        int id_node1_;                          
        int id_node2_;
        int id_node1_cds_;
        int id_node2_cds_;
        double dx_node1_, dy_node1_, dz_node1_; // Offset tra il nodo che definisce il bar e il punto di intersezione dell' asse del bar con la faccia del profilo
        double dx_node2_, dy_node2_, dz_node2_; //                                  (usato per tenere le stesse misure in Cdswin)
        double rotation_;
        /// <summary>
        /// Material is set only by the constructor, because the material property has no setter.
        /// </summary>
        public enum Material
        {
            STEEL,
            CONCRETE,
            OTHER
        }
        Material material_;
        /// <summary>
        /// Holds the same object the caller passed in, since Profile is a class; WriteCDSBinFormat
        /// reads its id as the section index.
        /// </summary>
        Profile profile_;
        #endregion


        #region Getter & Setter
        public bool vertical
        {
            get { return vertical_; }
            set { vertical_ = value; }
        }
        public int id
        {
            get { return bar_id_; }
            set { bar_id_ = value; }
        }
        public int father_id
        {
            get { return bar_father_id_; }
            set { bar_father_id_ = value; }
        }
        public int node1
        {
            get { return id_node1_; }
            set { id_node1_ = value; }
        }
        public int node2
        {
            get { return id_node2_; }
            set { id_node2_ = value; }
        }
        public int node1_cds
        {
            get { return id_node1_cds_; }
            set { id_node1_cds_ = value; }
        }
        public int node2_cds
        {
            get { return id_node2_cds_; }
            set { id_node2_cds_ = value; }
        }
        public double dx_node1
        {
            get { return dx_node1_; }
            set { dx_node1_ = value; }
        }
        public double dy_node1
        {
            get { return dy_node1_; }
            set { dy_node1_ = value; }
        }
        public double dz_node1
        {
            get { return dz_node1_; }
            set { dz_node1_ = value; }
        }
        public double dx_node2
        {
            get { return dx_node2_; }
            set { dx_node2_ = value; }
        }
        public double dy_node2
        {
            get { return dy_node2_; }
            set { dy_node2_ = value; }
        }
        public double dz_node2
        {
            get { return dz_node2_; }
            set { dz_node2_ = value; }
        }
        public double rotation
        {
            get { return rotation_; }
            set { rotation_ = value; }
        }
        public Material material
        {
            get { return material_; }
        }
        public Profile profile
        {
            get { return profile_; }
        }
        #endregion



        #region Constructors
        public Bar(int bar_id, int father_id, int id_node1, int id_node2, double rotation, ref Profile profile, bool vertical, Bar.Material material)
        {
            bar_id_ = bar_id;
            bar_father_id_ = father_id;
            id_node1_ = id_node1;
            id_node2_ = id_node2;
            profile_ = profile;
            rotation_ = rotation;
            vertical_ = vertical;
            material_ = material;

            // -1 marks a Cdswin node number that has not been assigned yet; WriteCDSBinFormat
            // writes whatever value is present, -1 included.
            id_node1_cds_ = -1;
            id_node2_cds_ = -1;
        }

        #endregion

        #region Utility
        /// <summary>
        /// A bar counts as a column only when it is flagged vertical and its profile is not a
        /// NodeLinkProfile, so a vertical link returns false.
        /// </summary>
        public bool IsColumn()
        {
            if (!IsNodeLink() && vertical_)
                return (true);
            else
                return false;
        }

        public bool IsNodeLink()
        {
            if (profile_ is NodeLinkProfile)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public void ResetDeltaNode1()
        {
            dx_node1_ = 0;
            dy_node1_ = 0;
            dz_node1_ = 0;
        }
        public void ResetDeltaNode2()
        {
            dx_node2_ = 0;
            dy_node2_ = 0;
            dz_node2_ = 0;
        }

        // Vettore d'asta (end-start)
        public void BarVector(Node n1, Node n2, out double x, out double y, out double z)
        {
            // Each end is moved by its own offset before subtracting. Example: n1.z = 0 with
            // dz_node1 = 200 and n2.z = 3000 with dz_node2 = -300 give z = 2700 - 200 = 2500.
            x = (n2.x + dx_node2_) - (n1.x + dx_node1_);
            y = (n2.y + dy_node2_) - (n1.y + dy_node1_);
            z = (n2.z + dz_node2_) - (n1.z + dz_node1_);
        }
        #endregion

        #region Cds API
        /// <summary>
        /// Writes 14 little-endian Int16 values (28 bytes): type 1, the two Cdswin node ids, the
        /// profile id, the rotation and six offsets rounded to whole numbers, then the fixed values
        /// 0, 0, 1. Math.Round rounds halves to even, so an offset of 12.5 becomes 12 and 13.5
        /// becomes 14. Any value outside -32768..32767 makes Convert.ToInt16 throw
        /// OverflowException.
        /// </summary>
        public void WriteCDSBinFormat(BinaryWriter bf)
        {
            bf.Write(Convert.ToInt16(1)); // tipo = asta
            bf.Write(Convert.ToInt16(id_node1_cds_));
            bf.Write(Convert.ToInt16(id_node2_cds_));
            bf.Write(Convert.ToInt16(profile_.id));
            bf.Write(Convert.ToInt16(Math.Round(rotation_)));
            bf.Write(Convert.ToInt16(Math.Round(dx_node1_)));
            bf.Write(Convert.ToInt16(Math.Round(dy_node1_)));
            bf.Write(Convert.ToInt16(Math.Round(dz_node1_)));
            bf.Write(Convert.ToInt16(Math.Round(dx_node2_)));
            bf.Write(Convert.ToInt16(Math.Round(dy_node2_)));
            bf.Write(Convert.ToInt16(Math.Round(dz_node2_)));
            bf.Write(Convert.ToInt16(0));
            bf.Write(Convert.ToInt16(0));
            bf.Write(Convert.ToInt16(1));
        }

        /// <summary>
        /// Writes a 50-byte record that, unlike WriteCDSBinFormat, carries no node or profile ids.
        /// It holds five Int16 values, the node-1 offsets as unrounded floats, an Int16 1, the
        /// node-2 offsets, the rotation as a float and 10 zero bytes.
        /// </summary>
        public void WriteCDSBinFormat2(BinaryWriter bf)
        {
            bf.Write(Convert.ToInt16(1)); // tipo = asta
            bf.Write(Convert.ToInt16(1));
            bf.Write(Convert.ToInt16(0));
            bf.Write(Convert.ToInt16(0));
            bf.Write(Convert.ToInt16(1));
            bf.Write(Convert.ToSingle(dx_node1_));
            bf.Write(Convert.ToSingle(dy_node1_));
            bf.Write(Convert.ToSingle(dz_node1_));
            bf.Write(Convert.ToInt16(1));
            bf.Write(Convert.ToSingle(dx_node2_));
            bf.Write(Convert.ToSingle(dy_node2_));
            bf.Write(Convert.ToSingle(dz_node2_));
            bf.Write(Convert.ToSingle(rotation_));
            byte[] zeros = new byte[10];
            bf.Write(zeros);
        }

        #endregion


    }

}
