using System.Collections.Generic;

namespace CS.Archive
{
    public static class Archive
    {
        public static List<string> ExcludeFiles = new List<string>();
        public static void LoadFolder(string folder, string archiveFile) { }
        public static void SaveFolder(string rootDir, string subFolder, string archiveFile) { }
    }
}
