using Microsoft.Win32;
using PhaseOne.Plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The tests share one registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeliconFocusPlugin.Tests
{
    /// <summary>
    /// Does the host's part: writes the uninstall entry as an installer would, in a registry of the
    /// test run's own, creates the plug-in and gets its tasks.
    /// </summary>
    internal static class Host
    {
        internal const string EditingActionId = "EditingActionId";
        internal const string OpeningActionId = "OpeningActionId";
        private static readonly string s_folder = AppDomain.CurrentDomain.BaseDirectory;

        static Host()
        {
            // Under Mono the Registry class is kept in files under this path. Setting it in the
            // static constructor, before Host touches the registry, keeps every entry in the test
            // output folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(s_folder, "registry"));
        }

        internal static HeliconFocusPlugin Plugin(string argKeyName = null, string argDisplayName = null)
        {
            using (var uninstall = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                // Every existing entry is removed, so a test sees only the entry it asks for. This
                // is why the tests must not run in parallel.
                foreach (var name in uninstall.GetSubKeyNames())
                {
                    uninstall.DeleteSubKeyTree(name);
                }
                if (argKeyName != null)
                {
                    using (var entry = uninstall.CreateSubKey(argKeyName))
                    {
                        entry.SetValue("InstallLocation", s_folder);
                        if (argDisplayName != null)
                        {
                            entry.SetValue("DisplayName", argDisplayName);
                        }
                    }
                }
            }
            // The entries are written before the plug-in is created, so anything the plug-in reads
            // from the registry sees them.
            return new HeliconFocusPlugin();
        }

        internal static HeliconFocusPlugin Installed() => Plugin("HeliconFocus");

        internal static FileHandlingPluginTask Task(HeliconFocusPlugin argPlugin, string argActionId, IEnumerable<string> argFiles) =>
            argPlugin.GetTasks(new PluginAction("", argActionId), argFiles).Single();

        /// <summary>
        /// Two small images in a new folder of their own.
        /// </summary>
        internal static string[] Images()
        {
            // A new folder per call keeps the later file and folder counts to this test's own
            // files.
            var folder = Path.Combine(s_folder, "images", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var images = new[] { Path.Combine(folder, "a.jpg"), Path.Combine(folder, "b.jpg") };
            foreach (var image in images)
            {
                // Each file holds its own path as text, so the two files differ.
                File.WriteAllText(image, image);
            }
            return images;
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void ActionOptionIsOneBoolUnderTheTabTitleTrueOnlyForABoolTrue()
        {
            IActionSettings settings = Host.Plugin();
            var action = new PluginAction("", Host.EditingActionId);
            // The action has one settings group, titled with the program's name.
            var group = Assert.Single(settings.GetSettings(action, new Dictionary<string, object>()));
            Assert.Equal("Helicon Focus", group.Title);
            var option = Assert.IsType<BoolItem>(Assert.Single(group.Elements));
            Assert.Equal(false, option.Value);

            object ValueShownFor(object argStored) => ((Item)settings.GetSettings(action,
                new Dictionary<string, object> { [option.Identifier] = argStored }).Single().Elements.Single()).Value;
            Assert.Equal(true, ValueShownFor(true));
            // Only a stored bool true shows as ticked; the string "true" shows as unticked.
            Assert.Equal(false, ValueShownFor("true"));
        }

        [Fact]
        public void SettingsPageWarnsOnlyWhileTheProgramIsMissing()
        {
            var warning = Assert.Single(((ISettingsPlugin)Host.Plugin()).GetSettings());
            // Called with no key name, the uninstall key is left empty, so the program counts as
            // missing.
            Assert.Contains("not installed", (string)((LabelItem)warning.Elements.Single()).Value);
            Assert.Empty(((ISettingsPlugin)Host.Installed()).GetSettings());
        }

        [Theory]
        [InlineData("HeliconFocus", null, true)]
        [InlineData("{0B8E9E52}", "HELICON Focus 8", true)]
        [InlineData("Helicon Remote", "Helicon Remote", false)]
        public void ProgramIsFoundByKeyNameOrDisplayName(string argKeyName, string argDisplayName, bool argInstalled)
        {
            ISettingsPlugin settings = Host.Plugin(argKeyName, argDisplayName);
            // The settings page is empty exactly when the program is found.
            Assert.Equal(argInstalled, !settings.GetSettings().Any());
        }

        [Fact]
        public void AMissingDisplayNameMatchesNothing()
        {
            // A null display name gives false rather than throwing.
            Assert.False(((string)null).ContainsAllSubStrings(new[] { "helicon", "focus" }));
        }
    }

    public class TaskTests
    {
        [Fact]
        public void GetTasksRoutesByActionIdentifierAndRejectsOthers()
        {
            var plugin = Host.Plugin();
            var files = new[] { "a.jpg" };
            // The task keeps the very array it was given, not a copy.
            Assert.Same(files, Host.Task(plugin, Host.EditingActionId, files).Files);
            Assert.Same(files, Host.Task(plugin, Host.OpeningActionId, files).Files);
            // Assert.Throws wants exactly Exception, not a subclass such as PluginException.
            var error = Assert.Throws<Exception>(() => Host.Task(plugin, "Other", files));
            Assert.Equal("Invalid action id: Other", error.Message);
        }

        [Fact]
        public void TasksRefuseAnEmptyFileList()
        {
            var plugin = Host.Installed();
            var none = new string[0];
            // An empty file list throws ArgumentNullException, not an ArgumentException. The
            // progress callback may be null.
            Assert.Throws<ArgumentNullException>(() => plugin.StartEditingTask(Host.Task(plugin, Host.EditingActionId, none), null));
            Assert.Throws<ArgumentNullException>(() => ((IOpenWithPlugin)plugin).StartOpenWithTask(Host.Task(plugin, Host.OpeningActionId, none), null));
        }

        [Fact]
        public void OpenWithIsHiddenWhenOneFormatIsNotSupported()
        {
            IOpenWithPlugin plugin = Host.Installed();
            var formats = new Dictionary<string, int> { [".JPG"] = 1, [".png"] = 1 };
            // One unsupported format among those selected hides the action for all of them.
            Assert.Empty(plugin.GetOpenWithActions(formats, default(OpenWithPluginRole)));
        }

        [Fact]
        public void EditPutsTheResultInAFolderBesideTheFirstInputThenTheKeptSources()
        {
            var plugin = Host.Installed();
            var images = Host.Images();
            var task = Host.Task(plugin, Host.EditingActionId, images);
            var action = new PluginAction("", Host.EditingActionId);
            var option = ((IActionSettings)plugin).GetSettings(action, task.Settings).Single().Elements.OfType<BoolItem>().Single();
            // Ticking the option keeps the sources in the result, after the output file.
            task.Settings[option.Identifier] = true;

            var files = plugin.StartEditingTask(task, null).Files;
            // The output goes into a "Helicon Focus" subfolder of the first input's folder.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(images[0]), "Helicon Focus"), Path.GetDirectoryName(files[0]));
            Assert.True(File.Exists(files[0]));
            Assert.Equal(images, files.Skip(1));
        }

        [Fact]
        public void EditInASessionPutsTheResultInTheSessionDirectory()
        {
            var plugin = Host.Installed();
            var images = Host.Images();
            var session = Path.Combine(Path.GetDirectoryName(images[0]), "session");
            var task = Host.Task(plugin, Host.EditingActionId, images);
            task.Environment[PluginTaskEnvironmentKey.SessionDirectory] = session;

            // Without the option the result holds only the output file, here placed in the session
            // directory.
            var result = Assert.Single(plugin.StartEditingTask(task, null).Files);
            Assert.Equal(session, Path.GetDirectoryName(result));
            Assert.True(File.Exists(result));
        }

        [Fact]
        public void OpenWithInASessionLeavesTheResultBesideTheFirstInput()
        {
            IOpenWithPlugin plugin = Host.Installed();
            var images = Host.Images();
            var task = Host.Task((HeliconFocusPlugin)plugin, Host.OpeningActionId, images);
            task.Environment[PluginTaskEnvironmentKey.DocumentType] = "PluginTaskDocumentTypeSession";

            Assert.True(plugin.StartOpenWithTask(task, null).Success);
            // Two inputs plus one result give 3. A session document type without a session
            // directory still leaves the result beside the inputs.
            Assert.Equal(3, Directory.GetFiles(Path.GetDirectoryName(images[0])).Length);
        }

        [Fact]
        public void WithoutTheProgramATaskFailsAndCreatesNoFolder()
        {
            var plugin = Host.Plugin();
            var images = Host.Images();
            var task = Host.Task(plugin, Host.EditingActionId, images);

            var error = Assert.Throws<PluginException>(() => plugin.StartEditingTask(task, null));
            Assert.Equal("Helicon focus version not supported", error.Message);
            // The failure happens before any output subfolder is created.
            Assert.Empty(Directory.GetDirectories(Path.GetDirectoryName(images[0])));
        }
    }
}
