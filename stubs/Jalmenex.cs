// Stand-in for the host's Jalmenex libraries, which can't be had: settings, the configuration file
// reader, logging and the view model base that the plug-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Enums;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace Jalmenex
{
    /// <summary>
    /// The host's settings.
    /// </summary>
    public class Configuration
    {
        public static Configuration Default { get; } = new Configuration();

        /// <summary>
        /// The folder of HART device configurations; by default "HartDevices" beside the running
        /// program.
        /// </summary>
        public string HartDevicesConfigurationPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HartDevices");
    }
}

namespace Jalmenex.CommonConfiguration
{
    /// <summary>
    /// Reads a configuration file: XML whose root holds Id, Name, Description and Version, with a
    /// Parameter element for each parameter and an Attribute element for each of its attributes.
    /// Each has a Name and AccessRights, and a Command where it is read over HART.
    /// </summary>
    public static class ConfigurationReader
    {
        public static void ReadMetaData(string path, out Guid id, out string name, out string description, out string version)
        {
            var root = XElement.Load(path);
            id = Guid.Parse((string)root.Attribute("Id"));
            name = (string)root.Attribute("Name");
            description = (string)root.Attribute("Description");
            version = (string)root.Attribute("Version");
        }

        public static DeviceConfiguration ReadConfiguration(string path)
        {
            ReadMetaData(path, out _, out var name, out var description, out var version);
            return new DeviceConfiguration
            {
                Name = name,
                Description = description,
                Version = version,
                Parameters = XElement.Load(path).Elements("Parameter").Select(parameter => new Parameter
                {
                    Name = (string)parameter.Attribute("Name"),
                    AccessRights = ReadAccessRights(parameter),
                    CommunicationParameters = ReadCommunicationParameters(parameter),
                    Attributes = parameter.Elements("Attribute").Select(attribute => new Attribute
                    {
                        Name = (string)attribute.Attribute("Name"),
                        AccessRights = ReadAccessRights(attribute),
                        CommunicationParameters = ReadCommunicationParameters(attribute)
                    }).ToList()
                }).ToList()
            };
        }

        private static AccessRights ReadAccessRights(XElement element)
        {
            return (AccessRights)Enum.Parse(typeof(AccessRights), (string)element.Attribute("AccessRights"));
        }

        private static CommunicationParameters ReadCommunicationParameters(XElement element)
        {
            var command = (int?)element.Attribute("Command");
            return command == null ? null : new CommunicationParameters { Command = command.Value };
        }
    }
}

namespace Jalmenex.Common.Tools.Logging
{
    /// <summary>
    /// The host's log, written through System.Diagnostics.Trace.
    /// </summary>
    public static class JalmenexLogging
    {
        public static void LogErrorException(Type source, string method, string context, Exception exception)
        {
            Trace.TraceError($"{source.Name}.{method} [{context}]: {exception}");
        }

        public static void LogErrorException(Type source, string method, string context, string message, Exception exception)
        {
            Trace.TraceError($"{source.Name}.{method} [{context}]: {message}: {exception}");
        }

        public static void LogDebugMessage(Type source, string method, string context, string message)
        {
            Trace.WriteLine($"{source.Name}.{method} [{context}]: {message}");
        }
    }
}

namespace Jalmenex.UI.Framework.ViewModels
{
    /// <summary>
    /// A view model that tells bindings of its changes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }
}
