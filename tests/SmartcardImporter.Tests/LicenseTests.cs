/*
 * Tests that licence checks report their failures and that the service's timer tick does nothing
 * without a licence. The first test runs LicenseController against two stub servers, one that
 * refuses and one that answers 404, and checks the error text each time. The second test saves
 * settings under a new service name and runs the private timer handler by reflection. It then
 * checks that no request reaches the card server and no file is written.
 */
using System;
using System.IO;
using System.Reflection;
using EvmeFen.License;
using EvmeFen.License.Model;
using SmartcardImporter.Helpers;
using SmartcardImporter.Model;
using SmartcardImporter.Service;
using Stubs;
using Xunit;

namespace SmartcardImporter.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void ValidateLicense_IsError_WithTheRefusalOrTheReasonPhrase()
        {
            using (LicenseServer server = new LicenseServer(TestSupport.FreePort()))
            {
                ValidateLicenseResult result = new LicenseController().ValidateLicense("SMARTCARD", server.Address, "api/licences/validate");

                Assert.Equal(enumlicenseState.Error, result.LicenseState);
                // The stub's refusal text comes back unchanged as the error message.
                Assert.Equal(LicenseServer.Refusal, result.errorMessage);
            }
            // The card server answers 404 Not Found outside its card export calls.
            using (CardServer server = TestSupport.StartCardServer())
            {
                ValidateLicenseResult result = new LicenseController().ValidateLicense("SMARTCARD", server.Address, "api/licences/validate");

                Assert.Equal(enumlicenseState.Error, result.LicenseState);
                // When there is no refusal text, the HTTP reason phrase of the response becomes
                // the error message.
                Assert.Equal("Not Found", result.errorMessage);
            }
        }

        [Fact]
        public void ServiceTick_WithoutALicence_AsksTheCardServerNothingAndWritesNoFile()
        {
            string serviceName = TestSupport.NewServiceName();
            string folder = TestSupport.NewFolder();
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                ELRONEXExternalIDEnabled = true,
                ELRONEXExternalIDFilePath = folder,
                ScheduledTime = new DateTime(1901, 1, 1, 0, 0, 0)
            };
            settings.Save<Settings>(SettingsManager.GetConfigPath(serviceName));
            try
            {
                using (CardServer server = TestSupport.StartCardServer())
                {
                    ServiceObject service = new ServiceObject(serviceName, TestSupport.Password, TestSupport.CardServerAddress(server));
                    // The timer handler is private, so it is looked up by name and invoked with a
                    // null sender and null event arguments.
                    MethodInfo tick = typeof(ServiceObject).GetMethod("_timer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance);

                    tick.Invoke(service, new object[] { null, null });

                    // The format is still enabled after the tick, so the missing request and file
                    // cannot come from a disabled format.
                    Assert.True(service.ConfigSettings.ELRONEXExternalIDEnabled);
                    Assert.Equal(0, server.RequestCount);
                }
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                // Removes the settings folder written above, even when an assertion fails.
                TestSupport.DeleteSettings(serviceName);
            }
        }
    }
}
