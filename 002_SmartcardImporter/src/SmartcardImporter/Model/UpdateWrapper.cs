/*
 * Supplies a fixed identity for update checking: the same literal for both name and ID, the
 * assembly that contains this class, and a fixed update XML location. ServiceDetails stays null
 * until it is set.
 */
using EvmeFen.Update;
using System;

using System.Reflection;

namespace SmartcardImporter.Model
{
    public class UpdateWrapper : IMonitorUpdateable
    {
        public string ApplicationName
        {
            get { return "SmartcardImporter"; }
        }

        public string ApplicationID
        {
            get { return "SmartcardImporter"; }
        }

        public Assembly ApplicationAssembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        public Uri UpdateXmlLocation
        {
            // A new Uri object is built on every read.
            get { return new Uri("http://office.example/update/SmartcardImporter/update.xml"); }
        }

        public IMonitorServiceDetails ServiceDetails
        {
            get;
            set;
        }
    }
}
