/*
 * Backs the configuration window. It loads the settings for the service named at construction and
 * exposes them for binding. Each window command becomes a call on the settings file, the card
 * server, the licence check or the service manager. Commands report their outcome through
 * SendNewStatusMessage.SendMessage rather than by returning it, and the constructor copies the
 * text of each NewStatusMessage on the default Messenger into StatusMessage. Edits to the settings
 * stay on the in-memory ConfigSettings object until Save writes them.
 */
using System;
using EvmeFen.License.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using ServiceBase.Service;
using SmartcardImporter.API;
using SmartcardImporter.Helpers;
using SmartcardImporter.Message;
using SmartcardImporter.Model;

namespace SmartcardImporter.ViewModel
{
    /// <summary>
    /// Configuration window: edits and saves the settings file that the service reads, and runs
    /// the service commands. Every outcome is reported on the status line.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Runs the install, uninstall, start and stop commands; each of its calls returns a bool
        /// that ReportServiceResult turns into a status line.
        /// </summary>
        private ServiceManager _svcController;
        /// <summary>
        /// Names both the settings instance loaded at construction and the path Save writes to, so
        /// the two refer to the same service.
        /// </summary>
        private string _serviceName;
        private string _serviceDispName;
        /// <summary>
        /// Only GetConfiguration reads this and the card server address below: it sends the
        /// password with the API key.
        /// </summary>
        private string _password;
        private string _serverAddress;

        private Settings _configSettings;
        private ValidateLicenseResult _licenseDetails;
        private string _statusMessage;

        #endregion

        #region Properties

        public Settings ConfigSettings
        {
            get { return _configSettings; }
            set
            {
                _configSettings = value;
                RaisePropertyChanged("ConfigSettings");
            }
        }

        /// <summary>
        /// Null until CheckLicense succeeds; a failed check leaves any earlier result in place,
        /// because the assignment is skipped when the call throws.
        /// </summary>
        public ValidateLicenseResult LicenseDetails
        {
            get { return _licenseDetails; }
            set
            {
                _licenseDetails = value;
                RaisePropertyChanged("LicenseDetails");
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// Has no setter or change notification; the value is fixed at construction.
        /// </summary>
        public string ServiceDispName
        {
            get { return _serviceDispName; }
        }

        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand GetConfigurationCommand { get; private set; }
        public DelegateCommand CheckLicenseCommand { get; private set; }
        public DelegateCommand InstallServiceCommand { get; private set; }
        public DelegateCommand UninstallServiceCommand { get; private set; }
        public DelegateCommand StartServiceCommand { get; private set; }
        public DelegateCommand StopServiceCommand { get; private set; }

        #endregion

        #region Constructor

        public MainViewModel(ServiceManager svcController, string servicePath, string serviceName, string serviceDispName,
                             string password, string serverAddress, string serviceDescription)
        {
            _svcController = svcController;
            _serviceName = serviceName;
            _serviceDispName = serviceDispName;
            _password = password;
            _serverAddress = serverAddress;
            // Going through the property raises ConfigSettings change, so a window already bound
            // picks up the loaded instance.
            ConfigSettings = SettingsManager.GetSettingsInstance(serviceName);

            // Any NewStatusMessage sent on the default Messenger, from this class or elsewhere,
            // replaces the status line text.
            Messenger.Default.Register<NewStatusMessage>(this, msg => StatusMessage = msg.message);

            SaveCommand = new DelegateCommand(null, o => Save());
            GetConfigurationCommand = new DelegateCommand(null, o => GetConfiguration());
            CheckLicenseCommand = new DelegateCommand(null, o => CheckLicense());
            // The service commands run synchronously and pass on only the manager's bool, so a
            // failure message points to the log for the details.
            InstallServiceCommand = new DelegateCommand(null, o => ReportServiceResult("Install", _svcController.InstallService()));
            UninstallServiceCommand = new DelegateCommand(null, o => ReportServiceResult("Uninstall", _svcController.UninstallService()));
            StartServiceCommand = new DelegateCommand(null, o => ReportServiceResult("Start", _svcController.StartService()));
            StopServiceCommand = new DelegateCommand(null, o => ReportServiceResult("Stop", _svcController.StopService()));
        }

        #endregion

        #region Methods

        private void Save()
        {
            try
            {
                // Writes the in-memory settings, including any flags GetConfiguration changed, and
                // turns any exception into an error status with the exception attached.
                ConfigSettings.Save<Settings>(SettingsManager.GetConfigPath(_serviceName));
                SendNewStatusMessage.SendMessage("Settings saved.", Enumeration.enumLogLevel.INFO);
            }
            catch (Exception ex)
            {
                SendNewStatusMessage.SendMessage("Settings could not be saved: " + ex.Message, Enumeration.enumLogLevel.ERROR, ex);
            }
        }

        /// <summary>
        /// Asks the card server which exports this API key has, and shows those formats.
        /// </summary>
        private void GetConfiguration()
        {
            try
            {
                // The API client is disposed when the block ends, also when the call throws.
                using (CardsuiteAPI api = new CardsuiteAPI(_serverAddress))
                {
                    // Sends the password and the current API key; if the call throws, none of the
                    // flags below change, and neither does HasConfiguration.
                    Response.ExportConfigurationResponse config = api.CallAPI<Response.ExportConfigurationResponse>(CardsuiteAPI.enumAPICall.GETEXPORTCONFIGURATION,
                        new Request.ExportConfigurationRequest(_password, ConfigSettings.ApiKey));
                    ConfigSettings.ShowPapercut = config.PapercutEnabled;
                    ConfigSettings.ShowELRONEXExternalID = config.ELRONEXExternalIDEnabled;
                    ConfigSettings.ShowELRONEXCustom1 = config.ELRONEXCustom1Enabled;
                    ConfigSettings.ShowELRONEXCustom2 = config.ELRONEXCustom2Enabled;
                    // Set only after all four format flags have been copied.
                    ConfigSettings.HasConfiguration = true;
                }
                SendNewStatusMessage.SendMessage("Configuration received.", Enumeration.enumLogLevel.INFO);
            }
            catch (Exception ex)
            {
                SendNewStatusMessage.SendMessage(ex.Message, Enumeration.enumLogLevel.ERROR, ex);
            }
        }

        private void CheckLicense()
        {
            try
            {
                // On failure the status uses the innermost exception's text, which can be more
                // specific than a wrapping exception's.
                LicenseDetails = License.GetLicenseDetails(ConfigSettings.LicenseKey);
                SendNewStatusMessage.SendMessage("License state: " + LicenseDetails.LicenseState, Enumeration.enumLogLevel.INFO);
            }
            catch (Exception ex)
            {
                SendNewStatusMessage.SendMessage("Unable to retrieve license details: " + ex.GetBaseException().Message, Enumeration.enumLogLevel.ERROR, ex);
            }
        }

        /// <summary>
        /// For example, action "Install" with success false gives "Install of &lt;display name&gt;
        /// failed. See the log for details." at ERROR level.
        /// </summary>
        private void ReportServiceResult(string action, bool success)
        {
            if (success)
                SendNewStatusMessage.SendMessage(string.Format("{0} of {1} succeeded.", action, _serviceDispName), Enumeration.enumLogLevel.INFO);
            else
                SendNewStatusMessage.SendMessage(string.Format("{0} of {1} failed. See the log for details.", action, _serviceDispName), Enumeration.enumLogLevel.ERROR);
        }

        #endregion
    }
}
