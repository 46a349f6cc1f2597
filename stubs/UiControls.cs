// Stand-in for the host's UI controls library (CommunicationsUiControls), which can't be had: the
// members that the plug-in calls.
using System;
using System.Collections.Generic;
using Jalmenex.UI.Framework.ViewModels;

namespace CommunicationsUiControls.ViewModels
{
    /// <summary>
    /// One choice of a combo box: its value and the text shown.
    /// </summary>
    public class ComboBoxValues
    {
        public ComboBoxValues(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public object Value { get; }
        public string Text { get; }
    }

    /// <summary>
    /// A combo box with a title.
    /// </summary>
    public class TitledComboBoxViewModel : ViewModelBase
    {
        private List<ComboBoxValues> _possibleValues;
        private ComboBoxValues _selectedValue;

        public TitledComboBoxViewModel(string title, List<ComboBoxValues> possibleValues)
        {
            Title = title;
            _possibleValues = possibleValues;
        }

        /// <summary>
        /// Raised when a value is chosen, with the chosen value's string as the sender.
        /// </summary>
        public event EventHandler ValueChanged;

        public string Title { get; }

        public List<ComboBoxValues> PossibleValues
        {
            get { return _possibleValues; }
            set
            {
                _possibleValues = value;
                OnPropertyChanged(() => PossibleValues);
            }
        }

        public ComboBoxValues SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                _selectedValue = value;
                OnPropertyChanged(() => SelectedValue);
                if (value != null)
                    ValueChanged?.Invoke(value.Value.ToString(), EventArgs.Empty);
            }
        }
    }
}
