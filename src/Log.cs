/*
 * A static logging facade forwards each level to the ILog passed to Init, and the class also holds
 * a settable table of RGBA colors. Init must run before any logging call, because the forwarders
 * dereference _log with no null check.
 */
using System.Numerics;
using static System.Numerics.Vector4;

namespace PrincessStudioDefinition
{
    public static class Log
    {
        private static ILog _log;

        public static void Init(ILog log)
        {
            _log = log;
        }
        public static void Debug(object data) => _log.Debug(data);
        public static void Error(object data) => _log.Error(data);
        public static void Fatal(object data) => _log.Fatal(data);
        public static void Info(object data) => _log.Info(data);
        public static void Message(object data) => _log.Message(data);
        public static void Warning(object data) => _log.Warning(data);

        /// <summary>
        /// Seventeen RGBA entries, each with alpha 1 and channels from 0 to 1. Callers index into
        /// the table, and the setter lets the whole table be replaced.
        /// </summary>
        public static System.Numerics.Vector4[] Vector4 { get; set; } = new System.Numerics.Vector4[]
        {
            new Vector4(1, 1, 1, 1),
            new Vector4(0.4117647f, 0.4117647f, 0.4117647f, 1),
            new Vector4(1, 0.6f, 0, 1),

            new Vector4(.7137255f, 0.2784314f, 1, 1),

            new Vector4(0.24705882f, 0.7254902f, 0, 1),
            new Vector4(.7411765f, 0.5568628f, 0, 1),

            new Vector4(1, 1, 1, 1),
            new Vector4(.6784314f, 1, .18431373f, 1),
            new Vector4(0, .36078432f, .9490196f, 1),

            new Vector4(1, 1, 1, 1),
            new Vector4(1, 1, 1, 1),
            new Vector4(1, 1, 1, 1),

            new Vector4(1, 1, 1, 1),
            new Vector4(1, 1, 1, 1),
            new Vector4(1, 1, 1, 1),
            new Vector4(1, 1, 1, 1),

            new Vector4(1, 0, 0, 1),
        };
    }
}
