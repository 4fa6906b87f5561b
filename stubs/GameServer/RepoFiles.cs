// Stand-in for the game's server: finds the game's data files (001_Assets/Resources) on disk.
using System;
using System.IO;

namespace GameServer
{
    public static class RepoFiles
    {
        /// <summary>
        /// The game's Resources folder, found by walking up from the working directory, then from
        /// the program's own folder, else the copy beside the program (a build outside the
        /// repository); null if none is found.
        /// </summary>
        public static string ResourcesFolder()
        {
            string found = WalkUp(Directory.GetCurrentDirectory()) ?? WalkUp(AppContext.BaseDirectory);
            string copy = Path.Combine(AppContext.BaseDirectory, "Resources");
            return found ?? (Directory.Exists(copy) ? copy : null);
        }

        private static string WalkUp(string start)
        {
            DirectoryInfo dir = new DirectoryInfo(start);
            while (dir != null)
            {
                string candidate = Path.Combine(dir.FullName, "001_Assets", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }

                dir = dir.Parent;
            }

            return null;
        }

        /// <summary>A Resources file by its Resources path ("a/b"), as .json or .txt; null if absent.</summary>
        public static string ResourcePath(string resourceName)
        {
            string folder = ResourcesFolder();
            if (folder == null)
            {
                return null;
            }

            foreach (string extension in new string[] { ".json", ".txt" })
            {
                string path = Path.Combine(folder, resourceName.Replace('/', Path.DirectorySeparatorChar) + extension);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            return null;
        }
    }
}
