/*
 * A plain property bag for a service's launch arguments, description, name and path, with no
 * logic.
 */
using EvmeFen.Update;

namespace SmartcardImporter.Model
{
    public class ServiceDetails : IMonitorServiceDetails
    {
        public string LaunchArgs { get; set; }
        public string ServiceDescription { get; set; }
        public string ServiceName { get; set; }
        public string ServicePath { get; set; }
    }
}
