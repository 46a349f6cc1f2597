using System;
using System.Linq;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.ViewModels;
using CommunicationsUiControls.ViewModels;
using HartFileConfigurationCommunication.ViewModels;
using Xunit;

namespace HartFileConfigurationCommunication.Tests
{
    /// <summary>
    /// The version choice of the device list, filled as FindDevices fills it.
    /// </summary>
    public class MainViewModelTests
    {
        private static DeviceConfigurationViewModel Config(string name, string version)
        {
            return new DeviceConfigurationViewModel(new FileDeviceConfiguration(Guid.NewGuid(), "HART", name, "Sensors", string.Empty, version, string.Empty), "HART", string.Empty);
        }

        [Fact]
        public void SelectingADeviceOffersItsVersionsAndChoosingOneSwitchesTheConfiguration()
        {
            var viewModel = MainViewModel.Create(null);
            var older = Config("PD100", "1.0");
            var newer = Config("PD100", "1.1");
            viewModel.DeviceConfigs.Add(older);
            viewModel.DeviceConfigs.Add(newer);
            viewModel.DeviceConfigs.Add(Config("TT200", "2.0"));

            viewModel.SelectedConfiguration = older;

            Assert.Equal(new[] { "1.1", "1.0" }, viewModel.DeviceVersions.PossibleValues.Select(value => value.Text));
            Assert.Same(newer, viewModel.SelectedConfigurationToAdd);

            viewModel.DeviceVersions.SelectedValue = viewModel.DeviceVersions.PossibleValues[1];

            Assert.Same(older, viewModel.SelectedConfigurationToAdd);
        }

        [Fact]
        public void BracketedNamesMatchByFirstWordAndNullOrUnknownVersionsKeepTheChoice()
        {
            var viewModel = MainViewModel.Create(null);
            var older = Config("PD100 (1.0)", "1.0");
            var newer = Config("PD100 (1.1)", "1.1");
            viewModel.DeviceConfigs.Add(older);
            viewModel.DeviceConfigs.Add(newer);

            // A name with its version in brackets is matched by its first word.
            viewModel.SelectedConfiguration = newer;
            Assert.Equal(new[] { "1.1", "1.0" }, viewModel.DeviceVersions.PossibleValues.Select(value => value.Text));
            Assert.Same(newer, viewModel.SelectedConfigurationToAdd);

            // A version that matches no configuration leaves the choice as it was.
            viewModel.DeviceVersions.SelectedValue = new ComboBoxValues("9.9", "9.9");
            Assert.Same(newer, viewModel.SelectedConfigurationToAdd);

            // Selecting nothing reloads no versions and changes no choice, nor does a version
            // picked afterwards in the list still shown.
            viewModel.SelectedConfiguration = null;
            Assert.Equal(2, viewModel.DeviceVersions.PossibleValues.Count);
            viewModel.DeviceVersions.SelectedValue = viewModel.DeviceVersions.PossibleValues[1];
            Assert.Same(newer, viewModel.SelectedConfigurationToAdd);
        }
    }
}
