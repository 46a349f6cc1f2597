/*
 * Code-behind that only loads the view's XAML; it holds no logic.
 */
namespace HartFileConfigurationCommunication.Views
{
    public partial class ReplaceView
    {
        public ReplaceView()
        {
            InitializeComponent();
        }
    }
}
