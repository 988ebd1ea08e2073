/*
 * Adjusts the settings class when it is created: values written in the program's configuration
 * become the properties' defaults, and before every save each value is written back to itself.
 */
using System.Configuration;

namespace DeliciousAPI.Properties {
    internal sealed partial class Settings {
        
        public Settings() {
            // Mono resets the user-scoped values of the program's config to their defaults when it
            // reads the user's own level (user.config), so the config's values are made the defaults.
            ClientSettingsSection section = ConfigurationManager.GetSection("userSettings/" + typeof(Settings).FullName) as ClientSettingsSection;
            if (section != null) {
                foreach (SettingElement element in section.Settings) {
                    if (this.Properties[element.Name] != null && element.Value.ValueXml != null) {
                        this.Properties[element.Name].DefaultValue = element.Value.ValueXml.InnerText;
                    }
                }
            }
            // Mono saves a value still at its default as an empty string: each is given its value first.
            this.SettingsSaving += delegate {
                foreach (SettingsPropertyValue value in this.PropertyValues) {
                    // Assigning back the value just read, which is the default when untouched,
                    // marks it as no longer using its default.
                    value.PropertyValue = value.PropertyValue;
                }
            };
        }
    }
}
