// Stand-in for the host's find view.
namespace CommonFileConfigurationCommunication.Views
{
    public partial class FindView
    {
        public FindView()
        {
            InitializeComponent();
        }
    }
}
