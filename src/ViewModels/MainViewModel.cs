using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommonFileConfigurationCommunication.ViewModels;
using CommunicationsUiControls.ViewModels;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using HartFileConfigurationCommunication.Communications;
using Jalmenex.Configurer.Localization.Properties;

namespace HartFileConfigurationCommunication.ViewModels
{
    /// <summary>
    /// Модель представления главного окна
    /// </summary>
    [POCOViewModel]
    public class MainViewModel : IDataErrorInfo
    {
        #region Поля

        private string _lastError;
        private readonly MainCommunication _mainCommunication;
        private DeviceConfigurationViewModel _selectedConfiguration;

        #endregion

        #region Свойства

        /// <summary>
        /// Конфигурации устройств
        /// </summary>
        public ObservableCollection<DeviceConfigurationViewModel> DeviceConfigs { get; set; }

        public ObservableCollection<DeviceConfigurationViewModel> DisplayedDeviceConfigs { get; set; }

        /// <summary>
        /// Выбранная конфигурация устройства для добавления
        /// </summary>
        public DeviceConfigurationViewModel SelectedConfigurationToAdd { get; set; }

        /// <summary>
        /// Версии выбранного прибора
        /// </summary>
        public TitledComboBoxViewModel DeviceVersions { get; set; }

        /// <summary>
        /// Нужно ли отображать окно выбора версии устройства
        /// </summary>
        public bool IsDeviceVersionVisible => false;

        /// <summary>
        /// Выбранная конфигурация (Для дальнейшей настройки со сканирования либо для добавления)
        /// </summary>
        public virtual DeviceConfigurationViewModel SelectedConfiguration
        {
            get { return _selectedConfiguration;}
            set
            {
                // A null value is stored and raised, but versions are not reloaded.
                _selectedConfiguration = value;
                // Versions are reloaded before the change is raised, so listeners already see the
                // new version list.
                if (_selectedConfiguration != null)
                    LoadVersions();
                this.RaisePropertyChanged(vm => vm.SelectedConfiguration);
            }
        }

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        public MainViewModel(MainCommunication mainCommunication)
        {
            _mainCommunication = mainCommunication;
            DeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();
            DisplayedDeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>();
            // Created through ViewModelSource like this class. The version list stays empty until
            // a configuration is selected.
            DeviceVersions = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.VersionTxt, new List<ComboBoxValues>()));
            DeviceVersions.ValueChanged += DeviceVersions_ValueChanged;
        }

        /// <summary>
        /// Создать VM
        /// </summary>
        /// <param name="mainCommunication">Механизм связи с системой автонастройки</param>
        public static MainViewModel Create(MainCommunication mainCommunication)
        {
            // Build instances here rather than with new, because RaisePropertyChanged in the
            // SelectedConfiguration setter needs the ViewModelSource-generated type.
            return ViewModelSource.Create(() => new MainViewModel(mainCommunication));
        }

        #endregion

        #region Приватные методы


        /// <summary>
        /// Изменились версии выбранного устройства
        /// </summary>
        private void DeviceVersions_ValueChanged(object sender, EventArgs e)
        {
            // The chosen version arrives as the sender, so the sender must be a string. With no
            // SelectedConfiguration the choice is kept.
            if (_selectedConfiguration == null) return;
            var selectedConfigurationVersion = (string) sender;
            // Same trimming as LoadVersions: a name containing ')' is cut at the first space, e.g.
            // "X100 (1.2)" gives "X100".
            var selectedConfigurationName = _selectedConfiguration.Name.Contains(')')
                ? _selectedConfiguration.Name.Split(' ').FirstOrDefault()
                : _selectedConfiguration.Name;

            // Both tests are substring matches, and the first config in DeviceConfigs that passes
            // is taken.
            var configToChange =
                DeviceConfigs.FirstOrDefault(
                    conf => conf.Name.Contains(selectedConfigurationName) && conf.Version.Contains(selectedConfigurationVersion));
            // With no match, SelectedConfigurationToAdd keeps its previous value.
            if (configToChange != null)
            {
                SelectedConfigurationToAdd = configToChange;
            }
        }

        /// <summary>
        /// Загрузка версий устройств
        /// </summary>
        private void LoadVersions()
        {
            //обрезка имени (без версии)
            var selectedConfigurationName = _selectedConfiguration.Name.Contains(')')
                ? _selectedConfiguration.Name.Split(' ').FirstOrDefault()
                : _selectedConfiguration.Name;
            
            //Находим все версии устройства с совпадающим именем
            var deviceVersions = new List<string>();
            // Versions come in DeviceConfigs order, and duplicates are kept.
            deviceVersions.AddRange(DeviceConfigs.Where(conf => conf.Name.Contains(selectedConfigurationName)).Select(conf => conf.Version));
            
            // Reversed so the version listed last comes first and becomes the default below.
            deviceVersions.Reverse();

            //Максимальная версия для выбранного устройства
            DeviceVersions.PossibleValues = deviceVersions.Select(version => new ComboBoxValues(version, version)).ToList();
            var firstItem = DeviceVersions.PossibleValues.FirstOrDefault();
            // If no versions are found, the previous selection is kept.
            DeviceVersions.SelectedValue = firstItem ?? DeviceVersions.SelectedValue;
        }

        #endregion

        #region Члены IDataErrorInfo

        /// <summary>
        /// Every column gets the same message.
        /// </summary>
        public string this[string columnName]
        {
            get { return _lastError; }
        }

        public string Error => _lastError;

        #endregion
    }
}
