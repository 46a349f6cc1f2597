// Stand-in for the Configurer host's interfaces (Configurer.CommonObjects), which can't be had:
// the members that the plug-in implements or calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Enums;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Interfaces
{
    /// <summary>
    /// A protocol plug-in, as the host finds it through MEF and calls it.
    /// </summary>
    public interface ICommunication
    {
        int AddressStart { get; set; }
        int AddressEnd { get; set; }
        int FindAddress { get; set; }
        bool Visible { get; }
        bool CanSearchDevice { get; }
        bool CanReplaceCommunication { get; }
        IEnumerable<CommunicationChannel> Channels { get; }
        string Title { get; }
        string ProtocolName { get; }
        ContentControl ScanContentControl { get; }
        ContentControl FindDeviceContentControl { get; }
        ContentControl PortContentControl { get; }
        ContentControl CommonProtocolView { get; }
        ContentControl ReplaceCommunicationView { get; }
        bool IsNetworkScanAvailable { get; }
        bool IsNetworkFindAvailable { get; }
        List<Type> KnownTypes { get; }
        IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; }
        Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken);
        Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken);
        Task<Device> ReadConfiguration(IDeviceConfiguration configuration);
        IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel, System.Drawing.Bitmap onlineImage = null, System.Drawing.Bitmap offlineImage = null, string channelName = "");
        CommunicationChannel GetChannel(IDeviceCommunication communication);
        string GetChannelName(IDeviceCommunication communication);
        void RefreshConfigurations(IEnumerable<ICommunication> communications);
        void CleanUp();
    }

    /// <summary>
    /// A device configuration that the host lists.
    /// </summary>
    public interface IDeviceConfiguration
    {
        string Category { get; }
    }

    /// <summary>
    /// The link to one device.
    /// </summary>
    public interface IDeviceCommunication
    {
        Task<DeviceOnlineStatus> CheckIsOnline();
        /// <summary>
        /// Reads the parameters; the result names those that failed.
        /// </summary>
        Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters);
        /// <summary>
        /// Reads the attributes of the parameters given; the result names those that failed.
        /// </summary>
        Task<ReadWriteResult> UpdateAttributes(List<ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parameters);
        /// <summary>
        /// The device's services by name.
        /// </summary>
        Dictionary<string, object> GetServices();
    }
}
