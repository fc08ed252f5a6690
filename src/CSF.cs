using System;
using System.IO;

namespace CS.Base.Doc
{
    public enum CSFolder
    {
        CsRescueRoot,
        Doc,
        LOG,
        Media,
        Team,
    }

    /// <summary>
    /// The platform's folders and settings. The data tree's root is the folder named by the
    /// CS_RESCUE_ROOT environment variable, or else the nearest "data" folder above the folder the
    /// program runs from. Under it: Media (help), and per user Rescue (maps, media, robots, AI
    /// template), LOG and Team.
    /// </summary>
    public static class CSF
    {
        public const string RootSetting = "CS_RESCUE_ROOT";

        /// <summary>Nothing in the platform sets this; it keeps its default.</summary>
        public static bool bSuperTeam = false;

        public static string Name = "";
        static string user = "User";
        static string root;

        public static void Init(string name, string userName, int n)
        {
            Name = name;
            user = userName;
            root = FindRoot();
            Directory.CreateDirectory(Get(CSFolder.LOG));
            Directory.CreateDirectory(Get(CSFolder.Team));
        }

        static string FindRoot()
        {
            string setting = Environment.GetEnvironmentVariable(RootSetting);
            if (!string.IsNullOrEmpty(setting)) return Path.GetFullPath(setting);

            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            for (; dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "data");
                if (Directory.Exists(Path.Combine(candidate, "Media"))) return candidate;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        }

        /// <summary>The folder's path, ending in a separator.</summary>
        public static string Get(CSFolder folder)
        {
            if (root == null) root = FindRoot();
            string sep = Path.DirectorySeparatorChar.ToString();
            string rootDir = root.TrimEnd(Path.DirectorySeparatorChar) + sep;
            switch (folder)
            {
                case CSFolder.Media: return rootDir + "Media" + sep;
                case CSFolder.Doc: return rootDir + user + sep;
                case CSFolder.LOG: return rootDir + user + sep + "LOG" + sep;
                case CSFolder.Team: return rootDir + user + sep + "Team" + sep;
                default: return rootDir;
            }
        }

        /// <summary>The file's full path in the folder; Windows separators in the name are turned into this system's.</summary>
        public static string GetFullFile(string file, CSFolder folder)
        {
            return Get(folder) + NativePath(file);
        }

        /// <summary>The path with either separator turned into this system's, so Windows paths work here.</summary>
        public static string NativePath(string path)
        {
            return path.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>The path relative to the folder when it lies inside it, else the path unchanged.</summary>
        public static string GetShortFile(string path, CSFolder folder)
        {
            if (string.IsNullOrEmpty(path)) return path;
            string dir = Get(folder);
            if (path.StartsWith(dir, StringComparison.OrdinalIgnoreCase)) return path.Substring(dir.Length);
            return path;
        }

        /// <summary>
        /// The platform's activation check. There is no activation on this machine, so it refuses.
        /// </summary>
        public static bool IsActivated()
        {
            return false;
        }
    }
}
