// Stand-in for the DearImGuiInjection overlay library: the assets folder the host sets and config entries over BepInEx.
namespace DearImGuiInjection
{
    public static class DearImGuiInjection
    {
        public static string AssetsFolderPath { get; set; }
    }

    public interface IConfigEntry<T>
    {
        T Get();
    }

    public class BepInExConfigEntry<T> : IConfigEntry<T>
    {
        private readonly BepInEx.Configuration.ConfigEntry<T> _entry;

        public BepInExConfigEntry(BepInEx.Configuration.ConfigEntry<T> entry) => _entry = entry;

        public T Get() => _entry.Value;
    }
}
