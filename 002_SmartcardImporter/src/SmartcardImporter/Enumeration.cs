/*
 * Groups the enumerations the importer uses as nested types: log levels, export formats and HTTP
 * verbs.
 */
namespace SmartcardImporter
{
    public class Enumeration
    {
        public Enumeration()
        {

        }

        /// <summary>
        /// Values rise with severity from 0 to 4, so numeric comparison orders the levels.
        /// </summary>
        public enum enumLogLevel
        {
            DEBUG = 0,
            INFO = 1,
            WARN = 2,
            ERROR = 3,
            FATAL = 4
        }

        public enum enumExportFormat
        {
            Papercut = 0,
            ELRONEXExternalID = 1,
            ELRONEXCustom1 = 2,
            ELRONEXCustom2 = 3,
            TotalControl = 4
        }

        public enum enumHttpVerb
        {
            GET,
            PUT,
            POST,
            DELETE
        }
    }
}
