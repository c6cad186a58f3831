using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;


namespace MisaLin
{
    // Classe per la gestione del catalogo delle sezioni utilizzate 
    // (due file di catalogo: uno per il calcestruzzo e uno per l'acciaio)
    // Il catalogo serve per il passaggio dati Modello -> Cdswin
    // e non per Cdswin -> Modello (in quest'ultimo caso i dati vengono letti direttamente dal treno del .xml di Cdswin)
    public abstract class Archive
    {
        /// <summary>
        /// Keys are the profile ToString() strings. GetName and the append loop in
        /// ConcreteArchive.Write depend on this dictionary's enumeration order, and nothing here
        /// removes entries.
        /// </summary>
        private Dictionary<string, int> name_idx_; // associa a ogni tipo di profilo il suo indice (posizione nel file di catalogo)
        private string cdswin_path_;

        // Associa il nome di un profilo del modello a quello di un profilo del catalogo 
        // (da utilizzare quando le sezioni sono definite da valori decimali e sono stati fatti degli arrotondamenti 
        // e non se ne ha trovata nessuna di catalogo uguale)
        private Dictionary<string, string> missing_match_;

        /// <summary>
        /// Counts only the Add calls made while load_status is true. Count() minus this value is
        /// the number of sections added after loading.
        /// </summary>
        private int num_of_elems_loaded_;
        private bool load_status_;

        public abstract bool Write();

        //////////////////////////////////////////////
        /// Costruttori
        public Archive()
        {
            name_idx_ = new Dictionary<string, int>();
            missing_match_ = new Dictionary<string, string>();
        }

        //////////////////////////////////////////////
        /// Getter & Setter
        public string cdswin_path
        {
            get
            {
                return cdswin_path_;
            }
        }

        public virtual bool Load(string path="") // imposta parametri iniziali dell'archivio
        {
            cdswin_path_ = path;
            num_of_elems_loaded_ = 0;

            return true;
        }

        public List<string> GetList()
        {
            return name_idx_.Keys.ToList();
        }

        // Tabella di corrispondenza tra sezione diversa in tekla ma uguale in cds
        public void AddMissingMacth(string name, string cds_win_name)
        {
            missing_match_.Add(name, cds_win_name);
        }

        // Utility ///////////////////////////////////////////////
        public virtual int GetId(ref string section_name)
        {
            int id = -1;
            // TryGetValue leaves id at 0 when the name is absent, so 0 is read as "not found".
            name_idx_.TryGetValue(section_name, out id);

            if (id == 0) // la sezione non era presente nell'archivio ma nel caso servono ulteriori controlli
            {
                try
                {
                    string new_section_name;
                    missing_match_.TryGetValue(section_name, out new_section_name);
                    if (new_section_name != null)
                    {
                        // A mapped name is looked up again, so chains of mappings are followed.
                        // The caller's section_name is replaced by the name found, and -1 means no
                        // match.
                        id = GetId(ref new_section_name);
                        section_name = new_section_name;
                        return id;
                    }
                    else
                    {
                        return -1;
                    }
                }
                catch(ArgumentNullException e)
                {
                    return -1;
                }
            }

            return id;      
          
        }

        // Controlla che esista nell'archivio una sezione uguale a quella che si vuole aggiungere
        public bool Contains(string name)
        {
            return name_idx_.ContainsKey(name);
        }

        // Aggiunge sezione al catalogo
        public virtual bool Add(string name, int idx)
        {
            try
            {
                // A duplicate name throws here and is reported as false, and the counter is left
                // unchanged.
                name_idx_.Add(name, idx);
                if(load_status_)
                {
                    num_of_elems_loaded_++;
                }
                return true;
            }
            catch (ArgumentException e)
            {
                return false;
            }
        }

        public int Count()  // numero di sezioni presenti nell'archivio
        {
            return name_idx_.Count;
        }

        public int NumOfElementOnElemsLoaded()
        {
            return num_of_elems_loaded_;
        }

        // Restituisce il nome della sezione i-esima
        public string GetName(int idx)
        {
            return name_idx_.ElementAt(idx).Key;
        }

        public bool load_status
        {
            get { return load_status_;  }
            set { load_status_ = value; }
        }

        // Ritorna la struttura alla posizione 'start' dello stream del file binario (File.ASCEM.DAT)
        protected T ReadStruct<T>(ref BinaryReader binary_reader, int start = 0) where T : struct
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
            // start is a 1-based record number, so start 3 seeks to twice the struct size. A start
            // of 0 would seek before the beginning of the stream.
            binary_reader.BaseStream.Seek((start - 1) * bytes.Count(), SeekOrigin.Begin);
            binary_reader.Read(bytes, 0, bytes.Count());

            // Pinning stops the garbage collector from moving the array while PtrToStructure
            // copies from its address. If fewer bytes remain than the struct size, the tail stays
            // zero.
            GCHandle pinned_bytes = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            T t_struc = (T)Marshal.PtrToStructure(pinned_bytes.AddrOfPinnedObject(), typeof(T));
            pinned_bytes.Free();
            return t_struc;
        }

    }
}
