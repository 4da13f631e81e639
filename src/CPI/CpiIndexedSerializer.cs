/*
 * Builds a temporary indexed store of a CPI model, in which each object's geometry and each
 * object's properties become an XML fragment keyed by object ID, and then reads single objects
 * back from it on demand. CreateIndexedCpiModel runs the writing sequence: StartIndexing registers
 * a FileIndex under the data file name and creates the writing serializer, WriteToDataFile runs
 * for the property section and then the object section unless the filter excludes them, and
 * FinishIndexing stores the serializer's final FileIndex back under the same key. The read methods
 * look up that FileIndex by the same name string and open a short-lived serializer for each call.
 * The shared state is the file-index dictionary and one writing serializer, so only one file is
 * written at a time.
 */
namespace QuariNex.Components.Model.CPI;

using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using static QuariNex.Components.CPI.Xml.IndexedSerializer;
using QuariNex.Components.CPI.Common;
using System.IO;
using QuariNex.Components.Util;
using System.Xml;
using CPI = QuariNex.Components.CPI;

public class CpiIndexedSerializer : ICpiIndexedSerializer
{
  /// <summary>
  /// These tags are paired with the object ID in every serialize and deserialize call, so reads
  /// must pass the same constant that the writes used.
  /// </summary>
  private const string FRAG_CPIGEO = "<objGeo/>";
  private const string FRAG_CPIPROP = "<objProp/>";

  public CpiIndexedSerializer()
  {
    // Because of this default, Clear deletes the temp files and StartIndexing removes leftover
    // files of the same name.
    this.TemporaryUse = true;
  }

  /// <summary>
  /// Keyed by the data file name given to StartIndexing; the read methods must pass exactly that
  /// string.
  /// </summary>
  private Dictionary<string, FileIndex> _fileIndices;

  private FileIndex FileIndex { get; set; }

  private IndexedSerializer IdxSerializer { get; set; }

  private CPI.Xml.ModelFilter _filter = new CPI.Xml.ModelFilter();
  public CPI.Xml.ModelFilter Filter
  {
    get
    {
      return _filter;
    }
    set
    {
      // Assigning null empties the current filter instead of storing null, so Filter never returns
      // null.
      if (value != null)
        _filter = value;
      else
        _filter.Clear();
    }
  }

  public bool TemporaryUse { get; set; }

  public bool LogToConsole { get; set; }

  public void Clear()
  {
    // Files are deleted only for temporary use, but the dictionary is dropped either way, so
    // afterwards no read method finds an index.
    if (TemporaryUse && _fileIndices != null)
    {
      string idxName, dataName;
      foreach (var fileIndex in _fileIndices)
      {
        idxName = fileIndex.Value.IndexFile;
        if (File.Exists(idxName))
          File.Delete(idxName);
        dataName = fileIndex.Value.DataFile;
        if (File.Exists(dataName))
          File.Delete(dataName);
      }
    }
    _filter.Clear();
    _fileIndices = null;
  }

  public void RemoveFile(string fileName)
  {
    if (_fileIndices != null)
      _fileIndices.Remove(fileName);
  }

  public void CreateIndexedCpiModel(ICpiObjects cpiModel, string dataFileName)
  {
    // Holds a real start time only when LogToConsole is set; otherwise it is never used.
    DateTime startSpan = new DateTime();
    if (LogToConsole)
      startSpan = Common.StartTiming("Indexing cpi model started");

    StartIndexing(dataFileName);

    // Both writes append to the same serializer between StartIndexing and FinishIndexing, with
    // properties written before geometry.
    if (!Filter.IsSectionExcluded(typeof(ICpiObjectSection), typeof(ICpiPropertySection)))
      WriteToDataFile(cpiModel.ObjectSection.PropertySection);

    if (!Filter.IsSectionExcluded(typeof(ICpiObjectDataSection)))
      WriteToDataFile(cpiModel.ObjectSection);

    FinishIndexing(dataFileName);

    if (LogToConsole)
      Common.FinishTiming("Indexing cpi model finished", startSpan);
  }

  public void StartIndexing(string dataFileName)
  {
    string tempPath = System.IO.Path.GetTempPath();
    string fileName = System.IO.Path.GetFileNameWithoutExtension(dataFileName);
    // Paths come from the temp folder plus the name without its extension, so "plant.cpixml" gives
    // "plant.idx" and "plant.icpi" there; two models with the same base name in different folders
    // share these files.
    string indexFile = tempPath + fileName + ".idx";
    string dataTempFile = tempPath + fileName + ".icpi";
    if (TemporaryUse)
    {
      if (File.Exists(indexFile))
        File.Delete(indexFile);
      if (File.Exists(dataTempFile))
        File.Delete(dataTempFile);
    }
    FileIndex index = new FileIndex(indexFile, dataTempFile);
    if (_fileIndices == null)
      _fileIndices = new Dictionary<string, FileIndex>();

    // Dictionary.Add throws if this name is already registered, so call RemoveFile or Clear before
    // indexing the same file again.
    _fileIndices.Add(dataFileName, index);
    StartWritingIndexedCpi(dataFileName);
  }

  public void FinishIndexing(string cpiFile)
  {
    FinishWritingIndexedCpi(cpiFile);
  }

  public void StartWritingIndexedCpi(string cpixmlFile)
  {
    FileIndex foundFileIndex = GetFileIndex(cpixmlFile);

    // If the name is not registered, IdxSerializer keeps whatever serializer it held before.
    if (foundFileIndex != null)
    {
      IdxSerializer = new IndexedSerializer(foundFileIndex);
      IdxSerializer.KeepDataFileOpen = true;
      IdxSerializer.WriteIndexFile = false;
    }
  }

  public void FinishWritingIndexedCpi(string cpixmlFile)
  {
    // Stores the serializer's final FileIndex back under the same key; SetFileIndex ignores keys
    // that are not registered, and a serializer dropped after a failed entry stores nothing.
    SetFileIndex(cpixmlFile, IdxSerializer?.FileIdx);
  }

  private FileIndex GetFileIndex(string fileName)
  {
    FileIndex foundFileIndex = null;
    // This gives null both when nothing was ever indexed and when the name is unknown.
    if (_fileIndices != null && !_fileIndices.TryGetValue(fileName, out foundFileIndex))
      foundFileIndex = null;

    return foundFileIndex;
  }

  private void SetFileIndex(string fileName, FileIndex fileIndex)
  {
    if (fileIndex == null)
      return;
    // Only a name that is already registered is updated; an unknown name is never added here.
    if (_fileIndices != null && _fileIndices.ContainsKey(fileName))
    {
      _fileIndices[fileName] = fileIndex;
    }
  }

  public void WriteToDataFile(ICpiObjectSection objectSection)
  {
    // A serializer dropped after a failed entry writes nothing more.
    if (IdxSerializer == null)
      return;
    // Every write is bracketed by StartDataAccess and EndDataAccess, and a failed entry ends
    // access and drops the serializer so that later writes do nothing.
    IdxSerializer.StartDataAccess();
    CpiXmlWriter cpiXmlWriter = new CpiXmlWriter();
    var geoObjects = objectSection.GetGeometryObjects();
    MemoryStream ms;
    string id, content;
    XmlTextWriter xmlWriter;
    StreamReader reader;
    foreach (var obj in geoObjects)
    {
      id = obj.ID;
      content = string.Empty;
      // Each geometry object gets its own buffer. ConvertToCpiXmlFragment flushes the writer, and
      // the stream is then rewound and read back as a string.
      using (ms = new MemoryStream())
      {
        xmlWriter = new XmlTextWriter(ms, IdxSerializer.Encoding);
        ConvertToCpiXmlFragment(cpiXmlWriter, xmlWriter, obj);
        using (reader = new StreamReader(ms, IdxSerializer.Encoding, true))
        {
          ms.Seek(0, SeekOrigin.Begin);
          content = reader.ReadToEnd();
          reader.Close();
        }
        xmlWriter.Close();
        ms.Close();
      }

      // Objects that produce no XML are not stored.
      if (content != string.Empty)
      {
        EError res = IdxSerializer.SerializeEntry(id, FRAG_CPIGEO, content);
        if (res != EError.None)
        {
          IdxSerializer.EndDataAccess();
          IdxSerializer = null;
          id = string.Empty;
          break;
        }
      }
    }
    IdxSerializer?.EndDataAccess();
  }


  public void WriteToDataFile(ICpiPropertySection propertySection)
  {
    if (IdxSerializer == null)
      return;
    IdxSerializer.StartDataAccess();
    MemoryStream ms = null;
    XmlTextWriter xmlWriter = null;
    CpiXmlWriter cpiXmlWriter = new CpiXmlWriter();
    // Properties are grouped by runs of the same ObjID, and each run becomes one fragment. For
    // example, an order of A,A,B gives two entries, while A,B,A gives a second entry for A.
    string currId = string.Empty;
    foreach (var cpiProperty in propertySection.PropertyList)
    {
      // The buffered run is stored only when the ID changes; the empty start value keeps the first
      // property from storing an empty run.
      if (currId != cpiProperty.ObjID)
      {
        if (currId != string.Empty)
        {
          StreamReader reader = new StreamReader(ms, IdxSerializer.Encoding, true);
          ms.Seek(0, SeekOrigin.Begin);
          string content = reader.ReadToEnd();
          reader.Close();
          xmlWriter.Close();
          ms.Close();
          if (content != string.Empty)
          {
            EError res = IdxSerializer.SerializeEntry(currId, FRAG_CPIPROP, content);
            if (res != EError.None)
            {
              IdxSerializer.EndDataAccess();
              IdxSerializer = null;
              currId = string.Empty;
              break;
            }
          }
        }
        // A fresh buffer and writer start each run, since the previous ones were closed above.
        ms = new MemoryStream();
        xmlWriter = new XmlTextWriter(ms, IdxSerializer.Encoding);
        currId = cpiProperty.ObjID;
      }
      ConvertToCpiXmlFragment(cpiXmlWriter, xmlWriter, cpiProperty);
    }
    // The loop stores a run only on an ID change, so the last run is stored here. This is skipped
    // when the list is empty or after a failed entry has reset currId.
    if (currId != string.Empty && ms != null)
    {
      StreamReader reader = new StreamReader(ms, IdxSerializer.Encoding, true);
      ms.Seek(0, SeekOrigin.Begin);
      string content = reader.ReadToEnd();
      reader.Close();
      xmlWriter.Close();
      ms.Close();
      if (content != string.Empty)
      {
        EError res = IdxSerializer.SerializeEntry(currId, FRAG_CPIPROP, content);
        if (res != EError.None)
        {
          IdxSerializer.EndDataAccess();
          IdxSerializer = null;
        }
      }
    }
    IdxSerializer?.EndDataAccess();
  }


  public List<IProperty> ReadCpiProperties(string refId, string cpiXmlFile, CPI.Xml.CpiXmlReaderBase cpiXmlReader)
  {
    // Null means the file was never indexed, while an empty list means no fragment was found for
    // this object.
    FileIndex foundFileIndex = GetFileIndex(cpiXmlFile);
    if (foundFileIndex == null)
      return null;
    List<IProperty> result = new List<IProperty>();
    IndexedSerializer cpiSerializer = new IndexedSerializer(foundFileIndex);
    cpiSerializer.KeepDataFileOpen = false;
    cpiSerializer.WriteIndexFile = false;
    cpiSerializer.StartDataAccess();
    string fragment = string.Empty;
    EError res = cpiSerializer.DeserializeEntry(refId, FRAG_CPIPROP, out fragment);
    cpiSerializer.EndDataAccess();
    if (res == EError.None && !string.IsNullOrEmpty(fragment))
    {
      // The fragment is parsed as element content with no resolver, so external references in it
      // are not fetched.
      XmlTextReader xmlReader = new XmlTextReader(fragment, XmlNodeType.Element, null);
      xmlReader.XmlResolver = null;
      // A throwaway section that only collects the parsed properties.
      CpiObjectSection objSection = new CpiObjectSection();

      cpiXmlReader.ReadCpiProperties(xmlReader, objSection, refId);

      result.AddRange(objSection.PropertySection.PropertyList);
    }
    return result;
  }

  public IProperty ReadCpiProperty(string refId, string name, string cpiXmlFile, CPI.Xml.CpiXmlReaderBase cpiXmlReader)
  {
    FileIndex foundFileIndex = GetFileIndex(cpiXmlFile);
    if (foundFileIndex == null)
      return null;
    IProperty foundProperty = null;
    IndexedSerializer cpiSerializer = new IndexedSerializer(foundFileIndex);
    cpiSerializer.KeepDataFileOpen = false;
    cpiSerializer.WriteIndexFile = false;
    cpiSerializer.StartDataAccess();
    string fragment = string.Empty;
    EError res = cpiSerializer.DeserializeEntry(refId, FRAG_CPIPROP, out fragment);
    cpiSerializer.EndDataAccess();
    if (res == EError.None && !string.IsNullOrEmpty(fragment))
    {
      // This locates the property by a text search instead of parsing the whole fragment. For name
      // "Color", it cuts from name="Color" up to the next "</property>" and prefixes "<property ",
      // which rebuilds one element. Attributes that came before name are lost.
      int startPos = fragment.IndexOf(string.Format("name=\"{0}\"", name));
      if (startPos < 0)
        return null;
      string str = fragment.Substring(startPos);
      startPos = str.IndexOf("</property>");
      if (startPos < 0)
        return null;
      str = str.Substring(0, startPos);
      str = @"<property " + str + "</property>";
      XmlTextReader xmlReader = new XmlTextReader(str, XmlNodeType.Element, null);
      xmlReader.XmlResolver = null;
      CpiObjectSection objSection = new CpiObjectSection();

      cpiXmlReader.ReadCpiProperties(xmlReader, objSection, refId);

      // This can still be null if the parser produced no property with that name.
      foundProperty = objSection.PropertySection.FindProperty(refId, name);
    }
    return foundProperty;
  }

  public bool ReadCpiGeometry(IObject3D object3D, string cpiXmlFile, CPI.Xml.CpiXmlReaderBase cpiXmlReader)
  {
    FileIndex foundFileIndex = GetFileIndex(cpiXmlFile);
    if (foundFileIndex == null)
      return false;
    bool geoCreated = false;
    IndexedSerializer cpiSerializer = new IndexedSerializer(foundFileIndex);
    cpiSerializer.KeepDataFileOpen = false;
    cpiSerializer.WriteIndexFile = false;
    cpiSerializer.StartDataAccess();
    string fragment = string.Empty;
    // The geometry entry is looked up by the object's own ID, the same key that WriteToDataFile
    // used.
    EError res = cpiSerializer.DeserializeEntry(object3D.ID, FRAG_CPIGEO, out fragment);
    cpiSerializer.EndDataAccess();
    if (res == EError.None && !string.IsNullOrEmpty(fragment))
    {
      GeometryProperties geoProperties = new GeometryProperties();
      geoProperties.RefID = object3D.ID;
      geoProperties.GeometryXMLData = fragment;
      // The fragment was written in the current base unit in ConvertToCpiXmlFragment; the mesh is
      // built in the object's own unit.
      cpiXmlReader.BuildGeometry(object3D, geoProperties, Core.BaseUnit.ToString());
      geoCreated = true;
    }

    return geoCreated;
  }

  private void ConvertToCpiXmlFragment(CPI.Xml.CpiXmlWriter cpiXmlWriter, XmlTextWriter xmlWriter, CPI.IProperty cpiProperty)
  {
    cpiXmlWriter.WriteProperty(cpiProperty, xmlWriter, true);
    // The flush is needed so the memory stream holds the bytes before the caller rewinds and reads
    // it.
    xmlWriter.Flush();
  }

  private void ConvertToCpiXmlFragment(CPI.Xml.CpiXmlWriter cpiXmlWriter, XmlTextWriter xmlWriter, CPI.IGeometryObject geoObject)
  {
    cpiXmlWriter.WriteObject3DData(geoObject, xmlWriter, Core.BaseUnit.ToString(), true);
    xmlWriter.Flush();
  }
}
