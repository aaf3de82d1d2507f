/*
 * Exposes one per-action boolean setting, kept under StoreProcessedFilesSettingsID, to the host's
 * action-settings UI and reads it back from the values dictionary the host passes in. GetSettings
 * builds a single group holding one checkbox seeded from the current value. UpdateSettings and
 * ValidateSettings do no work.
 */
using System.Collections.Generic;
using PhaseOne.Plugin;

namespace HeliconFocusPlugin
{
    internal class ActionSettingsComponent : IActionSettings
    {
        public string StoreProcessedFilesSettingsID = "SettingId";
        private const string c_elementsGroupIdentifier = "ElementGroupId";

        public IEnumerable<ElementsGroup> GetSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues)
        {
            var storeProcessedFiles = GetSettingValue(argCurrentValues);
            return new[]
            {
            new ElementsGroup(c_elementsGroupIdentifier, Resource.TAB_TITLE, new Element[] {
                new BoolItem(StoreProcessedFilesSettingsID, Resource.STORE_PROCCESSED_FILES, storeProcessedFiles),
            })
        };
        }

        public bool UpdateSettings(PluginAction argAction, IDictionary<string, object> argCurrentValues, string argUpdatedKey, object argUpdatedValue)
        {
            return false;
        }

        public ValidationResult ValidateSettings(PluginAction argAction, IDictionary<string, object> argSettings)
        {
            return new ValidationResult();
        }

        /// <summary>
        /// Returns false when the key is absent or holds a non-bool value, so callers get false as
        /// the default instead of an exception.
        /// </summary>
        public bool GetSettingValue(IDictionary<string, object> argSettings)
        {
            if (!argSettings.ContainsKey(StoreProcessedFilesSettingsID))
            {
                return false;
            }
            var value = argSettings[StoreProcessedFilesSettingsID];
            if (!(value is bool))
            {
                return false;
            }
            return (bool)value;
        }
    }
}
