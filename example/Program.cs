// Example host: does the host program's part, and no more, from the command line. It creates the
// plug-in and calls it through the SDK interfaces as the host does.
using System;
using System.Collections.Generic;
using System.Linq;
using PhaseOne.Plugin;

namespace HeliconFocusPlugin.Example
{
    internal static class Program
    {
        private const string c_usage = "usage: settings | actions EXT... | edit [--store] [--session DIR] FILE... | open [--session DIR] FILE...";

        private static int Main(string[] args)
        {
            try
            {
                // With no arguments the command is null and falls to the usage message. The rest
                // is a List so that RunTask can take its flags out before passing the file names
                // on.
                return Run(args.FirstOrDefault(), args.Skip(1).ToList());
            }
            catch (Exception e)
            {
                // Any failure, including one thrown by the plug-in, ends with its message and exit
                // code 1; a wrong command gives 2.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static int Run(string argCommand, List<string> argRest)
        {
            var plugin = new HeliconFocusPlugin();
            switch (argCommand)
            {
                case "settings":
                    Print(((ISettingsPlugin)plugin).GetSettings());
                    Print(((IActionSettings)plugin).GetSettings(new PluginAction("", ""), new Dictionary<string, object>()));
                    return 0;
                case "actions":
                    // The host passes each format with its number of files.
                    var info = argRest.GroupBy(f => f).ToDictionary(g => g.Key, g => g.Count());
                    Print("edit", plugin.GetEditingActions(info));
                    // The role is the enum's zero value.
                    Print("open", ((IOpenWithPlugin)plugin).GetOpenWithActions(info, default(OpenWithPluginRole)));
                    return 0;
                case "edit":
                case "open":
                    return RunTask(plugin, argCommand == "edit", argRest);
                default:
                    Console.Error.WriteLine(c_usage);
                    return 2;
            }
        }

        /// <summary>
        /// The host hands back the action it was offered, known by its identifier.
        /// </summary>
        private static int RunTask(HeliconFocusPlugin argPlugin, bool argEdit, List<string> argRest)
        {
            // Remove reports whether the flag was there and takes out only its first occurrence.
            var store = argRest.Remove("--store");
            var sessionIndex = argRest.IndexOf("--session");
            string session = null;
            if (sessionIndex >= 0)
            {
                // "--session" given last has no directory after it and throws, which Main reports
                // with exit code 1.
                session = argRest[sessionIndex + 1];
                // The flag and its directory both go, so neither reaches GetTasks as a file.
                argRest.RemoveRange(sessionIndex, 2);
            }

            var action = new PluginAction("", argEdit ? "EditingActionId" : "OpeningActionId");
            var settings = new Dictionary<string, object>();
            if (store)
            {
                // As the user ticks the option in the action's settings dialog.
                IActionSettings actionSettings = argPlugin;
                // The first bool option across all groups is taken; First throws if the plug-in
                // offers none.
                var option = actionSettings.GetSettings(action, settings).SelectMany(g => g.Elements).OfType<BoolItem>().First();
                settings[option.Identifier] = true;
                actionSettings.UpdateSettings(action, settings, option.Identifier, true);
                actionSettings.ValidateSettings(action, settings);
            }

            foreach (var task in argPlugin.GetTasks(action, argRest))
            {
                // Every task gets the same chosen values, as the host fills Settings before
                // starting it.
                foreach (var setting in settings)
                {
                    task.Settings[setting.Key] = setting.Value;
                }
                if (session != null)
                {
                    task.Environment[PluginTaskEnvironmentKey.SessionDirectory] = session;
                    // The session document type is set only together with a session directory.
                    task.Environment[PluginTaskEnvironmentKey.DocumentType] = "PluginTaskDocumentTypeSession";
                }

                if (!argEdit)
                {
                    Console.WriteLine(((IOpenWithPlugin)argPlugin).StartOpenWithTask(task, p => { }).Success);
                    continue;
                }
                var files = argPlugin.StartEditingTask(task, p => { }).Files;
                // An empty result stops the run at once; tasks after it are not started.
                if (files.Length == 0)
                {
                    Console.Error.WriteLine("No result came back");
                    return 1;
                }
                Console.WriteLine(string.Join(Environment.NewLine, files));
            }
            return 0;
        }

        private static void Print(IEnumerable<ElementsGroup> argGroups)
        {
            foreach (var group in argGroups)
            {
                Console.WriteLine("[{0}] {1}", group.Identifier, group.Title);
                foreach (var item in group.Elements.OfType<Item>())
                {
                    Console.WriteLine("  {0}: {1} = {2}", item.Identifier, item.Label, item.Value);
                }
            }
        }

        private static void Print(string argKind, IEnumerable<PluginAction> argActions)
        {
            foreach (var action in argActions)
            {
                Console.WriteLine("{0}: {1} ({2})", argKind, action.Title, action.Identifier);
            }
        }
    }
}
