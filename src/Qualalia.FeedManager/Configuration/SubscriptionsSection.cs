/*
 * Defines a configuration section whose child elements are read straight into one
 * SubscriptionSettingsCollection. A static constructor creates the single unnamed
 * default-collection property and registers it in a shared collection. The Properties override
 * returns that collection, and the Subscriptions getter looks up its value with the same property
 * object.
 */
using System;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Contains a collection of <see cref="SubscriptionSettings"/> objects.
    /// </summary>
    [System.SerializableAttribute()]
    public sealed class SubscriptionsSection : ConfigurationSection
    {
        private static readonly ConfigurationProperty _propSubscriptions;
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSection"/> class.
        /// </summary>
        public SubscriptionsSection()
        {
        }

        /// <summary>
        /// Executes once per type, so the definition and collection are shared by all instances.
        /// </summary>
        static SubscriptionsSection()
        {
            // As the default collection, subscription elements appear directly inside the section
            // element without a named wrapper.
            _propSubscriptions =
                new ConfigurationProperty(
                    null,
                    typeof(SubscriptionSettingsCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_propSubscriptions);
        }

        /// <summary>
        /// Returns <see cref="SubscriptionSettings"/> contained as part of this section.
        /// </summary>
        [ConfigurationProperty("",
         Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public SubscriptionSettingsCollection Subscriptions
        {
            get
            {
                // The cast assumes the configuration system built the
                // SubscriptionSettingsCollection type declared for this property.
                return (SubscriptionSettingsCollection)base[_propSubscriptions];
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
            // Supplies the static list instead of one built per instance.
            get { return _properties; }
        }
    }
}
