/*
 * Keeps the client's per-user settings as typed properties over ApplicationSettingsBase. Each
 * getter and setter goes through the base indexer under the property's own name and casts the
 * stored object to the declared type. A property reads its DefaultSettingValueAttribute text,
 * converted to that type, until a user value exists. All callers share the one instance from
 * Default. A setter changes only that in-memory value, and nothing reaches the user's config file
 * until Save is called, as SettingsView and PlaylistView do after assigning.
 */
namespace Velverix.MediaSync.WpfClient40.Properties
{
    /// <summary>
    /// The client's user-scoped settings. DeviceId, Password, LastDate and ValidityDate hold
    /// SimpleCipher text; LastDate and ValidityDate are DateTime ticks.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so access through the indexer is locked, which lets
        /// the UI thread and any other thread share it; the static initializer runs once, so every
        /// read of Default returns this same object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// With only this one instance, a value assigned by one caller is seen at once by every
        /// other caller, even before Save.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Defaults to false; SettingsView writes it from its autoplay switch on save.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoplayOnStart
        {
            get
            {
                // The key string must equal the property name, because ApplicationSettingsBase
                // registers each setting under its property's name; renaming only one side makes
                // the indexer throw SettingsPropertyNotFoundException.
                return ((bool)(this["AutoplayOnStart"]));
            }
            set
            {
                // Assigning through the indexer raises the base class's SettingChanging event
                // before the value is stored and PropertyChanged after it.
                this["AutoplayOnStart"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BlockPlaylistChange
        {
            get
            {
                return ((bool)(this["BlockPlaylistChange"]));
            }
            set
            {
                this["BlockPlaylistChange"] = value;
            }
        }

        /// <summary>
        /// Of the nine bool flags, this one, GetFavoriteMedia, PostHistory and
        /// SettingsUpgradeRequired default to true; the other five start false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DateValidation
        {
            get
            {
                return ((bool)(this["DateValidation"]));
            }
            set
            {
                this["DateValidation"] = value;
            }
        }

        /// <summary>
        /// PlaylistView selects the stored playlist whose Id equals this value and writes the Id
        /// back on each user pick. With the default 0, FirstOrDefault returns null and nothing is
        /// selected unless a playlist has Id 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long DefaultPlaylistId
        {
            get
            {
                return ((long)(this["DefaultPlaylistId"]));
            }
            set
            {
                this["DefaultPlaylistId"] = value;
            }
        }

        /// <summary>
        /// Holds cipher text, and this class neither encrypts nor decrypts, so whoever sets it must
        /// pass already encrypted text.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceId
        {
            get
            {
                return ((string)(this["DeviceId"]));
            }
            set
            {
                this["DeviceId"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GetFavoriteMedia
        {
            get
            {
                return ((bool)(this["GetFavoriteMedia"]));
            }
            set
            {
                this["GetFavoriteMedia"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public long HashCode
        {
            get
            {
                return ((long)(this["HashCode"]));
            }
            set
            {
                this["HashCode"] = value;
            }
        }

        /// <summary>
        /// Getting a date back takes two steps outside this class: decrypt the string, then parse
        /// the ticks as a long for new DateTime(ticks).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDate
        {
            get
            {
                return ((string)(this["LastDate"]));
            }
            set
            {
                this["LastDate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MediaPath
        {
            get
            {
                return ((string)(this["MediaPath"]));
            }
            set
            {
                this["MediaPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NewVersionName
        {
            get
            {
                return ((string)(this["NewVersionName"]));
            }
            set
            {
                this["NewVersionName"] = value;
            }
        }

        /// <summary>
        /// SettingsView writes SimpleCipher output here only when its password box is non-empty, so
        /// an empty box leaves the previous cipher text in place.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password
        {
            get
            {
                return ((string)(this["Password"]));
            }
            set
            {
                this["Password"] = value;
            }
        }

        /// <summary>
        /// SettingsView stores the pin box text here as typed, without SimpleCipher.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Pin
        {
            get
            {
                return ((string)(this["Pin"]));
            }
            set
            {
                this["Pin"] = value;
            }
        }

        /// <summary>
        /// The default text parses to DateTime.MinValue, earlier than any real date. PlaylistView
        /// sets DateTime.Now on each user pick, so only after a pick can this be newer than a date
        /// from the server.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime PlaylistEditDate
        {
            get
            {
                return ((global::System.DateTime)(this["PlaylistEditDate"]));
            }
            set
            {
                this["PlaylistEditDate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PostHistory
        {
            get
            {
                return ((bool)(this["PostHistory"]));
            }
            set
            {
                this["PostHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrefFilter
        {
            get
            {
                return ((bool)(this["PrefFilter"]));
            }
            set
            {
                this["PrefFilter"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrefFilterClimateCheck
        {
            get
            {
                return ((bool)(this["PrefFilterClimateCheck"]));
            }
            set
            {
                this["PrefFilterClimateCheck"] = value;
            }
        }

        /// <summary>
        /// Held as a single int with default 0; this class places no range on it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrefFilterClimateMultiList
        {
            get
            {
                return ((int)(this["PrefFilterClimateMultiList"]));
            }
            set
            {
                this["PrefFilterClimateMultiList"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrefFilterTypeCheck
        {
            get
            {
                return ((bool)(this["PrefFilterTypeCheck"]));
            }
            set
            {
                this["PrefFilterTypeCheck"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrefFilterTypeList
        {
            get
            {
                return ((int)(this["PrefFilterTypeList"]));
            }
            set
            {
                this["PrefFilterTypeList"] = value;
            }
        }

        /// <summary>
        /// Kept as the text from SettingsView's proxy port box with no number check here, so
        /// readers must parse it and cope with empty or non-numeric text.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPort
        {
            get
            {
                return ((string)(this["ProxyPort"]));
            }
            set
            {
                this["ProxyPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyServer
        {
            get
            {
                return ((string)(this["ProxyServer"]));
            }
            set
            {
                this["ProxyServer"] = value;
            }
        }

        /// <summary>
        /// Reads true on any profile where false was never saved, because the default applies until
        /// a user value exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingsUpgradeRequired
        {
            get
            {
                return ((bool)(this["SettingsUpgradeRequired"]));
            }
            set
            {
                this["SettingsUpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SoundDeviceVersion
        {
            get
            {
                return ((int)(this["SoundDeviceVersion"]));
            }
            set
            {
                this["SoundDeviceVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Token
        {
            get
            {
                return ((string)(this["Token"]));
            }
            set
            {
                this["Token"] = value;
            }
        }

        /// <summary>
        /// Defaults to 5; this class places no range on it, so zero or negative values are stored
        /// as given.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int UpdateFrequency
        {
            get
            {
                return ((int)(this["UpdateFrequency"]));
            }
            set
            {
                this["UpdateFrequency"] = value;
            }
        }

        /// <summary>
        /// Written from SettingsView's username box on save, untrimmed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Username
        {
            get
            {
                return ((string)(this["Username"]));
            }
            set
            {
                this["Username"] = value;
            }
        }

        /// <summary>
        /// Decoded in the same two steps as LastDate: decrypt, then treat the text as ticks.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ValidityDate
        {
            get
            {
                return ((string)(this["ValidityDate"]));
            }
            set
            {
                this["ValidityDate"] = value;
            }
        }
    }
}
