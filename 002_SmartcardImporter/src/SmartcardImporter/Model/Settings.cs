/*
 * Holds the application configuration as a bindable object. Each property stores into its backing
 * field and raises PropertyChanged with its own name, and PersistableObject's XmlSerializer
 * methods save and load the object as settings.xml. XmlSerializer runs the constructor before
 * applying file values, so the constructor defaults survive only for elements missing from the
 * file. The Papercut API password is the only value kept encrypted in memory, through Encryption.
 * FileManager reads these settings for the ELRONEX header-line option.
 */
using SmartcardImporter.Helpers;
using System;

namespace SmartcardImporter.Model
{
    [Serializable]
    public class Settings : PersistableObject
    {
        #region Fields

        /// <summary>
        /// Each backing field is written only through its property, including in the constructor,
        /// so every change raises a notification.
        /// </summary>
        private string _apiKey;
        private bool _hasConfiguration;
        private string _licenseKey;

        private bool _archiveFiles;
        private string _archiveFilePath;

        /// <summary>
        /// Each of the five export systems has a separate Show flag and Enabled flag, and all are
        /// false until set.
        /// </summary>
        private bool _showPapercut;
        private bool _showELRONEXExternalID;
        private bool _showELRONEXCustom1;
        private bool _showELRONEXCustom2;
        private bool _showTotalControl;

        private bool _papercutEnabled;
        private bool _ELRONEXExternalIDEnabled;
        private bool _ELRONEXCustom1Enabled;
        private bool _ELRONEXCustom2Enabled;
        private bool _totalControlEnabled;

        private string _papercutType;
        private string _papercutServer;
        private string _papercutPort;
        /// <summary>
        /// Holds Base64 ciphertext from Encryption.EncryptValue, or an empty string, whenever the
        /// value is assigned through PapercutAPIPassword.
        /// </summary>
        private string _papercutAPIPassword;
        private string _papercutFilePath;
        private string _papercutFileName;
        private string _papercutApplicationFolder;

        private string _ELRONEXExternalIDFilePath;
        private string _ELRONEXExternalIDFileName;
        private bool _ELRONEXExternalIDHeaderLine;
        private bool _ELRONEXExternalIDDeleteCSVFilePrior;

        private string _ELRONEXCustom1FilePath;
        private string _ELRONEXCustom1FileName;
        private bool _ELRONEXCustom1DeleteCSVFilePrior;

        private string _ELRONEXCustom2FilePath;
        private string _ELRONEXCustom2FileName;
        private bool _ELRONEXCustom2DeleteCSVFilePrior;

        private string _totalControlFilePath;
        private string _totalControlFileName;

        private DateTime _scheduledTime;

        #endregion Fields

        #region Properties

        public string ApiKey
        {
            get { return _apiKey; }
            set
            {
                _apiKey = value;
                // The setter raises a notification on every assignment, even when the value is
                // unchanged. The string must match the property name exactly, or bindings will not
                // refresh.
                RaisePropertyChanged("ApiKey");
            }
        }

        public bool HasConfiguration
        {
            get { return _hasConfiguration; }
            set
            {
                // The constructor sets this to false, so a freshly created instance, such as the
                // fallback when loading fails, reports no configuration.
                _hasConfiguration = value;
                RaisePropertyChanged("HasConfiguration");
            }
        }

        public string LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            set
            {
                // Defaults to an empty string rather than null.
                _licenseKey = value;
                RaisePropertyChanged("LicenseKey");
            }
        }

        public bool ArchiveFiles
        {
            get { return _archiveFiles; }
            set
            {
                // FileManager.ArchiveFile does not read this flag, so archiving must be gated by
                // whoever calls it.
                _archiveFiles = value;
                RaisePropertyChanged("ArchiveFiles");
            }
        }

        public string ArchiveFilePath
        {
            get { return _archiveFilePath; }
            set
            {
                // Defaults to an empty string, which FileManager.ArchiveFile rejects with an
                // ArgumentException, so it must be set before archiving.
                _archiveFilePath = value;
                RaisePropertyChanged("ArchiveFilePath");
            }
        }

        public bool ShowPapercut
        {
            get { return _showPapercut; }
            set
            {
                _showPapercut = value;
                RaisePropertyChanged("ShowPapercut");
            }
        }

        public bool ShowELRONEXExternalID
        {
            get { return _showELRONEXExternalID; }
            set
            {
                _showELRONEXExternalID = value;
                RaisePropertyChanged("ShowELRONEXExternalID");
            }
        }

        public bool ShowELRONEXCustom1
        {
            get { return _showELRONEXCustom1; }
            set
            {
                _showELRONEXCustom1 = value;
                RaisePropertyChanged("ShowELRONEXCustom1");
            }
        }

        public bool ShowELRONEXCustom2
        {
            get { return _showELRONEXCustom2; }
            set
            {
                _showELRONEXCustom2 = value;
                RaisePropertyChanged("ShowELRONEXCustom2");
            }
        }

        public bool ShowTotalControl
        {
            get { return _showTotalControl; }
            set
            {
                _showTotalControl = value;
                RaisePropertyChanged("ShowTotalControl");
            }
        }

        public bool PapercutEnabled
        {
            get { return _papercutEnabled; }
            set
            {
                _papercutEnabled = value;
                RaisePropertyChanged("PapercutEnabled");
            }
        }

        public bool ELRONEXExternalIDEnabled
        {
            get { return _ELRONEXExternalIDEnabled; }
            set
            {
                _ELRONEXExternalIDEnabled = value;
                RaisePropertyChanged("ELRONEXExternalIDEnabled");
            }
        }

        public bool ELRONEXCustom1Enabled
        {
            get { return _ELRONEXCustom1Enabled; }
            set
            {
                _ELRONEXCustom1Enabled = value;
                RaisePropertyChanged("ELRONEXCustom1Enabled");
            }
        }

        public bool ELRONEXCustom2Enabled
        {
            get { return _ELRONEXCustom2Enabled; }
            set
            {
                _ELRONEXCustom2Enabled = value;
                RaisePropertyChanged("ELRONEXCustom2Enabled");
            }
        }
        

        public bool TotalControlEnabled
        {
            get { return _totalControlEnabled; }
            set
            {
                _totalControlEnabled = value;
                RaisePropertyChanged("TotalControlEnabled");
            }
        }

        public string PapercutType
        {
            get { return _papercutType; }
            set
            {
                // Defaults to "API". It is free text, and PapercutTypeToVisibleOrHidden matches it
                // against its parameter with exact, case-sensitive comparison.
                _papercutType = value;
                RaisePropertyChanged("PapercutType");
            }
        }

        public string PapercutServer
        {
            get { return _papercutServer; }
            set
            {
                _papercutServer = value;
                RaisePropertyChanged("PapercutServer");
            }
        }

        public string PapercutPort
        {
            get { return _papercutPort; }
            set
            {
                // Stored as a string, with "9191" as the default. No numeric check is done here.
                _papercutPort = value;
                RaisePropertyChanged("PapercutPort");
            }
        }

        public string PapercutAPIPassword
        {
            // Decrypts on every read, so callers receive plain text. A value that fails to decrypt
            // reads as an empty string.
            get { return Encryption.DecryptValue(_papercutAPIPassword); }
            set
            {
                // Encrypts on every write. Null or empty input is stored as an empty string.
                _papercutAPIPassword = Encryption.EncryptValue(value);
                RaisePropertyChanged("PapercutAPIPassword");
            }
        }

        public string PapercutFilePath
        {
            get { return _papercutFilePath; }
            set
            {
                // Has no default and stays null until set. FileManager's save methods reject an
                // empty folder, but a null one fails earlier in Path.Combine.
                _papercutFilePath = value;
                RaisePropertyChanged("PapercutFilePath");
            }
        }

        public string PapercutFileName
        {
            get { return _papercutFileName; }
            set
            {
                // Defaults to a .tsv name, which matches the tab delimiter FileManager uses for
                // Papercut.
                _papercutFileName = value;
                RaisePropertyChanged("PapercutFileName");
            }
        }

        public string PapercutApplicationFolder
        {
            get { return _papercutApplicationFolder; }
            set
            {
                _papercutApplicationFolder = value;
                RaisePropertyChanged("PapercutApplicationFolder");
            }
        }

        public bool ELRONEXExternalIDHeaderLine
        {
            get { return _ELRONEXExternalIDHeaderLine; }
            set
            {
                // FileManager applies this to all three ELRONEX formats by adding an
                // "ExternalID,CardNumber" row as the first line.
                _ELRONEXExternalIDHeaderLine = value;
                RaisePropertyChanged("ELRONEXExternalIDHeaderLine");
            }
        }

        public bool ELRONEXExternalIDDeleteCSVFilePrior
        {
            get { return _ELRONEXExternalIDDeleteCSVFilePrior; }
            set
            {
                // FileManager's writers append, so earlier rows stay in the file unless it is
                // deleted first, for example with FileManager.DeleteFile. Defaults to false.
                _ELRONEXExternalIDDeleteCSVFilePrior = value;
                RaisePropertyChanged("ELRONEXExternalIDDeleteCSVFilePrior");
            }
        }

        public string ELRONEXExternalIDFilePath
        {
            get { return _ELRONEXExternalIDFilePath; }
            set
            {
                _ELRONEXExternalIDFilePath = value;
                RaisePropertyChanged("ELRONEXExternalIDFilePath");
            }
        }

        public string ELRONEXExternalIDFileName
        {
            get { return _ELRONEXExternalIDFileName; }
            set
            {
                _ELRONEXExternalIDFileName = value;
                RaisePropertyChanged("ELRONEXExternalIDFileName");
            }
        }

        public string ELRONEXCustom1FilePath
        {
            get { return _ELRONEXCustom1FilePath; }
            set
            {
                _ELRONEXCustom1FilePath = value;
                RaisePropertyChanged("ELRONEXCustom1FilePath");
            }
        }

        public string ELRONEXCustom1FileName
        {
            get { return _ELRONEXCustom1FileName; }
            set
            {
                _ELRONEXCustom1FileName = value;
                RaisePropertyChanged("ELRONEXCustom1FileName");
            }
        }

        public bool ELRONEXCustom1DeleteCSVFilePrior
        {
            get { return _ELRONEXCustom1DeleteCSVFilePrior; }
            set
            {
                _ELRONEXCustom1DeleteCSVFilePrior = value;
                RaisePropertyChanged("ELRONEXCustom1DeleteCSVFilePrior");
            }
        }

        public string ELRONEXCustom2FilePath
        {
            get { return _ELRONEXCustom2FilePath; }
            set
            {
                _ELRONEXCustom2FilePath = value;
                RaisePropertyChanged("ELRONEXCustom2FilePath");
            }
        }

        public string ELRONEXCustom2FileName
        {
            get { return _ELRONEXCustom2FileName; }
            set
            {
                _ELRONEXCustom2FileName = value;
                RaisePropertyChanged("ELRONEXCustom2FileName");
            }
        }

        public bool ELRONEXCustom2DeleteCSVFilePrior
        {
            get { return _ELRONEXCustom2DeleteCSVFilePrior; }
            set
            {
                _ELRONEXCustom2DeleteCSVFilePrior = value;
                RaisePropertyChanged("ELRONEXCustom2DeleteCSVFilePrior");
            }
        }

        public string TotalControlFilePath
        {
            get { return _totalControlFilePath; }
            set
            {
                _totalControlFilePath = value;
                RaisePropertyChanged("TotalControlFilePath");
            }
        }

        public string TotalControlFileName
        {
            get { return _totalControlFileName; }
            set
            {
                _totalControlFileName = value;
                RaisePropertyChanged("TotalControlFileName");
            }
        }

        public DateTime ScheduledTime
        {
            get { return _scheduledTime; }
            set
            {
                // Only the value is stored; nothing in this class acts on it.
                _scheduledTime = value;
                RaisePropertyChanged("ScheduledTime");
            }
        }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Sets defaults through the property setters, so each one raises PropertyChanged. Items
        /// not set here, such as ApiKey, the paths, the Enabled flags, ShowTotalControl and
        /// ArchiveFiles, stay null or false.
        /// </summary>
        public Settings()
        {
            HasConfiguration = false;
            LicenseKey = String.Empty;
            ShowPapercut = false;
            ShowELRONEXExternalID = false;
            ShowELRONEXCustom1 = false;
            ShowELRONEXCustom2 = false;
            ScheduledTime = new DateTime(1901, 1, 1, 2, 0, 0); //Defaulted to 2am   

            PapercutType = "API";
            PapercutPort = "9191";
            PapercutFileName = "SmartCards.tsv";
            // The four .csv formats share the same default file name, so their separate file paths
            // decide where each file is written.
            ELRONEXExternalIDFileName = "SmartCards.csv";
            ELRONEXCustom1FileName = "SmartCards.csv";
            ELRONEXCustom2FileName = "SmartCards.csv";
            TotalControlFileName = "SmartCards.csv";

            ELRONEXExternalIDDeleteCSVFilePrior = false;
            ELRONEXCustom1DeleteCSVFilePrior = false;
            ELRONEXCustom2DeleteCSVFilePrior = false;

            // Set to an empty string rather than null, so ArchiveFile's empty-string check catches
            // an archive path that was never set.
            ArchiveFilePath = "";
        }
        #endregion
    }
}
