using System.IO;
using System.Text;
using System.Xml;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// Writes model parts to .cpixml files.
    /// </summary>
    public static class Common
    {
        /// <summary>Writes the model to a file with a new writer; writeBs includes the building-structure section.</summary>
        public static void WriteToFile(ICpiObjects model, string file, bool writeBs)
        {
            WriteToFile(new CpiXmlWriter(), model, file, writeBs);
        }

        /// <summary>Writes the model to a file with the given writer; writeBs includes the building-structure section.</summary>
        public static void WriteToFile(CpiXmlWriter writer, ICpiObjects model, string file, bool writeBs)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (writer.ProgressMonitor != null)
            {
                writer.ProgressMonitor.Progress.CurrentFile = file;
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter xw = XmlWriter.Create(file, settings))
            {
                writer.WriteModel(model, xw, writeBs);
            }
        }
    }
}
