using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    /// <summary>
    /// The files below tests/Data, found from the path of this source file, so that the tests
    /// read them in place wherever they run.
    /// </summary>
    static class TestData
    {
        public static string File(params string[] path) => Path.Combine(Folder(), Path.Combine(path));

        static string Folder([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "Data");
    }
}
