/*
 * Code-behind that only loads the view's XAML; it holds no logic.
 */
namespace HartFileConfigurationCommunication.Views
{
    public partial class CommonView
    {
        public CommonView()
        {
            InitializeComponent();
        }
    }
}
