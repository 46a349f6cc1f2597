// Stand-in for the host's file configuration library (CommonFileConfigurationCommunication), which
// can't be had: the members that the plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Enums;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.UI.Framework.ViewModels;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// A device configuration kept in a file.
    /// </summary>
    public class FileDeviceConfiguration : IDeviceConfiguration
    {
        public FileDeviceConfiguration(Guid id, string category, string name, string groupName, string description, string version, string filePath)
        {
            Id = id;
            Category = category;
            Name = name;
            GroupName = groupName;
            Description = description;
            Version = version;
            FilePath = filePath;
        }

        public Guid Id { get; }
        public string Category { get; }
        public string Name { get; }
        public string GroupName { get; }
        public string Description { get; }
        public string Version { get; }
        public string FilePath { get; }
    }

    /// <summary>
    /// The types of this library that a saved project holds.
    /// </summary>
    public static class CommonFileKnownTypes
    {
        public static IEnumerable<Type> KnownTypes => new[]
        {
            typeof(FileDeviceConfiguration), typeof(DeviceOfflineCommunication), typeof(SerialPortDeviceCommunicationSettings),
            typeof(ParametersService), typeof(ServiceLoader)
        };
    }
}

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// Loads a service's data with the settings that it holds.
    /// </summary>
    public class ServiceLoader
    {
        public DeviceCommunicationSettings CommunicationSettings { get; set; }
    }

    /// <summary>
    /// A device service that needs the line to work.
    /// </summary>
    public interface ICommunicationRequiredService
    {
        ServiceLoader Loader { get; }
    }

    /// <summary>
    /// Reads and writes the device's parameters.
    /// </summary>
    public class ParametersService : ICommunicationRequiredService
    {
        public ServiceLoader Loader { get; } = new ServiceLoader();
    }
}

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// A device opened from its configuration, with no line: nothing answers and nothing is read.
    /// </summary>
    public class DeviceOfflineCommunication : IDeviceCommunication
    {
        public DeviceOfflineCommunication(string version, string additionalInfo, Dictionary<string, object> services)
        {
            Version = version;
            AdditionalInfo = additionalInfo;
            PossibleDeviceServices = services;
        }

        public string Version { get; }
        public string AdditionalInfo { get; }
        public Dictionary<string, object> PossibleDeviceServices { get; }

        public Task<DeviceOnlineStatus> CheckIsOnline()
        {
            return Task.FromResult(DeviceOnlineStatus.NoResponse);
        }

        public Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            return Task.FromResult(new ReadWriteResult(new List<Attribute>(), string.Empty) { FailedParameters = parameters.ToList() });
        }

        public Task<ReadWriteResult> UpdateAttributes(List<Attribute> attributes, IEnumerable<Parameter> parameters)
        {
            return Task.FromResult(new ReadWriteResult(attributes, string.Empty));
        }

        public Dictionary<string, object> GetServices()
        {
            return PossibleDeviceServices;
        }
    }
}

namespace CommonFileConfigurationCommunication.Factories
{
    /// <summary>
    /// Makes devices from their configurations. The category and protocol name that the host files
    /// devices under are not kept here.
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>
        /// A device on a serial line, whose services are loaded with the line settings.
        /// </summary>
        public static Device CreateDevice(DeviceConfiguration configuration, SerialPortDeviceCommunicationSettings settings,
            List<AdditionalStatus> additionalStatuses, string category)
        {
            var communication = new DeviceHartCommunication(byte.Parse(settings.Address), configuration.Version, configuration.Description,
                settings.BaudRate, settings.Parity, settings.DataBits, settings.StopBits, settings.SerialPort, CreateServices(settings), null, null);
            return new Device(configuration, communication, configuration.Name, additionalStatuses);
        }

        /// <summary>
        /// A device with no line.
        /// </summary>
        public static Device CreateDevice(DeviceConfiguration configuration, string protocolName, string category)
        {
            var communication = new DeviceOfflineCommunication(configuration.Version, configuration.Description, CreateServices(null));
            return new Device(configuration, communication, configuration.Name, new List<AdditionalStatus>());
        }

        private static Dictionary<string, object> CreateServices(DeviceCommunicationSettings settings)
        {
            var parameters = new ParametersService();
            parameters.Loader.CommunicationSettings = settings;
            return new Dictionary<string, object> { { nameof(ParametersService), parameters } };
        }
    }
}

namespace CommonFileConfigurationCommunication.ViewModels
{
    /// <summary>
    /// A configuration as the list of devices shows it.
    /// </summary>
    public class DeviceConfigurationViewModel
    {
        /// <param name="protocolTitle">The protocol's title; the list does not show it.</param>
        public DeviceConfigurationViewModel(FileDeviceConfiguration configuration, string protocolTitle, string configurationPath)
        {
            Configuration = configuration;
            ConfigurationPath = configurationPath;
        }

        public FileDeviceConfiguration Configuration { get; }
        public string ConfigurationPath { get; }
        public string Name => Configuration.Name;
        public string Version => Configuration.Version;
        public string Category => Configuration.Category;
    }

    /// <summary>
    /// The address typed to find one device: a whole number that fits in the bits given.
    /// </summary>
    public class FindViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly int _maxAddress;
        private readonly bool _isHexadecimal;
        private string _deviceAddress;

        public FindViewModel(int addressBits, bool isHexadecimal)
        {
            _maxAddress = (1 << addressBits) - 1;
            _isHexadecimal = isHexadecimal;
        }

        public string DeviceAddress
        {
            get { return _deviceAddress; }
            set
            {
                _deviceAddress = value;
                OnPropertyChanged(() => DeviceAddress);
            }
        }

        public string Error
        {
            get
            {
                var style = _isHexadecimal ? NumberStyles.AllowHexSpecifier : NumberStyles.None;
                return int.TryParse(DeviceAddress, style, CultureInfo.InvariantCulture, out var address) && address <= _maxAddress
                    ? string.Empty
                    : $"Enter an address from 0 to {(_isHexadecimal ? _maxAddress.ToString("X") : _maxAddress.ToString())}";
            }
        }

        public string this[string columnName] => columnName == nameof(DeviceAddress) ? Error : string.Empty;
    }
}
