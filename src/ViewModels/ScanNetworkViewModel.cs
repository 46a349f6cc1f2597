/*
 * Edits the start and end addresses of a network scan, keeping them in the shared
 * MainCommunication model and reporting problems through IDataErrorInfo. Each setter handles three
 * cases: empty text records a value error without touching the model, out-of-range text is
 * rejected by re-assigning the model's current value through the same setter, and accepted text is
 * stored and then checked against the other bound. Both properties share one _errorType and one
 * _lastError, so only a single error is held at a time, and the indexer shows it only on the side
 * it belongs to.
 */
using System;
using System.ComponentModel;
using DevExpress.Mvvm.POCO;
using HartFileConfigurationCommunication.Communications;
using Jalmenex.Configurer.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;

namespace HartFileConfigurationCommunication.ViewModels
{
    /// <summary>
    /// ВьюМодель - выбора настроек сканирования по сети
    /// </summary>
    public class ScanNetworkViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Поля

        /// <summary>
        /// Коммуникация
        /// </summary>
        private MainCommunication _model;

        /// <summary>
        /// Тип ошибки
        /// </summary>
        private ValidationError _errorType;

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        private string _lastError;

        #endregion
            
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        public ScanNetworkViewModel(MainCommunication model)
        {
            _model = model;
        }

        #endregion

        #region Свойства
        
        /// <summary>
        /// Начало
        /// </summary>
        public string AddressStart
        {
            get
            {
                if (_errorType == ValidationError.StartValue)
                {
                    // While an empty-entry error is active the box stays blank, even though the
                    // model still holds the last accepted number.
                    return string.Empty;
                }
                return _model.AddressStart.ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Empty input leaves the model unchanged, so the previous address remains in
                    // effect for the scan.
                    _lastError = Resources.HartAddressValueError;
                    _errorType = ValidationError.StartValue;
                    OnPropertyChanged(() => AddressStart);
                    return;
                }

                // The text must parse as an integer, since Convert.ToInt32 throws on non-numeric
                // text.
                if(!ValidateAddressRange(value))
                {
                    _errorType = ValidationError.StartRange;
                    // Re-entering the setter with the stored value passes the range check, stores
                    // it again, and lets ValidateMin replace StartRange with the real start/end
                    // comparison.
                    AddressStart = _model.AddressStart.ToString();
                    return;
                }
                // The model is updated first because ValidateMin compares the stored start with the
                // stored end.
                _model.AddressStart = Convert.ToInt32(value);
                // For example, start 10 with end 5 leaves StartRange and the min/max message;
                // start 3 with end 5 clears the error.
                ValidateMin();
                OnPropertyChanged(() => AddressStart);
            }
        }

        /// <summary>
        /// Конец
        /// </summary>
        public string AddressEnd
        {
            get
            {
                if (_errorType == ValidationError.EndValue)
                {
                    return string.Empty;
                }
                return _model.AddressEnd.ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _lastError = Resources.HartAddressValueError;
                    _errorType = ValidationError.EndValue;
                    OnPropertyChanged(() => AddressEnd);
                    return;
                }

                if(!ValidateAddressRange(value))
                {
                    _errorType = ValidationError.EndRange;
                    // Same recovery as for the start: the stored end is re-applied and ValidateMax
                    // decides the final error state.
                    AddressEnd = _model.AddressEnd.ToString();
                    return;
                }
                _model.AddressEnd = Convert.ToInt32(value);
                ValidateMax();
                OnPropertyChanged(() => AddressEnd);
            }
        }

        /// <summary>
        /// Проверка границ
        /// </summary>
        /// <param name="value">Значение</param>
        /// <returns>Результат</returns>
        private bool ValidateAddressRange(string value)
        {
            // Both bounds are inclusive, so MinAddress and MaxAddress themselves are accepted.
            if (Convert.ToInt32(value) < MainCommunication.MinAddress) return false;
            if (Convert.ToInt32(value) > MainCommunication.MaxAddress) return false;
            return true;
        }

        /// <summary>
        /// Проверка на меньшее значение
        /// </summary>
        private void ValidateMin()
        {
            if (_model.AddressStart > _model.AddressEnd)
            {
                _lastError = Resources.ConfigurationProtocol_RS_AddressMinGreaterThenMaxError;
                _errorType = ValidationError.StartRange;
            }
            else
            {
                _lastError = string.Empty;
                _errorType = ValidationError.None;
                // The end may have been flagged EndRange earlier, so the binding re-reads it to
                // drop its error once the pair is in order.
                OnPropertyChanged(() => AddressEnd);
            }
        }

        /// <summary>
        /// Проверка меньшее значение
        /// </summary>
        private void ValidateMax()
        {
            if (_model.AddressStart > _model.AddressEnd)
            {
                _lastError = Resources.ConfigurationProtocol_RS_AddressMaxLesserThenMinError;
                _errorType = ValidationError.EndRange;
            }
            else
            {
                _lastError = string.Empty;
                _errorType = ValidationError.None;
                // Refreshes the start field so a StartRange error left on it is cleared now that
                // start is no greater than end.
                OnPropertyChanged(() => AddressStart);
            }
        }

        #endregion

        #region Члены IDataErrorInfo

        /// <summary>
        /// ИндексКолонки
        /// </summary>
        /// <param name="columnName">Колонка</param>
        public string this[string columnName]
        {

            get
            {
                if (_errorType == ValidationError.None)
                {
                    return string.Empty;
                }
                // A start error is returned only when the AddressStart column asks, so the end
                // field shows nothing.
                if (_errorType == ValidationError.StartValue || _errorType == ValidationError.StartRange)
                {
                    if (columnName == "AddressStart")
                        return _lastError;
                }
                if (_errorType == ValidationError.EndValue || _errorType == ValidationError.EndRange)
                {
                    if (columnName == "AddressEnd")
                        return _lastError;
                }
                // Any column other than the side holding the current error gets no message.
                return string.Empty;
            }
        }

        /// <summary>
        /// Ошибка
        /// </summary>
        public string Error
        {
           get { return _lastError; }
        }

        #endregion
   }
}
