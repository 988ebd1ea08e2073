/*
 * Defines a configuration section whose child elements are read straight into one
 * FeedSettingsCollection. The static constructor builds a single unnamed default-collection
 * property and places it in a shared property collection. The Properties override hands that
 * collection to the configuration system, and Feeds reads the value through the same property
 * object, so the two must stay in step.
 */
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Stores a collection of <see cref="FeedSettings"/> objects.
    /// </summary>
    public class FeedsSection : ConfigurationSection
    {
        private static readonly ConfigurationProperty _propFeeds;
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedsSection"/> class.
        /// </summary>
        public FeedsSection()
        {
        }

        /// <summary>
        /// Runs once before the type is first used, so every FeedsSection instance shares one
        /// property definition.
        /// </summary>
        static FeedsSection()
        {
            // Marking the property as the default collection lets feed elements sit directly
            // inside the section element, with no wrapper element.
            _propFeeds =
                new ConfigurationProperty(
                    null,
                    typeof(FeedSettingsCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_propFeeds);
        }

        /// <summary>
        /// Returns <see cref="FeedSettings"/> contained as part of this section.
        /// </summary>
        [ConfigurationProperty("",
         Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public FeedSettingsCollection Feeds
        {
            get
            {
                // The cast relies on the configuration system having created the declared
                // FeedSettingsCollection type for this property.
                return (FeedSettingsCollection)base[_propFeeds];
            }
        }

        /// <summary>
        /// Gets the <see cref="T:System.Configuration.ConfigurationPropertyCollection"></see> of this <see cref="T:System.Configuration.ConfigurationSection"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Configuration.ConfigurationPropertyCollection"></see>.
        /// </returns>
        protected override ConfigurationPropertyCollection Properties
        {
            // Returning the prebuilt static collection makes it the property list the
            // configuration system uses for this section.
            get { return _properties; }
        }
    }
}
