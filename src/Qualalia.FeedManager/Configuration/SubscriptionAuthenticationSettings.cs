/*
 * Holds a user name and password as attributes of a configuration element. The password is kept
 * encrypted: its setter runs the plain text through StringCrypto.EncryptString before storing it,
 * and its getter decrypts the stored text on every read. As a result, callers see plain text while
 * the configuration file holds the encrypted form. Both attributes are optional and default to an
 * empty string.
 */
using System;
using System.Configuration;
using Utilities;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Holds authentication information for a <see cref="SubscriptionSettings"/>.
    /// </summary>
    public class SubscriptionAuthenticationSettings : ConfigurationElement
    {
        private static readonly ConfigurationProperty _userName;
        private static readonly ConfigurationProperty _password;
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Builds the two attribute definitions once; the Properties collection lists them for
        /// every instance.
        /// </summary>
        static SubscriptionAuthenticationSettings()
        {
            _userName = new ConfigurationProperty(
                "userName",
                typeof(System.String),
                "");

            _password = new ConfigurationProperty(
                "password",
                typeof(System.String),
                "");

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_userName);
            _properties.Add(_password);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionAuthenticationSettings"/> class.
        /// </summary>
        public SubscriptionAuthenticationSettings()
        {
        }

        /// <summary>
        /// Gets and sets the user name.
        /// </summary>
        [ConfigurationProperty("userName",
            Options = ConfigurationPropertyOptions.None,
            DefaultValue = "")]
        public string UserName
        {
            get
            {
                return (string)base[_userName];
            }
            set
            {
                base[_userName] = value;
            }
        }

        /// <summary>
        /// Gets and sets the password.
        /// </summary>
        [ConfigurationProperty("password",
            Options = ConfigurationPropertyOptions.None,
            DefaultValue = "")]
        public string Password
        {
            get
            {
                // Every stored value passes through DecryptString, including a default or one
                // typed into the file by hand.
                return StringCrypto.DecryptString((string)base[_password]);
            }
            set
            {
                // Assigning the value just read from Password stores the result of encrypting that
                // plain text again, rather than copying the raw attribute.
                base[_password] = StringCrypto.EncryptString(value);
            }
        }

    }
}
