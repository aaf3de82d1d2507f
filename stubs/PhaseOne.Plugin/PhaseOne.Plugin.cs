// Stand-in for the host program's plug-in SDK (namespace PhaseOne.Plugin), which no registry
// serves. It holds only what the plug-in uses, shaped by its calls, so that the plug-in builds and
// a host (the example, the tests) can call it and read back what it is given.
using System;
using System.Collections.Generic;

namespace PhaseOne.Plugin
{
    public interface IFileHandlingPlugin
    {
        IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles);
    }

    public interface IEditingPlugin
    {
        IEnumerable<PluginAction> GetEditingActions(IDictionary<string, int> argInfo);
        PluginActionImageResult StartEditingTask(FileHandlingPluginTask argPluginTask, ReportProgress argProgress);
    }

    public interface IOpenWithPlugin
    {
        IEnumerable<PluginAction> GetOpenWithActions(IDictionary<string, int> argInfo, OpenWithPluginRole argRole);
        PluginActionOpenWithResult StartOpenWithTask(FileHandlingPluginTask argTask, ReportProgress argProgress);
    }

    public interface IActionSettings
    {
        IEnumerable<ElementsGroup> GetSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues);
        bool UpdateSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues, string argUpdatedKey, object argUpdatedValue);
        ValidationResult ValidateSettings(PluginAction argAction, IDictionary<string, object> argSettings);
    }

    public interface ISettingsPlugin
    {
        IEnumerable<ElementsGroup> GetSettings();
        bool UpdateSettings(string argKey, object argValue);
        bool HandleEvent(SettingsEvent argSettingsEvent, Item argItem);
    }

    public delegate void ReportProgress(double argProgress);

    public enum OpenWithPluginRole
    {
    }

    public enum PluginTaskEnvironmentKey
    {
        SessionDirectory,
        DocumentType,
    }

    public class PluginAction
    {
        public PluginAction(string argTitle, string argIdentifier)
        {
            Title = argTitle;
            Identifier = argIdentifier;
        }

        public string Title { get; }
        public string Identifier { get; }
        /// <summary>
        /// The host's SDK types this as a WPF image; PresentationCore does not load under Mono.
        /// </summary>
        public object Image { get; set; }
    }

    /// <summary>
    /// The host fills Environment and Settings before it starts the task.
    /// </summary>
    public class FileHandlingPluginTask
    {
        public FileHandlingPluginTask(Guid argIdentifier, PluginAction argAction, IEnumerable<string> argFiles)
        {
            Files = argFiles;
        }

        public IEnumerable<string> Files { get; }
        public IDictionary<PluginTaskEnvironmentKey, string> Environment { get; } = new Dictionary<PluginTaskEnvironmentKey, string>();
        public IDictionary<string, object> Settings { get; } = new Dictionary<string, object>();
    }

    public class PluginActionImageResult
    {
        public PluginActionImageResult(string[] argFiles)
        {
            Files = argFiles;
        }

        public string[] Files { get; }
    }

    public class PluginActionOpenWithResult
    {
        public PluginActionOpenWithResult(bool argSuccess)
        {
            Success = argSuccess;
        }

        public bool Success { get; }
    }

    public class ElementsGroup
    {
        public ElementsGroup(string argIdentifier, string argTitle, Element[] argElements)
        {
            Identifier = argIdentifier;
            Title = argTitle;
            Elements = argElements;
        }

        public string Identifier { get; }
        public string Title { get; }
        public Element[] Elements { get; }
    }

    public abstract class Element
    {
    }

    public abstract class Item : Element
    {
        protected Item(string argIdentifier, string argLabel)
        {
            Identifier = argIdentifier;
            Label = argLabel;
        }

        public string Identifier { get; }
        public string Label { get; }
        public object Value { get; set; }
    }

    public class BoolItem : Item
    {
        public BoolItem(string argIdentifier, string argLabel, bool argValue) : base(argIdentifier, argLabel)
        {
            Value = argValue;
        }
    }

    public class LabelItem : Item
    {
        public LabelItem(string argIdentifier, string argLabel) : base(argIdentifier, argLabel)
        {
        }
    }

    public class ValidationResult
    {
    }

    public class SettingsEvent
    {
    }

    public class PluginException : Exception
    {
        public PluginException(string argMessage) : base(argMessage)
        {
        }
    }
}
