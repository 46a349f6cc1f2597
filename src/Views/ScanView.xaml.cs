/*
 * Code-behind that only loads the view's XAML; it holds no logic.
 */
namespace HartFileConfigurationCommunication.Views
{
    public partial class ScanView
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
