/*
 * Holds one Windows service's path, name, display name and description, and exposes install,
 * uninstall, start and stop as calls that return true or false. The constructor validates and
 * stores these values once, and each later call hands them to a private
 * SvcInstaller.ServiceInstaller. Every outcome is logged through log4net. Any exception the
 * installer throws is caught, logged under the matching command-line switch, and turned into
 * false, so none reaches the caller.
 */
using System;
using System.Reflection;
using log4net;

namespace ServiceBase.Service
{
    public class ServiceManager
    {
        private SvcInstaller.ServiceInstaller _svcInstaller;
        string _servicePath;
        string _serviceName;
        string _serviceDispName;
        string _serviceDescription;

        /// <summary>
        /// The logger is resolved by reflection from the current method's declaring type, so it is
        /// named after this class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private SvcInstaller.ServiceInstaller SvcInstaller
        {
            get { return _svcInstaller; }
            set { _svcInstaller = value; }
        }

        public string ServicePath
        {
            get
            {
                return _servicePath;
            }
            set
            {
                _servicePath = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
            set
            {
                _serviceName = value;
            }
        }

        public string ServiceDispName
        {
            get
            {
                return _serviceDispName;
            }
            set
            {
                _serviceDispName = value;
            }
        }

        public string ServiceDescription
        {
            get
            {
                return _serviceDescription;
            }
            set
            {
                _serviceDescription = value;
            }
        }

        /// <summary>
        /// An empty or whitespace-only path, name or display name raises ArgumentNullException, not
        /// ArgumentException. The description is not checked and may be null.
        /// </summary>
        public ServiceManager(string servicePath, string serviceName, string serviceDispName, string serviceDescription)
        {
            SvcInstaller = new SvcInstaller.ServiceInstaller();
            if (String.IsNullOrWhiteSpace(servicePath)) throw new ArgumentNullException("servicePath");
            if (String.IsNullOrWhiteSpace(serviceName)) throw new ArgumentNullException("serviceName");
            if (String.IsNullOrWhiteSpace(serviceDispName)) throw new ArgumentNullException("ServiceDispName");
            ServicePath = servicePath;
            ServiceName = serviceName;
            ServiceDispName = serviceDispName;
            ServiceDescription = serviceDescription;
        }

        public bool InstallService()
        {
            try
            {
                // This is true only when the service was both created and started. A service that
                // was registered but failed its first start also gives false here.
                if (SvcInstaller.InstallService(ServicePath, ServiceName, ServiceDispName, ServiceDescription))
                {
                    log.Info("Service installed successfully");
                    return true;
                }
                else
                {
                    log.Error("Service failed to install");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The installer logs its own exceptions and rethrows them, so they reach this
                // handler after already being logged once.
                log.Error("Exception on /install parameter.", ex);
                return false;
            }
        }


        public bool UninstallService()
        {
            try
            {
                // The stop result is ignored because it is also false when the service is already
                // stopped or missing, and removal must go ahead anyway. The call waits at most
                // 2000 ms for the Stopped state.
                SvcInstaller.StopService(ServiceName, 2000);
                // If the service is still running after the failed stop, it may linger until it
                // stops, even though uninstall reports success.
                if (SvcInstaller.UnInstallService(ServiceName))
                {
                    log.Info("Service uninstalled successfully");
                    return true;
                }
                else
                {
                    log.Error("Service failed to uninstall");
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception on /uninstall parameter.", ex);
                return false;
            }
        }

        public bool StartService()
        {
            try
            {
                // False can mean the service did not reach Running within 2000 ms. It may still be
                // starting at that point.
                return SvcInstaller.StartService(ServiceName, 2000);
            }
            catch (Exception ex)
            {
                log.Error("Exception on /start parameter.", ex);
                return false;
            }
        }

        public bool StopService()
        {
            try
            {
                // False also covers a service that was already stopped, because the installer
                // turns every stop error into false.
                return SvcInstaller.StopService(ServiceName, 2000);
            }
            catch (Exception ex)
            {
                log.Error("Exception on /stop parameter.", ex);
                return false;
            }
        }
    }
}
