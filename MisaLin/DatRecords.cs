/*
 * Declares fixed binary record layouts, each a sequential struct packed to one-byte alignment so
 * fields sit back to back with no padding bytes between them. Fixed-length arrays are inlined
 * through ByValArray, so marshaling a record to or from unmanaged memory places every field at a
 * fixed offset. The types share no state or methods; their field order and array lengths alone
 * define the record format, so reordering a field or changing a SizeConst moves every offset after
 * it.
 */
namespace MisaLin
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    // BOLTStudArchiveDAT   
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct BoltStudArchiveDAT
    {
        /// <summary>
        /// Under the default ANSI character set each char marshals as one byte, so these fields
        /// total 4 + 20 + 4 + 4 + 4 = 36 bytes and the trailing char array brings the record to 100
        /// bytes.
        /// </summary>
        public short lives_;
        public short shape_;
        public float class_;
        public float bolt_diameter_;
        public float hole_diameter_;
        public float preload_percentage_;
        public float stud_lenght_;
        public short stud_cls_;
        public short ending_traction_existence_;
        public float ending_traction_;
        public short compute_type_;
        public short weld_height_;
        /// <summary>
        /// The marshaler requires the array to hold exactly SizeConst elements when writing a
        /// struct out; an array of any other length makes it throw, so callers must allocate it at
        /// that length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
        public char[] dummy_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct DataConcreteSection1
    {
        /// <summary>
        /// One float plus 0x17 floats gives 4 + 92 = 100 bytes, matching the size of the archive
        /// records.
        /// </summary>
        public float section_type_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x17)]
        public float[] paramaters;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct DataConcreteSection2
    {
        public float ixg_;
        public float iyg_;
        public float ixy_;
        public float iaa_;
        public float l_mag_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct DataConcreteSection3
    {
        public short dat_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct MatSteelData
    {
        /// <summary>
        /// 2 + 13 × 4 + 28 = 82 bytes, so this record does not share the 100-byte size of the
        /// archive records.
        /// </summary>
        public short esi_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=13)]
        public float[] dat_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=28)]
        public char[] dummy_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct NodoFEMbulloniDAT
    {
        /// <summary>
        /// Size trace: five shorts (10), nine point floats (36), five centre floats (20), a
        /// ten-short list (20), four ten-float lists (160), seven floats (28), three ten-short
        /// lists (60), four shorts (8) and 0x38 chars (56) give 398 bytes.
        /// </summary>
        public short live_;
        public short object_type_;
        public short bolt_archive_number_;
        public short anchoring_acrchive_number_;
        public short umbrella_azimut_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        public float[] x3d_pow_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        public float[] y3d_pow_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
        public float[] z3d_pow_;
        public float x3d_center_;
        public float y3d_center_;
        public float z3d_center_;
        public float x2d_center_;
        public float y2d_center_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public short[] crossed_obj_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public float[] x_crossed_obj_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public float[] y_crossed_obj_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public float[] z_crossed_obj_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public float[] hole_side_area_;
        public float x1_bolt_axis_;
        public float y1_bolt_axis_;
        public float z1_bolt_axis_;
        public float x2_bolt_axis_;
        public float y2_bolt_axis_;
        public float z2_bolt_axis_;
        public float width_flange_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public short[] upper1_holes_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public short[] upper2_holes_list_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public short[] bodies_holes_list_;
        public short bolt_direction_flag_;
        public short weld_noangle_flag_;
        public short weld_type_;
        public short bat_input_flag_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x38)]
        public char[] dummy_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct Profile1Data
    {
        /// <summary>
        /// 2 + 10 × 4 + 0x3a = 2 + 40 + 58 = 100 bytes.
        /// </summary>
        public short live_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=10)]
        public float[] dat_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x3a)]
        public char[] dummy_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct SteelSectionData
    {
        /// <summary>
        /// Unlike the other records this one is not blittable: by default the bool marshals as a
        /// four-byte value and the string as a pointer to a separately allocated ANSI string, so
        /// its marshaled size depends on pointer width.
        /// </summary>
        public bool live_;
        public short shape_;
        public string name_;
        public double weight_;
        public double perimeter_;
        public double ecc_limit_;
        public double width_max_;
        public double base_;
        public double height_;
        public double module_elastic_;
        public double ix_;
        public double wx_;
        public double a_;
        public double ay_;
        public double sig_amm_;
        public double sig_snerv_;
        public double sig_rottura_;
        public short tipo_ferro_;
        public double wpx_;
        public double apy_;
    }

    // STUDAnchorArchiveDAT
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct StudAnchorArchiveDAT
    {
        /// <summary>
        /// 2 + 2 + 4 + 0x5c = 8 + 92 = 100 bytes.
        /// </summary>
        public short lives_;
        public short shape_;
        public float height1_stud_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x5c)]
        public char[] dummy_;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    internal struct StudAnchorWhaserArchiveDAT
    {
        /// <summary>
        /// Two shorts and five floats take 4 + 20 = 24 bytes, and 0x4c chars add 76 for a 100-byte
        /// record.
        /// </summary>
        public short lives_;
        public short shape_;
        public float ray_;
        public float h_infer_;
        public float width_;
        public float steel_type_;
        public float ag_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x4c)]
        public char[] dummy_;
    }
}
