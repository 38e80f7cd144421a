using System.Collections.Generic;

namespace CustomLocalization
{
    /// <summary>
    /// Base of the tool's own providers: a table from the English text (the key) to the shown text.
    /// A key without an entry is returned as it is, so English needs no table of its own.
    /// </summary>
    public class LocalizationProviderBase
    {
        protected Dictionary<string, string> dict;

        public string Language { get; set; }

        public string Type { get; set; }

        public LocalizationProviderBase()
        {
            dict = new Dictionary<string, string>();
            Language = string.Empty;
            Type = string.Empty;
        }

        public virtual string GetLocalizedString(string key)
        {
            string text;
            if (key != null && dict != null && dict.TryGetValue(key, out text))
                return text;
            return key;
        }
    }
}
