using System;
using EvmeFen.License;
using EvmeFen.License.Model;

namespace EvmeFen.License.Example
{
    /// <summary>
    /// Asks a licence server whether this machine may run a product, and prints the answer.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: EvmeFen.License.Example.exe <productCode> <server> <requestURI>");
                return 2;
            }
            ValidateLicenseResult result = new LicenseController().ValidateLicense(args[0], args[1], args[2]);
            Console.WriteLine("State: {0}", result.LicenseState);
            Console.WriteLine("Message: {0}", result.errorMessage);
            return 0;
        }
    }
}
