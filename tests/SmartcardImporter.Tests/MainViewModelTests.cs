/*
 * Tests MainViewModel against the settings store and a stub card server. Each test builds the view
 * model for a new service name through NewViewModel, changes ConfigSettings and runs a command.
 * The save test reads the values back through SettingsManager. The configuration test checks the
 * Show flags that follow from the formats the card server enables. Each finally block removes the
 * settings folder for its service name.
 */
using System;
using ServiceBase.Service;
using SmartcardImporter.Helpers;
using SmartcardImporter.Model;
using SmartcardImporter.ViewModel;
using Stubs;
using Xunit;

namespace SmartcardImporter.Tests
{
    public class MainViewModelTests
    {
        /// <summary>
        /// Builds a ServiceManager and a MainViewModel for the given service name and card server
        /// address, using the shared test password.
        /// </summary>
        private static MainViewModel NewViewModel(string serviceName, string serverAddress)
        {
            ServiceManager svcController = new ServiceManager("SmartcardImporter.exe", serviceName, serviceName, "");
            return new MainViewModel(svcController, "SmartcardImporter.exe", serviceName, serviceName, TestSupport.Password, serverAddress, "");
        }

        [Fact]
        public void Save_WritesTheSettingsThatTheServiceReadsBack()
        {
            string serviceName = TestSupport.NewServiceName();
            try
            {
                // No card server is started in this test, so the save must succeed without any
                // answer from this address.
                MainViewModel viewModel = NewViewModel(serviceName, "http://127.0.0.1:1/CardsuiteAPI/");
                viewModel.ConfigSettings.ApiKey = TestSupport.ApiKey;
                viewModel.ConfigSettings.ScheduledTime = new DateTime(1901, 1, 1, 3, 30, 0);
                viewModel.ConfigSettings.PapercutEnabled = true;
                viewModel.ConfigSettings.PapercutType = "FILE";
                viewModel.ConfigSettings.PapercutAPIPassword = "papercut-token";
                viewModel.ConfigSettings.ELRONEXCustom2FilePath = @"C:\Exports";

                viewModel.SaveCommand.Execute(null);

                // Reads the settings back from the store by service name rather than from the view
                // model, so each value must have been persisted.
                Settings saved = SettingsManager.GetSettingsInstance(serviceName);
                Assert.Equal(TestSupport.ApiKey, saved.ApiKey);
                Assert.Equal(new DateTime(1901, 1, 1, 3, 30, 0), saved.ScheduledTime);
                Assert.True(saved.PapercutEnabled);
                Assert.Equal("FILE", saved.PapercutType);
                Assert.Equal("papercut-token", saved.PapercutAPIPassword);
                Assert.Equal(@"C:\Exports", saved.ELRONEXCustom2FilePath);
            }
            finally
            {
                TestSupport.DeleteSettings(serviceName);
            }
        }

        [Fact]
        public void GetConfiguration_ShowsTheFormatsThatTheCardServerEnables()
        {
            string serviceName = TestSupport.NewServiceName();
            try
            {
                // Only Papercut and ELRONEXCustom2 are enabled on the stub, so the view model must
                // show those two and hide ELRONEXExternalID and ELRONEXCustom1.
                using (CardServer server = TestSupport.StartCardServer("Papercut", "ELRONEXCustom2"))
                {
                    MainViewModel viewModel = NewViewModel(serviceName, TestSupport.CardServerAddress(server));
                    viewModel.ConfigSettings.ApiKey = TestSupport.ApiKey;

                    viewModel.GetConfigurationCommand.Execute(null);

                    // StatusMessage is the failure text, so a failed configuration fetch reports
                    // the view model's own message.
                    Assert.True(viewModel.ConfigSettings.HasConfiguration, viewModel.StatusMessage);
                    Assert.True(viewModel.ConfigSettings.ShowPapercut);
                    Assert.False(viewModel.ConfigSettings.ShowELRONEXExternalID);
                    Assert.False(viewModel.ConfigSettings.ShowELRONEXCustom1);
                    Assert.True(viewModel.ConfigSettings.ShowELRONEXCustom2);
                }
            }
            finally
            {
                TestSupport.DeleteSettings(serviceName);
            }
        }
    }
}
