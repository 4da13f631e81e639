using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// Random-access store of XML fragments keyed by (object id, fragment kind): the contents are
    /// appended to a data file, their offsets kept in the FileIndex (and optionally an index file).
    /// </summary>
    public class IndexedSerializer
    {
        /// <summary>Result of an access.</summary>
        public enum EError
        {
            /// <summary>Success.</summary>
            None,
            /// <summary>No entry for the key.</summary>
            NotFound,
            /// <summary>The data file could not be accessed.</summary>
            NoAccess
        }

        private FileStream _stream;
        private bool _accessing;

        /// <summary>Creates a serializer on the given index.</summary>
        public IndexedSerializer(FileIndex index)
        {
            FileIdx = index;
            Encoding = new UTF8Encoding(false);
        }

        /// <summary>The index (file names and entry table).</summary>
        public FileIndex FileIdx { get; private set; }

        /// <summary>Encoding of the stored fragments.</summary>
        public Encoding Encoding { get; private set; }

        /// <summary>Keeps the data file open from StartDataAccess to EndDataAccess instead of per entry.</summary>
        public bool KeepDataFileOpen { get; set; }

        /// <summary>Writes the entry table to the index file at EndDataAccess.</summary>
        public bool WriteIndexFile { get; set; }

        /// <summary>Begins an access period; loads the index file when the table is empty.</summary>
        public void StartDataAccess()
        {
            _accessing = true;
            if (FileIdx.Entries.Count == 0 && File.Exists(FileIdx.IndexFile))
            {
                LoadIndex();
            }
            if (KeepDataFileOpen)
            {
                Open();
            }
        }

        /// <summary>Ends an access period: closes the data file and writes the index file if asked.</summary>
        public void EndDataAccess()
        {
            _accessing = false;
            Close();
            if (WriteIndexFile)
            {
                SaveIndex();
            }
        }

        /// <summary>Appends a fragment for (id, fragment) to the data file.</summary>
        public EError SerializeEntry(string id, string fragment, string content)
        {
            bool opened = _stream == null;
            try
            {
                Open();
                byte[] bytes = Encoding.GetBytes(content ?? string.Empty);
                long offset = _stream.Seek(0, SeekOrigin.End);
                _stream.Write(bytes, 0, bytes.Length);
                FileIdx.Entries[Key(id, fragment)] = new KeyValuePair<long, int>(offset, bytes.Length);
                return EError.None;
            }
            catch (IOException)
            {
                return EError.NoAccess;
            }
            finally
            {
                if (opened && !(KeepDataFileOpen && _accessing))
                {
                    Close();
                }
            }
        }

        /// <summary>Reads the fragment stored for (id, fragment).</summary>
        public EError DeserializeEntry(string id, string fragment, out string content)
        {
            content = string.Empty;
            KeyValuePair<long, int> entry;
            if (!FileIdx.Entries.TryGetValue(Key(id, fragment), out entry))
            {
                return EError.NotFound;
            }
            bool opened = _stream == null;
            try
            {
                Open();
                byte[] bytes = new byte[entry.Value];
                _stream.Seek(entry.Key, SeekOrigin.Begin);
                int read = 0;
                while (read < bytes.Length)
                {
                    int n = _stream.Read(bytes, read, bytes.Length - read);
                    if (n <= 0)
                    {
                        return EError.NoAccess;
                    }
                    read += n;
                }
                content = Encoding.GetString(bytes);
                return EError.None;
            }
            catch (IOException)
            {
                return EError.NoAccess;
            }
            finally
            {
                if (opened && !(KeepDataFileOpen && _accessing))
                {
                    Close();
                }
            }
        }

        private static string Key(string id, string fragment)
        {
            return fragment + "|" + id;
        }

        private void Open()
        {
            if (_stream == null)
            {
                _stream = new FileStream(FileIdx.DataFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            }
        }

        private void Close()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }

        private void SaveIndex()
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(FileIdx.IndexFile), Encoding.UTF8))
            {
                w.Write(FileIdx.Entries.Count);
                foreach (var kvp in FileIdx.Entries)
                {
                    w.Write(kvp.Key);
                    w.Write(kvp.Value.Key);
                    w.Write(kvp.Value.Value);
                }
            }
        }

        private void LoadIndex()
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(FileIdx.IndexFile), Encoding.UTF8))
            {
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = r.ReadString();
                    long offset = r.ReadInt64();
                    int length = r.ReadInt32();
                    FileIdx.Entries[key] = new KeyValuePair<long, int>(offset, length);
                }
            }
        }
    }
}
