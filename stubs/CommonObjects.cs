// Stand-in for the Configurer host's shared classes (Configurer.CommonObjects), which can't be had:
// the members that the plug-in calls.
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Enums;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Enums
{
    public enum ErrorLevel { Warning, Danger }

    public enum AccessRights { OnlyRead, ReadWrite, OnlyWrite }

    public enum DeviceOnlineStatus { Response, ResponseWithHigherErrors, NoResponse }
}

namespace Configurer.CommonObjects.DeviceInfoClasses
{
    /// <summary>
    /// A status shown beside a device.
    /// </summary>
    public class AdditionalStatus
    {
        public AdditionalStatus(ErrorLevel level, string text)
        {
            Level = level;
            Text = text;
        }

        public ErrorLevel Level { get; }
        public string Text { get; }
    }
}

namespace Configurer.CommonObjects.ConfigurationClasses
{
    /// <summary>
    /// How an item is read over the line: the command that reads it.
    /// </summary>
    public class CommunicationParameters
    {
        public int Command { get; set; }
    }

    /// <summary>
    /// An attribute of a parameter.
    /// </summary>
    public class Attribute
    {
        public string Name { get; set; }
        public AccessRights AccessRights { get; set; }
        public CommunicationParameters CommunicationParameters { get; set; }
    }

    /// <summary>
    /// A parameter of a device configuration.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }
        public AccessRights AccessRights { get; set; }
        public CommunicationParameters CommunicationParameters { get; set; }
        public List<Attribute> Attributes { get; set; }
    }

    /// <summary>
    /// A device configuration read from its file.
    /// </summary>
    public class DeviceConfiguration
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public List<Parameter> Parameters { get; set; }
    }
}

namespace Configurer.CommonObjects.ProjectClasses
{
    /// <summary>
    /// A device of the project: its configuration, its communication and its statuses.
    /// </summary>
    public class Device
    {
        public Device(DeviceConfiguration configuration, IDeviceCommunication communication, string name, List<AdditionalStatus> additionalStatuses)
        {
            Configuration = configuration;
            DeviceCommunication = communication;
            Name = name;
            AdditionalStatuses = additionalStatuses;
        }

        public DeviceConfiguration Configuration { get; }
        public IDeviceCommunication DeviceCommunication { get; }
        public string Name { get; }
        public List<AdditionalStatus> AdditionalStatuses { get; }
        public bool IsDeviceOnline { get; set; }
        public bool IsDeviceConflict { get; set; }
        public IEnumerable<Parameter> AllDeviceParameters => Configuration?.Parameters ?? Enumerable.Empty<Parameter>();
    }
}

namespace Configurer.CommonObjects.CommunicationClasses
{
    /// <summary>
    /// A channel that devices are reached through.
    /// </summary>
    public abstract class CommunicationChannel
    {
    }

    /// <summary>
    /// A serial port of this machine.
    /// </summary>
    public class SerialPortChannel : CommunicationChannel
    {
        public SerialPortChannel(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; }

        /// <summary>
        /// The machine's serial ports, at most <paramref name="maxCount"/> of them.
        /// </summary>
        public static IEnumerable<CommunicationChannel> GetSerialPortChannels(int maxCount)
        {
            return SerialPort.GetPortNames().Take(maxCount).Select(name => new SerialPortChannel(name)).ToList();
        }
    }

    /// <summary>
    /// The settings that a device is reached with.
    /// </summary>
    public abstract class DeviceCommunicationSettings
    {
    }

    /// <summary>
    /// Settings of a device on a serial line.
    /// </summary>
    public class SerialPortDeviceCommunicationSettings : DeviceCommunicationSettings
    {
        public SerialPortDeviceCommunicationSettings(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort)
        {
            Address = address;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            SerialPort = serialPort;
        }

        public string Address { get; }
        public int BaudRate { get; }
        public Parity Parity { get; }
        public int DataBits { get; }
        public StopBits StopBits { get; }
        public string SerialPort { get; }
    }

    /// <summary>
    /// What a read or write left undone. The error text is not kept: nothing reads it.
    /// </summary>
    public class ReadWriteResult
    {
        public ReadWriteResult(List<Attribute> failedAttributes, string error)
        {
            FailedAttributes = failedAttributes;
        }

        public List<Parameter> FailedParameters { get; set; }
        public List<Parameter> FailedOutOfRangeParameters { get; set; }
        public List<Attribute> FailedAttributes { get; }
    }

    /// <summary>
    /// Reported for each device that a scan finds.
    /// </summary>
    public class ScanNetworkAsyncProgress
    {
        public ScanNetworkAsyncProgress(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}
