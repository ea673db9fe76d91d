/*
 * Holds one serializable string pair. The parameterless constructor sets both parts to empty
 * strings, while the other constructor stores its arguments as given.
 */
using System;

namespace MiteZa.fsettings {
    [Serializable]
    public sealed class FSettingsKeyValue {
        public FSettingsKeyValue() {
            Key = string.Empty;
            Value = string.Empty;
        }
        public FSettingsKeyValue(string key,string value) {
            Key = key;
            Value = value;
        }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
