/*
 * Base for readers that run their Execute step on a worker thread and load steel and concrete
 * archives from a folder named in a config.cds file. SetCdsWinDataPath must be called first,
 * because ConfigCdsPath builds on that folder. OutPutDataPath then reads the data folder out of
 * config.cds, and LoadCdsArchive loads the archives from that data folder. Start, Stop, Join,
 * IsAlive and Abort manage a single thread field, which Start replaces on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;


namespace MisaLin
{
    abstract class TSBaseReader
    {
        #region Public
        public enum ArchiveType
        {
            STEEL,
            CONCRETE,
            ALL
        }
        #endregion
        #region Protected
        protected SteelArchive cds_steel_archive_;
        protected ConcreteArchive cds_concrete_archive_;
        protected TSImportForm imp_form_;
        protected Tekla.Structures.Model.Model model_;
        #endregion
        #region Private
        bool thread_stop_;
        Thread thread_;
        string cds_win_path_;
        #endregion
        #region Abstract
        public abstract bool CheckConnection();
        public abstract string ResultMessage();
        protected abstract void Execute();
        #endregion
        #region Constructor
        /// <summary>
        /// Both archives start as null and are created only by LoadCdsArchive. The options list
        /// starts empty, so HasOptions is false until entries are added through options.
        /// </summary>
        public TSBaseReader(TSImportForm imp_form)
        {
            thread_stop_ = false;
            imp_form_ = imp_form;
            options_ = new List<Option>();
            model_ = new Tekla.Structures.Model.Model();
            cds_concrete_archive_ = null;
            cds_steel_archive_ = null;
        }
        #endregion
        #region Public

        #region option
        public bool HasOptions()
        {
            return options_.Count > 0;
        }
        protected List<Option> options_;
        public List<Option> options { get { return options_; } }
        #endregion
        /// <summary>
        /// The path argument is only checked for being non-empty; the archives load from
        /// OutPutDataPath instead. For ALL, both loads always run, concrete first, because the
        /// steel Load call sits to the left of &amp;&amp;. The result is true only if both loads
        /// succeed.
        /// </summary>
        public virtual bool LoadCdsArchive(string path = "", ArchiveType archive_type = ArchiveType.STEEL)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            Boolean result = false;
            switch (archive_type)
            {
                case ArchiveType.CONCRETE:
                    cds_concrete_archive_ = new ConcreteArchive();
                    result = cds_concrete_archive_.Load(OutPutDataPath());
                    break;
                case ArchiveType.STEEL:
                    cds_steel_archive_ = new SteelArchive();
                    result = cds_steel_archive_.Load(OutPutDataPath());
                    break;
                case ArchiveType.ALL:
                    cds_concrete_archive_ = new ConcreteArchive();
                    result = cds_concrete_archive_.Load(OutPutDataPath());
                    cds_steel_archive_ = new SteelArchive();
                    result = cds_steel_archive_.Load(OutPutDataPath()) && result;
                    break;                   
            }
            return result;
        }
        public SteelArchive cds_steel_archive { get { return cds_steel_archive_; } }
        public void SetCdsWinDataPath(String cds_win_path)
        {
            cds_win_path_ = cds_win_path;
        }
        public string GetPhisicalModelName()
        {
            return model_.GetInfo().ModelName;
        }
        public string GetProgramVersion()
        {
            return Tekla.Structures.TeklaStructuresInfo.GetCurrentProgramVersion();
        }
        public virtual bool Init()
        {
            return true;
        }
        public void Start()
        {
            // Resetting the flag lets a stopped reader be started again; each call creates a new
            // thread.
            thread_stop_ = false;
            thread_ = new Thread(new ThreadStart(this.Execute));
            thread_.Start();
        }
        public void Stop()
        {
            // Stop does not end the thread itself; it only sets the flag that ThreadStopped
            // returns.
            thread_stop_ = true;
        }
        public void Abort()
        {
            // Abort does nothing if Start never created a thread; Join and IsAlive handle that
            // case the same way.
            if (thread_ != null)
                thread_.Abort();
        }
        public void Join()
        {
            if (thread_ != null)
                thread_.Join();
        }
        public bool IsAlive()
        {
            if (thread_ == null)
                return false;
            return thread_.IsAlive;
        }
        public bool ThreadStopped()
        {
            return thread_stop_;
        }
        #endregion
        #region Protected
        public string ConfigCdsPath()
        {
            // The folder is joined by plain concatenation, so it must end with a separator.
            string path = cds_win_path_ + "config.cds";
            if (!System.IO.File.Exists(path))
                return null;
            return path;
        }
        public string OutPutDataPath(string configcds_path = null)
        {
            // With no argument, config.cds is looked up in the folder set by SetCdsWinDataPath,
            // and null is returned if that file is missing.
            if (configcds_path == null)
                configcds_path = ConfigCdsPath();
            if(configcds_path==null)
                return null;
            StreamReader data = new StreamReader(configcds_path);
            string line = data.ReadLine();//legge solo prima riga senza nessun particolare ereore
            data.Close();
            // The data folder is the fourth comma-separated field of the first line, trimmed; for
            // example, the line x,y,z, /data/ ,w gives /data/.
            return line.Split(',')[3].Trim();
        }

        #endregion
    }
}
