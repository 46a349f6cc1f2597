// Stand-in for the host's HART library, which can't be had. It stands in for a HART device on a
// serial line, which is not rebuilt: no modem is driven, a device counts as answering when its
// serial port opens, and nothing is read, so every parameter and attribute asked for comes back
// failed. The command and converter types are only named to the serializer, so they are empty.
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Enums;
using Configurer.CommonObjects.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    public class HartCommand0Communication { }
    public class HartCommand1Communication { }
    public class HartCommand2Communication { }
    public class HartCommand6Communication { }
    public class HartCommand7Communication { }
    public class HartCommand15Communication { }
    public class HartCommand34Communication { }
    public class HartCommand35Communication { }
    public class HartCommand40Communication { }
    public class HartCommand42Communication { }
    public class HartCommand43Communication { }
    public class HartCommand44Communication { }
    public class HartCommand47Communication { }

    /// <summary>
    /// A device at one polling address on a serial line.
    /// </summary>
    public class DeviceHartCommunication : IDeviceCommunication
    {
        private readonly Dictionary<string, object> _services;

        public DeviceHartCommunication(byte address, string version, string additionalInfo, int baudRate, Parity parity, int dataBits,
            StopBits stopBits, string serialPort, Dictionary<string, object> services, Bitmap onlineImage, Bitmap offlineImage)
        {
            Settings = new SerialPortDeviceCommunicationSettings(address.ToString(), baudRate, parity, dataBits, stopBits, serialPort);
            Version = version;
            AdditionalInfo = additionalInfo;
            _services = services;
            OnlineImage = onlineImage;
            OfflineImage = offlineImage;
        }

        /// <summary>
        /// The same device moved to other line settings; its services are pointed at them.
        /// </summary>
        public DeviceHartCommunication(DeviceHartCommunication communication, SerialPortDeviceCommunicationSettings settings)
            : this(byte.Parse(settings.Address), communication.Version, communication.AdditionalInfo, settings.BaudRate, settings.Parity,
                settings.DataBits, settings.StopBits, settings.SerialPort, communication._services, communication.OnlineImage, communication.OfflineImage)
        {
            foreach (var service in _services.Values.OfType<ICommunicationRequiredService>())
                service.Loader.CommunicationSettings = settings;
        }

        public SerialPortDeviceCommunicationSettings Settings { get; }
        public string Version { get; }
        public string AdditionalInfo { get; }
        public Bitmap OnlineImage { get; }
        public Bitmap OfflineImage { get; }

        public Task<DeviceOnlineStatus> CheckIsOnline()
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var port = new SerialPort(Settings.SerialPort, Settings.BaudRate, Settings.Parity, Settings.DataBits, Settings.StopBits))
                        port.Open();
                    return DeviceOnlineStatus.Response;
                }
                catch (System.Exception)
                {
                    return DeviceOnlineStatus.NoResponse;
                }
            });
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
            return _services;
        }
    }
}

namespace Jalmenex.Common.HartConfigurations.Converters
{
    public abstract class BaseSimpleTypeConverter { }
    public class EnumHartConverter : BaseSimpleTypeConverter { }
    public class FloatHartConverter : BaseSimpleTypeConverter { }
    public class SignedHartConverter : BaseSimpleTypeConverter { }
    public class StringHartConverter : BaseSimpleTypeConverter { }
    public class UnsignedHartConverter : BaseSimpleTypeConverter { }
}
