// Stand-in for the phone platform: IsolatedStorageSettings, kept in the app's isolated storage as a
// readable JSON file, written on Save only, each value read back with its own type; and the network
// setting that sends the app's web requests to a server on this machine.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The platform class also has Add, which throws on a duplicate key, plus TryGetValue, Count,
    /// Keys and Values. This one offers only the indexer, Contains, Remove, Clear and Save.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        internal const string FileName = "ApplicationSettings.json";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private class Entry
        {
            public string Key { get; set; }
            public string Type { get; set; }
            public string Value { get; set; }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                    applicationSettings = Load();
                return applicationSettings;
            }
        }

        /// <summary>Drops what is in memory, as when the app's process ends.</summary>
        internal static void Forget()
        {
            applicationSettings = null;
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public void Clear()
        {
            values.Clear();
        }

        public void Save()
        {
            var entries = new List<Entry>();
            foreach (KeyValuePair<string, object> pair in values)
                entries.Add(new Entry
                {
                    Key = pair.Key,
                    Type = pair.Value.GetType().FullName + ", " + pair.Value.GetType().Assembly.GetName().Name,
                    Value = pair.Value is DateTime date ? date.ToString("o") : Convert.ToString(pair.Value, CultureInfo.InvariantCulture),
                });
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, store))
                JsonSerializer.Serialize(stream, entries, new JsonSerializerOptions { WriteIndented = true });
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return settings;
                using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, store))
                    foreach (Entry entry in JsonSerializer.Deserialize<List<Entry>>(stream))
                    {
                        Type type = Type.GetType(entry.Type, true);
                        // Values come back only through string conversion, enum parsing or a
                        // round-trip DateTime, so only simple convertible types survive a save and
                        // reload. The platform serializes any data-contract type.
                        settings.values[entry.Key] = type.IsEnum ? Enum.Parse(type, entry.Value)
                            : type == typeof(DateTime) ? DateTime.Parse(entry.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                            : Convert.ChangeType(entry.Value, type, CultureInfo.InvariantCulture);
                    }
            }
            return settings;
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// PHONE_NETWORK, when set to a server's address (http://127.0.0.1:8080/), sends every web request
    /// of the app there, keeping its path and query; unset, requests go where the code sends them.
    /// </summary>
    internal static class NetworkSetting
    {
        internal const string Variable = "PHONE_NETWORK";
        private static bool applied;

        internal static void Apply()
        {
            string target = Environment.GetEnvironmentVariable(Variable);
            if (applied || string.IsNullOrEmpty(target))
                return;
            var redirect = new Redirect(new Uri(target));
            WebRequest.RegisterPrefix("http:", redirect);
            WebRequest.RegisterPrefix("https:", redirect);
            applied = true;
        }

        private class Redirect : IWebRequestCreate
        {
            private readonly Uri target;

            public Redirect(Uri target)
            {
                this.target = target;
            }

            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(new Uri(target, uri.PathAndQuery));
            }
        }
    }
}
