/*
 * Provides serial-port device discovery and configuration for one protocol. Device descriptions
 * come from configuration files stored in a folder tree, and live data comes from polled devices.
 * The constructor scans the folder tree into the main view model, then builds the find, scan and
 * common views around that model. Scanning and finding both go through
 * ReadConfigurationFromDevice. That method builds a device from the selected file with
 * CreateDeviceFromConfiguration, checks that the device answers, and reads its readable parameters
 * and attributes. UpdateCommunication, GetChannel and GetChannelName move existing devices between
 * serial ports or report which port they use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalmenex.CommonConfiguration;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.ViewModels;
using CommonFileConfigurationCommunication.Views;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Enums;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.CodeView;
using HartFileConfigurationCommunication.ViewModels;
using HartFileConfigurationCommunication.Views;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configurer.Localization.Properties;
using ReadWriteResult = Configurer.CommonObjects.CommunicationClasses.ReadWriteResult;

namespace HartFileConfigurationCommunication.Communications
{
    /// <summary>
    /// Exported through MEF as ICommunication, so a composition container that imports
    /// ICommunication picks up this class with its parameterless constructor.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        /// <summary>
        /// Upper bound of the default scan range; with MinAddress the default scan polls 64
        /// addresses, 0 through 63.
        /// </summary>
        public const int MaxAddress = 63;
        public const int MinAddress = 0;

        /// <summary>
        /// Serializable communication and converter types specific to this protocol, merged with
        /// the common list by KnownTypes.
        /// </summary>
        private readonly List<Type> _knownTypes;
        /// <summary>
        /// Holds the device configuration lists and the current selection. CanSearchDevice,
        /// CreateDeviceFromConfiguration and the folder scan all read it, so it must exist before
        /// FindDevices runs.
        /// </summary>
        private readonly MainViewModel _mainViewModel;
        private readonly FindViewModel _findViewModel;
        private readonly ScanNetworkViewModel _scanNetworkViewModel;

        // Получение адреса старта сканирования сети
        public int AddressStart { get; set; }
        // Получение адреса окончания сканирования сети
        public int AddressEnd { get; set; }
        // Получение адреса, по которому будет осуществляться поиск устройства
        public int FindAddress { get; set; }
        // Проверка, отображается ли в списке протоколов данный протокол
        public bool Visible => true;

        // Возможность запроса Найти устройство
        public bool CanSearchDevice => _mainViewModel.SelectedConfigurationToAdd != null 
            && string.IsNullOrWhiteSpace(_mainViewModel.Error) 
            && string.IsNullOrWhiteSpace(_findViewModel.Error) 
            && string.IsNullOrEmpty(_scanNetworkViewModel.Error);

        // Проверка возможности смены коммуникации единичного устройства
        public bool CanReplaceCommunication => string.IsNullOrWhiteSpace(_mainViewModel.Error)
            && string.IsNullOrWhiteSpace(_findViewModel.Error)
           && string.IsNullOrEmpty(_scanNetworkViewModel.Error);

        // Список каналов связи, доступных для протокола
        public IEnumerable<CommunicationChannel> Channels { get { return SerialPortChannel.GetSerialPortChannels(255); } }
        // Заголовок протокола, показываемый при выборе списка протоколов
        public string Title { get { return Resources.HartProtocol_Name; } }
        // Получение имени протокола
        public string ProtocolName { get { return Resources.HartProtocol_Name; } }
        // Получение представления для сканирования
        public ContentControl ScanContentControl { get { return new ScanView { DataContext = _scanNetworkViewModel } ; } }
        // Получение представления для поиска устройства
        public ContentControl FindDeviceContentControl { get { return new FindView { DataContext = _findViewModel } ; } }
        // Получение представления для выбора параметров подключения
        public ContentControl PortContentControl { get { return null; } }
        // Получение представления, объединяющего все элеметы управления поиска и сканирования
        public ContentControl CommonProtocolView { get; }
        // Получение представления, отображаемого при смене коммуникации для единичного устройства
        public ContentControl ReplaceCommunicationView { get; }
        // Доступно ли сканирование сети для данного протокола
        public bool IsNetworkScanAvailable { get { return true; } }
        // Доступен ли поиск устройства для данного протокола
        public bool IsNetworkFindAvailable { get { return true; } }
        // Список типов, которые нужно сохранять при сериализации
        public List<Type> KnownTypes
        {
            // Builds a new list on every read, common types first and then this protocol's types,
            // so callers may modify the result without affecting either source.
            get
            {
                var total = new List<Type>();
                total.AddRange(CommonFileKnownTypes.KnownTypes);
                total.AddRange(_knownTypes);
                return total;
            }
        }
        // Конфигурация для устройства
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; private set; }

        // Получение ViewModel
        public FindViewModel FindViewModel => _findViewModel;

        /// <summary>
        /// Sets up state in a fixed order. The address defaults come first, then the main view
        /// model, then the folder scan that fills its collections. The views that bind to the view
        /// models are created last.
        /// </summary>
        public MainCommunication() 
        {
            _knownTypes = new List<Type>
            {
                typeof(HartCommand0Communication),
                typeof(HartCommand1Communication),
                typeof(HartCommand2Communication),
                typeof(HartCommand15Communication),
                typeof(HartCommand34Communication),
                typeof(HartCommand35Communication),
                typeof(HartCommand40Communication),
                typeof(HartCommand42Communication),
                typeof(HartCommand43Communication),
                typeof(HartCommand44Communication),
                typeof(HartCommand47Communication),
                typeof(HartCommand6Communication),
                typeof(HartCommand7Communication),
                typeof(BaseSimpleTypeConverter),
                typeof(EnumHartConverter),
                typeof(FloatHartConverter),
                typeof(SignedHartConverter),
                typeof(StringHartConverter),
                typeof(UnsignedHartConverter)
            };
            // Scanning defaults to the full address range, from MinAddress to MaxAddress.
            AddressStart = MinAddress;
            AddressEnd = MaxAddress;
            FindAddress = 0;
            // Created before FindDevices because FindDevices and GetDisplayedDeviceConfigs add to
            // this model's collections.
            _mainViewModel = MainViewModel.Create(this);
            FindDevices(_mainViewModel.DeviceConfigs);
            // Snapshot of the configurations found by the scan; RefreshConfigurations rebuilds it
            // the same way after a rescan.
            DeviceConfigurations = _mainViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
            _findViewModel = ViewModelSource.Create(() => new FindViewModel(6, false));
            // The find view starts with the text of FindAddress, which is "0" here; later finds
            // and UpdateCommunication read this string, not FindAddress.
            _findViewModel.DeviceAddress = FindAddress.ToString();
            _scanNetworkViewModel = new ScanNetworkViewModel(this);
            CommonProtocolView = new CommonView { DataContext = _mainViewModel };
            ReplaceCommunicationView = new ReplaceView { DataContext = this };
        }
        // Сканирование сети
        public async Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken)
        {
            // Polls each address in order and collects the devices that answer. If the scan is
            // cancelled, the devices found so far are returned instead of an exception being
            // thrown.
            var foundDevices = new List<Device>();

            // Попытка сначала просканировать все устройства
            for (var currentAddress = AddressStart; currentAddress <= AddressEnd; ++currentAddress)
            {
                // Cancellation is checked only between addresses, so a read already in progress
                // finishes before the scan stops.
                if (cancellationToken.IsCancellationRequested)
                    return foundDevices;
                // An exception at one address is logged and the loop moves on, so one failing
                // device does not end the scan.
                try
                {
                    // Попытка "Поиска" устройства
                    var foundDevice = await ReadConfigurationFromDevice(channel, currentAddress.ToString(), cancellationToken);
                    // A Danger device with no communication (the configuration can't be read) is
                    // not listed: the read failure is already logged.
                    if (foundDevice?.DeviceCommunication != null)
                    {
                        // Reported to progress as soon as it is found, so the UI can list each
                        // device before the whole range is done.
                        foundDevices.Add(foundDevice);
                        progress.Report(new ScanNetworkAsyncProgress(foundDevice));
                    }
                }
                catch (Exception exc)
                {
                    JalmenexLogging.LogErrorException(typeof(MainCommunication), 
                        nameof(ScanNetworkAsync), string.Empty, exc);
                }
            }
            // Devices that did not respond were returned as null by ReadConfigurationFromDevice
            // and were skipped above.
            return foundDevices;
        }
        // Поиск устройства
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password,
            CancellationToken cancellationToken)
        {
            // Uses the address text typed into the find view. That text reaches the device
            // settings unparsed, and UpdateCommunication later passes the same text to byte.Parse.
            return await ReadConfigurationFromDevice(channel, _findViewModel.DeviceAddress, cancellationToken);
        }
        // Попытка обнаружить и считать конфигурацию устройства для указанного порта
        private async Task<Device> ReadConfigurationFromDevice(CommunicationChannel channel,
            string pollingAddress, CancellationToken cancellationToken)
        {
            // Collects warnings for the device. The same list object is handed to
            // DeviceFactory.CreateDevice, and the statuses below are added to it afterwards.
            var additionalStatuses = new List<AdditionalStatus>();
            var selectedDevice = await CreateDeviceFromConfiguration(channel, pollingAddress, cancellationToken, additionalStatuses);
            // A configuration that can't be read gives a Danger device with no communication.
            if (selectedDevice.DeviceCommunication == null)
                return selectedDevice;
            // Проверка доступности устройства
            var checkStatus = await selectedDevice.DeviceCommunication.CheckIsOnline();
            // Устройство недоступно
            if (checkStatus == DeviceOnlineStatus.NoResponse)
                return null;
            // иначе устройство доступно
            selectedDevice.IsDeviceOnline = true;
            // Runs the read stage only after the online check above has not returned NoResponse.
            if (selectedDevice.IsDeviceOnline)
            {
                // Устройство доступно, но конфликтует с другим устройством на шине
                if (selectedDevice.IsDeviceConflict = checkStatus == DeviceOnlineStatus.ResponseWithHigherErrors)
                {
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.FileConfiguration_ConflictDetectOnSearch));
                }
                else
                {
                    // Only parameters that are readable (OnlyRead or ReadWrite) and have
                    // communication parameters are requested from the device.
                    var allDeviceParameters = selectedDevice.AllDeviceParameters;
                    // Доступно для чтения и у соответствующего параметра заданна спецификация
                    var readableDeviceParameters = 
                        allDeviceParameters.Where(par => (par.AccessRights == AccessRights.OnlyRead || par.AccessRights == AccessRights.ReadWrite)
                            && par.CommunicationParameters != null);
                    // Параметры, которые не удалось считать
                    var result = await selectedDevice.DeviceCommunication.UpdateParameters(readableDeviceParameters);
                    // Attributes are gathered from every parameter, and only the readable ones
                    // that have communication parameters are then kept for reading.
                    var attributes = new List<Configurer.CommonObjects.ConfigurationClasses.Attribute>();
                    foreach (var parameter in allDeviceParameters)
                    {
                        attributes.AddRange(parameter.Attributes);
                    }
                    var readableAttributes = attributes.FindAll(att => att.CommunicationParameters != null && (att.AccessRights == AccessRights.ReadWrite || att.AccessRights == AccessRights.OnlyRead));

                    // Default empty result with no failed attributes, so the failure check below
                    // stays valid when no attribute read takes place.
                    var attributeUpdateResult = new ReadWriteResult(new List<Configurer.CommonObjects.ConfigurationClasses.Attribute>(), string.Empty);

                    if (readableAttributes.Any())
                    {
                        // Only parameters that own at least one attribute with communication
                        // parameters are passed along with the attributes.
                        var deviceOnlyWithAttributeParams = selectedDevice.AllDeviceParameters.Where(parameter => parameter.Attributes != null).Where(parameter => parameter.Attributes.Any(attribute => attribute.CommunicationParameters != null)).ToList();

                        attributeUpdateResult = await selectedDevice.DeviceCommunication.UpdateAttributes(readableAttributes, deviceOnlyWithAttributeParams);
                    }
                    // Because && binds tighter than ||, each null check pairs with its own Any().
                    // Any failed parameter, out-of-range parameter or failed attribute adds a
                    // single partial-read warning.
                    if (result.FailedParameters != null && result.FailedParameters.Any() ||
                        result.FailedOutOfRangeParameters != null && result.FailedOutOfRangeParameters.Any() ||
                        (attributeUpdateResult.FailedAttributes != null && attributeUpdateResult.FailedAttributes.Any()))
                    {
                        additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.FileConfiguration_PartialReadFailOnSearch));
                    }
                }
            }
            else
            {
                JalmenexLogging.LogDebugMessage(typeof(MainCommunication), nameof(FindDeviceAsync), string.Empty, "Device is offline");
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Resources.FileConfiguration_DeviceOfflineWarning));
            }
            return selectedDevice;
        }
        // Создание устройства из конфигурационного файла
        private async Task<Device> CreateDeviceFromConfiguration(CommunicationChannel channel,
            string pollingAddress, CancellationToken cancellationToken, List<AdditionalStatus> additionalStatuses)
        {
            // Считываем конфигурацию
            DeviceConfiguration deviceConfiguration;
            try
            {
                // Reads the file chosen in the main view model on a thread-pool thread. The
                // cancellation token can only stop the task from starting; it does not interrupt a
                // read that is already running.
                deviceConfiguration = await Task.Run(() => ConfigurationReader.ReadConfiguration(_mainViewModel.SelectedConfigurationToAdd.ConfigurationPath), cancellationToken);
            }
            catch (Exception exc)
            {
                // On a read failure the caller gets a device with no configuration or
                // communication, carrying the configuration name and a Danger status.
                JalmenexLogging.LogErrorException(typeof(MainCommunication),nameof(FindDeviceAsync),_mainViewModel?.SelectedConfigurationToAdd?.Name, exc.Message, exc);
                return new Device(null, null, _mainViewModel?.SelectedConfigurationToAdd?.Name, new List<AdditionalStatus>()
                {
                    new AdditionalStatus(ErrorLevel.Danger, Resources.UnknownError)
                });
            }
            // Fixed serial settings: 1200 baud, odd parity, 8 data bits and one stop bit, with the
            // given polling address. The cast throws InvalidCastException if the channel is not a
            // SerialPortChannel.
            var communicationSettings = new SerialPortDeviceCommunicationSettings(pollingAddress, 1200, Parity.Odd,
                8, StopBits.One, ((SerialPortChannel)channel).PortName);

            // При создании будет осуществлена попытка найти устройство по указанному каналу
            return DeviceFactory.CreateDevice(deviceConfiguration, communicationSettings, additionalStatuses, _mainViewModel.SelectedConfigurationToAdd.Category);
        }
        // Прочитать конфигурацию напрямую из конфигурационного файла
        public async Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            // Accepts only file-based configurations; any other implementation causes an
            // ArgumentException.
            var fileConfig = configuration as FileDeviceConfiguration;
            if (fileConfig == null)
                throw new ArgumentException($"{configuration.GetType()} != {typeof(FileDeviceConfiguration)}");

            DeviceConfiguration deviceConfiguration;
            // Считываем конфигурацию
            try
            {
                // Unlike CreateDeviceFromConfiguration, a failure here is logged and rethrown, so
                // the caller sees the original exception.
                deviceConfiguration = await Task.Run(() => ConfigurationReader.ReadConfiguration(fileConfig.FilePath));
            }
            catch (Exception exc)
            {
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDeviceAsync), _mainViewModel?.SelectedConfigurationToAdd?.Name, exc.Message, exc);
                throw;
            }

            // Создание устройства из конфигурационного файла
            return DeviceFactory.CreateDevice(deviceConfiguration, Title, configuration.Category);
        }
        // Перенос устройства на выбранную коммуникацию
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel, System.Drawing.Bitmap onlineImage = null, System.Drawing.Bitmap offlineImage = null, string channelName = "")
        {
            // Moves a device to the given port with the same fixed serial settings used for
            // discovery. The address comes from the find view's text.
            var definedCommunication =
                    new SerialPortDeviceCommunicationSettings(_findViewModel.DeviceAddress, 1200, Parity.Odd, 8, StopBits.One, ((SerialPortChannel)channel).PortName);
            // An offline device first has every communication-dependent service re-pointed to the
            // new settings. A live communication object is then built from its version, extra
            // info, services and images. byte.Parse throws if the address text is not a number
            // from 0 to 255.
            if (communication is DeviceOfflineCommunication offlineDevice)
            {
                var services = offlineDevice.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>();
                foreach (var service in services)
                    service.Loader.CommunicationSettings = definedCommunication;
                return new DeviceHartCommunication(byte.Parse(definedCommunication.Address), offlineDevice.Version, offlineDevice.AdditionalInfo, definedCommunication.BaudRate,
                 definedCommunication.Parity, definedCommunication.DataBits, definedCommunication.StopBits, definedCommunication.SerialPort, offlineDevice.PossibleDeviceServices, onlineImage, offlineImage);
            }
            // An already-online communication is copied with the new settings replacing the old
            // ones.
            if (communication is DeviceHartCommunication onlineDevice)
                return new DeviceHartCommunication(onlineDevice, definedCommunication);
            // Any other communication type is rejected.
            throw new ArgumentException($"Communication type {communication.GetType()} not supported");
        }

        /// <summary>
        /// Finds the port from the first service that needs communication settings. It returns null
        /// when there is no such service, or when that port is not among the currently enumerated
        /// channels.
        /// </summary>
        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            var requiredService = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (requiredService == null)
                return null;
            var port = (requiredService.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty;
            // Channels enumerates the serial ports again on every read, so a port that has since
            // disappeared gives null.
            return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
        }

        /// <summary>
        /// Same lookup as GetChannel, but returns the port name itself. The result is empty when
        /// there is no such service or the settings are not serial-port settings.
        /// </summary>
        public string GetChannelName(IDeviceCommunication communication)
        {
            var requiredService = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (requiredService == null)
                return string.Empty;
            return (requiredService.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? string.Empty;
        }

        /// <summary>
        /// Empties both collections before rescanning. Without that, the scan would add every
        /// configuration again as duplicates.
        /// </summary>
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            _mainViewModel.DeviceConfigs.Clear();
            _mainViewModel.DisplayedDeviceConfigs.Clear();
            FindDevices(_mainViewModel.DeviceConfigs);
            DeviceConfigurations = _mainViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
        }

        public void CleanUp() { }

        // Поиск устройств в указанной в конфигурационном файле директории и заполнение необходимых коллекций
        private void FindDevices(IList<DeviceConfigurationViewModel> devices)
        {
            // Expected layout is root, then group folders, then protocol folders, then type
            // folders, then configuration files. If the root is missing, nothing is added and the
            // displayed list is not rebuilt either.
            string path = Jalmenex.Configuration.Default.HartDevicesConfigurationPath;
            if (!Directory.Exists(path))
                return;

            foreach (var group in Directory.GetDirectories(path))
            {
                string groupName;
                try
                {
                    // A group's display name is a resource named "GroupName" plus the folder name.
                    // The folder name itself is used when no such resource exists or the lookup
                    // throws.
                    groupName = Resources.ResourceManager.GetString("GroupName" + Path.GetFileName(group)) ?? Path.GetFileName(group);
                }
                catch (Exception)
                {
                    groupName = Path.GetFileName(group);
                }

                foreach (var protocol in Directory.GetDirectories(group))
                {
                    if (!Directory.EnumerateDirectories(protocol).Any()) continue;
                    foreach (var type in Directory.EnumerateDirectories(protocol))
                    {
                        foreach (var file in Directory.GetFiles(type))
                        {
                            // Only files whose names end with "owencfg" are read; everything else
                            // in a type folder is ignored.
                            if (!file.EndsWith("owencfg"))
                                continue;
                            try
                            {
                                Guid id;
                                string name, description, version;
                                // Only metadata is read here. The full configuration is read
                                // later, when a device is found or opened.
                                ConfigurationReader.ReadMetaData(file, out id, out name, out description, out version);
                                // The category is the protocol folder's own name, the last path
                                // segment after a backslash.
                                var categoryName = protocol.Split('\\').Last();
                                var device = new FileDeviceConfiguration(id, categoryName, name, groupName, description, version, file);
                                // The add runs through the application dispatcher, so the bound
                                // collection is changed on the UI thread.
                                Application.Current.Dispatcher.Invoke(() => devices.Add(new DeviceConfigurationViewModel(device, Title, file)));
                            }
                            catch (Exception exc)
                            {
                                // A file whose metadata can't be read is logged and skipped, and
                                // the scan continues with the next file.
                                JalmenexLogging.LogErrorException(typeof (MainCommunication),
                                    nameof(FindDevices), file, exc);
                            }

                        }
                    }
                }
            }
            // Rebuilds the displayed list from everything gathered above.
            GetDisplayedDeviceConfigs();
        }

        // Получение списка отображаемых в списке конфигураций
        private void GetDisplayedDeviceConfigs()
        {
            try
            {
                // Группировка конфигураций
                var groupedDevices = _mainViewModel.DeviceConfigs.GroupBy(config => config.Name.Contains(')') ? config.Name.Split(' ').FirstOrDefault() : config.Name);

                // From each group, the last configuration whose name equals the key exactly is
                // shown, or the group's last item if none matches. In the example above, a
                // configuration named "ABC" would be shown if one exists, otherwise "ABC (2)".
                var list = groupedDevices.Select(group => _mainViewModel.DeviceConfigs.LastOrDefault(config => config.Name == group.Key) ?? group.Last()).ToList();
                // Added through the dispatcher so the bound collection changes on the UI thread.
                // Any exception while grouping or adding is logged, and the displayed list is left
                // as it was.
                Application.Current.Dispatcher.Invoke(() => _mainViewModel.DisplayedDeviceConfigs.AddRange(list));
            }
            catch (Exception exc)
            {
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(GetDisplayedDeviceConfigs), string.Empty, exc);
            }
        }
    }
}
