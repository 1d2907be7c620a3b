// Stand-in for the BepInEx plug-in loader: its root path and a plain "[Section] Key = value" config file.
namespace BepInEx
{
    public static class Paths
    {
        private static string _root = AppContext.BaseDirectory;

        public static string BepInExRootPath { get => _root; set => _root = value ?? AppContext.BaseDirectory; }
    }
}

namespace BepInEx.Configuration
{
    public class TypeConverter
    {
        public Func<object, Type, string> ConvertToString { get; set; }
        public Func<string, Type, object> ConvertToObject { get; set; }
    }

    public static class TomlTypeConverter
    {
        private static readonly Dictionary<Type, TypeConverter> Converters = new();

        public static void AddConverter(Type type, TypeConverter converter) => Converters[type] = converter;

        internal static string ToText(object value, Type type) =>
            Converters.TryGetValue(type, out var c) ? c.ConvertToString(value, type) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        internal static object FromText(string text, Type type) =>
            Converters.TryGetValue(type, out var c) ? c.ConvertToObject(text, type) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value) => Value = value;

        /// <summary>
        /// Value has no setter in this stub. In BepInEx, assigning ConfigEntry.Value stores the new
        /// value and can save the file.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// Reads "[Section]" headers and "Key = value" lines; Bind returns the saved value when the file holds the
    /// key and appends the key with its default otherwise.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly List<string> _lines;

        public ConfigFile(string path)
        {
            _path = path;
            _lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        /// <summary>
        /// Every call re-reads the lines and returns a new entry. BepInEx instead returns the
        /// existing entry when the same section and key are bound again.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var current = "";
            foreach (var line in _lines.Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) current = line[1..^1];
                else if (current == section && line.Split('=', 2) is [var k, var v] && k.Trim() == key)
                    return new ConfigEntry<T>((T)TomlTypeConverter.FromText(v.Trim(), typeof(T)));
            }
            var at = _lines.FindIndex(l => l.Trim() == $"[{section}]");
            var entry = new[] { $"## {description}", $"{key} = {TomlTypeConverter.ToText(defaultValue, typeof(T))}" };
            if (at < 0) _lines.AddRange(new[] { "", $"[{section}]" }.Concat(entry));
            else
            {
                var end = _lines.FindIndex(at + 1, l => l.Trim().StartsWith('['));
                _lines.InsertRange(end < 0 ? _lines.Count : end - 1, entry);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllLines(_path, _lines);
            return new ConfigEntry<T>(defaultValue);
        }
    }
}
