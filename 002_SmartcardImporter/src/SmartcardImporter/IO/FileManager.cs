/*
 * Writes export data as delimited text files. ConvertExportDataItemListToDataTable maps card
 * export items into a DataTable whose columns depend on the export format, and
 * CreateDataLinesFromQuery flattens any table into delimited lines. The save and archive methods
 * then append those lines to a file. The CSV and TSV save methods validate the table and target
 * folder first, while ArchiveFile picks the delimiter and extension from the format and appends to
 * a file named per system and month. Every writer appends, so a file keeps its earlier lines
 * unless DeleteFile removes it first.
 */
using SmartcardImporter.Model;
using static SmartcardImporter.Model.Response;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SmartcardImporter.IO
{
    public static class FileManager
    {
        public static bool SaveDataTableToCSV(DataTable query, string filename, string outputPath)
        {
            return SaveQueryToDelimitedFile(query, filename, outputPath, ",");
        }

        public static bool SaveDataTableToTSV(DataTable query, string filename, string outputPath)
        {
            return SaveQueryToDelimitedFile(query, filename, outputPath, "\t");
        }

        /// <summary>
        /// The path is combined before validation, so a null outputPath or filename throws from
        /// Path.Combine rather than raising the ArgumentException checks below.
        /// </summary>
        private static bool SaveQueryToDelimitedFile(DataTable query, string filename, string outputPath, string delimiter)
        {
            List<string> dataLines = new List<string>();
            string filePath = CombinePathAndFileName(outputPath, filename);

            //Validate.
            if (query == null || query.Rows.Count == 0)
            {
                throw new ArgumentException("Query contains no data. No file could be created", "query");
            }

            if (outputPath == String.Empty)
            {
                throw new ArgumentException("The destination folder has not been specified. Please set the destination folder in configuration.", "outputPath");
            }

            // CreateDirectory creates any missing folders along the path and returns the existing
            // folder otherwise. The Exists check then confirms the folder is actually there.
            if (Directory.CreateDirectory(outputPath).Exists == false)
            {
                throw new ArgumentException(string.Format("The destination folder does not exist and could not be created. Please ensure the destination folder is valid {0}", outputPath), "outputPath");
            }

            dataLines = CreateDataLinesFromQuery(query, delimiter);

            // Passing true opens the file in append mode, creating it if it does not exist.
            using (StreamWriter sw = new StreamWriter(filePath, true))
            {
                foreach (string data in dataLines)
                {
                    sw.WriteLine(data);
                }
            }

            return true;

        }

        private static List<string> CreateDataLinesFromQuery(DataTable query, string delimiter)
        {
            List<string> dataLines = new List<string>();

            //build lines
            foreach (DataRow row in query.Rows)
            {
                string dataLine = string.Empty;
                int colctr = 0;

                foreach (DataColumn col in query.Columns)
                {
                    // Each value is trimmed, and every comma and tab is removed whichever
                    // delimiter is in use, so no value can add a column in either format. For
                    // example, "Smith, J" becomes "Smith J".
                    string item = row[col].ToString().Trim();
                    item = item.Replace(",", "");
                    item = item.Replace("\t", "");

                    dataLine += string.Format("{0}", item);

                    colctr++;
                    // A delimiter follows every column except the last. For example, values 1, 2
                    // and 3 with "," give "1,2,3".
                    if (colctr != query.Columns.Count)
                    {
                        dataLine += delimiter;
                    }
                }

                // A line can only be empty when the table has at most one column and that cell is
                // empty, because otherwise the delimiters remain. Such rows are dropped.
                if (dataLine != string.Empty)
                {
                    dataLines.Add(dataLine);
                }
            }

            return dataLines;
        }


        /// <summary>
        /// Returns true when the file existed and was deleted, and false when there was nothing to
        /// delete. Errors from the delete propagate unchanged.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        public static string CombinePathAndFileName(string filePath, string fileName)
        {
            return Path.Combine(filePath, fileName);
        }


        /* Archiving Files */
        private static string BuildFileNameForArchiveByMonth(string systemName, string fileExtentsion, DateTime DateToBuildFrom)
        {
            // The month is not zero-padded and comes before the year. With "Papercut" and ".tsv",
            // month 3 gives "Papercut3" + year + ".tsv", and month 11 gives "Papercut11" + year +
            // ".tsv". Every archive written in the same month and year goes to the same file.
            return String.Format("{0}{1}{2}{3}", systemName, DateToBuildFrom.Month, DateToBuildFrom.Year, fileExtentsion);
        }

        public static bool ArchiveFile(Enumeration.enumExportFormat exportFormat, string archivePath,
                                       List<CardExportDataItem> exportDataList, Settings ConfigSettings)
        {
            string systemName = String.Empty;
            string extension = String.Empty;
            string delimiterLength = String.Empty;


            // Only the empty string is rejected here. A null path passes this check and fails
            // later in Path.Combine.
            if (archivePath == String.Empty)
            {
                throw new ArgumentException("ArchivePath cannot be blank", "archivePath");
            }

            // Papercut archives are tab-separated .tsv files, and the other four formats are
            // comma-separated .csv files. Any other enum value throws before any file work begins.
            switch (exportFormat)
            {
                case Enumeration.enumExportFormat.Papercut:
                    systemName = "Papercut";
                    extension = ".tsv";
                    delimiterLength = "\t";
                    break;
                case Enumeration.enumExportFormat.ELRONEXExternalID:
                    systemName = "ELRONEXExternalID";
                    extension = ".csv";
                    delimiterLength = ",";
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom1:
                    systemName = "ELRONEXCustom1";
                    extension = ".csv";
                    delimiterLength = ",";
                    break;
                case Enumeration.enumExportFormat.ELRONEXCustom2:
                    systemName = "ELRONEXCustom2";
                    extension = ".csv";
                    delimiterLength = ",";
                    break;
                case Enumeration.enumExportFormat.TotalControl:
                    systemName = "TotalControl";
                    extension = ".csv";
                    delimiterLength = ",";
                    break;
                default:
                    throw new ArgumentException("Invalid value", "exportFormat");
            }

            // The settings are consulted only for the ELRONEX header-line option.
            DataTable exportDatatable = ConvertExportDataItemListToDataTable(exportDataList, exportFormat, ConfigSettings);

            string plainFileName = BuildFileNameForArchiveByMonth(systemName, extension, DateTime.Now);

            string filePathAndFilename = CombinePathAndFileName(archivePath, plainFileName);

            //Ensure Directory exists
            Directory.CreateDirectory(Path.GetDirectoryName(filePathAndFilename));

            //Build Data Lines
            List<string> dataLines = CreateDataLinesFromQuery(exportDatatable, delimiterLength);

            //Append content to file.
            using (StreamWriter sw = File.AppendText(filePathAndFilename))
            {
                foreach (string data in dataLines)
                {
                    sw.WriteLine(data);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh table on each call, with any header placed as the first ordinary row so
        /// that it becomes the first output line. Returns null for formats not listed, and a null
        /// dataList throws in the foreach.
        /// </summary>
        public static DataTable ConvertExportDataItemListToDataTable(List<CardExportDataItem> dataList, Enumeration.enumExportFormat format,
                                                                      Settings configSettings)
        {
            DataTable dt = new DataTable();

            switch (format)
            {
                case Enumeration.enumExportFormat.Papercut:
                    dt = new DataTable();

                    //Add columns
                    dt.Columns.Add("Username");
                    dt.Columns.Add("CreditBalance");
                    dt.Columns.Add("RestrictedStatus");
                    dt.Columns.Add("FullName");
                    dt.Columns.Add("Email");
                    dt.Columns.Add("Department");
                    dt.Columns.Add("Office");
                    dt.Columns.Add("Card/IDNumber");

                    foreach (CardExportDataItem questionDataItem in dataList)
                    {
                        DataRow newRow = dt.NewRow();
                        // The item's Key fills the Username column, and CardNumber later fills the
                        // eighth column.
                        newRow["Username"] = questionDataItem.Key;

                        //This should work as is, but since May 2019 update Papercut have required empty columns
                        //For card = 123456789
                        //<empty string> 	<empty string> 	<empty string> 	<empty string> 	<empty string> 	<empty string> 	<empty string> 	123456789
                        newRow["CreditBalance"] = "";
                        newRow["RestrictedStatus"] = "";
                        newRow["FullName"] = "";
                        newRow["Email"] = "";
                        newRow["Department"] = "";
                        newRow["Office"] = "";
                        newRow["Card/IDNumber"] = questionDataItem.CardNumber;

                        dt.Rows.Add(newRow);
                    }
                    return dt;

                // The three ELRONEX formats share one two-column layout and one header option, so
                // ELRONEXExternalIDHeaderLine also controls Custom1 and Custom2.
                case Enumeration.enumExportFormat.ELRONEXExternalID:
                case Enumeration.enumExportFormat.ELRONEXCustom1:
                case Enumeration.enumExportFormat.ELRONEXCustom2:
                    dt = new DataTable();

                    //Add columns
                    dt.Columns.Add("ExternalID");
                    dt.Columns.Add("CardNumber");

                    // configSettings is read only in this branch, so a null settings object throws
                    // only for these three formats. With the header on, a key "jsmith" and card
                    // "1234" give the two lines "ExternalID,CardNumber" and "jsmith,1234".
                    if (configSettings.ELRONEXExternalIDHeaderLine)
                    {
                        DataRow headerRow = dt.NewRow();
                        headerRow["ExternalID"] = "ExternalID";
                        headerRow["CardNumber"] = "CardNumber";

                        dt.Rows.Add(headerRow);
                    }

                    foreach (CardExportDataItem questionDataItem in dataList)
                    {
                        DataRow newRow = dt.NewRow();
                        newRow["ExternalID"] = questionDataItem.Key;
                        newRow["CardNumber"] = questionDataItem.CardNumber;

                        dt.Rows.Add(newRow);
                    }

                    return dt;

                case Enumeration.enumExportFormat.TotalControl:
                    dt = new DataTable();

                    //Add columns
                    dt.Columns.Add("ExternalID");
                    dt.Columns.Add("CardNumber");


                    // TotalControl always gets a header row, regardless of settings.
                    DataRow TotalControlheaderRow = dt.NewRow();
                    TotalControlheaderRow["ExternalID"] = "ExternalID";
                    TotalControlheaderRow["CardNumber"] = "CardNumber";
                    dt.Rows.Add(TotalControlheaderRow);

                    foreach (CardExportDataItem questionDataItem in dataList)
                    {
                        DataRow newRow = dt.NewRow();
                        newRow["ExternalID"] = questionDataItem.Key;
                        newRow["CardNumber"] = questionDataItem.CardNumber;

                        dt.Rows.Add(newRow);
                    }

                    return dt;

                default:
                    // A null result makes CreateDataLinesFromQuery throw on query.Rows.
                    // ArchiveFile never reaches this case because its own switch rejects unknown
                    // formats first.
                    return null;
            }
        }
    }
}
