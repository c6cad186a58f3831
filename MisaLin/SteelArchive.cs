/*
 * Builds a name-to-index map of steel sections from fixed 111-byte records in PROFILI.DAT. Load
 * walks the records by 1-based index and calls ReadSteelSection for each one. ReadSteelSection
 * calls ReadProfile, which reads the record header, uses ProfileField to work out the layout from
 * the shape code, and uses ReadRandom to read the name and floats. Sizes come from the geometry
 * floats, and material values come from matsteel.dat, picked by the steel type held in the last
 * geometry float. Only records flagged live are added.
 */
using System;
using System.IO;

namespace MisaLin
{
    class SteelArchive : Archive
    {
        public SteelArchive() { }
        /// <summary>
        /// load_status is true only while loading, because both exits set it back to false. File
        /// names are joined to path by plain concatenation, so path must end with a directory
        /// separator.
        /// </summary>
        public override bool Load(string path = "")
        {
            this.load_status = true;

            base.Load(path);

            if (!File.Exists(path + "PROFILI.DAT") || !File.Exists(path + "PROFILI1.DAT") || !File.Exists(path + "matsteel.dat"))
            {
                this.load_status = false;
                return false;
            }

            // apre file SectionsProperty del Client, analizza sezioni
            BinaryReader data = new BinaryReader(File.Open(path + "PROFILI.DAT", FileMode.Open));
            short i = 1;
            do
            {
                SteelSectionData section_data = ReadSteelSection(ref data, i);
                if (section_data.live_)
                {
                    // A name that is already present gets XXX appended so the later section still
                    // gets an entry. The stored key is the upper-cased, trimmed name, and its
                    // value is the record index.
                    if (Contains(section_data.name_))
                        section_data.name_ += "XXX";
                    Add(section_data.name_.ToUpper().Trim(), i);
                }
                i++;
            }
            // Every 111-byte record is read, deleted ones included, up to the end of the file.
            while (111 * (i - 1) < data.BaseStream.Length);
            data.Close();
            this.load_status = false;
            return true;
        }
        /// <summary>
        /// Maps a shape code to blocco_dati, which is one more than the number of floats that
        /// follow the name, and to bytes_f, which is 4 when two extra floats come first. The
        /// padding is sized so every layout fills 111 bytes: 4 + bytes_prearch + 2*bytes_f + 15 +
        /// 4*(blocco_dati-1) + 56 = 111. For example, shape 7 gives (10-7)*4-8 = 4 padding bytes
        /// and shape 4 gives 12; an unlisted code leaves blocco_dati at 0, so 40 bytes are skipped.
        /// </summary>
        private void ProfileField(int fl_formah, ref int bytes_f, ref int blocco_dati, ref int bytes_prearch, ref int blocco_risul)
        {
            bytes_f = 0;
            blocco_dati = 0;
            switch (fl_formah)
            {
                case 4: blocco_dati = 7; break;
                case 6: blocco_dati = 6; break;
                case 14: blocco_dati = 8; break;
                case 5: blocco_dati = 9; break;
                case 7: blocco_dati = 7; bytes_f = 4; break;
                case 8: blocco_dati = 4; break;
                case 9: blocco_dati = 5; break;
                case 10: blocco_dati = 5; break;
                case 11: blocco_dati = 7; break;
                case 12: blocco_dati = 4; break;
                case 13: blocco_dati = 2; break;
                case 15: blocco_dati = 8; break;
                case 16: blocco_dati = 10; break;
                case 17: blocco_dati = 10; break;
                case 18: blocco_dati = 8; bytes_f = 4; break;
                case 19: blocco_dati = 8; bytes_f = 4; break;
                case 20: blocco_dati = 9; break;
                case 21: blocco_dati = 9; break;
                case 22: blocco_dati = 7; break;
                case 23: blocco_dati = 5; break;
            }
            bytes_prearch = (10 - blocco_dati) * 4 - 2 * bytes_f;
            blocco_risul = 14;
        }
        private void ReadRandom(ref BinaryReader reader, Int16 ntipo, int bytes_prearch, int blocco_dati, int bytes_f, int blocco_risul,
            ref float[] dati_inerz, ref float[] dati_geomh, ref string nome_pr)
        {
            int ii;
            char[] nome_temp = new char[15];
            dati_geomh = new float[blocco_dati + 1];
            // Skips the record start, the two 2-byte header fields and the padding.
            int idx = (111 * (ntipo - 1)) + 4 + bytes_prearch;
            reader.BaseStream.Seek(idx, SeekOrigin.Begin);
            ii = 0;
            nome_pr = "";
            if (bytes_f > 0)
            {
                // When extra floats are present they take indices 0 and 1, ii shifts the geometry
                // floats by two, and the array grows by two to match.
                dati_geomh = new float[2 + blocco_dati + 1];
                dati_geomh[0] = reader.ReadSingle();
                dati_geomh[1] = reader.ReadSingle();
                ii = 2;
            }
            reader.Read(nome_temp, 0, 15);
            for (int i = 0; i < 15; i++) nome_pr += nome_temp[i];
            nome_pr = nome_pr.Trim();
            // Geometry floats start at index 2 + ii, so the last one always lands at the array's
            // upper bound, where ReadSteelSection reads the steel type. For shape 4 the array has
            // length 8 and the floats fill indices 2 to 7.
            for (int i = 1; i <= blocco_dati - 1; i++)
                dati_geomh[i + 1 + ii] = reader.ReadSingle();

            // Index 0 is left unused; the 14 result floats fill indices 1 to 14.
            dati_inerz = new float[blocco_risul + 1];
            for (int i = 1; i <= blocco_risul; i++)
                dati_inerz[i] = reader.ReadSingle();
        }
        private void ReadProfile(ref BinaryReader reader, Int16 ntipo, ref float[] dati_geomh, ref float[] dati_inerz, ref Int16 fl_exist, ref Int16 fl_formah, ref string nome_pr)
        {
            // Indices are 1-based, and record n starts at byte 111*(n-1).
            if (ntipo < 1)
                throw (new Exception("Sezione generica n. " + ntipo.ToString() + " non definita"));

            int bytes_f = 0, blocco_dati = 0, bytes_prearch = 0, blocco_risul = 0;
            int idx = 111 * (ntipo - 1);
            reader.BaseStream.Seek(idx, SeekOrigin.Begin);
            fl_exist = reader.ReadInt16();
            if (fl_exist != 1) return;//return non cambia fl_formah!!
            fl_formah = reader.ReadInt16();
            ProfileField(fl_formah, ref bytes_f, ref blocco_dati, ref bytes_prearch, ref blocco_risul);
            ReadRandom(ref reader, ntipo, bytes_prearch, blocco_dati, bytes_f, blocco_risul, ref dati_inerz, ref dati_geomh, ref nome_pr);
        }
        private SteelSectionData ReadSteelSection(ref BinaryReader reader, Int16 narcsez)
        {
            // result is a struct local, so every field must be assigned before it is returned. A
            // record that is not flagged live comes back with these zeros and live_ set to false.
            SteelSectionData result;
            result.live_ = false;
            result.shape_ = 0;
            result.name_ = "";
            result.weight_ = 0;
            result.perimeter_ = 0;
            result.ecc_limit_ = 0;
            result.width_max_ = 0;
            result.base_ = 0;
            result.height_ = 0;
            result.module_elastic_ = 0;
            result.ix_ = 0;
            result.wx_ = 0;
            result.a_ = 0;
            result.ay_ = 0;
            result.sig_amm_ = 0;
            result.sig_snerv_ = 0;
            result.sig_rottura_ = 0;
            result.tipo_ferro_ = 0;
            result.wpx_ = 0;
            result.apy_ = 0;

            float[] dati_geomh = null;
            float[] dati_inerz = null;
            Int16 fl_exist = 0, fl_formah = 0;
            string nome_pr = "";
            int idx = 0;
            Int16 tipo_ferro = 0;
            double w2 = 0, b = 0, h = 0;

            ReadProfile(ref reader, narcsez, ref dati_geomh, ref dati_inerz, ref fl_exist, ref fl_formah, ref nome_pr);
            if (fl_exist != 1) return result;
            // The last geometry float, rounded, is the steel type passed as the index to
            // ReadStruct for matsteel.dat.
            idx = dati_geomh.GetUpperBound(0);
            tipo_ferro = Convert.ToInt16(Math.Round(dati_geomh[idx]));

            // Indices follow ReadRandom's layout. Shapes without extra floats have geometry from
            // index 2, while shape 7 has its extra floats first, so its values sit two places
            // higher. For shapes 4 and 5, w2 is the larger of two values. Shape 6 and any shape
            // not listed keep b, h and w2 at 0.
            switch (fl_formah)
            {
                case 4:
                    h = dati_geomh[2];
                    b = dati_geomh[3];//basetta superiore
                    w2 = dati_geomh[4];
                    if (w2 < dati_geomh[5]) w2 = dati_geomh[5];//larghezza max ala
                    break;
                case 5:
                    h = dati_geomh[2];
                    b = dati_geomh[3];
                    w2 = dati_geomh[4];
                    if (w2 < dati_geomh[5]) w2 = dati_geomh[5];//larghezza max ala 
                    break;
                case 7:
                    h = dati_geomh[5];
                    b = dati_geomh[4];//basetta superiore
                    w2 = dati_geomh[6];//larghezza max ala
                    break;
                case 8:
                    h = dati_geomh[2];
                    b = dati_geomh[2];
                    w2 = dati_geomh[3];
                    break;
                case 13:
                    b = 0;
                    h = 0;
                    w2 = 0;
                    break;
                case 6:
                    break;
            }
            result.name_ = nome_pr;
            BinaryReader datpr = new BinaryReader(File.Open(cdswin_path + "PROFILI1.DAT", FileMode.Open));
            ReadStruct<Profile1Data>(ref datpr, narcsez);
            datpr.Close();

            // matsteel.dat is opened from the inherited cdswin_path, not from Load's path
            // argument, and is opened and closed again on every call.
            MatSteelData steel_data;
            BinaryReader datst = new BinaryReader(File.Open(cdswin_path + "matsteel.dat", FileMode.Open));
            steel_data = ReadStruct<MatSteelData>(ref datst, tipo_ferro);
            datst.Close();

            // Only these fields and name_ take values read from the files; the rest keep the zeros
            // set above.
            result.live_ = true;
            result.shape_ = fl_formah;
            result.width_max_ = w2;
            result.base_ = b;
            result.height_ = h;
            result.module_elastic_ = steel_data.dat_[1];
            result.sig_amm_ = steel_data.dat_[3];
            result.tipo_ferro_ = tipo_ferro;
            result.ecc_limit_ = steel_data.dat_[8];

            return result;
        }
        /// <summary>
        /// Writing is not supported, so this always reports failure.
        /// </summary>
        public override bool Write()
        {
            return false;
        }
    }
}
