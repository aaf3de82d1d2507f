/*
 * Implements the open-with action. It is offered only when the program is installed and every file
 * format the host reports is a TIFF or JPEG extension. Running the action sends the files to the
 * program and adds nothing back to the host. The output folder is the first file's folder for
 * session documents and the user's desktop otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhaseOne.Plugin;
using System.IO;

namespace HeliconFocusPlugin
{
    internal  class OpenWithPluginComponent : IOpenWithPlugin, IFileHandlingPlugin
    {
        public string ActionID => "OpeningActionId";
        private readonly string[] m_supportedFormats = new[]{ ".tif", ".tiff", ".jpg", ".jpeg" };
        private readonly Guid m_taskIdentifier = Guid.NewGuid();
        private readonly HeliconFocusProcessing m_helicon = new HeliconFocusProcessing();

        public IEnumerable<PluginAction> GetOpenWithActions(IDictionary<string, int> argInfo, OpenWithPluginRole argRole)
        {
            // Keys are compared as lowercase extensions with a leading dot, so ".TIF" becomes
            // ".tif" and is accepted. An empty dictionary passes, because Any finds nothing to
            // reject.
            var fileFormats = argInfo.Keys.Select(k => k.ToLower());
            if(fileFormats.Any(f => !m_supportedFormats.Contains(f)))
            {
                return Enumerable.Empty<PluginAction>();
            }
            return m_helicon.GetAction("Helicon Focus", ActionID);
        }

        public IEnumerable<FileHandlingPluginTask> GetTasks(PluginAction argPluginAction, IEnumerable<string> argFiles)
        {
            return new[] { new FileHandlingPluginTask(m_taskIdentifier, argPluginAction, argFiles) };
        }

        public PluginActionOpenWithResult StartOpenWithTask(FileHandlingPluginTask argTask, ReportProgress argProgress)
        {
            if (argTask is null || argTask.Files is null || !argTask.Files.Any())
            {
                throw new ArgumentNullException(nameof(argTask));
            }

            var outputPath = GetOutputPath(argTask.Environment, argTask.Files.First());
            // The returned result paths are discarded, and the result reports only success.
            m_helicon.Process(argTask.Files, outputPath);
            return new PluginActionOpenWithResult(true);
        }

        private string GetOutputPath(IDictionary<PluginTaskEnvironmentKey, string> argEnvironment, string argFirstFilePath)
        {
            var isSession = argEnvironment.ContainsKey(PluginTaskEnvironmentKey.DocumentType) &&
                            argEnvironment[PluginTaskEnvironmentKey.DocumentType] == "PluginTaskDocumentTypeSession";
            if (isSession)
            {
                return Path.GetDirectoryName(argFirstFilePath);
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }
    }



}
