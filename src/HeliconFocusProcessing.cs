/*
 * Runs the external focus-stacking program on a list of image files and collects the paths it
 * reports back. Paths travel through temporary files. The inputs are written one per line to a
 * temp file, and an empty temp file is created for the program to fill. Both paths and an output
 * folder go on the command line, and after the process exits each line of the output file is
 * returned as a result path. GetAction builds the host action with the program's icon, or returns
 * none when the program is not found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using PhaseOne.Plugin;

namespace HeliconFocusPlugin
{
    internal class HeliconFocusProcessing
    {
        private readonly HeliconInstallInfo m_helicon = new HeliconInstallInfo();
        /// <summary>
        /// The placeholders, in order, are the input list file, the output list file and the folder
        /// where results should be written.
        /// </summary>
        private readonly string m_commandTemplate = "-i \"{0}\" -o \"{1}\" --preferred-output-path \"{2}\"";
        internal bool IsInstalled => m_helicon.IsInstalled;

        internal IEnumerable<PluginAction> GetAction(string argTitle, string argId) 
        {
            if (!m_helicon.IsInstalled)
            {
                return Enumerable.Empty<PluginAction>();
            }

            return new[]
            { new PluginAction(argTitle, argId){ Image = this.GetIcon() } };
        }

        private BitmapSource GetIcon()
        {
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(m_helicon.ApplicationPath);
            var iconSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the bitmap immutable and usable from other threads. After that the
            // native icon can be disposed.
            iconSource.Freeze();
            icon.Dispose();
            return iconSource;
        }

        internal IEnumerable<string> Process(IEnumerable<string> argFiles, string argPreferredOutputPath)
        {
            // The version check runs before the empty-input shortcut, so a missing or unsupported
            // program throws even when the list is empty.
            if (!m_helicon.IsVersionOk)
            {
                throw new PluginException("Helicon focus version not supported");
            }

            if (!argFiles.Any())
            { 
                return Enumerable.Empty<string>();
            }

            var inputFilePath = PrepareInputFile(argFiles);
            var outputFilePath = CreateOutputFile();
            var preferredOutputPath = argPreferredOutputPath;
            if (string.IsNullOrEmpty(preferredOutputPath))
            {
                // Only the first file's folder is used. A subfolder named by the
                // PREFERRED_OUTPUT_FOLDER resource is created there when needed.
                preferredOutputPath = GetPreferredOutputPath(argFiles.First());
            }
             var command = string.Format(m_commandTemplate, inputFilePath, outputFilePath, preferredOutputPath);
            IEnumerable<string> processedFilesPaths;
            using (var process = System.Diagnostics.Process.Start(m_helicon.ApplicationPath, command))
            {
                if (process == null)
                {
                    throw new Exception("Process couldn't be started");
                }
               
                // Blocks the calling thread until the program closes, so the output file is read
                // only after the program has finished writing it.
                process.WaitForExit();
            }
            // Each line is taken as one result path, so an empty output file yields an empty list.
            processedFilesPaths = ParseOutput(outputFilePath);
            File.Delete(inputFilePath);
            File.Delete(outputFilePath);
            return processedFilesPaths;

        }

        private string PrepareInputFile(IEnumerable<string> argFiles)
        {
            String path = Path.GetTempFileName();
            File.WriteAllLines(path, argFiles);
            return path;
        }

        private string CreateOutputFile()
        {
            String path = Path.GetTempFileName();
            using (FileStream fs = File.Create(path))
            {
                //Just create a file to save its path for Helicon Focus
            }
            return path;
        }

        private string GetPreferredOutputPath(string argInputFile)
        {
            var inputFileDirectory = Path.GetDirectoryName(argInputFile);
            var preferredOutputPath = Path.Combine(inputFileDirectory, Resource.PREFERRED_OUTPUT_FOLDER);
            if (!Directory.Exists(preferredOutputPath))
            {
                Directory.CreateDirectory(preferredOutputPath);
            }
            return preferredOutputPath;
        }

        private IEnumerable<string> ParseOutput(string argOutputFilePath)
        {
            if (!File.Exists(argOutputFilePath))
            {
                throw new Exception("Helicon Focus output file doesn't exist");
            }

            return File.ReadAllLines(argOutputFilePath);

        }
       
    }
}
