/*
 * Supplies the global settings page. The page holds a single warning label when the external
 * program is not installed and no groups at all when it is. Updates and events are not handled.
 */
using PhaseOne.Plugin;
using System.Collections.Generic;

namespace HeliconFocusPlugin
{
    internal class SettingsPluginComponent : ISettingsPlugin
    {
        private readonly HeliconFocusProcessing m_helicon = new HeliconFocusProcessing();

        public IEnumerable<ElementsGroup> GetSettings()
        {

            // IsInstalled checks for the executable again on each call. The registry lookup behind
            // it ran only once, when this component was created.
            var groups = new[]
            {
            new ElementsGroup(
                "Warning group", "",
                new Element[]
                {
                    new LabelItem("Warning", string.Empty)
                    {
                        Value = Resource.HELICON_NOT_INSTALLED_WARNING_LINE,
                    },
                }),
        };
            if (!m_helicon.IsInstalled)
            {
                return groups;
            }

            return new ElementsGroup[0];
        }

        public bool HandleEvent(SettingsEvent argSettingsEvent, Item argItem)
        {
            return false;
        }

        public bool UpdateSettings(string argKey, object argValue)
        {
            return false;
        }
    }
}
