using JsonFx.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A data object with a record of the player's progress beside it. The record is kept in
    /// PlayerPrefs under the object's key: it is read on first use and written by SaveContext. An
    /// object with no key keeps its record for this run only. The record is not part of the data.
    /// </summary>
    public abstract class Recordable<T> where T : new()
    {
        private const string PREFIX = "RECORD_";

        public string key;

        private T loaded;

        [JsonIgnore]
        public T record
        {
            get
            {
                if (loaded == null)
                {
                    string json = key == null ? null : PlayerPrefs.GetString(PREFIX + key, null);
                    loaded = string.IsNullOrEmpty(json) ? new T() : JsonReader.Deserialize<T>(json);
                }
                return loaded;
            }
        }

        public void SaveContext()
        {
            if (key == null)
            {
                return;
            }
            PlayerPrefs.SetString(PREFIX + key, JsonWriter.Serialize(record));
            PlayerPrefs.Save();
        }
    }
}
