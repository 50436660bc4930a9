// Stand-in for the maker's updater library, which no registry serves and nothing here calls:
// the two interfaces that Model/UpdateWrapper.cs and Model/ServiceDetails.cs implement.
using System;
using System.Reflection;

namespace EvmeFen.Update
{
    public interface IMonitorUpdateable
    {
        string ApplicationName { get; }
        string ApplicationID { get; }
        Assembly ApplicationAssembly { get; }
        Uri UpdateXmlLocation { get; }
        IMonitorServiceDetails ServiceDetails { get; set; }
    }

    public interface IMonitorServiceDetails
    {
        string LaunchArgs { get; set; }
        string ServiceDescription { get; set; }
        string ServiceName { get; set; }
        string ServicePath { get; set; }
    }
}
