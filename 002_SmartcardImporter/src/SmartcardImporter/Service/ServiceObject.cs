/*
 * Runs the card exports as a Windows service on a five-minute System.Timers.Timer that the
 * constructor starts, so ticks can begin before OnStart is called. Each tick stops the timer and
 * works out which of the four export formats are enabled and due, using their last-run times and
 * the shared ScheduledTime. If any format is due it checks the license once, then calls
 * Export.ProcessExport for each due format in a fixed order and restarts the timer. The four
 * last-run fields are the state carried between ticks: a success or an invalid license moves them
 * to now, while a failure leaves them unchanged so the format is retried on the next tick.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using log4net;

namespace SmartcardImporter.Service
{
    public class ServiceObject : System.ServiceProcess.ServiceBase
    {
        #region Variables

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Interval in milliseconds; it is applied to the timer in the constructor and again at the
        /// start of every tick.
        /// </summary>
        private int _timerInterval;
        private string _serviceName;

        /// <summary>
        /// Loaded once in the constructor. Each tick reads the enable flags, ScheduledTime and
        /// LicenseKey from it, and ProcessExport reads the per-format export settings from it.
        /// </summary>
        private Model.Settings _configSettings;
        /// <summary>
        /// Last successful run of each format, compared by calendar date with today in
        /// Export.GetShouldProcessExport.
        /// </summary>
        private DateTime _papercutLastRun;
        private DateTime _ELRONEXExternalIDLastRun;
        private DateTime _ELRONEXCustom1LastRun;
        private DateTime _ELRONEXCustom2LastRun;
        private API.CardsuiteAPI _api;
        /// <summary>
        /// Passed unchanged to every ProcessExport call.
        /// </summary>
        private string _password;
        /// <summary>
        /// Used only to build Api in the constructor.
        /// </summary>
        private string _serverAddress;

        #endregion

        #region Properties

        /// <summary>
        /// How often the service will query the card database and process requests.
        /// </summary>
        public int TimerInterval
        {
            get { return _timerInterval; }
            set { _timerInterval = value; }
        }

        /// <summary>
        /// The name of the service.
        /// </summary>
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

        /// <summary>
        /// Configuration settings from database.
        /// </summary>
        public Model.Settings ConfigSettings
        {
            get
            {
                return _configSettings;
            }

            set
            {
                _configSettings = value;
            }
        }

        /// <summary>
        /// API object.
        /// </summary>
        public API.CardsuiteAPI Api
        {
            get { return _api; }
            set { _api = value; }
        }

        #endregion

        /// <summary>
        /// Started by the constructor, not by OnStart; OnStop sets this field to null.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        public ServiceObject(string serviceName, string password, string serverAddress)
        {
            this.ServiceName = serviceName;
            // Settings are read once here; later changes reach the service only through the
            // ConfigSettings setter.
            this.ConfigSettings = Helpers.SettingsManager.GetSettingsInstance(serviceName);
            _password = password;
            _serverAddress = serverAddress;
            this.Api = new API.CardsuiteAPI(_serverAddress);
            // With MinValue the date difference is positive, so each format is due at the first
            // tick after ScheduledTime's time of day. For example, if the service starts at 01:00
            // with ScheduledTime 02:00, the first run happens on the first tick after 02:00.
            _papercutLastRun = DateTime.MinValue;
            _ELRONEXExternalIDLastRun = DateTime.MinValue;
            _ELRONEXCustom1LastRun = DateTime.MinValue;
            _ELRONEXCustom2LastRun = DateTime.MinValue;
            
            // 60000 ms × 5 = 300000 ms.
            this.TimerInterval = 60000 * 5;//5 minute timer interval 
            _timer.Interval = this.TimerInterval;
            // The handler stops the timer on entry and starts it again on exit, so each
            // five-minute wait counts from the end of the previous tick.
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);

            // Start the timer
            _timer.Start();
        }

        #region Events

        /// <summary>
        /// Timer elapsed.  Execute the import process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            log.Debug("Timer elapsed.");

            // Stop the timer while we're running the create users
            _timer.Stop();
            // Re-applies TimerInterval, so a value set through the property takes effect when the
            // timer restarts at the end of this tick.
            _timer.Interval = TimerInterval;

            bool shouldRunPapercut = false;
            bool shouldRunELRONEXExternalID = false;
            bool shouldRunELRONEXCustom1 = false;
            bool shouldRunELRONEXCustom2 = false;
            // A format is due when it is enabled, its last run fell on an earlier calendar date,
            // and the time of day is past ScheduledTime. For example, with ScheduledTime 02:00 and
            // a run yesterday, this is false at 01:58 and true at the 02:03 tick. Once that run
            // succeeds it stays false for the rest of today.
            shouldRunPapercut = ConfigSettings.PapercutEnabled && Model.Export.GetShouldProcessExport(Enumeration.enumExportFormat.Papercut, _papercutLastRun, ConfigSettings.ScheduledTime);
            shouldRunELRONEXExternalID = ConfigSettings.ELRONEXExternalIDEnabled && Model.Export.GetShouldProcessExport(Enumeration.enumExportFormat.ELRONEXExternalID, _ELRONEXExternalIDLastRun, ConfigSettings.ScheduledTime);
            shouldRunELRONEXCustom1 = ConfigSettings.ELRONEXCustom1Enabled && Model.Export.GetShouldProcessExport(Enumeration.enumExportFormat.ELRONEXCustom1, _ELRONEXCustom1LastRun, ConfigSettings.ScheduledTime);
            shouldRunELRONEXCustom2 = ConfigSettings.ELRONEXCustom2Enabled && Model.Export.GetShouldProcessExport(Enumeration.enumExportFormat.ELRONEXCustom2, _ELRONEXCustom2LastRun, ConfigSettings.ScheduledTime);
            // Only the PaperCut values are logged here; the other three formats' decisions are
            // not.
            log.Debug(string.Format("Should Run Papercut:{0}, PaperCut Last Run:{1}, Scheduled Run time:{2}", shouldRunPapercut, _papercutLastRun, ConfigSettings.ScheduledTime));
            
            if (shouldRunPapercut || shouldRunELRONEXExternalID || shouldRunELRONEXCustom1 || shouldRunELRONEXCustom2)
            {
                // The license is queried only on ticks where some format is due, and at most once
                // per tick.
                if (!ValidateLicense())
                {
                    //Prevent too many API querys in a short time frame
                    log.Warn("Invalid License. Import not run");
                    // Setting all four formats to now, including those that were not due,
                    // suppresses every format until ScheduledTime on a later date.
                    SetLastRun(Enumeration.enumExportFormat.Papercut, DateTime.Now);
                    SetLastRun(Enumeration.enumExportFormat.ELRONEXExternalID, DateTime.Now);
                    SetLastRun(Enumeration.enumExportFormat.ELRONEXCustom1, DateTime.Now);
                    SetLastRun(Enumeration.enumExportFormat.ELRONEXCustom2, DateTime.Now);
                    // The null-conditional call means a tick that finishes after OnStop has
                    // cleared _timer returns without restarting anything.
                    _timer?.Start();
                    return;
                }
            }

            Model.ProcessExportResult result;
            // Each format runs in its own try block, so a failure or exception in one format does
            // not stop the later formats from running.
            if (shouldRunPapercut && ConfigSettings.PapercutEnabled)
            {
                //Papercut
                log.Debug("Starting PaperCut Import");
                try
                {
                    // A success with zero records, such as the server's NOROWS reply, still counts
                    // as today's run.
                    result = Model.Export.ProcessExport(Enumeration.enumExportFormat.Papercut, ConfigSettings, Api, _password);
                    if (result.IsSuccess)
                    {
                        string sMsg = string.Format("Finished PaperCut Import. {0} records imported.", result.RecordCount);
                        if (result.RecordCount > 0)
                            log.Info(sMsg);
                        else
                            log.Debug(sMsg);
                        // Only a success records the run. After a failure the last run stays on an
                        // earlier date, so the format is tried again on the next tick, five
                        // minutes later.
                        SetLastRun(Enumeration.enumExportFormat.Papercut, DateTime.Now);
                    }
                    else
                    {
                        log.Error(string.Format("Processing PaperCut Import failed. Reason was: {0}", result.Message));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Processing PaperCut Import failed. Reason was: {0}", ex.Message.ToString()), ex);
                }
            }
            // Follows the same pattern as PaperCut: a success records today's run, while a failure
            // or exception is only logged.
            if (shouldRunELRONEXExternalID && ConfigSettings.ELRONEXExternalIDEnabled)
            {
                //External ID
                try
                {
                    log.Debug("Starting CSV ExternalID Import");
                    result = Model.Export.ProcessExport(Enumeration.enumExportFormat.ELRONEXExternalID, ConfigSettings, Api, _password);
                    if (result.IsSuccess)
                    {
                        string sMsg = string.Format("Finished CSV ExternalID Import. {0} records imported.", result.RecordCount);
                        if(result.RecordCount > 0)
                            log.Info(sMsg);
                        else
                            log.Debug(sMsg);
                        SetLastRun(Enumeration.enumExportFormat.ELRONEXExternalID, DateTime.Now);
                    }
                    else
                    {
                        log.Error(string.Format("Processing CSV ExternalID Import failed. Reason was: {0}", result.Message));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Processing CSV ExternalID Import failed. Reason was: {0}", ex.Message.ToString()), ex);
                }
            }
            // Follows the same pattern as the two formats above.
            if (shouldRunELRONEXCustom1 && ConfigSettings.ELRONEXCustom1Enabled)
            {
                //Custom1
                try
                {
                    log.Debug("Starting CSV Custom1 Import");
                    result = Model.Export.ProcessExport(Enumeration.enumExportFormat.ELRONEXCustom1, ConfigSettings, Api, _password);
                    if (result.IsSuccess)
                    {
                        string sMsg = string.Format("Finished CSV Custom1 Import. {0} records imported.", result.RecordCount);
                        if(result.RecordCount > 0)
                            log.Info(sMsg);
                        else
                            log.Debug(sMsg);
                        SetLastRun(Enumeration.enumExportFormat.ELRONEXCustom1, DateTime.Now);
                    }
                    else
                    {
                        log.Error(string.Format("Processing CSV Custom1 Import failed. Reason was: {0}", result.Message));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Processing CSV Custom1 Import failed. Reason was: {0}", ex.Message.ToString()), ex);
                }
            }
            // This format is last in the order, so it runs after any slow export earlier in the
            // same tick.
            if (shouldRunELRONEXCustom2 && ConfigSettings.ELRONEXCustom2Enabled)
            {
                //Custom 2
                try
                {
                    log.Debug("Starting CSV Custom2 Import");
                    result = Model.Export.ProcessExport(Enumeration.enumExportFormat.ELRONEXCustom2, ConfigSettings, Api, _password);
                    if (result.IsSuccess)
                    {
                        string sMsg = string.Format("Finished CSV Custom2 Import. {0} records imported.", result.RecordCount);
                        if(result.RecordCount > 0)
                            log.Info(sMsg);
                        else
                            log.Debug(sMsg);
                        SetLastRun(Enumeration.enumExportFormat.ELRONEXCustom2, DateTime.Now);
                    }
                    else
                    {
                        log.Error(string.Format("Processing CSV Custom2 Import failed. Reason was: {0}", result.Message));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Processing CSV Custom2 Import failed. Reason was: {0}", ex.Message.ToString()), ex);
                }
            }

            // Restarts the five-minute wait only after every due format has finished.
            _timer?.Start();
        }

        /// <summary>
        /// Returns true if the license allows the import to run, otherwise false.
        /// </summary>
        /// <returns></returns>
        private bool ValidateLicense()
        {
            // An exception from the license lookup returns false at once, with no further
            // attempts.
            try
            {
                // Only the Error state is retried. Each Error waits 2 s, so five Errors in a row
                // take about 10 s before false is returned.
                int retryCount = 5; //Sometimes the licence server doesn't response instantly and we get a timeout exception
                bool success = false;
                for (int i = 1; i <= retryCount; i++)
                {
                    EvmeFen.License.Model.ValidateLicenseResult license = License.GetLicenseDetails(ConfigSettings.LicenseKey);
                    switch (license.LicenseState)
                    {
                        case EvmeFen.License.Model.enumlicenseState.Error:
                            log.Warn(string.Format("Unable to get license state error. Reason {0}. Attempt {1} of {2}", license.errorMessage, i, retryCount));
                            success = false;
                            System.Threading.Thread.Sleep(2000);//just because we wont get a response instantly sometimes
                            // This break leaves only the switch, so the loop goes on to the next
                            // attempt.
                            break;
                        // Fixed and Subscription allow the import; Expired, Trial, TrialExpired
                        // and any other state refuse it at once, with no retry.
                        case EvmeFen.License.Model.enumlicenseState.Expired:
                            log.Warn("License has expired. Contact reseller. Import will not be run.");
                            return false;
                        case EvmeFen.License.Model.enumlicenseState.Fixed:
                            log.Info(string.Format("Fixed license (Expires: {0}). Import will run.", license.ExpiryDate.ToShortDateString()));
                            return true;
                        case EvmeFen.License.Model.enumlicenseState.Subscription:
                            log.Info("Subscription license. Import will run.");
                            return true;
                        case EvmeFen.License.Model.enumlicenseState.Trial:
                            log.Info(string.Format("Trial license (Expires: {0}). Imports cannot be run in when in trial.", license.ExpiryDate.ToShortDateString()));
                            return false;
                        case EvmeFen.License.Model.enumlicenseState.TrialExpired:
                            log.Warn("Trial license has expired. Contact reseller. Import will not be run.");
                            return false;
                        default:
                            log.Warn(string.Format("Invalid licenseState ({0}). Contact support. Import will not be run.", license.LicenseState));
                            return false;
                    }
                }
                // This is reached only when all five attempts came back as Error, so
                // success is false here.
                return success;
            }
            catch (Exception ex)
            {
                log.Error("Unable to retrieve license details. Import will not be run this until license state can be obtained.", ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the DateTime variable with the supplied value.
        /// Use this to set the last time each export type was run.
        /// </summary>
        /// <param name="exportFormat">The export type to set the lastRun time for.</param>
        /// <param name="dateTime">The value to set the lastRun time to.</param>
        private void SetLastRun(Enumeration.enumExportFormat exportFormat, DateTime dateTime)
        {
            // A format outside these four cases is ignored, and no field changes.
            switch (exportFormat)
            {
                case Enumeration.enumExportFormat.Papercut:
                    _papercutLastRun = dateTime;
                    break;
                case Enumeration.enumExportFormat.ELRONEXExternalID:
                    _ELRONEXExternalIDLastRun = dateTime;
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom1:
                    _ELRONEXCustom1LastRun = dateTime;
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom2:
                    _ELRONEXCustom2LastRun = dateTime;
                    break;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// OnStart event.  Log a start message.
        /// </summary>
        /// <param name="args">arguments.</param>
        protected override void OnStart(string[] args)
        {
            // Only logs a message; the timer was already started by the constructor.
            log.Info(string.Format("{0}(Service Mode) has started", ServiceName));
        }

        /// <summary>
        /// OnStop event which stops the timer and logs a stop message.
        /// </summary>
        protected override void OnStop()
        {
            // Shut down and isolate the timer
            _timer.Stop();
            // Unhooking the handler and clearing the field stop any further ticks. A tick already
            // running ends at _timer?.Start() without restarting the timer.
            _timer.Elapsed -= _timer_Elapsed;
            _timer = null;

            log.Info(string.Format("{0}(Service Mode) has stopped", ServiceName));
        }

        #endregion
    }
}
