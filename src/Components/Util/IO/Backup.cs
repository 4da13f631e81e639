using System.Collections.Generic;
using System.IO;

namespace QuariNex.Components.Util.IO
{
    /// <summary>
    /// Temporary backups of the files in a target folder that an import is about to overwrite.
    /// The target of a file is the folder plus the file's name (text after the last '/' or '\');
    /// its backup lies beside it with the suffix ".tmpbak".
    /// </summary>
    public static class Backup
    {
        private const string Suffix = ".tmpbak";

        /// <summary>
        /// Backs up every existing target of files in path, by copying it, or by moving it away
        /// when move is true. Targets that do not exist yet get no backup.
        /// </summary>
        public static void CreateTemporaryBackup(string path, IEnumerable<string> files, bool move)
        {
            foreach (string target in Targets(path, files))
            {
                if (!File.Exists(target))
                {
                    continue;
                }
                string backup = target + Suffix;
                if (move)
                {
                    File.Move(target, backup, true);
                }
                else
                {
                    File.Copy(target, backup, true);
                }
            }
        }

        /// <summary>
        /// Puts every target back into its state at backup time: a backed-up target is restored
        /// from its backup, a target without backup (it did not exist then) is deleted.
        /// </summary>
        public static void RestoreFromTemporaryBackup(string path, IEnumerable<string> files)
        {
            foreach (string target in Targets(path, files))
            {
                string backup = target + Suffix;
                if (File.Exists(backup))
                {
                    File.Copy(backup, target, true);
                }
                else if (File.Exists(target))
                {
                    File.Delete(target);
                }
            }
        }

        /// <summary>Deletes the backups of the targets of files in path.</summary>
        public static void DeleteTemporaryBackup(string path, IEnumerable<string> files)
        {
            foreach (string target in Targets(path, files))
            {
                string backup = target + Suffix;
                if (File.Exists(backup))
                {
                    File.Delete(backup);
                }
            }
        }

        private static IEnumerable<string> Targets(string path, IEnumerable<string> files)
        {
            HashSet<string> seen = new HashSet<string>();
            foreach (string file in files)
            {
                string[] parts = file.Split('\\', '/');
                string target = Path.Combine(path, parts[parts.Length - 1]);
                if (seen.Add(target))
                {
                    yield return target;
                }
            }
        }
    }
}
