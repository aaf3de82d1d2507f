/*
 * Implements the edit-with action. It offers one action when the external focus-stacking program
 * is found, wraps the chosen files in a single task, runs the program on them and returns the
 * resulting image paths. The store-processed-files flag is read through the
 * ActionSettingsComponent shared with the plugin class. When that flag is set, the input files are
 * appended to the result after the processed ones.
 */
using PhaseOne.Plugin;
using System.Collections.Generic;
using System.Linq;
using System;

namespace HeliconFocusPlugin
{
    internal class EditingPluginComponent : IEditingPlugin, IFileHandlingPlugin
    {
        public string ActionID => "EditingActionId";
        private readonly ActionSettingsComponent m_actionSettings;
        /// <summary>
        /// One identifier is generated per component instance and reused for every task it creates.
        /// </summary>
        private readonly Guid m_taskIdentifier = Guid.NewGuid();
        private readonly HeliconFocusProcessing m_helicon = new HeliconFocusProcessing();

        public EditingPluginComponent(ActionSettingsComponent argActionSettings)
        {
            m_actionSettings = argActionSettings;
        }

        public IEnumerable<PluginAction> GetEditingActions(IDictionary<string, int> argInfo)
        {
            return m_helicon.GetAction(Resource.EDIT_WITH_LABEL, ActionID);
        }

        public IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles)
        {
            return new[] { new FileHandlingPluginTask(m_taskIdentifier, argPluginAction, argFiles) };
        }

        public PluginActionImageResult StartEditingTask(FileHandlingPluginTask argPluginTask, ReportProgress argProgress)
        {

            // An empty file list is rejected here as well, and it is reported as an
            // ArgumentNullException on the task.
            if (argPluginTask is null || argPluginTask.Files is null || !argPluginTask.Files.Any())
            {
                throw new ArgumentNullException(nameof(argPluginTask));
            }

            // A null path, meaning the environment has no session directory, makes Process fall
            // back to a folder beside the first input file.
            var outputPath = GetOutputPath(argPluginTask.Environment);
            var resultFiles = m_helicon.Process(argPluginTask.Files, outputPath);

            var storeProcessedFiles = m_actionSettings.GetSettingValue(argPluginTask.Settings);
            if (storeProcessedFiles)
            {
                resultFiles = resultFiles.Concat(argPluginTask.Files);
            }

            return new PluginActionImageResult(resultFiles.ToArray());
        }

        private string GetOutputPath(IDictionary<PluginTaskEnvironmentKey, string> argEnvironment)
        {
            if (argEnvironment.ContainsKey(PluginTaskEnvironmentKey.SessionDirectory))
            {
                return argEnvironment[PluginTaskEnvironmentKey.SessionDirectory];
            }
            else
            {
                return null;
            }
        }
    }
}
