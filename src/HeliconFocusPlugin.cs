/*
 * Entry-point class that implements every plugin interface itself and forwards each call to one of
 * four component objects. The constructor hands the action-settings component to the editing
 * component, so the settings UI and the flag read during editing use the same instance. GetTasks
 * is the only entry shared by two components: both implement IFileHandlingPlugin, so it routes by
 * the action's Identifier. The settings members are implemented explicitly, so they are reachable
 * only through their interface types.
 */
using HeliconFocusPlugin;
using PhaseOne.Plugin;
using System;
using System.Collections.Generic;

namespace HeliconFocusPlugin
{
    public class HeliconFocusPlugin : IEditingPlugin, IFileHandlingPlugin, IActionSettings, ISettingsPlugin, IOpenWithPlugin
    {
        private readonly EditingPluginComponent m_editingPlugin;
        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// the constructor passes it on.
        /// </summary>
        private readonly ActionSettingsComponent m_actionSettings = new ActionSettingsComponent();
        private readonly SettingsPluginComponent m_settingsPlugin = new SettingsPluginComponent();
        private readonly OpenWithPluginComponent m_openWithPlugin = new OpenWithPluginComponent();

        public HeliconFocusPlugin()
        {
            this.m_editingPlugin = new EditingPluginComponent(this.m_actionSettings);
        }

        public IEnumerable<PluginAction> GetEditingActions(IDictionary<string, int> argInfo)
        {
            return m_editingPlugin.GetEditingActions(argInfo);
        }

        public IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles)
        {
            // Each component exposes a fixed identifier string, so an action's Identifier tells
            // which component produced it. Any other identifier throws.
            if (argPluginAction.Identifier == m_editingPlugin.ActionID)
            {
                return m_editingPlugin.GetTasks(argPluginAction, argFiles);
            }
            else if (argPluginAction.Identifier == m_openWithPlugin.ActionID)
            {
                return m_openWithPlugin.GetTasks(argPluginAction, argFiles);
            }
            else
                throw new Exception("Invalid action id: " + argPluginAction.Identifier);
        }

        /// <summary>
        /// Only the editing component runs edit tasks. Open-with tasks arrive through
        /// StartOpenWithTask instead.
        /// </summary>
        public PluginActionImageResult StartEditingTask(FileHandlingPluginTask argPluginTask, ReportProgress argProgress)
        {
            return m_editingPlugin.StartEditingTask(argPluginTask, argProgress);
        }

        IEnumerable<ElementsGroup> IActionSettings.GetSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues)
        {
            return this.m_actionSettings.GetSettings(argAction, argCurrentValues);
        }

        bool IActionSettings.UpdateSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues, string argUpdatedKey, object argUpdatedValue)
        {
            return this.m_actionSettings.UpdateSettings(argAction, argCurrentValues, argUpdatedKey, argUpdatedValue);
        }

        ValidationResult IActionSettings.ValidateSettings(PluginAction argAction, IDictionary<string, object> argSettings)
        {
            return this.m_actionSettings.ValidateSettings(argAction, argSettings);
        }

        IEnumerable<ElementsGroup> ISettingsPlugin.GetSettings()
        {
            return m_settingsPlugin.GetSettings();
        }

        bool ISettingsPlugin.UpdateSettings(string argKey, object argValue)
        {
            return m_settingsPlugin.UpdateSettings(argKey,argValue);
        }

        bool ISettingsPlugin.HandleEvent(SettingsEvent argSettingsEvent, Item argItem)
        {
            return m_settingsPlugin.HandleEvent(argSettingsEvent, argItem);
        }

        IEnumerable<PluginAction> IOpenWithPlugin.GetOpenWithActions(IDictionary<string, int> argInfo, OpenWithPluginRole argRole)
        {
            return m_openWithPlugin.GetOpenWithActions(argInfo, argRole);
        }

        PluginActionOpenWithResult IOpenWithPlugin.StartOpenWithTask(FileHandlingPluginTask argTask, ReportProgress argProgress)
        {
            return m_openWithPlugin.StartOpenWithTask(argTask, argProgress);
        }
    }
}
