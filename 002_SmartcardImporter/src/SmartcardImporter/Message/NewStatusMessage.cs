/*
 * Logs a status message through log4net at the chosen level, then broadcasts the same text as a
 * NewStatusMessage on the MVVM Light default messenger, where any registered recipient can display
 * it.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Reflection;

namespace SmartcardImporter.Message
{
    public static class SendNewStatusMessage
    {
        #region Public Methods and Operators

        public static void SendMessage(string message, Enumeration.enumLogLevel logLevel, Exception exception = null)
        {

            // A level outside these five cases skips logging, but the message is still broadcast
            // below. The exception may be null.
            switch (logLevel)
            {
                case Enumeration.enumLogLevel.DEBUG:
                    log.Debug(message, exception);
                    break;

                case Enumeration.enumLogLevel.ERROR:
                    log.Error(message, exception);
                    break;

                case Enumeration.enumLogLevel.FATAL:
                    log.Fatal(message, exception);
                    break;

                case Enumeration.enumLogLevel.INFO:
                    log.Info(message, exception);
                    break;

                case Enumeration.enumLogLevel.WARN:
                    log.Warn(message, exception);
                    break;
            }

            NewStatusMessage newStatus = new NewStatusMessage();
            newStatus.message = message;
            // Only the text is sent. The log level and exception are not included in the message.
            Messenger.Default.Send(newStatus);
        }


        #endregion Public Methods and Operators

        #region Variables

        /// <summary>
        /// The logger is named after the declaring type, found through reflection, and is shared by
        /// all calls.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }

    public class NewStatusMessage : MessageBase
    {

        #region Properties

        public string message { get; set; }

        #endregion

    }
}
