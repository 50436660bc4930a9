// Stand-in for WMI (System.Management), which only Windows has: the ManagementObject constructor
// and indexer that this code uses. SerialNumber answers this machine's own id from /etc/machine-id.
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        public ManagementObject(string path)
        {
        }

        public object this[string propertyName]
        {
            get
            {
                if (propertyName == "SerialNumber")
                    return File.ReadAllText("/etc/machine-id").Trim();
                throw new NotSupportedException("The WMI stand-in only answers SerialNumber, not " + propertyName);
            }
        }
    }
}
