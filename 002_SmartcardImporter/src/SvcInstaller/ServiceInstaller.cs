/*
 * Installs, removes, starts and stops Windows services. Installing and removing call advapi32
 * directly through P/Invoke, while starting and stopping go through
 * System.ServiceProcess.ServiceController. InstallService opens the Service Control Manager,
 * creates an auto-start service, writes its description into the registry and then starts it.
 * UnInstallService opens the service with delete access and removes it. Each native call signals
 * failure with a zero handle or a zero return, and every SCM or service handle a method opens is
 * closed before it returns.
 */
using System;
using System.Runtime.InteropServices;

namespace SvcInstaller
{
     internal class ServiceInstaller
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These are the Win32 service APIs. An IntPtr.Zero handle or a 0 int result means failure,
        /// and that is exactly what the methods below test.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);
        [DllImport("Advapi32.dll")]
        public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
        int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
        string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);
        [DllImport("advapi32.dll")]
        public static extern void CloseServiceHandle(IntPtr SCHANDLE);
        [DllImport("advapi32.dll")]
        public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);
        [DllImport("advapi32.dll")]
        public static extern int DeleteService(IntPtr SVHANDLE);
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();

        public bool InstallService(string svcPath, string svcName, string svcDispName, string svcDescription)
        {
            #region Service Special Permissions
            int SC_MANAGER_CREATE_SERVICE = 0x0002;
            int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
            int SERVICE_ERROR_NORMAL = 0x00000001;
            int STANDARD_RIGHTS_REQUIRED = 0xF0000;
            int SERVICE_QUERY_CONFIG = 0x00000001;
            int SERVICE_CHANGE_CONFIG = 0x00000002;
            int SERVICE_QUERY_STATUS = 0x00000004;
            int SERVICE_ENUMERATE_DEPENDENTS = 0x00000008;
            int SERVICE_START = 0x00000010;
            int SERVICE_STOP = 0x00000020;
            int SERVICE_PAUSE_CONTINUE = 0x00000040;
            int SERVICE_INTERROGATE = 0x00000080;
            int SERVICE_USER_DEFINED_CONTROL = 0x00000100;
            // This works out to 0xF0000 | 0x1FF = 0xF01FF, which is full control over the service
            // being created.
            int SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | SERVICE_QUERY_CONFIG |
             SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS |
             SERVICE_ENUMERATE_DEPENDENTS | SERVICE_START | SERVICE_STOP |
             SERVICE_PAUSE_CONTINUE | SERVICE_INTERROGATE |
             SERVICE_USER_DEFINED_CONTROL);

            // The service is registered to start automatically when the system boots.
            int SERVICE_AUTO_START = 0x00000002;
            #endregion

            try
            {
                //Open a handle on the Service Control Manager 
                IntPtr sc_handle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);

                //Create a Service
                CloseServiceHandle(sc_handle);
                sc_handle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);
                // A zero handle means the SCM could not be opened, for example when the process
                // lacks administrator rights.
                if (sc_handle != IntPtr.Zero)
                {
                    IntPtr sv_handle;
                    // The service runs in its own process from the binary at svcPath. It has no
                    // load-order group or dependencies, and because no account or password is
                    // given it runs as LocalSystem.
                    sv_handle = CreateService(sc_handle, svcName, svcDispName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS, 
                        SERVICE_AUTO_START, SERVICE_ERROR_NORMAL, svcPath, null, 0, null, null, null);
                    
                    // A zero handle means creation failed, for example because a service with this
                    // name already exists.
                    if (sv_handle == IntPtr.Zero)
                    {
                        CloseServiceHandle(sc_handle);
                        return false;
                    }
                    else
                    {
                        try
                        {
                            // The description is written to
                            // HKLM\System\CurrentControlSet\Services\svcName, the key the SCM
                            // creates for the service. Only that last key is opened for writing.
                            Microsoft.Win32.RegistryKey system = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System");
                            Microsoft.Win32.RegistryKey CurrentControlSet = system.OpenSubKey("CurrentControlSet");
                            Microsoft.Win32.RegistryKey services = CurrentControlSet.OpenSubKey("Services");
                            Microsoft.Win32.RegistryKey key = services.OpenSubKey(svcName, true);
                            key.SetValue("Description", svcDescription);
                            key.Close(); services.Close(); CurrentControlSet.Close(); system.Close();
                        }
                        catch
                        {
                            // Any failure here, including a null description that SetValue
                            // rejects, is only logged, and installation continues.
                            log.Warn("Error creating registry keys for service.");
                        }

                        // The service is started with no arguments, and a nonzero result means
                        // success. The service handle is closed right away because it is not used
                        // after this call.
                        int start_status = StartService(sv_handle, 0, null);
                        CloseServiceHandle(sv_handle);
                        // A failed start returns false, but the service stays registered.
                        // Installing again under the same name will then fail at CreateService
                        // until the service is uninstalled.
                        if (start_status == 0)
                        {
                            log.Error("Could not start service");
                            CloseServiceHandle(sc_handle);
                            return false;
                        }

                        CloseServiceHandle(sc_handle);
                        return true;
                    }
                }
                else
                {
                    log.Error("SCM not opened successfully");
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error("Install Service Error", ex);
                // The exception is logged here and rethrown, so callers must handle it themselves.
                throw ex;
            }
        }

        /// <summary>
        /// This needs only write access to the SCM and DELETE access on the service. It returns
        /// false if either handle cannot be opened, and it closes the SCM handle on every path
        /// after opening it.
        /// </summary>
        public bool UnInstallService(string svcName)
        {
            int GENERIC_WRITE = 0x40000000;
            IntPtr sc_hndl = OpenSCManager(null, null, GENERIC_WRITE);
            if (sc_hndl != IntPtr.Zero)
            {
                int DELETE = 0x00010000;
                IntPtr svc_hndl = OpenService(sc_hndl, svcName, DELETE);
                if (svc_hndl != IntPtr.Zero)
                {
                    // A nonzero result means the service is marked for deletion. It disappears
                    // once it has stopped and no open handles remain.
                    int i = DeleteService(svc_hndl);
                    CloseServiceHandle(svc_hndl);
                    if (i != 0)
                    {
                        CloseServiceHandle(sc_hndl);
                        return true;
                    }
                    else
                    {
                        CloseServiceHandle(sc_hndl);
                        return false;
                    }
                }
                else
                {
                    CloseServiceHandle(sc_hndl);
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Stops the service if its currently running
        /// </summary>
        /// <param name="serviceName">Name of the service to stop</param>
        /// <param name="timeoutMilliseconds">Number of ms to wait before giving up on stopping the service.</param>
        /// <returns>True/false if it succeeded, throws an exception on some exceptions</returns>
        public bool StopService(string serviceName, int timeoutMilliseconds)
        {
            // Every exception is caught and reported as false, including a missing service, one
            // that is already stopped, or a timeout. The controller is released in finally on all
            // paths.
            System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                // For example, 2000 ms gives a two-second wait. If the service has not stopped by
                // then, WaitForStatus throws System.ServiceProcess.TimeoutException, and the catch
                // turns that into false.
                service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, timeout);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                service.Close();
            }
        }

        /// <summary>
        /// Start the service if its currently not  running
        /// </summary>
        /// <param name="serviceName">Name of the service to start</param>
        /// <param name="timeoutMilliseconds">Number of ms to wait before giving up on starting the service.</param>
        /// <returns>True/false if it succeeded, throws an exception on some exceptions</returns>
        public bool StartService(string serviceName, int timeoutMilliseconds)
        {
            // Any exception, such as an unknown service name or one that is already running, is
            // swallowed and returned as false. Close in finally releases the controller either
            // way.
            System.ServiceProcess.ServiceController service = new System.ServiceProcess.ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                // If Running is not reached within the timeout, the method throws and returns
                // false, even though the start request has already been sent and may still
                // succeed.
                service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, timeout);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                service.Close();
            }
        }
    }
}
