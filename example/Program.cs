using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Windows;
using Configurer.CommonObjects.Interfaces;

namespace HartFileConfigurationCommunication.Example
{
    /// <summary>
    /// Does the host's part: finds the plug-in through MEF as an ICommunication and shows it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The plug-in posts to Application.Current.Dispatcher while it is made.
            var application = new Application();
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            Jalmenex.Configuration.Default.HartDevicesConfigurationPath = Path.Combine(folder, "Configurations");
            var container = new CompositionContainer(new DirectoryCatalog(folder, "HartFileConfigurationCommunication.dll"));
            application.Run(new MainWindow(container.GetExportedValue<ICommunication>()));
        }
    }
}
