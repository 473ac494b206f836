namespace Oblatix.CyveTor.Shared
{
    using System.IO;

    public static class Paths
    {
        public static string GetAbsolutePath(string path) => Path.GetFullPath(path);
    }
}
