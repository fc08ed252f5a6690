using System;
using System.Diagnostics;
using System.IO;

namespace CS.Base.Doc
{
    /// <summary>
    /// Whether the desktop opens a file type with a program: the extension's MIME type comes from
    /// the system's /etc/mime.types, and xdg-mime tells the desktop's default program for it.
    /// </summary>
    public static class FileAssociation
    {
        public const string MimeTypesFile = "/etc/mime.types";

        /// <summary>
        /// True when a default program is set for the extension's type (e.g. ".pdf"); false when
        /// the type is unknown, none is set or xdg-mime is missing.
        /// </summary>
        public static bool IsAssociated(string extension)
        {
            string mime = MimeType(extension);
            if (mime == null) return false;

            try
            {
                ProcessStartInfo info = new ProcessStartInfo("xdg-mime", "query default " + mime);
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process p = Process.Start(info))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    return p.ExitCode == 0 && output.Trim().EndsWith(".desktop", StringComparison.Ordinal);
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        /// <summary>What opens the file in the desktop's default program for its type: xdg-open.</summary>
        public static ProcessStartInfo Viewer(string file)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + file + "\"");
            info.UseShellExecute = false;
            return info;
        }

        /// <summary>The MIME type listed for the extension, or null.</summary>
        static string MimeType(string extension)
        {
            string ext = (extension ?? "").TrimStart('.').ToLowerInvariant();
            if (ext.Length == 0 || !File.Exists(MimeTypesFile)) return null;

            foreach (string line in File.ReadAllLines(MimeTypesFile))
            {
                if (line.StartsWith("#")) continue;
                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 1; i < parts.Length; i++)
                    if (parts[i] == ext) return parts[0];
            }
            return null;
        }
    }
}
