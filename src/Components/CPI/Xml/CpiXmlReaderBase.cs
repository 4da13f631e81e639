/*
 * Reads CPI-XML files into an in-memory model built entirely through the factory. ReadCpiFile
 * loads the whole document as an XElement tree and hands it to ReadContent, which walks it by
 * matching element names to properties found through CpiXmlWriter's reflection helpers. ReadItem
 * creates objects through the factory methods named by element names, and ReadGeometry builds
 * meshes. Reference elements become deferred fix-ups that run only after the whole tree is read,
 * so a reference may name an object defined later in the file. The id map, fix-up list, active
 * root-container transformation and interrupt flag are per-read state reset by ReadCpiFile, so one
 * instance must not read two files at once. In append mode, Append folds a newer part into the
 * existing model instead of replacing it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// CPI-XML reader: parses .cpixml files (as written by CpiXmlWriter) into CpiObjects, creating
    /// every model object through the factory, honouring read mode, geometry option, section and id
    /// filter, root-container transformation, content upgrade and interruption.
    /// </summary>
    public abstract class CpiXmlReaderBase
    {
        /// <summary>What to do with object geometry.</summary>
        public enum EGeometryOption
        {
            /// <summary>Load all geometry.</summary>
            All,
            /// <summary>Skip geometry.</summary>
            DoNotLoad
        }

        /// <summary>How a file is read.</summary>
        public enum EReadMode
        {
            /// <summary>Every file becomes a new model part.</summary>
            NewModelPart,
            /// <summary>A newer file's content is appended into the given CPIObjects.</summary>
            AppendIfNewerContent
        }

        /// <summary>
        /// Static cache shared by all readers, mapping "owner type|property|item type" to the
        /// chosen Add method (or null when none fits), so the reflection search in AddTo runs once
        /// per combination.
        /// </summary>
        private static readonly ConcurrentDictionary<string, MethodInfo> _addMethods = new ConcurrentDictionary<string, MethodInfo>();
        private readonly ICpiModelFactory _factory;
        /// <summary>
        /// Interning pool behind GetStringInstance; it grows with every distinct string read and is
        /// never cleared, so all files read by this instance share it.
        /// </summary>
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
        private readonly ModelFilter _filter = new ModelFilter();
        /// <summary>
        /// Maps "elementName|id" to each object created during the current read; the key includes
        /// the element name so equal ids on different kinds of object do not collide. It is null
        /// outside ReadCpiFile.
        /// </summary>
        private Dictionary<string, object> _ids;
        /// <summary>
        /// Deferred reference resolutions queued by ReadItem; ReadCpiFile runs them after the whole
        /// tree is read, and only when the read was not interrupted.
        /// </summary>
        private List<Action> _fixups;
        /// <summary>
        /// Rotation and translation of the innermost root container whose transformation is being
        /// applied; ReadGeometry transforms vertices only while both are non-null.
        /// </summary>
        private double[,] _rotation;
        private double[] _translation;
        /// <summary>
        /// Sticky once set, so every loop that checks Interrupted stops at its next step rather
        /// than each noticing the monitor separately.
        /// </summary>
        private bool _interrupted;

        /// <summary>Creates a reader that builds the model through the given factory.</summary>
        protected CpiXmlReaderBase(ICpiModelFactory factory)
        {
            _factory = factory;
        }

        /// <summary>The model read last, or the part to append into (AppendIfNewerContent).</summary>
        public CpiObjects CPIObjects { get; set; }

        /// <summary>Upgrade applied to every property read.</summary>
        public IContentUpgrade ContentUpgrade { get; set; }

        /// <summary>Applies each root container's transformation to its geometry while reading.</summary>
        public bool DoRootContainerTransformation { get; set; }

        /// <summary>Section and id filter.</summary>
        public ModelFilter Filter
        {
            get { return _filter; }
        }

        /// <summary>Geometry option.</summary>
        public EGeometryOption GeometryOption { get; set; }

        /// <summary>Writes timing lines to the console.</summary>
        public bool LogToConsole { get; set; }

        /// <summary>Merger that takes over the sections appended in AppendIfNewerContent mode.</summary>
        public ModelMerger ModelMerger { get; set; }

        /// <summary>Progress and cancel channel (Interrupt stops reading).</summary>
        public ProgressMonitor ProgressMonitor { get; set; }

        /// <summary>Read mode.</summary>
        public EReadMode ReadMode { get; set; }

        /// <summary>Returns one shared instance per string value.</summary>
        public string GetStringInstance(string s)
        {
            // A null string is returned as is and never enters the pool.
            if (s == null)
            {
                return null;
            }
            // The lock makes interning usable from several threads even though the rest of the
            // reader keeps unsynchronised per-read state.
            lock (_strings)
            {
                string r;
                // The first instance seen for a value becomes the shared one; later equal strings
                // return that first instance, so repeated names, types and units share memory.
                if (!_strings.TryGetValue(s, out r))
                {
                    _strings.Add(s, s);
                    r = s;
                }
                return r;
            }
        }

        /// <summary>Reads only the context header of a file; false if the file has none or cannot be read.</summary>
        public static bool ReadCpiXmlContext(string file, ref ICpiContext context)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            try
            {
                using (XmlReader r = XmlReader.Create(file, Settings()))
                {
                    // Moves to the document element; a file whose root is not cpiXml is rejected
                    // before anything is read.
                    r.MoveToContent();
                    if (r.LocalName != "cpiXml")
                    {
                        return false;
                    }
                    // Only the first child element is examined: with whitespace ignored by
                    // Settings, the first element after the root must be context, otherwise the
                    // file counts as having no header.
                    while (r.Read())
                    {
                        if (r.NodeType == XmlNodeType.Element)
                        {
                            if (r.LocalName != "context")
                            {
                                return false;
                            }
                            // A null context is created here, so callers can pass null and receive
                            // a new one through the ref parameter.
                            if (context == null)
                            {
                                context = new CpiContext();
                            }
                            // XNode.ReadFrom consumes just this element, so the rest of the file
                            // is never parsed; this keeps the header check cheap for large files.
                            ReadContext((XElement)XNode.ReadFrom(r), context, file);
                            return true;
                        }
                    }
                }
            }
            catch (XmlException)
            {
            }
            catch (IOException)
            {
            }
            return false;
        }

        /// <summary>Adds the ids of all objects defined in a file; false if it cannot be read.</summary>
        public static bool ReadIdList(string file, HashSet<string> idList)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            try
            {
                using (XmlReader r = XmlReader.Create(file, Settings()))
                {
                    while (r.Read())
                    {
                        // Elements named context or geometry are skipped themselves, and an
                        // element whose only attribute is ref is a reference rather than a
                        // definition, so its value is not counted as a defined id.
                        if (r.NodeType == XmlNodeType.Element && r.LocalName != "context" && r.LocalName != "geometry"
                            && !(r.AttributeCount == 1 && r.GetAttribute("ref") != null))
                        {
                            string id = r.GetAttribute("id");
                            if (id != null)
                            {
                                // The set ignores duplicates, so ids already present from earlier
                                // files stay single entries.
                                idList.Add(id);
                            }
                        }
                    }
                }
                // True means the file was scanned completely, even when it contained no ids.
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a file into a new model part (or, in AppendIfNewerContent mode, appends a newer
        /// file into CPIObjects); returns it, or null if the file is missing, invalid or reading
        /// was interrupted.
        /// </summary>
        public CpiObjects ReadCpiFile(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            DateTime start = DateTime.Now;
            // Append mode needs a model already set in CPIObjects; with none, the file is read as
            // a new part.
            CpiObjects existing = ReadMode == EReadMode.AppendIfNewerContent ? CPIObjects : null;
            if (existing != null)
            {
                ICpiContext ctx = new CpiContext();
                // A file not newer than the loaded part is not read at all. Because Append copies
                // the source context into the destination, re-reading the same file later ends
                // here and returns the existing part unchanged.
                if (ReadCpiXmlContext(file, ref ctx) && ctx.CreatedTime <= existing.Context.CreatedTime)
                {
                    return existing;
                }
            }
            XElement root;
            try
            {
                using (XmlReader r = XmlReader.Create(file, Settings()))
                {
                    // The whole document is loaded into memory before anything is built, so
                    // malformed XML fails before any model object exists.
                    root = XElement.Load(r);
                }
            }
            catch (XmlException e)
            {
                // Only XML syntax errors are wrapped; I/O errors propagate to the caller
                // unchanged.
                throw new ParsingCpiFileException(file + ": " + e.Message);
            }
            if (root.Name.LocalName != "cpiXml")
            {
                throw new ParsingCpiFileException(file + ": no cpiXml document");
            }
            CpiObjects model = new CpiObjects();
            XElement context = root.Element("context");
            if (context != null)
            {
                // Without a context element the file path is still recorded, so every part knows
                // where it came from.
                ReadContext(context, model.Context, file);
            }
            else
            {
                model.Context.CpiFileNameAndPath = file;
            }
            // Per-read state is reset before walking the tree; a transformation left from an
            // earlier read would otherwise move the new geometry.
            _ids = new Dictionary<string, object>();
            _fixups = new List<Action>();
            _interrupted = false;
            _rotation = null;
            _translation = null;
            // The top level starts with an empty section path and no enclosing section; both fill
            // in as ReadContent descends.
            ReadContent(model, root, new List<Type>(), null);
            if (!_interrupted)
            {
                // Fix-ups run in the order their references were met; a reference whose id was
                // never defined is silently dropped.
                foreach (Action fixup in _fixups)
                {
                    fixup();
                }
            }
            _ids = null;
            _fixups = null;
            // An interrupted read discards the half-built model, leaves the existing part as
            // CPIObjects (null in new-part mode) and returns null.
            if (_interrupted)
            {
                CPIObjects = existing;
                return null;
            }
            if (existing != null)
            {
                Append(model, existing);
            }
            else
            {
                CPIObjects = model;
            }
            if (ModelMerger != null)
            {
                // The merger is told about the resulting part in both modes; in append mode that
                // is the existing part, now holding the appended content.
                ModelMerger.RegisterModelPart(CPIObjects);
            }
            if (LogToConsole)
            {
                Console.WriteLine("Reading {0} took {1} ms", file, (int)(DateTime.Now - start).TotalMilliseconds);
            }
            return CPIObjects;
        }

        /// <summary>Reads the property elements of an XML fragment into the section's property section.</summary>
        public void ReadCpiProperties(XmlReader reader, ICpiObjectSection section, string refId)
        {
            // Steps off the node the reader is positioned on. XNode.ReadFrom below leaves the
            // reader on the node after the property, so only the other branch advances explicitly;
            // this keeps the loop from skipping or repeating nodes.
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "property")
                {
                    // These properties are not passed through the id filter, and refId serves as
                    // the object id for any property without an objID attribute.
                    IProperty p = ReadProperty((XElement)XNode.ReadFrom(reader), section, refId, false);
                    if (p != null)
                    {
                        section.PropertySection.AddProperty(p);
                    }
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Builds the object's mesh, in the object's own unit, from stored geometry XML written in
        /// the given unit (the unit the XML names comes first).
        /// </summary>
        public void BuildGeometry(IObject3D obj, GeometryProperties geometryProperties, string unit)
        {
            if (obj == null || geometryProperties == null || string.IsNullOrEmpty(geometryProperties.GeometryXMLData))
            {
                return;
            }
            XElement g = XElement.Parse(geometryProperties.GeometryXMLData);
            string id = (string)g.Attribute("id");
            // Stored geometry is used only when it is a geometry element and, when both ids are
            // present, its id equals the expected RefID; any other data is ignored without error.
            if (g.Name.LocalName != "geometry" || (id != null && geometryProperties.RefID != null && id != geometryProperties.RefID))
            {
                return;
            }
            ReadGeometry(obj, g, unit);
        }

        private static XmlReaderSettings Settings()
        {
            XmlReaderSettings s = new XmlReaderSettings();
            // DTD processing and external resolution are off, and ignoring whitespace and comments
            // lets ReadCpiXmlContext treat the first node after the root as the first element.
            s.DtdProcessing = DtdProcessing.Prohibit;
            s.XmlResolver = null;
            s.IgnoreWhitespace = true;
            s.IgnoreComments = true;
            return s;
        }

        private static void ReadContext(XElement el, ICpiContext context, string file)
        {
            SetAttributes(context, el, null);
            // The path is set after the attributes, so a path attribute stored in the file never
            // replaces the path actually read.
            context.CpiFileNameAndPath = file;
            PropertyInfo lwt = context.GetType().GetProperty("LastWriteTime");
            if (lwt != null && lwt.GetSetMethod() != null)
            {
                // LastWriteTime is not part of the contract, so it is set by reflection only when
                // the concrete context exposes a public setter.
                lwt.SetValue(context, (DateTime?)File.GetLastWriteTime(file));
            }
        }

        private static void SetAttributes(object target, XElement el, HashSet<string> skip)
        {
            foreach (XAttribute a in el.Attributes())
            {
                string n = a.Name.LocalName;
                if (skip != null && skip.Contains(n))
                {
                    continue;
                }
                // A property matching the attribute name wins; the Set… method is looked up only
                // when no such property exists.
                PropertyInfo p = CpiXmlWriter.FindProp(target.GetType(), n);
                MethodInfo set = p == null ? target.GetType().GetMethod("Set" + n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase, null, new[] { typeof(string) }, null) : null;
                // A string setter is used only when a matching parameterless getter exists, which
                // mirrors the Get…/Set… pair the writer uses to produce the attribute.
                if (set != null && target.GetType().GetMethod("Get" + n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase, null, Type.EmptyTypes, null) != null)
                {
                    // the writer's Get…/Set… string pair
                    set.Invoke(target, new object[] { a.Value });
                    continue;
                }
                // Attributes with no matching member, a read-only member or a non-scalar type are
                // ignored, so unknown attributes in newer files do not fail the read.
                if (p == null || p.GetSetMethod() == null || !CpiXmlWriter.IsScalar(p.PropertyType))
                {
                    continue;
                }
                try
                {
                    p.SetValue(target, CpiXmlWriter.Parse(a.Value, p.PropertyType));
                }
                catch (Exception)
                {
                    // a value the member rejects keeps its default
                }
            }
        }

        private bool Interrupted()
        {
            if (!_interrupted && ProgressMonitor != null && ProgressMonitor.Interrupt)
            {
                _interrupted = true;
            }
            return _interrupted;
        }

        /// <summary>
        /// Recursively fills target from el's children. path lists the interface types of the
        /// sections entered so far, for the section filter, and section is the nearest enclosing
        /// ICpiSection, passed on so property upgrades know their section.
        /// </summary>
        private void ReadContent(object target, XElement el, List<Type> path, ICpiSection section)
        {
            if (target is ICpiSection)
            {
                section = (ICpiSection)target;
            }
            IRootContainer rc = target as IRootContainer;
            // The transformation is taken over only for a root container that defines one, and
            // only when the reader is asked to apply it.
            bool transform = rc != null && DoRootContainerTransformation && rc.IsTransformationDefined();
            // The outer transformation is saved so that it becomes active again when this
            // container's children are done.
            double[,] savedRot = _rotation;
            double[] savedTrans = _translation;
            if (transform)
            {
                _rotation = rc.MatrixRotation;
                _translation = rc.Translation;
            }
            foreach (XElement child in el.Elements())
            {
                if (Interrupted())
                {
                    return;
                }
                string name = child.Name.LocalName;
                // Geometry under a 3D object is read straight into it; with DoNotLoad it is
                // skipped, leaving the object without a mesh.
                if (name == "geometry" && target is IObject3D)
                {
                    if (GeometryOption != EGeometryOption.DoNotLoad)
                    {
                        ReadGeometry((IObject3D)target, child, null);
                    }
                    continue;
                }
                PropertyInfo p = CpiXmlWriter.FindProp(target.GetType(), name);
                // Elements without a matching property are ignored, and context is never read into
                // the model, since ReadCpiFile handles it separately.
                if (p == null || name == "context")
                {
                    continue;
                }
                Type et = CpiXmlWriter.ElementType(p.PropertyType);
                if (et == null)
                {
                    object value = CpiXmlWriter.Get(p, target);
                    // A settable single-valued member is filled from its first child element when
                    // it is empty, holds a factory-made object or holds a property; other non-null
                    // values are treated as sections to descend into.
                    if (p.GetSetMethod() != null && (value == null || CpiXmlWriter.FactoryMethodFor(value.GetType()) != null || value is IProperty))
                    {
                        XElement itemEl = child.Elements().FirstOrDefault();
                        if (itemEl != null)
                        {
                            ReadItem(itemEl, path, section, item => p.SetValue(target, item));
                        }
                    }
                    else if (value != null && CpiXmlWriter.IsSection(p, value))
                    {
                        // The sub-path is a copy, so sibling sections do not see each other's
                        // types; only interface-typed members extend it, because the filter speaks
                        // in interface types.
                        List<Type> sub = new List<Type>(path);
                        if (p.PropertyType.IsInterface)
                        {
                            sub.Add(p.PropertyType);
                        }
                        if (!_filter.IsSectionExcluded(sub.ToArray()))
                        {
                            // A section keeps its existing instance: its attributes and children
                            // are read into it rather than into a newly created object.
                            SetAttributes(value, child, null);
                            ReadContent(value, child, sub, section);
                        }
                    }
                }
                else if (et == typeof(string))
                {
                    // String lists are stored as <i v="…"/> children; each value goes through
                    // AddTo like any other item.
                    foreach (XElement i in child.Elements("i"))
                    {
                        AddTo(target, p, (string)i.Attribute("v"));
                    }
                }
                else
                {
                    // Root containers hold the object data, so their list is skipped entirely when
                    // the object data section is excluded for this path.
                    if (typeof(IRootContainer).IsAssignableFrom(et) && _filter.IsSectionExcluded(path.Concat(new[] { typeof(ICpiObjectDataSection) }).ToArray()))
                    {
                        continue;
                    }
                    foreach (XElement itemEl in child.Elements())
                    {
                        if (Interrupted())
                        {
                            return;
                        }
                        ReadItem(itemEl, path, section, item => AddTo(target, p, item));
                    }
                }
            }
            // Once its geometry has been read with the transformation applied, the container's own
            // transformation is cleared, so it is not applied to the geometry a second time; then
            // the outer one is restored.
            if (transform)
            {
                rc.ResetTransformation();
                _rotation = savedRot;
                _translation = savedTrans;
            }
        }

        private void ReadItem(XElement el, List<Type> path, ICpiSection section, Action<object> attach)
        {
            string name = el.Name.LocalName;
            // Property elements in lists pass through the id filter, unlike those read by
            // ReadCpiProperties.
            if (name == "property")
            {
                IProperty prop = ReadProperty(el, section, null, true);
                if (prop != null)
                {
                    attach(prop);
                }
                return;
            }
            MethodInfo m;
            // The element name selects the factory method; elements with no factory method are
            // skipped together with their whole subtree.
            if (!CpiXmlWriter.FactoryMethods.TryGetValue(name, out m))
            {
                return;
            }
            // a reference carries only the ref attribute; a record may have a Ref member of its own (schedule)
            string reference = el.Attributes().Count() == 1 ? (string)el.Attribute("ref") : null;
            if (reference != null)
            {
                // For an element named X with ref="a" the key is "X|a"; it is looked up only when
                // the fix-ups run, after every definition in the file is registered.
                string key = name + "|" + reference;
                _fixups.Add(() =>
                {
                    object target;
                    if (_ids.TryGetValue(key, out target))
                    {
                        attach(target);
                    }
                });
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            // Factory parameters are filled from attributes of the same name (see Attr); a missing
            // attribute passes null, and values are interned.
            object[] args = ps.Select(p => (object)GetStringInstance(Attr(el, CpiXmlWriter.AttrName(p.Name)))).ToArray();
            object obj;
            try
            {
                obj = m.Invoke(_factory, args);
            }
            catch (TargetInvocationException e)
            {
                // A factory failure aborts the whole read and reports the element name, its
                // arguments and the inner message.
                throw new ParsingCpiFileException(name + " " + string.Join(",", args) + ": " + e.InnerException.Message);
            }
            // A factory may refuse an element by returning null; the element and its subtree are
            // then dropped.
            if (obj == null)
            {
                return;
            }
            // a read-only vertex set takes no new vertices, so that flag is set once the geometry is in
            SetAttributes(obj, el, new HashSet<string>(ps.Select(p => CpiXmlWriter.AttrName(p.Name)).Append("isReadOnly"), StringComparer.OrdinalIgnoreCase));
            // The object is registered before its children are read, so references resolved by the
            // later fix-ups can reach it.
            string id = CpiXmlWriter.GetId(obj);
            if (id != null)
            {
                _ids[name + "|" + id] = obj;
            }
            // Children are read before attaching, so the owner receives a fully populated object.
            ReadContent(obj, el, path, section);
            if (el.Attribute("isReadOnly") != null)
            {
                // isReadOnly is applied on its own, after the children, by passing SetAttributes a
                // copy of the element holding only that attribute.
                SetAttributes(obj, new XElement(el.Name, el.Attribute("isReadOnly")), null);
            }
            attach(obj);
        }

        private static string Attr(XElement el, string name)
        {
            // The case-insensitive match lets factory parameter names differ in case from the
            // attribute names.
            XAttribute a = el.Attributes().FirstOrDefault(x => string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            return a != null ? a.Value : null;
        }

        private IProperty ReadProperty(XElement el, ICpiSection section, string refId, bool filtered)
        {
            // The objID attribute takes precedence; refId is only a fallback for properties stored
            // without one.
            string objId = (string)el.Attribute("objID") ?? refId;
            // Properties without an object id are never filtered out.
            if (filtered && objId != null && _filter.IsIdExcluded(null, typeof(ICpiPropertySection), objId))
            {
                return null;
            }
            // A property without a type is treated as xs:string, so its text is kept as is.
            string type = (string)el.Attribute("type") ?? "xs:string";
            CpiPropertyProperties cpp = new CpiPropertyProperties(GetStringInstance((string)el.Attribute("name")), GetStringInstance(type),
                ParseValue(el.Value, type), GetStringInstance((string)el.Attribute("unit")));
            if (ContentUpgrade != null)
            {
                // The upgrade may rewrite name, type, value or unit before the property object is
                // created from them.
                ContentUpgrade.Upgrade(cpp, section, this);
            }
            IProperty prop = _factory.CreatePropertyInstance();
            prop.ObjID = GetStringInstance(objId);
            // The property is created empty by the factory and receives its id and content through
            // setters, so a factory needs no parameters for it.
            prop.Properties = cpp;
            return prop;
        }

        private object ParseValue(string s, string type)
        {
            try
            {
                switch (type)
                {
                    case "xs:double":
                    case "xs:float":
                    case "xs:decimal":
                        // xs:float and xs:decimal values are held as double, and xs:short and
                        // xs:integer as int; all parsing is culture-invariant.
                        return double.Parse(s, CultureInfo.InvariantCulture);
                    case "xs:int":
                    case "xs:integer":
                    case "xs:short":
                        return int.Parse(s, CultureInfo.InvariantCulture);
                    case "xs:long":
                        return long.Parse(s, CultureInfo.InvariantCulture);
                    case "xs:boolean":
                        return XmlConvert.ToBoolean(s);
                    case "xs:dateTime":
                    case "xs:date":
                        // RoundtripKind keeps the time zone kind the text states, such as a
                        // trailing Z for UTC.
                        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    case "xs:base64Binary":
                        return Convert.FromBase64String(s);
                }
            }
            catch (FormatException)
            {
                // a value that does not match its type stays text
            }
            catch (OverflowException)
            {
            }
            // Unknown types, and values that fail to parse, are kept as interned text. For
            // example, type xs:int with text 3000000000 overflows int and is stored as the string
            // "3000000000".
            return GetStringInstance(s);
        }

        /// <summary>Adds an item to a collection member through the best-named Add… method of its owner.</summary>
        private static void AddTo(object target, PropertyInfo p, object item)
        {
            // Nothing is added for a null item, such as a reference resolved to nothing.
            if (item == null)
            {
                return;
            }
            Type t = target.GetType();
            // The key includes the item's runtime type, because the candidate methods are filtered
            // by what that type can be passed to.
            string key = t.FullName + "|" + p.Name + "|" + item.GetType().FullName;
            // Candidates are public one-parameter Add… methods of the type and its interfaces that
            // accept the item. The longest case-insensitive common prefix between the name after
            // Add and the property name wins, with interface-typed parameters preferred on ties.
            // For property Triangles, AddTriangle scores 8 and plain Add scores 0.
            MethodInfo add = _addMethods.GetOrAdd(key, k => t.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Concat(t.GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => m.Name.StartsWith("Add") && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(item.GetType()))
                .OrderByDescending(m => CommonPrefix(m.Name.Substring(3), p.Name))
                .ThenByDescending(m => m.GetParameters()[0].ParameterType.IsInterface)
                .FirstOrDefault());
            if (add != null)
            {
                // Invocation failures are swallowed, so one refused item does not stop the rest of
                // the list.
                try
                {
                    add.Invoke(target, new[] { item });
                }
                catch (TargetInvocationException)
                {
                    // an owner that refuses the item (e.g. already holds it) keeps its state
                }
                return;
            }
            // only a member declared as a list is filled directly; a sequence view (BsItem.ObjectList) is derived
            System.Collections.IList list = typeof(System.Collections.IList).IsAssignableFrom(p.PropertyType) ? CpiXmlWriter.Get(p, target) as System.Collections.IList : null;
            // Only a modifiable, growable list is filled directly; otherwise the item is dropped.
            if (list != null && !list.IsReadOnly && !list.IsFixedSize)
            {
                list.Add(item);
            }
        }

        private static int CommonPrefix(string a, string b)
        {
            int n = 0;
            // Counts matching leading characters ignoring case: "Triangle" and "triangles" give 8,
            // and an empty string gives 0.
            while (n < a.Length && n < b.Length && char.ToLowerInvariant(a[n]) == char.ToLowerInvariant(b[n]))
            {
                n++;
            }
            return n;
        }

        private void ReadGeometry(IObject3D obj, XElement g, string unit)
        {
            double scale = 1.0;
            // The unit named on the geometry element takes precedence; the parameter is only a
            // fallback for XML that names none.
            string from = (string)g.Attribute("unit") ?? unit;
            string to = obj.Unit;
            // Coordinates are scaled only when both units are known and differ. With Scale(from)
            // 100 and Scale(to) 1, a stored x of 2.5 becomes 250.
            if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to) && from != to)
            {
                scale = QuariNex.Components.Util.Unit.Scale(QuariNex.Components.Util.Unit.ToUnit(from)) / QuariNex.Components.Util.Unit.Scale(QuariNex.Components.Util.Unit.ToUnit(to));
            }
            // the translation is in the base unit (cm), the scaled points in the object's unit; with no
            // unit to convert, both are taken as they are
            QuariNex.Components.Util.EUnit toUnit = QuariNex.Components.Util.Unit.ToUnit(to);
            // toCm turns the translation into the object's unit; it is 1 when no transformation is
            // active or the target unit is unknown.
            double toCm = _rotation != null && _translation != null && toUnit != QuariNex.Components.Util.EUnit.unknown ? QuariNex.Components.Util.Unit.Scale(toUnit) : 1.0;
            List<IVertex> vertices = new List<IVertex>();
            foreach (XElement v in g.Elements("v"))
            {
                double[] p = { Num(v, "x") * scale, Num(v, "y") * scale, Num(v, "z") * scale };
                if (_rotation != null && _translation != null)
                {
                    double[] q = new double[3];
                    for (int i = 0; i < 3; i++)
                    {
                        // Each point becomes R·p + t/toCm, rotating first and then translating.
                        // With R the identity, p (1, 0, 0), t (100, 0, 0) and toCm 100, the result
                        // is (2, 0, 0).
                        q[i] = _rotation[i, 0] * p[0] + _rotation[i, 1] * p[1] + _rotation[i, 2] * p[2] + _translation[i] / toCm;
                    }
                    p = q;
                }
                IVertex vx = _factory.CreateVertexInstance();
                vx.X = p[0];
                vx.Y = p[1];
                vx.Z = p[2];
                // The object may return an already stored vertex with the same coordinates. The
                // list keeps that shared instance in file order, because triangle, polygon and
                // face indices refer to positions in this list.
                vertices.Add(obj.Add(vx) ?? vx);
            }
            // A second pass over all children builds the primitives; v elements and unknown names
            // fall through the switch.
            foreach (XElement e in g.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "triangle":
                        obj.Add(ReadTriangle(e, vertices));
                        break;
                    case "polygon":
                        obj.Add(ReadPolygon(e, vertices));
                        break;
                    case "face":
                        obj.Add(ReadFace(e, vertices));
                        break;
                    case "solid":
                        ISolid s = _factory.CreateSolidInstance();
                        // The solid's attributes are applied before its faces are added.
                        SetAttributes(s, e, null);
                        foreach (XElement f in e.Elements("face"))
                        {
                            s.Add(ReadFace(f, vertices));
                        }
                        obj.Add(s);
                        break;
                }
            }
        }

        private static double Num(XElement e, string name)
        {
            // A missing or non-numeric coordinate attribute throws, which aborts the geometry
            // read.
            return double.Parse((string)e.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static IEnumerable<IVertex> Indices(XElement e, List<IVertex> vertices)
        {
            // Indices are space-separated positions in the vertex list; an element without a v
            // attribute yields no vertices.
            string s = (string)e.Attribute("v") ?? string.Empty;
            foreach (string x in s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = int.Parse(x, CultureInfo.InvariantCulture);
                // An out-of-range index yields null instead of throwing: "0 2 5" with four
                // vertices gives vertex 0, vertex 2 and null.
                yield return i >= 0 && i < vertices.Count ? vertices[i] : null;
            }
        }

        private ITriangle ReadTriangle(XElement e, List<IVertex> vertices)
        {
            ITriangle t = _factory.CreateTriangleInstance();
            int i = 0;
            // Only the first three indices are used; with fewer, the remaining corners stay as the
            // factory created them.
            foreach (IVertex v in Indices(e, vertices).Take(3))
            {
                t[i++] = v;
            }
            // v is excluded because it holds indices, not a value for a member of the triangle.
            SetAttributes(t, e, new HashSet<string> { "v" });
            return t;
        }

        private IPolygon ReadPolygon(XElement e, List<IVertex> vertices)
        {
            IPolygon p = _factory.CreatePolygonInstance();
            SetAttributes(p, e, new HashSet<string> { "v" });
            // Outline vertices are appended in file order, and nested triangle elements become the
            // polygon's tessellation.
            foreach (IVertex v in Indices(e, vertices))
            {
                p.AppendVertex(v);
            }
            foreach (XElement t in e.Elements("triangle"))
            {
                p.AddTriangle(ReadTriangle(t, vertices));
            }
            return p;
        }

        private IFace ReadFace(XElement e, List<IVertex> vertices)
        {
            IFace f = _factory.CreateFaceInstance();
            SetAttributes(f, e, null);
            // Triangles and polygons are added in document order; other children are ignored.
            foreach (XElement x in e.Elements())
            {
                if (x.Name.LocalName == "triangle")
                {
                    f.Add(ReadTriangle(x, vertices));
                }
                else if (x.Name.LocalName == "polygon")
                {
                    f.Add(ReadPolygon(x, vertices));
                }
            }
            return f;
        }

        /// <summary>Appends a newer part into an existing one: new items are added, known ones (same id) merged.</summary>
        private void Append(CpiObjects source, CpiObjects dest)
        {
            ICpiSection src = source.ObjectSection;
            ICpiSection dst = dest.ObjectSection;
            if (ModelMerger != null)
            {
                // The merger takes over the property, material and set sections; they are passed
                // to MergeInto as skip so they are not merged a second time.
                ModelMerger.MergePropertySection(src.PropertySection, dst.PropertySection);
                ModelMerger.MergeMaterialSection(src.MaterialSection, dst.MaterialSection);
                ModelMerger.MergeSetSection(src.SetSection, dst.SetSection);
            }
            MergeInto(source, dest, ModelMerger != null ? new object[] { src.PropertySection, src.MaterialSection, src.SetSection } : new object[0]);
            CpiContext context = dest.Context as CpiContext;
            if (context != null)
            {
                // Copying the source context gives the destination the newer creation time, which
                // the check in ReadCpiFile compares against on later appends.
                context.CopyFrom(source.Context);
            }
        }

        private static void MergeInto(object source, object dest, object[] skip)
        {
            foreach (PropertyInfo p in CpiXmlWriter.Props(source.GetType()))
            {
                // Scalars are not merged, and Parent and Context are skipped, since following
                // Parent would walk back up the tree.
                if (CpiXmlWriter.IsScalar(p.PropertyType) || p.Name == "Parent" || p.Name == "Context")
                {
                    continue;
                }
                object sv = CpiXmlWriter.Get(p, source);
                object dv = CpiXmlWriter.Get(p, dest);
                // Skipped values are matched by reference, so only the exact section objects
                // already handled by the merger are passed over.
                if (sv == null || dv == null || skip.Contains(sv))
                {
                    continue;
                }
                Type et = CpiXmlWriter.ElementType(p.PropertyType);
                if (et == null)
                {
                    // Nested sections are merged member by member; single objects made by the
                    // factory are left as they are in the destination.
                    if (CpiXmlWriter.IsSection(p, sv) && CpiXmlWriter.FactoryMethodFor(sv.GetType()) == null)
                    {
                        MergeInto(sv, dv, skip);
                    }
                    continue;
                }
                // Untyped lists are skipped, since their items could be of any kind.
                if (et == typeof(object) || et == typeof(ICpiObject))
                {
                    continue;
                }
                // The destination's items are indexed by id, so source items with the same id are
                // merged into them instead of being added twice.
                Dictionary<string, object> known = new Dictionary<string, object>();
                foreach (object d in CpiXmlWriter.Items(dv))
                {
                    string id = d == null || d is string ? null : CpiXmlWriter.GetId(d);
                    if (id != null)
                    {
                        known[id] = d;
                    }
                }
                ICpiPropertySection props = dest as ICpiPropertySection;
                // The loop runs over a copy of the source list, so it does not depend on that
                // collection staying unchanged while its items are added to the destination.
                foreach (object s in CpiXmlWriter.Items(sv).Cast<object>().ToList())
                {
                    IProperty prop = s as IProperty;
                    if (prop != null && props != null)
                    {
                        // In a property section, a property replaces any existing one with the
                        // same object id and name.
                        props.RemoveProperty(prop.ObjID, prop.Name);
                        props.AddProperty(prop);
                        continue;
                    }
                    string id = s == null || s is string ? null : CpiXmlWriter.GetId(s);
                    object existing;
                    if (id != null && known.TryGetValue(id, out existing))
                    {
                        // a known object takes the newer mesh in place of its own
                        QuariNex.Components.Model.Geometry3D.Object3D mesh = existing as QuariNex.Components.Model.Geometry3D.Object3D;
                        if (mesh != null)
                        {
                            // The known object's mesh is cleared before merging, so its geometry
                            // comes from the newer part alone and is not appended to the old one.
                            mesh.ClearGeometry();
                        }
                        MergeInto(s, existing, skip);
                    }
                    else if (s is string ? !CpiXmlWriter.Items(dv).Cast<object>().Contains(s) : true)
                    {
                        AddTo(dest, p, s);
                    }
                }
            }
        }
    }
}
