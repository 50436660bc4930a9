/*
 * Public fields carrying the key, device identity and product code sent.
 */
using System;

namespace  EvmeFen.License.Model
{
    [Serializable]
    public class LicenseRequest
    {
        public string  Key;
        public string  DeviceID;
        public string  ProductCode;
        public string  DeviceName;
    }
}
