/*
 * Decides at startup whether this executable runs as a Windows service or as an interactive
 * configuration window. App_Startup fills the service identity fields, builds a ServiceManager
 * from them, then scans the command-line arguments. The install, uninstall, start and stop
 * switches act and end the process at once, while /INSTALLANDCONFIG and /CONFIG set the flag that
 * selects window mode. Without that flag the process hands a ServiceObject to the service control
 * manager. In window mode it first requires administrator rights, relaunching elevated and exiting
 * otherwise, then shows MainView bound to a MainViewModel that carries the same settings.
 */
using System;
using System.Linq;
using System.Windows;
using ServiceBase.Service;
using EvmeFen.License;
using System.Reflection;
using log4net;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Threading;

namespace SmartcardImporter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays false unless ProcessArguments meets /CONFIG or /INSTALLANDCONFIG; false means
        /// App_Startup runs the process as a service.
        /// </summary>
        bool _runningAsApplication = false;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _servicePath;
        private string _serviceName;
        private string _serviceDispName;
        private string _serviceDescription;

        /// <summary>
        /// Together with the server address, this is passed both to the service object and to the
        /// view model, so both modes use the same values.
        /// </summary>
        private string _password = "CHANGE_ME_PASSWORD";
        //Server address
        private string _serverAddress = "https://office.example/CardsuiteAPI/";

        /// <summary>
        /// Assigned in App_Startup before ProcessArguments runs, because every switch and the view
        /// model use it.
        /// </summary>
        private ServiceManager _svcController;

        private BackgroundWorker _worker;

        public ServiceManager SvcController { get =>_svcController; set => _svcController = value; }

        public BackgroundWorker Worker { get => _worker; set => _worker = value; }

        public string ServicePath { get =>_servicePath; set => _servicePath = value; }

        public string ServiceName { get => _serviceName; set => _serviceName = value; }

        public string ServiceDispName { get => _serviceDispName; set => _serviceDispName = value; }

        public string ServiceDescription { get => _serviceDescription; set => _serviceDescription = value; }

        public App()
        {
        }

        /// <summary>
        /// The four identity fields must be set before the ServiceManager is constructed, since its
        /// constructor receives them.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            _servicePath = Tools.GetStartupExecutable();
            _serviceName = "SmartCard Importer";
            _serviceDispName = "EvmeFen SmartCard Importer";
            _serviceDescription = "Imports electronic card information from EvmeFen's card production servers.";
            try
            {
                _svcController = new ServiceManager(_servicePath, _serviceName, _serviceDispName, _serviceDescription);
                // ProcessArguments may end the process through Environment.Exit, so the code below
                // runs only when no install, uninstall, start or stop switch was given.
                ProcessArguments(e);
                if (!_runningAsApplication)
                    RunAsService();
                else
                {
                    log.Info(string.Format("{0} started to run as an application.", _serviceName));
                    //if we want to run as an application, we must have admin rights
                    if (!Tools.IsAdministrator())
                    {
                        MessageBox.Show("Application requires elevated permission. The application will attempt to restart with elevated permissions", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // Exiting with code 0 right after the relaunch leaves only the elevated
                        // copy running; RunAsApplication is reached only by an instance that
                        // already has administrator rights.
                        Tools.RunElevated(Assembly.GetExecutingAssembly().Location);
                        Environment.Exit(0);
                    }
                    RunAsApplication();
                }
            }
            catch (ArgumentException argEx)
            {
                // Only ArgumentException from anywhere in the try block is handled: it is logged,
                // shown in a message box, and the process exits with code 0.
                string errMsg = string.Format("{0} failed to launch. The exact message returned by the system was: " +
                    Environment.NewLine + Environment.NewLine + "{1}" + Environment.NewLine + Environment.NewLine + "Please contact your system administrator for more assistance.",
                    _serviceDispName, argEx.Message);
                log.Error(errMsg);
                MessageBox.Show(errMsg, "Argument error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Arguments must match exactly, case included, and unknown ones are ignored. They are
        /// handled in order, so "/CONFIG /STOP" first sets window mode, then stops the service and
        /// exits before that mode is used.
        /// </summary>
        private void ProcessArguments(StartupEventArgs e)
        {
            foreach (string s in e.Args)
            {
                switch (s)
                {
                    case "/INSTALL":
                        log.Info("Started with Argument '/INSTALL'");
                        _svcController.InstallService();
                        Environment.Exit(0);
                        break;
                    case "/UNINSTALL":
                        log.Info("Started with Argument '/UNINSTALL");
                        _svcController.UninstallService();
                        Environment.Exit(0);
                        break;
                    case "/START":
                        log.Info("Started with Argument '/START'");
                        _svcController.StartService();
                        Environment.Exit(0);
                        break;
                    case "/STOP":
                        log.Info("Started with Argument '/STOP'");
                        _svcController.StopService();
                        Environment.Exit(0);
                        break;
                    case "/INSTALLANDCONFIG":
                        log.Info("Started with Argument '/INSTALLANDCONFIG'");
                        // Unlike /INSTALL, this does not exit, so installation is followed by the
                        // configuration window.
                        _svcController.InstallService();
                        _runningAsApplication = true;
                        break;
                    case "/CONFIG":
                        _runningAsApplication = true;
                        break;
                }
            }
        }

        /// <summary>
        /// ServiceBase.Run blocks while the service runs and is meant for a process launched by the
        /// service control manager.
        /// </summary>
        void RunAsService()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;
            ServicesToRun = new System.ServiceProcess.ServiceBase[]
            { new Service.ServiceObject(_serviceName, _password, _serverAddress) };
            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
        }

        private void RunAsApplication()
        {
            // The window takes its bindings from a view model built from the same settings that
            // service mode would use.
            View.MainView mainView = new View.MainView();
            ViewModel.MainViewModel viewModel = new ViewModel.MainViewModel(_svcController, _servicePath, _serviceName, _serviceDispName, _password, _serverAddress, _serviceDescription);
            mainView.DataContext = viewModel;
            mainView.Show();
        }
    }
}
