using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;

namespace MisaLin
{
    class TSSteelJointReader : TSBaseReader
    {
        /// <summary>
        /// This tolerance is used for both archive matching and stud point de-duplication.
        /// </summary>
        private const double grain = 0.00001;        // dimensional tollerance (mm)

        // model object selected by the user
        private ModelObject model_object_;

        // type of objects of a Steel Joint
        private List<Beam> washer_beams_;
        private List<Beam> nut_beams_;
        private List<Beam> base_plate_beams_;
        private List<Beam> profile_beams_;
        private List<ContourPlate> contour_plates_;
        private List<PolyBeam> poly_beam_studs_;
        private List<BooleanPart> boolean_part_studs_;
        private List<BoltArray> bolt_arrays_;
        private List<Weld> welds_;
        private List<Point> stud_points_;

        private List<BoltStudArchiveDAT> bs_archive_;
        /// <summary>
        /// Starts at 1 because record ids are 1-based. It must stay in step with bs_archive_.Count
        /// + 1.
        /// </summary>
        private short archive_record_counter_;

        public TSSteelJointReader(TSImportForm imp_form) : base(imp_form)
        {
            washer_beams_ = new List<Beam>();
            nut_beams_ = new List<Beam>();
            base_plate_beams_ = new List<Beam>();
            profile_beams_ = new List<Beam>();
            contour_plates_ = new List<ContourPlate>();
            poly_beam_studs_ = new List<PolyBeam>();
            bolt_arrays_ = new List<BoltArray>();
            welds_ = new List<Weld>();
            boolean_part_studs_ = new List<BooleanPart>();
            stud_points_ = new List<Point>();
            bs_archive_ = new List<BoltStudArchiveDAT>();
            archive_record_counter_ = 1;
        }

        // no archive file to load for a Steel Joint
        public override bool LoadCdsArchive(String path = "", ArchiveType archive_type = ArchiveType.STEEL)
        {
            // in the Steel Joint output we are going to generate also the archive files which contain particular properties of steel elements
            return true;
        }

        // return a string with the name of the reported steel joint object
        public override string ToString()
        {
            string object_id = model_object_ != null ? model_object_.Identifier.ID.ToString() : "";
            if (string.IsNullOrEmpty(object_id))
                return ("selected Steel Joint ");
            else
                return ("Steel Joint (ID: " + object_id + " )");
        }

        // assert if the Tekla Strucutre database is linked with the program model object
        public override bool CheckConnection()
        {
            // A new Model is created on every check and replaces any earlier model_.
            model_ = new Tekla.Structures.Model.Model();
            return (model_.GetConnectionStatus());
        }

        // build a string with the imported data report
        public override string ResultMessage()
        {
            return ("Number of bolt arrays read: " + bolt_arrays_.Count + "\n" +
                    "Number of studs read: " + (poly_beam_studs_.Count + boolean_part_studs_.Count) + "\n" +
                    "Number of welds read: " + welds_.Count + "\n");
        }

        // check if a Steel Joint is selected
        public bool CheckSingleSelection()
        {
            Tekla.Structures.Model.UI.ModelObjectSelector model_object_selector = new Tekla.Structures.Model.UI.ModelObjectSelector();
            ModelObjectEnumerator mos = model_object_selector.GetSelectedObjects();
            // Exactly one selected object is required. Zero or several return false.
            if (mos.GetSize() != 1) return false;

            mos.MoveNext();
            model_object_ = mos.Current;
            if (model_object_ != null) return true;
            else return false;
        }

        // check if the selected object is a valid Steel Joint element
        public bool IsConnection()
        {
            return model_object_ is Connection;
        }

        public bool IsDetail()
        {
            return model_object_ is Detail;
        }

        // create an ifc conversion to Nodo Fem directory
        public override bool Init()
        {
            ComponentInput component_input = new ComponentInput();
            component_input.AddOneInputPosition(new Point(0, 0, 0));
            Component component = new Component(component_input);

            // set common component attributes
            component.Name = "ExportIFC";
            component.Number = -100000;

            // set component attributes for IFC export
            component.SetAttribute("OutputFile", OutPutDataPath() + @"NODIFEM" + @"\Tekla" + ".ifc");     // Name of exported file
            component.SetAttribute("Format", 0);            // IFC2x3
            component.SetAttribute("ExportType", 4);        // Not Specified
            component.SetAttribute("CreateAll", 0);         // Selected objects only
            component.SetAttribute("Assemblies", 0);        // Assemblies & cast units
            component.SetAttribute("Bolts", 0);             // Bolts
            component.SetAttribute("Welds", 0);             // Welds
            component.SetAttribute("SurfaceTreatments", 0); // Surface treatments
            component.SetAttribute("BaseQuantities", 1);    // Base quantities for parts
            component.SetAttribute("GridExport", 0);        // Grid export
            component.SetAttribute("ReinforcingBars", 0);   // Reinforcing bars
            component.SetAttribute("PourObjects", 1);       // Pour object
            component.SetAttribute("LayersNameAsPart", 1);  // Layer export
            component.SetAttribute("PLprofileToPlate", 0);  // Convert PL profiles
            component.SetAttribute("ExcludeSnglPrtAsmb", 0);// Exclude parts in assembly
            component.SetAttribute("LocsFromOrganizer", 0); // Local variables from organizer

            return component.Insert();
        }

        // get data from the selected Steel Joint
        protected override void Execute()
        {
            imp_form_.ResetListBoxErrorMessages();

            Tekla.Structures.Model.UI.ModelObjectSelector model_object_selector = new Tekla.Structures.Model.UI.ModelObjectSelector();
            ModelObjectEnumerator mos = model_object_selector.GetSelectedObjects();

            if (mos.GetSize() <= 0)
            {
                imp_form_.AddErrorMessage("ERROR: No Steel Joint selected!");
                return;
            }

            while (mos.MoveNext() && !ThreadStopped())
            {
                model_object_ = mos.Current;
                if (IsConnection() || IsDetail()) // check if is a Steel Joint
                {
                    ModelObjectEnumerator sub_objs = model_object_.GetChildren();

                    // The progress bar is reset for each selected joint and sized to that joint's
                    // child count.
                    imp_form_.SetProgresBar(sub_objs.GetSize(), 1);
                    imp_form_.LabelTextVisible(true);

                    int i = 0;
                    while (sub_objs.MoveNext() && !ThreadStopped())     // loop on the Steel Joint elements
                    {
                        ModelObject sub_obj = sub_objs.Current;

                        if (sub_obj is ContourPlate)                            // add contour plate     
                            contour_plates_.Add(sub_obj as ContourPlate);
                        else if (sub_obj is Beam)                               // add beam
                        {
                            Beam beam = sub_obj as Beam;
                            // Only these names are sorted into lists. Beams with any other name
                            // are dropped without a warning.
                            if (beam.Name == "NUT" || beam.Name == "DADO")              // add nut
                                nut_beams_.Add(beam);
                            else if (beam.Name == "WASHER" || beam.Name == "RONDELLA")  // add washer
                                washer_beams_.Add(beam);
                            else if (beam.Name == "BASEPLATE" || beam.Name == "PLATE")  // add base plate
                                base_plate_beams_.Add(beam);
                            else if (beam.Name == "PROFILE")                            // add profile
                                profile_beams_.Add(beam);
                        }
                        else if (sub_obj is PolyBeam)                                   // add poly beam stud
                        {
                            poly_beam_studs_.Add(sub_obj as PolyBeam);
                        }
                        else if (sub_obj is BoltArray)                                  // add bolt array
                        {
                            bolt_arrays_.Add(sub_obj as BoltArray);
                        }
                        else if (sub_obj is Weld)                                       // add weld
                        {
                            Weld weld = (sub_obj as Weld);
                            // Welds with no type on either side are left out, so they are neither
                            // counted nor written.
                            if (weld.TypeAbove != BaseWeld.WeldTypeEnum.WELD_TYPE_NONE ||
                                weld.TypeBelow != BaseWeld.WeldTypeEnum.WELD_TYPE_NONE)
                                welds_.Add(weld);
                        }
                        else if (sub_obj is BooleanPart)                                // add BooleanPart stud
                        {
                            boolean_part_studs_.Add(sub_obj as BooleanPart);
                        }
                        else
                            imp_form_.AddErrorMessage("WARNING: " + sub_obj.ToString() + " steel joint element not imported ");


                        imp_form_.UpdateReadingStatus("Steel Joint elements ", i, sub_objs.GetSize());
                        i++;
                        imp_form_.IncrementProgressBar();
                    }
                }
                else
                    imp_form_.AddErrorMessage("WARNING: The selected object (" + model_object_.Identifier.ID + ") isn't a steel joint ");
            }

            // Files are written only once, after all selected joints are read, so records from
            // several joints end up in the same files.
            if (!ThreadStopped())
            {
                String path = OutPutDataPath();
                path += @"NODIFEM" + @"/";

                // The output folder is not created here. If it is missing, nothing is written and
                // the progress bar is not reset.
                if (!Directory.Exists(path))
                {
                    imp_form_.AddErrorMessage("ERROR: Impossible to find " + path + " . CdsWin output files can not be written!");
                    imp_form_.LabelTextVisible(false);
                    return;
                }
                else
                    Write(path);
            }

            imp_form_.ResetProgressBarAndLabelText();
        }

        // create the bolt data and archive files in Nodo Fem directory
        private bool Write(String output_path)
        {
            try
            {
                using (BinaryWriter bf = new BinaryWriter(File.Open(output_path + "NodoFEMbulloni_XX" + ".dat", FileMode.Create)))
                using (BinaryWriter bfa = new BinaryWriter(File.Open(output_path + "ArchBullTiraf_XX" + ".dat", FileMode.Create)))
                { 
                    Write(bf, bfa);
                }
                return true;
            }
            catch (IOException e)
            {
                imp_form_.AddErrorMessage("ERROR: Impossible to write output files. CdsWin output files can not be written:");
                imp_form_.AddErrorMessage(e.Message);
                return false;
            }
        }

        // write the Steel Joint values in the binary CdsWin file readable from the program
        private bool Write(BinaryWriter bf, BinaryWriter bfa)
        {
            // Records go out in a fixed order: bolts, then welds, then PolyBeam studs, then
            // boolean studs. All of them share one archive id sequence.
            foreach (BoltArray ba in bolt_arrays_)
                WriteBoltData(ref bf, ref bfa, ba);

            foreach (Weld weld in welds_)
                WriteWeldData(ref bf, ref bfa, weld);

            foreach (PolyBeam s in poly_beam_studs_)
                WriteStudData(ref bf, ref bfa, s);

            foreach (BooleanPart s in boolean_part_studs_)
                WriteBooleanStudData(ref bf, ref bfa, s);
           
            return true;
        }


        // write short type stud and bolt characterictics in the archive file
        // BoltStudArchiveDAT contains the archive input file definition
        // in fact, every read stud or element have a unique ID 
        private Int16 WriteArchiveData(ref BinaryWriter bf, Int16 shape, float bolt_diameter = 0, float hole_diameter = 0, float stud_lenght = 0, Int16 weld_height = 0)
        {
            BoltStudArchiveDAT bs = new BoltStudArchiveDAT();

            bs.lives_ = 1;                              // lives_
            bs.shape_ = shape;                          // shape_
            bs.class_ = 4;                              // class_
            bs.bolt_diameter_ = bolt_diameter;          // bolt_diameter_
            bs.hole_diameter_ = hole_diameter;          // hole_diameter_
            bs.preload_percentage_ = 0;                 // preload_percentage_
            bs.stud_lenght_ = stud_lenght;              // stud_lenght_
            bs.stud_cls_ = 300;                         // stud_cls_
            bs.ending_traction_existence_ = 0;          // ending_traction_existence_
            bs.ending_traction_ = 0;                    // ending_traction_
            bs.compute_type_ = 1;                       // compute_type_
            bs.weld_height_ = weld_height;              // weld_height_
            bs.dummy_ = null;                           // dummy_

            // The archive file holds one record per distinct stud, bolt or weld description. A
            // match needs equal shape, class 4 and stud class 300, and diameters, length and weld
            // height within grain. For example, two M20 bolt arrays with the same tolerance share
            // one archive record.
            BoltStudArchiveDAT find_bs = bs_archive_.Find(d => (d.lives_ == 1 &&      // lives_
                                                               d.shape_ == shape &&   // shape_
                                                               d.class_ == 4 &&       // class_
                                                               Math.Abs((d.bolt_diameter_ - bolt_diameter)) < grain &&        // bolt_diameter_
                                                               Math.Abs((d.hole_diameter_ - hole_diameter)) < grain &&        // hole_diameter_
                                                               Math.Abs((d.stud_lenght_ - stud_lenght)) < grain &&            // stud_lenght_
                                                               d.stud_cls_ == 300 &&  // stud_cls_
                                                               Math.Abs((d.weld_height_) - (weld_height)) < grain));          // weld_height

            // No match is detected by lives_ not being 1, since every stored entry has lives_ set
            // to 1 above.
            if (find_bs.lives_ != 1)    // if the id is not present in the document
            {
                // bs_archive_ and the archive file must grow together. The position of an entry in
                // the list plus one is the same id as its record in the file.
                bs_archive_.Add(bs);
                bf.Write((Int16)1);                                     // lives_
                bf.Write(shape);                                        // shape_
                bf.Write((float)4);                                     // class_
                bf.Write(bolt_diameter);                                // bolt_diameter_
                bf.Write(hole_diameter);                                // hole_diameter_
                bf.Write((float)0);                                     // preload_percentage_
                bf.Write(stud_lenght);                                  // stud_lenght_
                bf.Write((Int16)300);                                   // stud_cls_
                bf.Write((Int16)0);                                     // ending_traction_existence_
                bf.Write((float)0);                                     // ending_traction_
                bf.Write((Int16)2);                                     // compute_type_
                bf.Write(weld_height);                                  // weld_height_
                // 64 zero bytes of padding close each archive record.
                byte[] dummy = new byte[4 * (16)];
                bf.Write(dummy);  
                // Post-increment returns the value before the increment. The counter starts at 1,
                // so the first new record gets id 1, the second gets id 2, and so on. This matches
                // IndexOf + 1 in the branch below.
                return archive_record_counter_++;
            }
            else
                return Convert.ToInt16(bs_archive_.IndexOf(find_bs) + 1);
        }

        // write the stud and bolt coordinates system
        private void WriteRecordCoordinateSystemFields(ref BinaryWriter bf, CoordinateSystem csystem, Point p, Vector shift)
        {
            Point origin = csystem.Origin;

            // Each coordinate is written as three values: the origin, the tip of AxisX and the tip
            // of AxisY. All X values come first, then all Y, then all Z. The shift is added to all
            // three points. For example, with origin (0,0,0), AxisX (1,0,0), AxisY (0,1,0) and
            // shift (0,0,30), z_p is written as 30, 30, 30.
            bf.Write(Convert.ToSingle(origin.X + shift.X));                                     // x_p[0]
            bf.Write(Convert.ToSingle(origin.X + csystem.AxisX.X + shift.X));            // x_p[1]
            bf.Write(Convert.ToSingle(origin.X + csystem.AxisY.X + shift.X));            // x_p[2]

            bf.Write(Convert.ToSingle(origin.Y + shift.Y));                                     // y_p[0]
            bf.Write(Convert.ToSingle(origin.Y + csystem.AxisX.Y + shift.Y));            // y_p[1]
            bf.Write(Convert.ToSingle(origin.Y + csystem.AxisY.Y + shift.Y));            // y_p[2]

            bf.Write(Convert.ToSingle(origin.Z + shift.Z));                                     // z_p[0]
            bf.Write(Convert.ToSingle(origin.Z + csystem.AxisX.Z + shift.Z));            // z_p[1]
            bf.Write(Convert.ToSingle(origin.Z + csystem.AxisY.Z + shift.Z));            // z_p[2]

            // The point is written without the shift, unlike the system points above.
            bf.Write(Convert.ToSingle(p.X));                                                    // x_fr
            bf.Write(Convert.ToSingle(p.Y));                                                    // y_fr
            bf.Write(Convert.ToSingle(p.Z));                                                    // z_fr

            bf.Write(Convert.ToSingle(0));                                                // shift_x
            bf.Write(Convert.ToSingle(0));                                                // shift_y
        }

        // write the spoecific header info of a stud or bolt
        private void WriteRecordHeaderFields(ref BinaryWriter bf, ref BinaryWriter bfa, Int16 shape, float bolt_diameter = 0, float hole_diameter = 0, float stud_lenght = 0, Int16 weld_height = 0)
        {
            // The archive record is written or reused first, because its id has to go into this
            // record header.
            Int16 id = WriteArchiveData(ref bfa, shape, bolt_diameter, hole_diameter, stud_lenght, weld_height);
            bf.Write((Int16)1);                             // record_exist
            bf.Write(shape);                                // bullon_shape
            bf.Write(id);                           	    // id = indice_progressivo
            bf.Write((Int16)0);			                    // fc_buccia_mu0
            bf.Write((Int16)0);				                // fc_buccia_mu1
            bf.Write((Int16)0);				                // fs_buccia
        }

        // write the optional stud or bolt info (used only for angles, sheets and related joints)
        private void WriteRecordListFields(ref BinaryWriter bf)
        {
            // bullonfa.dat
            byte[] dummy = new byte[4 * 5];
            // The optional list block is always written as zeros: 20 bytes, then four blocks of 40
            // bytes. The record size stays fixed whatever the element type.
            bf.Write(dummy);

            byte[] dummy1 = new byte[4 * 10];
            bf.Write(dummy1);
            bf.Write(dummy1);
            bf.Write(dummy1);
            bf.Write(dummy1);
        }

        // write the specific bolt or stud footer info
        private void WriteRecordFooterFields(ref BinaryWriter bf, Int16 tensionato)
        {
            // The footer is a fixed-size layout: a float, three 20-byte blocks, four Int16 fields
            // and a 56-byte block, all zero except show_bolt_torque_.
            bf.Write((float)(0));                           // preload_percentage_

            byte[] dummy5 = new byte[4 * (5)];
            bf.Write(dummy5);
            bf.Write(dummy5);
            bf.Write(dummy5);

            bf.Write((Int16)(0));                           // ending_traction_existence_
            bf.Write((Int16)(0));                           // tight_stud_with_resin_
            bf.Write(tensionato);                           // show_bolt_torque_
            bf.Write((Int16)(0));                           // dim_dummy_

            byte[] dummy = new byte[4 * 14];
            bf.Write(dummy);
        }

        // write the stud or bolt head or tail or just axis coordinates
        private void WriteRecordP1P2Fields(ref BinaryWriter bf, Point p1, Point p2)
        {
            bf.Write(Convert.ToSingle(p1.X));
            bf.Write(Convert.ToSingle(p1.Y));
            bf.Write(Convert.ToSingle(p1.Z));

            bf.Write(Convert.ToSingle(p2.X));
            bf.Write(Convert.ToSingle(p2.Y));
            bf.Write(Convert.ToSingle(p2.Z));
        }
     
        // write the bolts of a bolt array, or store its positions when it holds no bolt
        private bool WriteBoltData(ref BinaryWriter bf, ref BinaryWriter bfa, BoltArray ba)
        {
            // Every bolt position gets its own record. All positions in one array share a single
            // archive id, because they share the same size and tolerance.
            IEnumerator coord = ba.BoltPositions.GetEnumerator();

                if (ba.Bolt)
                {
                    while (coord.MoveNext())
                    {
                        Point p = coord.Current as Point;
                        if (p == null)
                            return false;

                        // The hole diameter is the bolt size plus the array tolerance. For
                        // example, 20 + 2 gives a 22 hole.
                        WriteRecordHeaderFields(ref bf, ref bfa, 1, (float)ba.BoltSize, (float)(ba.BoltSize + ba.Tolerance));

                        // get the bolt axis coordinates system
                        CoordinateSystem csystem = ba.GetCoordinateSystem();
                        // The normal of the bolt array plane is the bolt axis. It is normalised so
                        // that h is a true length along it.
                        Vector shift = csystem.AxisX.Cross(csystem.AxisY);
                        shift.Normalize();
                        // Head and tail are placed h on each side of the bolt position. With h =
                        // 30, the written axis is 60 long whatever the real grip length. The
                        // coordinate system is also moved 30 along the normal.
                        double h = 30;
                        Vector tolerance = h * shift;

                        WriteRecordCoordinateSystemFields(ref bf, csystem, p, tolerance);

                        WriteRecordListFields(ref bf);

                        Point head = new Point(p.X - shift.X*h, p.Y - shift.Y * h, p.Z - shift.Z * h);
                        Point tail = new Point(p.X + shift.X * h, p.Y + shift.Y * h, p.Z + shift.Z * h);

                        WriteRecordP1P2Fields(ref bf, head, tail);

                        WriteRecordFooterFields(ref bf, 0);
                    }
                }
                else              // if a profiled stud was selected
                {
                    // An array without bolts adds only its positions to stud_points_. Points
                    // within grain on every axis of an already stored point are skipped, so
                    // duplicates are kept once.
                    while (coord.MoveNext())
                    {
                        Point p = coord.Current as Point;
                        if (p != null && stud_points_.Find(a => (Math.Abs((a.X) - (p.X)) < grain &&      
                                                                Math.Abs((a.Y) - (p.Y)) < grain &&
                                                                Math.Abs((a.Z) - (p.Z)) < grain)) == null)
                            stud_points_.Add(coord.Current as Point);
                    }
                }
            return true;
        }

        // store diameter from the profile name
        private float ProfileDiameter(string profile_name)
        {
            float diameter = 0;

            // The order of the checks matters. "ROD" and "TONDO" both contain "D", so the bare "D"
            // test has to come last.
            string to_delete = "";
            if (profile_name.Contains("BARRA_M"))
                to_delete = "BARRA_M";
            else if (profile_name.Contains("RB"))
                to_delete = "RB";
            else if (profile_name.Contains("ROD"))
                to_delete = "ROD";
            else if (profile_name.Contains("TIRAFON_M"))
                to_delete = "TIRAFON_M";
            else if (profile_name.Contains("TONDO"))
                to_delete = "TONDO";
            else if (profile_name.Contains("D"))
                to_delete = "D";

            // The prefix length is cut from the start of the name, so the prefix is expected to
            // open the name. For example, "RB20" gives "20", and "BARRA_M16" gives "16". If no
            // prefix matches, the whole name is parsed.
            string str = profile_name.Substring(to_delete.Length);

            try
            {
                // Convert.ToSingle parses with the current culture. Text that does not parse gives
                // 0, and callers then skip the stud.
                diameter = Convert.ToSingle(str);
            }
            catch (FormatException)
            {
                diameter = 0;
            }

            return diameter;
        }

        // write a generic profile type stud characteristics in the output file
        private void WriteInnerStud(ref BinaryWriter bf, ref BinaryWriter bfa, float diameter, float hole_diameter, Int16 length, CoordinateSystem csystem, Point p1, Point p2)
        {
            // Studs use shape 2, bolts use shape 1 and welds use shape 3. Studs carry no weld
            // height.
            WriteRecordHeaderFields(ref bf, ref bfa, 2, diameter, hole_diameter, length);

            WriteRecordCoordinateSystemFields(ref bf, csystem, csystem.Origin, new Vector(0,0,0));

            WriteRecordListFields(ref bf);

            WriteRecordP1P2Fields(ref bf, p1, p2);

            WriteRecordFooterFields(ref bf, 0);
        }

        // write a PolyBeam stud characteristics
        private bool WriteStudData(ref BinaryWriter bf, ref BinaryWriter bfa, PolyBeam stud)
        {
            ArrayList contour_points = stud.Contour.ContourPoints;
            int contour_points_count = contour_points.Count;

            CoordinateSystem csystem = stud.GetCoordinateSystem();
            Point p_origin = csystem.Origin;
            Vector axisx_axisy_cross = csystem.AxisX.Cross(csystem.AxisY);

            // Contour points farther than 100000 from the system origin are never chosen as
            // nearest.
            double distance = 100000;
            Point neart_point = null;
            foreach (Point p in contour_points)
            {
                Vector vett = new Vector(p - p_origin);
                if (vett.GetLength() < distance)
                {
                    neart_point = p;
                    distance = vett.GetLength();
                }
            }

            if (neart_point != null)
            {
                Vector vtolerance = new Vector(p_origin - neart_point);
                // Subtracting (origin - nearest) from the origin leaves exactly the nearest
                // contour point. That point becomes the stud reference from here on.
                p_origin = p_origin - vtolerance;
            }

            // Stud diameter
            float diameter = ProfileDiameter(stud.Profile.ProfileString);
            if (diameter <= 0)
                return false;

            // Only 3-point contours (one stud) and 4-point contours (up to two studs) are written.
            // Any other count returns false and writes nothing.
            if (contour_points_count == 3 || contour_points_count == 4)
            {
                Vector x_axis = null;
                // dispose 2 point per asta verticale
                if (contour_points_count == 3)
                {
                    Point p1 = contour_points[0] as Point;
                    Point p2 = contour_points[1] as Point;

                    x_axis = new Vector(p2 - p1);

                    double stud_lenght = x_axis.GetLength();
                    x_axis.Normalize();

                    // test if the stud axis and the z axis aren't in the same direction
                    if (Math.Abs((Math.Abs(x_axis.Dot(new Vector(0, 0, 1))) - 1)) > 0.0000001)
                    {
                        x_axis = null;
                        return false;
                    }

                    Vector vp = new Vector(p2 - p1);
                    // AxisX is replaced by the plane normal, flipped if needed so that it points
                    // from p1 towards p2.
                    csystem.AxisX = (axisx_axisy_cross.Dot(vp) > 0) ? axisx_axisy_cross : -1 * axisx_axisy_cross;

                    // Convert.ToInt16 rounds the length to the nearest whole number, with halves
                    // going to even. Lengths above 32767 throw. The hole diameter is the stud
                    // diameter plus 1.
                    WriteInnerStud(ref bf, ref bfa, diameter, diameter + 1, Convert.ToInt16(stud_lenght), csystem, p1, p2);
                }
                if (contour_points_count == 4)
                {
                    Point p1 = contour_points[0] as Point;
                    Point p2 = contour_points[1] as Point;
                    Point p3 = contour_points[2] as Point;
                    Point p4 = contour_points[3] as Point;

                    x_axis = new Vector(p2 - p1);

                    // dispose 2 point per asta verticale
                    double stud_lenght = x_axis.GetLength();
                    x_axis.Normalize();

                    // test if the stud axis and the z axis aren't in the same direction
                    if (Math.Abs((Math.Abs(x_axis.Dot(new Vector(0, 0, 1))) - 1)) > 0.0000001)
                    {
                        x_axis = null;
                        return false;
                    }

                    // In the 4-point case, the written axis is a 2-unit segment centred on the
                    // nearest contour point, one unit either side along the stud direction, not
                    // the contour ends.
                    Point correct_origin = new Point(p_origin.X - x_axis.X, p_origin.Y - x_axis.Y, p_origin.Z - x_axis.Z);
                    Point correct_point = new Point(p_origin.X + x_axis.X, p_origin.Y + x_axis.Y, p_origin.Z + x_axis.Z);
                    csystem.AxisX = (axisx_axisy_cross.Dot(x_axis) > 0) ? axisx_axisy_cross : -1 * axisx_axisy_cross;

                    WriteInnerStud(ref bf, ref bfa, diameter, diameter + 1, Convert.ToInt16(stud_lenght), csystem, correct_origin, correct_point);

                    Vector vett2 = new Vector(p4 - p3);
                    double stud_lenght2 = vett2.GetLength();
                    vett2.Normalize();
                    // The second stud is written only when p3 to p4 is also vertical and has the
                    // same length as the first segment within 1e-7. It is written with the first
                    // segment's length, centred on the end of p3 to p4 nearest the stud reference.
                    if (Math.Abs(Math.Abs(vett2.Dot(new Vector(0, 0, 1))) - 1) < 0.0000001 && Math.Abs(stud_lenght - stud_lenght2) < 0.0000001)
                    {
                        Point p_origin2 = (new Vector(p3 - p_origin).GetLength() < new Vector(p4 - p_origin).GetLength()) ? p3 : p4;
                        Point correct_origin2 = new Point(p_origin2.X - vett2.X, p_origin2.Y - vett2.Y, p_origin2.Z - vett2.Z);
                        Point correct_point2 = new Point(p_origin2.X + vett2.X, p_origin2.Y + vett2.Y, p_origin2.Z + vett2.Z);
                        csystem.AxisX = (axisx_axisy_cross.Dot(vett2) > 0) ? axisx_axisy_cross : -1 * axisx_axisy_cross;

                        // This writes a second record with the same description, so it reuses the
                        // archive id of the first stud.
                        WriteInnerStud(ref bf, ref bfa, diameter, diameter + 1, Convert.ToInt16(stud_lenght), csystem, correct_origin2, correct_point2);
                    }
                    else
                        vett2 = null;
                }
            }
            else
                return false;

            return true;
        }

        // write the stud characteristics of a boolean part
        private bool WriteBooleanStudData(ref BinaryWriter bf, ref BinaryWriter bfa, BooleanPart stud)
        {
            // A boolean stud needs a Beam as the operative part (head or tail) and a Beam as the
            // father (axis). Anything else returns false.
            Beam solid = stud.OperativePart as Beam;            // stud head or tail//
            Beam father = stud.Father as Beam;     // stud axis

            if (father == null || solid == null)                // return false if it isn't a stud 
                return false;

            // store the diameter
            float diameter = ProfileDiameter(father.Profile.ProfileString);

            if (diameter <= 0)                                  // return false if the profile name is not of stud type
                return false;

            // store the coordinates from the solid beam representing the stud head or tail
            Point start_s = null, end_s = null;
            if (solid != null)
            {
                start_s = solid.StartPoint;
                end_s = solid.EndPoint;
            }
            else
                return false;

            // store the coordinates from the father beam representing the stud axis
            Point start_f = null, end_f = null;
            if (father != null)
            {
                start_f = father.StartPoint;
                end_f = father.EndPoint;
            }
            else
                return false;

            Point min = null, max = null;
            if (start_s != null && end_s != null && start_f != null && end_f != null)
            {
                // compute the minimum and maximum plane z coordinates of the solid beam
                if (start_s.Z >= end_s.Z)
                {
                    min = start_s;
                    max = end_s;
                }
                else
                {
                    min = end_s;
                    max = start_s;
                }

                // compute the minimum and maximum plane z coordinates of the father beam
                if (end_f.Z > start_f.Z)
                {
                    Point app_f = start_f;
                    start_f = end_f;
                    end_f = app_f;
                }

                // forced vertical stud because problem in father point O coordinates!!!
                min = start_f;
            }
            else
            {
                return false;
            }

            // compute the lenght and axis of the cylinder that simile the stud
            Vector lenght_vector = new Vector(max - min);
            double stud_lenght = lenght_vector.GetLength();

            // compute the plane coordinate system of the solid beam
            CoordinateSystem csystem = stud.GetCoordinateSystem();
            // The origin is moved 5 along the stud direction from min.
            csystem.Origin = min + lenght_vector.GetNormal() * 5;
            Vector axisx_axisy_cross = csystem.AxisX.Cross(csystem.AxisY);
            Vector band = (max - min);
            // AxisX is the plane normal, flipped if needed to point from min towards max.
            csystem.AxisX = (axisx_axisy_cross.Dot(band) > 0) ? axisx_axisy_cross : -1 * axisx_axisy_cross;

            // write the stud info in the open file
            WriteInnerStud(ref bf, ref bfa, diameter, diameter, Convert.ToInt16(stud_lenght), csystem, min, max);

            return true;
        }

        // decide the weld height
        private bool WeldHeight(double size, double throat, ref double height)
        {
            // The height is the weld size unless a non-zero throat is smaller. For example, size 6
            // with throat 4.2 gives 4.2, and the caller stores it as 4 after the cast to Int16. A
            // height of 0 means no records are written.
            height = size;
            if (throat < height && throat != 0)
                height = throat;
            if (height == 0)
                return false;
            return true;
        }

        // compute the three points p1, p2 of weld data axis
        private bool WeldP1P2(Polygon poly, Int32 i, ref Point p1, ref Point p2)
        {
            p1 = poly.Points[i] as Point;
            if (p1 == null) return false;

            p2 = poly.Points[i + 1] as Point;
            if (p2 == null) return false;

            return true;
        }

        // write a general cylindric weld
        private bool WriteInnerWeld(ref BinaryWriter bf, ref BinaryWriter bfa, double weld_size, double weld_throat, Tekla.Structures.Model.Welding.WeldGeometry wg, CoordinateSystem csystem)
        {
            double height = 0;
            if (!WeldHeight(weld_size, weld_throat, ref height))
                return false;

            if (wg == null)
                return false;

            bool check = true;
            foreach (Polygon poly in wg.Polygons)
            {
                // Each pair of consecutive polygon points becomes one weld record. A 4-point
                // polygon gives 3 records. The polygon is not closed back to its first point.
                for (int i = 0; i < poly.Points.Count - 1; i++)
                {
                    Point p1 = null;
                    Point p2 = null;

                    // Once one segment has a missing point, no further records are written for
                    // this weld side, and false is returned.
                    if (check && WeldP1P2(poly, i, ref p1, ref p2))
                    {
                        WriteRecordHeaderFields(ref bf, ref bfa, 3, 0, 0, 0, (Int16)height);

                        WriteRecordCoordinateSystemFields(ref bf, csystem, csystem.Origin, new Vector(0, 0, 0));

                        WriteRecordListFields(ref bf);

                        WriteRecordP1P2Fields(ref bf, p1, p2);

                        // Welds are the only records written with show_bolt_torque_ set to 1.
                        WriteRecordFooterFields(ref bf, 1);
                    }

                    check = check && (p1 != null && p2 != null);
                }
            }

            return check;            
        }

        // write the weld specific data
        private bool WriteWeldData(ref BinaryWriter bf, ref BinaryWriter bfa, Weld weld)
        {
            CoordinateSystem csystem = weld.GetCoordinateSystem();

            ArrayList weld_geom = weld.GetWeldGeometries();

            // Welds with no geometry or more than two are skipped entirely. The first geometry uses
            // the above values and the second uses the below values.
            if (weld_geom.Count == 0 || weld_geom.Count > 2)
                return false;

            Tekla.Structures.Model.Welding.WeldGeometry wg = weld_geom[0] as Tekla.Structures.Model.Welding.WeldGeometry;
            bool check = WriteInnerWeld(ref bf, ref bfa, weld.SizeAbove, weld.EffectiveThroatAbove, wg, csystem);

            if (weld_geom.Count == 2)
            {
                Tekla.Structures.Model.Welding.WeldGeometry wgb = weld_geom[1] as Tekla.Structures.Model.Welding.WeldGeometry;
                check = check && WriteInnerWeld(ref bf, ref bfa, weld.SizeBelow, weld.EffectiveThroatBelow, wgb, csystem);
            }

            return check;
        }
    }
}
