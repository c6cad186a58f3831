/*
 * Keeps the Cdswin concrete section catalog in memory. Load reads ASCEM.DAT (section geometry) and
 * INERZIE.DAT (inertia and midspan length) record by record, turns each record into a
 * ConcreteProfile and registers its ToString key under its catalog id. Write then appends to both
 * files only the sections registered after that load. GetId hands out the next free id for names
 * the catalog lacks, so Load must run first to set last_id_. Geometry is held in mm and stored in
 * the files in cm, hence the factors of 10 on each side. The per-name inertia table must grow in
 * step with the name index, because Write pairs the two by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.IO;


namespace MisaLin
{
    //// Classe per la gestione del catalogo cds che mantiene in memoria i dati dei file
    //// ASCEM.DAT e INERZIE.DAT di Cdswin per un loro successivo utilizzo
    public class ConcreteArchive : Archive
    {
        /// <summary>
        /// Next free catalog id. After Load it is one past the number of sections read (1 for an
        /// empty file), and GetId advances it each time it adds a name.
        /// </summary>
        public int last_id_; // per gestire l'elemento successivo (n+1) per la scrittura di un nuovo elemento nel file di catalogo 

        private Dictionary<string, Tuple<double, double, double, double>> name_inertia_; // associa al nome di una sezione, l'inerzia calcolata con 'MomentOfInertia'
                                                                                        // per caricare l'inerzia della sezione in base alla posizione in Cdswin

        #region Costruttori
        public ConcreteArchive()
        {
            name_inertia_ = new Dictionary<string, Tuple<double, double, double, double>>();
        }

        #endregion

        /// <summary>
        /// Uses the base lookup first, which may replace section_name with its mapped catalog name;
        /// when that yields -1, the name is registered under last_id_. Example: after loading 12
        /// sections last_id_ is 13, so an unknown name gets 13 and last_id_ becomes 14. Its inertia
        /// is not added here; the caller must add it with AddInertiaData so that Write finds it at
        /// the same position.
        /// </summary>
        public override int GetId(ref string section_name)
        {
            int id = base.GetId(ref section_name);
            if (id < 0)
            {
                Add(section_name, last_id_); // aggiunge definizione di sezione in cds.win quando non la trova nell'archivio
                id = last_id_;
                last_id_++;
            }
            return id;
        }

        public override bool Load(string path = "")
        {
            // Set before base.Load and every Add so that Add counts each loaded section; it is
            // cleared on both exits so that later additions count as new.
            load_status = true;
            base.Load(path);

            // The file names are appended directly to path, so path must end with a directory
            // separator. If either file is missing, nothing is read and the method returns false.
            if (!File.Exists(path + "ASCEM.DAT") || !File.Exists(path + "INERZIE.DAT"))
            {
                load_status = false;
                return false;
            }

            BinaryReader bad = new BinaryReader(File.Open(path + "ASCEM.DAT", FileMode.Open));
            BinaryReader bai = new BinaryReader(File.Open(path + "INERZIE.DAT", FileMode.Open));

            Int16 sections_num = bad.ReadInt16();
            sections_num = sections_num < 200 ? sections_num : Convert.ToInt16(200); // Nel catalogo viene salvato il primo numero come numero di sezioni e numeri da 2 a 201 per contenere 200 sezioni

            for (Int16 i = 0; i < sections_num; i++)
            {
                // Ids are 1-based. ReadStruct seeks to (start - 1) × size and the first ASCEM.DAT
                // record holds the count, so ASCEM.DAT is read at last_id_ + 1 while INERZIE.DAT,
                // which has no header, is read at last_id_. For i = 0 this means ASCEM offset 1 ×
                // size and INERZIE offset 0.
                last_id_ = i + 1;
                DataConcreteSection1 cd = ReadStruct<DataConcreteSection1>(ref bad, last_id_ + 1);
                DataConcreteSection2 cd2 = ReadStruct<DataConcreteSection2>(ref bai, last_id_);

                ConcreteProfile p = null;
                // The type code is stored as a float and converted here. A code that no case
                // handles leaves p null: its id is still used up, no name is registered, and
                // AddInertiaData skips it.
                switch (Convert.ToInt16(cd.section_type_))
                {
                    case (int)ConcreteProfile.ProfileType.R:
                        // The file keeps width first and height second, in cm; the constructor
                        // takes height then width, and both are scaled by 10 to mm.
                        p = new RectangularConcreteProfile("Rectangular", last_id_, cd.paramaters[1] * 10, cd.paramaters[0] * 10, cd2.l_mag_ * 10);
                        Add(p.ToString(), last_id_);
                        break;

                    case (int)ConcreteProfile.ProfileType.T:
                        p = new TConcreteProfile("T", last_id_, cd.paramaters[0] * 10, cd.paramaters[1] * 10, cd.paramaters[2] * 10, cd.paramaters[3] * 10, cd.paramaters[4] * 10, cd.paramaters[5] * 10, cd2.l_mag_ * 10);
                        Add(p.ToString(), last_id_);
                        break;

                    case (int)ConcreteProfile.ProfileType.C:
                        // The first parameter is the radius in cm, so doubling it and scaling by
                        // 10 gives the diameter in mm.
                        p = new CircularConcreteProfile("Circular", last_id_, cd.paramaters[0] * 2 * 10, cd2.l_mag_ * 10);
                        Add(p.ToString(), last_id_);
                        break;

                    case 6:
                        // Type 6 is read as a T only in the layout that Write produces for 'T1'
                        // keys: marker 8 in the first parameter and 102 in the 23rd. Widths and
                        // heights are recovered from cumulative coordinates. Example:
                        // parameters[1] = 35, parameters[7] = 65 and parameters[5] = 100 give x =
                        // 35, y = 30 and b6_parameter = 35.
                        if (cd.paramaters[0] == 8 && cd.paramaters[22] == 102)
                        {
                            // Controllo se sezione ribaltata (controllo su 'x' inferiore e relativo y superiore)
                            double x = cd.paramaters[1];
                            double y = cd.paramaters[7] - x;
                            double b6_parameter = cd.paramaters[5] - x - y;
                            double x_2 = cd.paramaters[12];
                            double y_2 = cd.paramaters[14] - x_2;

                            // Six doubles resolve to the five-dimension constructor, so b6 stays
                            // -1 and the key starts with 'T1', the same prefix Write used for
                            // these values.
                            p = new TConcreteProfile("T", last_id_, x * 10, y * 10, b6_parameter * 10, y_2 * 10, x_2 * 10, cd2.l_mag_ * 10);
                            Add(p.ToString(), last_id_);
                        }
                        break;

                    case 7: // utilizzato per aggiungere piedritti tipo 'T' nel catalogo e armature nell'elemento che viene modificato
                        // This call also passes five dimensions, so it too produces a 'T1' key.
                        p = new TConcreteProfile("T", last_id_, cd.paramaters[0] * 10, cd.paramaters[1] * 10, cd.paramaters[2] * 10, cd.paramaters[3] * 10, cd.paramaters[4] * 10, cd2.l_mag_ * 10);
                        Add(p.ToString(), last_id_);
                        break;
                }//Cdswin lo legge in cm

                AddInertiaData(p);
            }
            bad.Close();
            bai.Close();
            // Turns the last loaded id into the next free one: 12 sections leave last_id_ at 12,
            // and it becomes 13.
            last_id_++;
            load_status = false;
            return true;
        }

        /// <summary>
        /// Computes the profile's section properties and stores them under its key. A null profile
        /// is ignored, and a key already present keeps its first values, just as Add rejects
        /// duplicate names.
        /// </summary>
        public void AddInertiaData(ConcreteProfile profile)
        {
            if (profile != null)
            {
                double ixg, iyg, ixy, aa;
                profile.MomentOfIntertia(out ixg, out iyg, out ixy, out aa);
                string name = profile.ToString();
                Tuple<double, double, double, double> tuple;
                name_inertia_.TryGetValue(name, out tuple);

                // Aggiorna dati delle inerzie se sezione non è già presente
                if (tuple == null)
                {
                    name_inertia_.Add(name, new Tuple<double, double, double, double>(ixg, iyg, ixy, aa));
                }
            }
        }

        // aggiorna file di catalogo: ASCEM.DAT, INERZIE.DAT
        public override bool Write()
        {
            bool write_status = true;

            // ASCEM.DAT is opened for in-place update so that its header can be rewritten, and
            // INERZIE.DAT is opened in append mode; the using blocks close both even when an
            // exception is thrown.
            using (BinaryWriter bad = new BinaryWriter(File.Open(cdswin_path + "ASCEM.DAT", FileMode.Open)))
            using (BinaryWriter bai = new BinaryWriter(File.Open(cdswin_path + "INERZIE.DAT", FileMode.Append)))
            {

                // The header is rewritten only when sections were added after Load. It then holds
                // last_id_ - 1, the highest id in use, followed by zero bytes.
                if (NumOfElementOnElemsLoaded() != Count()) // se è stato aggiunto almeno uno elemento aggiorna il numero di sezioni 
                {
                    byte[] zeros = new byte[Marshal.SizeOf(typeof(DataConcreteSection1)) - 16];
                    bad.BaseStream.Seek(0, SeekOrigin.Begin);
                    bad.Write(Convert.ToInt16(last_id_ - 1));
                    bad.Write(zeros, 0, zeros.Count());
                }

                // New ASCEM records go after the existing ones, in the order their keys were
                // added.
                bad.BaseStream.Seek(0, SeekOrigin.End);

                for (int i = NumOfElementOnElemsLoaded(); i < Count(); i++) // vanno aggiunti solo i nuovi elementi che non sono caricati presenti nel file di catalogo
                {
                    // A key is split at '.: ' (the regex dot takes the '.') into a type prefix and
                    // a '; '-separated list whose last item is the midspan length. Example:
                    // 'Rett.: 300; 500; 0' gives prefix 'Rett' and parameters 300, 500 and 0,
                    // which are written as 30 and 50 cm.
                    string[] name_param = Regex.Split(GetName(i), ".: ");
                    string[] paramaters = Regex.Split(name_param[1], "; ");
                    // Every branch writes 96 bytes: a float type code, then parameters and zero
                    // padding (Rett 2 floats + 84 bytes, Circ 1 + 88, T 6 + 68, T1 23 floats and
                    // no padding).
                    if (name_param[0] == "Rett")
                    {
                        bad.Write(Convert.ToSingle(ConcreteProfile.ProfileType.R));
                        bad.Write(Convert.ToSingle(paramaters[0]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[1]) / 10);
                        byte[] zeros = new byte[84];
                        bad.Write(zeros);
                    }
                    else if (name_param[0] == "Circ")
                    {
                        bad.Write(Convert.ToSingle(ConcreteProfile.ProfileType.C));
                        // The key holds the diameter in mm; the file holds the radius in cm, as Load reads it.
                        bad.Write(Convert.ToSingle(paramaters[0]) / 20);
                        byte[] zeros = new byte[88];
                        bad.Write(zeros);
                    }
                    else if (name_param[0] == "T")
                    {
                        bad.Write(Convert.ToSingle(ConcreteProfile.ProfileType.T));
                        bad.Write(Convert.ToSingle(paramaters[0]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[1]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[2]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[3]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[4]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[5]) / 10);
                        byte[] zeros = new byte[68];
                        bad.Write(zeros);
                    }

                    else if (name_param[0] == "T1")
                    {
                        // A T1 key is written as type 6 in the cumulative-coordinate layout that
                        // case 6 of Load reads back: 8 first and 102 last, with b1 at
                        // parameters[1], b1 + b2 + b3 at [5], b1 + b2 at [7], b5 at [12] and b5 +
                        // b4 at [14].
                        bad.Write(Convert.ToSingle(6));
                        bad.Write(Convert.ToSingle(8));

                        bad.Write(Convert.ToSingle(paramaters[0]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[0]) / 10);

                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));

                        bad.Write((Convert.ToSingle(paramaters[0]) + Convert.ToSingle(paramaters[1]) + Convert.ToSingle(paramaters[2])) / 10);
                        bad.Write((Convert.ToSingle(paramaters[0]) + Convert.ToSingle(paramaters[1]) + Convert.ToSingle(paramaters[2])) / 10);
                        bad.Write((Convert.ToSingle(paramaters[0]) + Convert.ToSingle(paramaters[1])) / 10);
                        bad.Write((Convert.ToSingle(paramaters[0]) + Convert.ToSingle(paramaters[1])) / 10);

                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));

                        bad.Write(Convert.ToSingle(paramaters[4]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[4]) / 10);
                        bad.Write((Convert.ToSingle(paramaters[4]) + Convert.ToSingle(paramaters[3])) / 10);
                        bad.Write((Convert.ToSingle(paramaters[4]) + Convert.ToSingle(paramaters[3])) / 10);
                        bad.Write(Convert.ToSingle(paramaters[4]) / 10);
                        bad.Write(Convert.ToSingle(paramaters[4]) / 10);

                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));
                        bad.Write(Convert.ToSingle(0));

                        bad.Write(Convert.ToSingle(102));
                    }
                    else
                    {
                        // An unrecognised prefix makes the method return false; the loop still
                        // goes on to write the inertia record below.
                        write_status = false;
                    }

                    // Entry i of the inertia table is taken to belong to entry i of the name
                    // index, so both must have been filled in the same order.
                    Tuple<double, double, double, double> tuple = name_inertia_.ElementAt(i).Value;

                    // Each INERZIE.DAT record is five floats (20 bytes): the two centroidal
                    // moments, the product of inertia, the area and the midspan length converted
                    // to cm.
                    bai.Write(Convert.ToSingle(tuple.Item1));
                    bai.Write(Convert.ToSingle(tuple.Item2));
                    bai.Write(Convert.ToSingle(tuple.Item3));
                    bai.Write(Convert.ToSingle(tuple.Item4));
                    bai.Write(Convert.ToSingle(paramaters[paramaters.Count() - 1]) / 10); // lunghezza mezzeria
                }
            }

            return write_status;
        }

    }
}
