using System;
using System.IO;
using AACE.Localization;

namespace Tests
{
    /// <summary>
    /// What the tests share: the program's language, set once per process as the start sets it,
    /// and fresh folders.
    /// </summary>
    public static class TestEnv
    {
        static TestEnv()
        {
            Loc.Initialize(Lang.En);
        }

        public static void English()
        {
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fisk-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
