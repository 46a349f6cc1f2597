/*
 * Puts a protocol plug-in, given as an ICommunication, into a small test window. The plug-in's
 * three views fill the window's content slots, and its channels fill the port list. The scan and
 * find buttons check CanSearch first. They then call the plug-in with the selected channel, an
 * empty password and no cancellation. Each result or message is added as a line of text to the
 * Found list.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace HartFileConfigurationCommunication.Example
{
    /// <summary>
    /// The plug-in's views, a port and the scan and find buttons, with the devices found.
    /// </summary>
    public partial class MainWindow
    {
        private readonly ICommunication _communication;

        public MainWindow(ICommunication communication)
        {
            InitializeComponent();
            _communication = communication;
            Title = communication.Title;
            Common.Content = communication.CommonProtocolView;
            Scan.Content = communication.ScanContentControl;
            Find.Content = communication.FindDeviceContentControl;
            Ports.ItemsSource = communication.Channels;
        }

        /// <summary>
        /// Both of the plug-in's conditions must hold. On refusal the reason is added to the Found
        /// list as a line.
        /// </summary>
        private bool CanSearch()
        {
            if (Ports.SelectedItem != null && _communication.CanSearchDevice)
                return true;
            Found.Items.Add("Choose a port and a device with valid addresses first.");
            return false;
        }

        private async void ScanClick(object sender, RoutedEventArgs e)
        {
            if (!CanSearch())
                return;
            // Progress captures the UI thread's context here, so each reported device is added to
            // Found on that thread.
            var progress = new Progress<ScanNetworkAsyncProgress>(found => Found.Items.Add(Describe(found.Device)));
            // The cast relies on Ports being filled from the plug-in's Channels.
            var devices = await _communication.ScanNetworkAsync((CommunicationChannel)Ports.SelectedItem, string.Empty, progress, CancellationToken.None);
            Found.Items.Add($"Scan done: {devices.Count} device(s).");
        }

        private async void FindClick(object sender, RoutedEventArgs e)
        {
            if (!CanSearch())
                return;
            var device = await _communication.FindDeviceAsync((CommunicationChannel)Ports.SelectedItem, string.Empty, CancellationToken.None);
            // A null device means nothing answered at the selected port.
            Found.Items.Add(device == null ? "No device answered." : Describe(device));
        }

        private static string Describe(Device device)
        {
            // Gives the device name, then each status as its level and text, joined by "; ".
            return $"{device.Name}: " + string.Join("; ", device.AdditionalStatuses.Select(status => $"{status.Level} {status.Text}"));
        }
    }
}
