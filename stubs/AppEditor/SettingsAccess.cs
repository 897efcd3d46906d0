// Stand-in for the Obtanix AppEditor host: reads the source settings from the lines of a plain-text settings file
// and keeps the target settings that a conversion library adds, as text in the same format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obtanix.SettingsConversion;

namespace AppEditor
{
    public class SettingsAccess : ISettingsAccess2
    {
        private readonly Dictionary<string, string> source = new Dictionary<string, string>();

        public SettingsAccess(IEnumerable<string> lines)
        {
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                if (Specification == null)
                {
                    Specification = line;
                    continue;
                }
                var at = line.IndexOf('=');
                if (at < 0)
                    throw new FormatException($"'{line}' is not 'Name = Value'.");
                source[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
        }

        public string Specification { get; }

        /// <summary>
        /// target settings by name, in the order first added, values as text
        /// </summary>
        public Dictionary<string, string> TargetSettings { get; } = new Dictionary<string, string>();

        public IEnumerable<string> SourceSettingNames => source.Keys;

        public IBasicSetting1 SourceBasicSetting(string name)
        {
            return source.TryGetValue(name, out var value) ? new BasicSetting(value) : null;
        }

        public IArraySetting1 SourceArraySetting(string name)
        {
            if (!source.TryGetValue(name, out var value) || !value.StartsWith("[") || !value.EndsWith("]"))
                return null;
            var items = value.Substring(1, value.Length - 2).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            return new ArraySetting(items.Select(item => new BasicSetting(item)));
        }

        public ILookupTableSetting1 SourceLookupTableSetting(string name)
        {
            return source.ContainsKey(name) ? new LookupTableSetting(this, name) : null;
        }

        public void AddTargetBasicSetting(string name, IConvertible value)
        {
            TargetSettings[name] = Text(value);
        }

        public void AddTargetArraySetting(string name, IEnumerable<IConvertible> values)
        {
            TargetSettings[name] = "[" + string.Join(", ", values.Select(Text)) + "]";
        }

        public void AddTargetLookupTableSetting(string name, IEnumerable<IConvertible> outputValues, IDictionary<string, IEnumerable<IConvertible>> indexArrays)
        {
            AddTargetArraySetting(name, outputValues);
            foreach (var indexArray in indexArrays)
                AddTargetArraySetting(indexArray.Key, indexArray.Value);
        }

        private static string Text(IConvertible value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private record BasicSetting(IConvertible Value) : IBasicSetting1;

        private class ArraySetting(IEnumerable<IBasicSetting1> items) : IArraySetting1
        {
            public IEnumerator GetEnumerator() => items.GetEnumerator();
        }

        private class LookupTableSetting(SettingsAccess settingsAccess, string name) : ILookupTableSetting1
        {
            public IArraySetting1 IndexArray(string indexName) => settingsAccess.SourceArraySetting(indexName);

            public IArraySetting1 OutputArray() => settingsAccess.SourceArraySetting(name);
        }
    }
}
