using log4net;
using SmartcardImporter.API;
using SmartcardImporter.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;

namespace SmartcardImporter.Model
{
    /// <summary>
    /// Stateless. Everything comes in through the parameters and the Settings object.
    /// </summary>
    public static class Export
    {
        #region Variables

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        /// <summary>
        /// Process export.
        /// </summary>
        /// <param name="exportFormat"></param>
        /// <param name="ConfigSettings"></param>
        /// <param name="api"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static ProcessExportResult ProcessExport(Enumeration.enumExportFormat exportFormat, Settings ConfigSettings, CardsuiteAPI api, string password)
        {
            #region settings

            string filePath;
            string fileName;
            string papercutFolder;
            // Only the CSV formats can delete an earlier file. PapercutFILE never does so here.
            bool resetExported = false;
            //Grab the export settings
            bool exportEnabled;
            switch (exportFormat)
            {
                case Enumeration.enumExportFormat.Papercut:
                    exportEnabled = ConfigSettings.PapercutEnabled;
                    // Null settings become empty strings so the string handling below does not
                    // meet null.
                    filePath = ConfigSettings.PapercutFilePath == null ? string.Empty : ConfigSettings.PapercutFilePath;
                    fileName = ConfigSettings.PapercutFileName == null ? string.Empty : ConfigSettings.PapercutFileName;
                    papercutFolder = ConfigSettings.PapercutApplicationFolder == null ? string.Empty : ConfigSettings.PapercutApplicationFolder;
                    break;
                case Enumeration.enumExportFormat.ELRONEXExternalID:
                    exportEnabled = ConfigSettings.ELRONEXExternalIDEnabled;
                    filePath = ConfigSettings.ELRONEXExternalIDFilePath == null ? string.Empty : ConfigSettings.ELRONEXExternalIDFilePath;
                    fileName = ConfigSettings.ELRONEXExternalIDFileName == null ? string.Empty : ConfigSettings.ELRONEXExternalIDFileName;
                    papercutFolder = string.Empty;
                    resetExported = ConfigSettings.ELRONEXExternalIDDeleteCSVFilePrior;
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom1:
                    exportEnabled = ConfigSettings.ELRONEXCustom1Enabled;
                    filePath = ConfigSettings.ELRONEXCustom1FilePath == null ? string.Empty : ConfigSettings.ELRONEXCustom1FilePath;
                    fileName = ConfigSettings.ELRONEXCustom1FileName == null ? string.Empty : ConfigSettings.ELRONEXCustom1FileName;
                    papercutFolder = string.Empty;
                    resetExported = ConfigSettings.ELRONEXCustom1DeleteCSVFilePrior;
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom2:
                    exportEnabled = ConfigSettings.ELRONEXCustom2Enabled;
                    filePath = ConfigSettings.ELRONEXCustom2FilePath == null ? string.Empty : ConfigSettings.ELRONEXCustom2FilePath;
                    fileName = ConfigSettings.ELRONEXCustom2FileName == null ? string.Empty : ConfigSettings.ELRONEXCustom2FileName;
                    papercutFolder = string.Empty;
                    resetExported = ConfigSettings.ELRONEXCustom2DeleteCSVFilePrior;
                    break;
                default:
                    return new ProcessExportResult(false, "Invalid ExportFormat", 0);
            }

            // Example: "C:\Export" becomes "C:\Export\", so filePath + fileName gives
            // "C:\Export\cards.csv". An empty path makes Substring throw
            // ArgumentOutOfRangeException, which is caught by the timer handler. PaperCut API mode
            // skips this step because its path is not used.
            if (exportFormat != Enumeration.enumExportFormat.Papercut || ConfigSettings.PapercutType == "FILE")
            {
                //check filepath ends in a backslash
                if (filePath.Substring(filePath.Length - 1, 1) != "\\")
                {//if not add it back on
                    filePath = filePath + "\\";
                }
            }
            #endregion
            Response.CardExportDataResponse results;
            List<Response.CardExportDataItem> exportItemList;
            List<int> cardIDList;

            //Make sure file we want to create doesn't exist already
            if (resetExported)
            {
                // If the delete fails, the method stops before the card server is called, so no
                // cards are marked as exported.
                if (File.Exists(filePath + fileName))
                {
                    try
                    {
                        File.Delete(filePath + fileName);
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("{0} - Unable to remove exsiting CSV file '{1}'. Procedure halted!", Enum.GetName(typeof(Enumeration.enumExportFormat), exportFormat), filePath + fileName), ex);
                        return new ProcessExportResult(false, string.Format("Error deleting existing CSV file:'{0}.", filePath + fileName), 0);
                    }
                }
            }

            try
            {
                // The default branch leaves results null, so it ends in the null check below.
                results = null;//reset results
                switch (exportFormat)
                {
                    case Enumeration.enumExportFormat.Papercut:
                        results = api.CallPaperCutAPI(CardsuiteAPI.enumAPICall.GETPAPERCUTEXPORTDATA, new Request.CardExportDataRequest(password, ConfigSettings.ApiKey, (int)exportFormat));
                        break;
                    case Enumeration.enumExportFormat.ELRONEXExternalID:
                        results = api.CallCustom1API(CardsuiteAPI.enumAPICall.GETCUSTOM1EXPORTDATA, new Request.CardExportDataRequest(password, ConfigSettings.ApiKey, (int)exportFormat));
                        break;
                    case Enumeration.enumExportFormat.ELRONEXCustom1:
                        results = api.CallELRONEXCustom1API(CardsuiteAPI.enumAPICall.GETMSACUSTOM1EXPORTDATA, new Request.CardExportDataRequest(password, ConfigSettings.ApiKey, (int)exportFormat));
                        break;
                    case Enumeration.enumExportFormat.ELRONEXCustom2:
                        results = api.CallELRONEXCustom2API(CardsuiteAPI.enumAPICall.GETMSACUSTOM2EXPORTDATA, new Request.CardExportDataRequest(password, ConfigSettings.ApiKey, (int)exportFormat));
                        break;
                    default:
                        //should really never use this.
                        log.Error("Error getting CardExportData from API.");
                        break;
                }
                if (results == null)
                {
                    log.Error("ProcessExport - Error getting CardExportData from API. Reason: No data returned.");
                    return new ProcessExportResult(false, "Error getting CardExportData from API. Reason: No data returned.", 0);//Nothing to do..
                }
            }
            catch (Exception ex)
            {
                // The card server reports "no new cards" as an exception with exactly this
                // message. It counts as success with 0 records, so the timer handler records the
                // day's run as done.
                if (ex.Message == "NOROWS")
                {
                    return new ProcessExportResult(true, "Server reported, no new card records to export.", 0);//Not an error, this is expected behaviour.
                }
                return new ProcessExportResult(false, string.Format("Exception getting CardExportData from API. Reason: {0}", ex.Message), 0);
            }

            // A response whose ExportDataItem is null throws here, outside any catch, and is
            // logged by the timer handler.
            exportItemList = results.ExportDataItem;
            cardIDList = new List<int>();
            foreach (Response.CardExportDataItem exportItem in exportItemList)
            {
                cardIDList.Add(exportItem.CardID);
            }

            log.Info(string.Format("{0} - {1} records to import", Enum.GetName(typeof(Enumeration.enumExportFormat), exportFormat), cardIDList.Count));

            //Export to method of user choice from dataSource
            bool exported = false;
            switch (exportFormat)
            {
                case Enumeration.enumExportFormat.Papercut:
                    // The comparison is case-sensitive. A PapercutType other than "API" or "FILE"
                    // leaves exported false and returns a failure, and no card is marked as
                    // exported.
                    switch (ConfigSettings.PapercutType)
                    {
                        case "API":
                            // The helpers get a new list, so exportItemList, whose Count is
                            // reported, stays as fetched. The items themselves are shared.
                            exported = RunPapercutAPIExport(new List<Response.CardExportDataItem>(exportItemList), ConfigSettings.PapercutServer, ConfigSettings.PapercutPort, ConfigSettings.PapercutAPIPassword);
                            break;
                        case "FILE":
                            exported = RunPapercutFileExport(new List<Response.CardExportDataItem>(exportItemList), filePath, fileName, papercutFolder, ConfigSettings, Enumeration.enumExportFormat.Papercut);
                            break;
                    }
                    break;
                case Enumeration.enumExportFormat.ELRONEXExternalID:
                    exported = RunELRONEXImport(new List<Response.CardExportDataItem>(exportItemList), filePath, fileName, ConfigSettings, Enumeration.enumExportFormat.ELRONEXExternalID);
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom1:
                    exported = RunELRONEXImport(new List<Response.CardExportDataItem>(exportItemList), filePath, fileName, ConfigSettings, Enumeration.enumExportFormat.ELRONEXCustom1);
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom2:
                    exported = RunELRONEXImport(new List<Response.CardExportDataItem>(exportItemList), filePath, fileName, ConfigSettings, Enumeration.enumExportFormat.ELRONEXCustom2);
                    break;
            }

            if (!exported)
            {
                log.Error("ProcessExport -> Import Failed to run. Unknown Error");
                return new ProcessExportResult(false, "Import Failed to run. Unknown Error", 0);
            }

            //Record which cards are being exported in the SmartcardManager database
            try
            {
                // Every fetched CardID is sent, once the cards were delivered. If this call throws,
                // the cards not yet marked stay due and are delivered again on the next tick.
                switch (exportFormat)
                {
                    case Enumeration.enumExportFormat.Papercut:
                        Request.UpdateExportedRequest papercutRequest = new Request.UpdateExportedRequest(password, ConfigSettings.ApiKey, (int)exportFormat, cardIDList);
                        api.CallUpdateDataAPI<Response.CardExportDataResponse>(CardsuiteAPI.enumAPICall.UPDATEEXPORTEDPAPERCUT, papercutRequest);
                        break;
                    case Enumeration.enumExportFormat.ELRONEXExternalID:
                        Request.UpdateExportedRequest custom1Request = new Request.UpdateExportedRequest(password, ConfigSettings.ApiKey, (int)exportFormat, cardIDList);
                        api.CallUpdateCustom1DataAPI<Response.CardExportDataResponse>(CardsuiteAPI.enumAPICall.UPDATECUSTOM1EXPORTED, custom1Request);
                        break;
                    case Enumeration.enumExportFormat.ELRONEXCustom1:
                        Request.UpdateExportedRequest msacustom1Request = new Request.UpdateExportedRequest(password, ConfigSettings.ApiKey, (int)exportFormat, cardIDList);
                        api.CallUpdateELRONEXCustom1DataAPI<Response.CardExportDataResponse>(CardsuiteAPI.enumAPICall.UPDATEMSACUSTOM1EXPORTED, msacustom1Request);
                        break;
                    case Enumeration.enumExportFormat.ELRONEXCustom2:
                        Request.UpdateExportedRequest msacustom2Request = new Request.UpdateExportedRequest(password, ConfigSettings.ApiKey, (int)exportFormat, cardIDList);
                        api.CallUpdateELRONEXCustom2DataAPI<Response.CardExportDataResponse>(CardsuiteAPI.enumAPICall.UPDATEMSACUSTOM2EXPORTED, msacustom2Request);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("ProcessExport -> UpdateExport Exception", ex);
                return new ProcessExportResult(false, string.Format("Exception calling UpdateExport. Reason: {0}", ex.Message), 0);
            }

            //Move the results file to the archive
            if (ConfigSettings.ArchiveFiles)
            {
                try
                {
                    //There is nothing to archive after a successful update to the database, this now purly
                    //a way of saving the card numbers from the imported files.
                    if (!FileManager.ArchiveFile(exportFormat, ConfigSettings.ArchiveFilePath, exportItemList, ConfigSettings))
                    {
                        log.Warn("Could not archive file.");
                    }
                    else
                    {
                        log.Info("Archived successfully.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("ProcessExport -> Could not archive file: " + Environment.NewLine + "Reason: " + ex.Message.ToString());
                }
            }

            log.Info("ProcessExport -> Import run successfully.");
            // RecordCount is the number of items fetched, not the number of rows written or
            // users updated.
            return new ProcessExportResult(true, "Import complete", exportItemList.Count);
        }

        /// <summary>
        /// Determines if the given export format should be processed based on the scheduledTime and when it was lastRun.
        /// </summary>
        /// <param name="exportFormat"></param>
        /// <param name="lastRun"></param>
        /// <param name="scheduledTime"></param>
        /// <returns></returns>
        public static bool GetShouldProcessExport(Enumeration.enumExportFormat exportFormat, DateTime lastRun, DateTime scheduledTime)
        {
            if ((DateTime.Now.Date - lastRun.Date).Days > 0 &&
                    DateTime.Now.TimeOfDay > scheduledTime.TimeOfDay)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region HelperMethods

        /// <summary>
        /// Import via PaperCut API.
        /// </summary>
        /// <param name="data">API response data from Get.</param>
        /// <param name="server">Papercut server address.</param>
        /// <param name="port">Papercut server port.</param>
        /// <param name="password">Papercut API password.</param>
        private static bool RunPapercutAPIExport(List<Response.CardExportDataItem> data, string server, string port, string password)
        {
            ServerCommandProxy proxy = new ServerCommandProxy(server, port, password);
            bool allSet = true;
            foreach (Response.CardExportDataItem exportItem in data)
            {
                string key = exportItem.Key;
                string cardNumber = exportItem.CardNumber;

                if (key != string.Empty && cardNumber != string.Empty)
                {

                    try
                    {
                        proxy.SetUserProperty(key, "card-number", cardNumber);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error exporting to papercut for API", ex);
                        allSet = false;
                    }
                }

            }
            return allSet;//False when any user's card number could not be set.
        }

        /// <summary>
        /// Import via PaperCut file and command line import.
        /// </summary>
        /// <param name="data">API response data from Get.</param>
        /// <param name="filePath">File path to save file.</param>
        /// <param name="fileName">Name of file to save.</param>
        /// <param name="papercutFolder">Papercut software folder to get server-command from.</param>
        private static bool RunPapercutFileExport(List<Response.CardExportDataItem> data, string filePath, string fileName, string papercutFolder, Settings configSettings, Enumeration.enumExportFormat exportFormat)
        {
            // Put data in a data table
            DataTable dt = new DataTable();

            dt = FileManager.ConvertExportDataItemListToDataTable(data, exportFormat, configSettings);
            if (dt.Rows.Count == 0)
            {
                //return success, no export required.
                return true;
            }

            //need to add backslash to path
            if(filePath.Substring(filePath.Length - 1, 1) != "\\")
            {
                filePath = filePath + "\\";
            }
            
            bool fileSaved;
            string fullfilePath = FileManager.CombinePathAndFileName(filePath,fileName);
            // Write the users to a file
            try
            {
                fileSaved = FileManager.SaveDataTableToTSV(dt, fileName, filePath);
            }
            catch
            {
                throw;
            }

            try
            {
                if (!string.IsNullOrEmpty(papercutFolder))
                {
                    // Example: papercutFolder "C:\PaperCut" gives
                    // "C:\PaperCut\server\bin\win\server-command.exe".
                    string appPath = papercutFolder + "\\server\\bin\\win\\server-command.exe";

                    //Import the users in the file
                    if (fileSaved)
                    {
                        if (File.Exists(appPath))
                        {
                            //Tell pap to import the users
                            ProcessStartInfo startInfo = new ProcessStartInfo();
                            startInfo.FileName = appPath;
                            startInfo.Verb = "runas";
                            // The file path is quoted so paths containing spaces reach
                            // server-command as one argument.
                            startInfo.Arguments = " batch-import-users \"" + fullfilePath + "\" false";//false means dont update users
                            //Dont show the cmd window..
                            startInfo.CreateNoWindow = true;
                            startInfo.UseShellExecute = false;
                            //We need to wait for the papercut process to exit, otherwise we risk the possibility of deleting the file before papercut is finished reading it,
                            //there are some performance implications to this method we should keep an eye on it.

                            try
                            {
                                using (Process papercutProcess = Process.Start(startInfo))
                                {
                                    papercutProcess.WaitForExit(); // <-- Don't close the app until the new proc is finished
                                    if (papercutProcess.ExitCode != 0)
                                    {
                                        // The cards stay due, so the next run writes them to a new file.
                                        FileManager.DeleteFile(fullfilePath);
                                        throw new Exception(string.Format("Papercut import failed with exit code {0}.", papercutProcess.ExitCode));
                                    }
                                }

                            }
                            catch
                            {
                                throw;
                            }

                            //Delete the .tsv file now (if it existed already, depending on the settings it will have been removed prior)
                            try
                            {
                                // By this point the import process has already exited, so an
                                // exception here means the import happened but the file stayed.
                                FileManager.DeleteFile(fullfilePath);
                            }
                            catch
                            {
                                throw new Exception(string.Format("Could not delete papercut file after import. '{0}'",fullfilePath) +
                                    Environment.NewLine + "The import was succesfull but the file could not be deleted. The application will not import new records until this file has been manually deleted.");
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("Papercut application file does not exist at path '{0}'", appPath));
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return fileSaved;
        }

        /// <summary>
        /// Import to ELRONEX using csv file.
        /// </summary>
        /// <param name="data">API response data from Get.</param>
        /// <param name="filePath">File path to save file.</param>
        /// <param name="fileName">Name of file to save.</param>
        private static bool RunELRONEXImport(List<Response.CardExportDataItem> data, string filePath, string fileName, Settings configSettings, Enumeration.enumExportFormat exportFormat)
        {
            // Put data in a data table
            DataTable dt = new DataTable();
            dt = FileManager.ConvertExportDataItemListToDataTable(data, exportFormat, configSettings);
            if (dt.Rows.Count == 0)
            {
                //Nothing to export, however this is not technically a failure.
                return true;
            }

            bool fileSaved = false;
            string fullfilePath = FileManager.CombinePathAndFileName(filePath, fileName);

            try
            {
                fileSaved = FileManager.SaveDataTableToCSV(dt, fileName, filePath);
                if (fileSaved)
                {
                    log.Info(string.Format("{0} - File saved to path: {1}", Enum.GetName(typeof(Enumeration.enumExportFormat), exportFormat), filePath + fileName));
                }
            }
            catch
            {
                throw;
            }

            return fileSaved;
        }

        #endregion
    }
}
