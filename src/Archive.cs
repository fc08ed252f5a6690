using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using CS.Base.Doc;

namespace CS.Archive
{
    /// <summary>
    /// Map archives: zip files whose entries are paths with '/' (or '\') between the folders.
    /// Windows separators in the given paths are turned into this system's.
    /// </summary>
    public static class Archive
    {
        /// <summary>Extensions (with the dot, e.g. ".bin") that SaveFolder leaves out.</summary>
        public static List<string> ExcludeFiles = new List<string>();

        /// <summary>Unpacks the archive into the folder, creating it and overwriting files.</summary>
        public static void LoadFolder(string folder, string archiveFile)
        {
            folder = CSF.NativePath(folder);
            Directory.CreateDirectory(folder);
            using (ZipArchive zip = ZipFile.OpenRead(CSF.NativePath(archiveFile)))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Path.Combine(folder, CSF.NativePath(entry.FullName));
                    if (target.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        /// <summary>
        /// Packs rootDir/subFolder into the archive, replacing it; the entries keep subFolder as
        /// their first folder.
        /// </summary>
        public static void SaveFolder(string rootDir, string subFolder, string archiveFile)
        {
            string dir = Path.Combine(CSF.NativePath(rootDir), CSF.NativePath(subFolder));
            using (FileStream stream = new FileStream(CSF.NativePath(archiveFile), FileMode.Create))
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (ExcludeFiles.Exists(ext => string.Equals(ext, Path.GetExtension(file), StringComparison.OrdinalIgnoreCase)))
                        continue;
                    string name = Path.Combine(CSF.NativePath(subFolder), file.Substring(dir.Length).TrimStart(Path.DirectorySeparatorChar));
                    zip.CreateEntryFromFile(file, name.Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
        }
    }
}
