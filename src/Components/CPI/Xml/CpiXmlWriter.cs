/*
 * Serializes a model object graph to XML by reflection, and also writes single properties or one
 * object's mesh as fragments. WriteModel resets the per-run `_written` set, writes the root and a
 * context element, then recurses through WriteAttributesAndChildren. For each object that
 * recursion writes attributes, then section members, then single object members, then collections,
 * with WriteItem choosing between a full element and a `ref` element. Meshes go through
 * WriteObject3DData, which numbers vertices first so that triangles and polygons can refer to them
 * by index. The static reflection and Format/Parse helpers are cached per type and shared with the
 * reader.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using QuariNex.Components.Util;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// CPI-XML writer: whole models (through Common.WriteToFile) and single properties or object
    /// geometry as fragments. One element per model class named after its factory method, scalar
    /// values as attributes, children below wrapper elements named after the owning member.
    /// </summary>
    public class CpiXmlWriter
    {
        /// <summary>
        /// Map from element name to factory method, filled on the first access of FactoryMethods;
        /// its keys compare case-insensitively.
        /// </summary>
        private static Dictionary<string, MethodInfo> _factoryMethods;
        /// <summary>
        /// Cache of FactoryMethodFor results per runtime type; types with no matching factory
        /// method are cached as null.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, MethodInfo> _factoryByType = new ConcurrentDictionary<Type, MethodInfo>();
        /// <summary>
        /// Cache of Props results per type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _props = new ConcurrentDictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// Objects already written in full during the current WriteModel run, compared by reference
        /// so that overridden Equals cannot merge distinct objects; a later occurrence becomes a
        /// `ref` element or is skipped.
        /// </summary>
        private readonly HashSet<object> _written = new HashSet<object>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Whether a member named BsSection is written; set by each WriteModel call.
        /// </summary>
        private bool _writeBs;

        /// <summary>Progress channel; the current file is reported to it.</summary>
        public ProgressMonitor ProgressMonitor { get; set; }

        /// <summary>Writes one property as a property element (fragment: without objID).</summary>
        public void WriteProperty(IProperty prop, XmlWriter writer, bool fragment)
        {
            // name first: CpiIndexedSerializer.ReadCpiProperty cuts the element at name="…".
            writer.WriteStartElement("property");
            // The name attribute is always present, empty when the name is null.
            writer.WriteAttributeString("name", prop.Name ?? string.Empty);
            // objID is written only in a full model, never in a fragment.
            if (!fragment && prop.ObjID != null)
            {
                writer.WriteAttributeString("objID", prop.ObjID);
            }
            // A null DataType is written as "xs:string".
            writer.WriteAttributeString("type", prop.DataType ?? "xs:string");
            if (!string.IsNullOrEmpty(prop.Unit))
            {
                writer.WriteAttributeString("unit", prop.Unit);
            }
            // WriteString escapes the text; a null value gives empty content.
            writer.WriteString(Format(prop.Value) ?? string.Empty);
            // A full end tag keeps an empty value as a start tag and end tag rather than a
            // self-closing element.
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Writes the mesh of an object as a geometry element in the given unit; as a fragment it
        /// also carries the object's id.
        /// </summary>
        public void WriteObject3DData(IGeometryObject obj, XmlWriter writer, string unit, bool fragment)
        {
            // Geometry objects that are not IObject3D produce no output.
            IObject3D o = obj as IObject3D;
            if (o == null)
            {
                return;
            }
            // Coordinates are scaled only when both units are given and differ; for example, if
            // Scale(source) is 1 and Scale(target) is 0.001, each coordinate is multiplied by
            // 1000.
            double scale = 1.0;
            if (!string.IsNullOrEmpty(unit) && !string.IsNullOrEmpty(o.Unit) && unit != o.Unit)
            {
                scale = QuariNex.Components.Util.Unit.Scale(QuariNex.Components.Util.Unit.ToUnit(o.Unit)) / QuariNex.Components.Util.Unit.Scale(QuariNex.Components.Util.Unit.ToUnit(unit));
            }
            // Each vertex object's index is its position in first-seen order, with vertices keyed
            // by reference.
            Dictionary<IVertex, int> index = new Dictionary<IVertex, int>(ReferenceEqualityComparer.Instance);
            List<IVertex> vertices = new List<IVertex>();
            // Skips null vertices and vertices already indexed, so each vertex gets one index.
            Action<IVertex> collect = v =>
            {
                if (v != null && !index.ContainsKey(v))
                {
                    index.Add(v, vertices.Count);
                    vertices.Add(v);
                }
            };
            // Vertices are gathered from all triangles, including face, solid and tessellation
            // triangles, then from all polygons, then from the loose vertex list. Every vertex a
            // written triangle or polygon uses therefore has an index before any output is
            // written.
            foreach (ITriangle t in AllTriangles(o))
            {
                for (int i = 0; i < 3; i++)
                {
                    collect(t[i]);
                }
            }
            foreach (IPolygon p in AllPolygons(o))
            {
                for (int i = 0; i < p.Length; i++)
                {
                    collect(p.Vertex(i));
                }
            }
            foreach (IVertex v in o.Vertices)
            {
                collect(v);
            }
            writer.WriteStartElement("geometry");
            // Uses the requested unit, or the object's own unit when none is requested.
            writer.WriteAttributeString("unit", string.IsNullOrEmpty(unit) ? o.Unit : unit);
            // Only a fragment carries the id here; in a model the enclosing element holds the
            // object's attributes.
            if (fragment)
            {
                writer.WriteAttributeString("id", o.ID);
            }
            // Vertices are written in index order, so the n-th `v` element (counting from 0) is
            // index n.
            foreach (IVertex v in vertices)
            {
                writer.WriteStartElement("v");
                writer.WriteAttributeString("x", CpiXmlConvert.ToString(v.X * scale));
                writer.WriteAttributeString("y", CpiXmlConvert.ToString(v.Y * scale));
                writer.WriteAttributeString("z", CpiXmlConvert.ToString(v.Z * scale));
                writer.WriteEndElement();
            }
            // Only the object's own triangles appear here; face triangles are nested in face
            // elements and tessellation triangles in polygon elements.
            foreach (ITriangle t in o.Triangles)
            {
                WriteTriangle(t, index, writer);
            }
            foreach (IPolygon p in o.Polygons)
            {
                WritePolygon(p, index, writer);
            }
            foreach (IFace f in o.Faces)
            {
                WriteFace(f, index, writer);
            }
            // Each solid becomes an element holding its attributes and its faces, which use the
            // same vertex indexes.
            foreach (ISolid s in o.Solids)
            {
                writer.WriteStartElement("solid");
                WriteAttributes(s, writer, null);
                foreach (IFace f in s.Faces)
                {
                    WriteFace(f, index, writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Runs one whole-model write. `_written` is cleared before and after, so objects from an
        /// earlier run never turn into refs. Because the writer keeps this per-run state in fields,
        /// one instance handles one model at a time.
        /// </summary>
        internal void WriteModel(ICpiObjects model, XmlWriter writer, bool writeBs)
        {
            _written.Clear();
            _writeBs = writeBs;
            writer.WriteStartDocument();
            writer.WriteStartElement("cpiXml");
            writer.WriteAttributeString("version", "1.0");
            // The context holds only attributes: settable scalar properties except LastWriteTime
            // and CpiFileNameAndPath, with null values omitted.
            if (model.Context != null)
            {
                writer.WriteStartElement("context");
                foreach (PropertyInfo p in Props(model.Context.GetType()))
                {
                    if (IsScalar(p.PropertyType) && p.GetSetMethod() != null && p.Name != "LastWriteTime" && p.Name != "CpiFileNameAndPath")
                    {
                        string s = Format(Get(p, model.Context));
                        if (s != null)
                        {
                            writer.WriteAttributeString(AttrName(p.Name), s);
                        }
                    }
                }
                writer.WriteEndElement();
            }
            // The model is written with no factory method, so its attributes and children go
            // directly on the cpiXml root.
            WriteAttributesAndChildren(model, writer, null);
            writer.WriteEndElement();
            writer.WriteEndDocument();
            _written.Clear();
        }

        #region shared reflection helpers (also used by the reader)

        /// <summary>
        /// Collects the ICpiModelFactory methods named Create…Instance. A length above 14, which is
        /// 6 for "Create" plus 8 for "Instance", guarantees a non-empty middle. A later method with
        /// the same element name replaces an earlier one.
        /// </summary>
        internal static Dictionary<string, MethodInfo> FactoryMethods
        {
            get
            {
                if (_factoryMethods == null)
                {
                    Dictionary<string, MethodInfo> map = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
                    foreach (MethodInfo m in typeof(ICpiModelFactory).GetMethods())
                    {
                        if (m.Name.StartsWith("Create") && m.Name.EndsWith("Instance") && m.Name.Length > 14)
                        {
                            map[ElementName(m)] = m;
                        }
                    }
                    _factoryMethods = map;
                }
                return _factoryMethods;
            }
        }

        internal static string ElementName(MethodInfo factoryMethod)
        {
            // Strips "Create" and "Instance" and lowercases the first letter; for example,
            // CreateClashGroupInstance gives "clashGroup".
            string n = factoryMethod.Name.Substring(6, factoryMethod.Name.Length - 14);
            return char.ToLowerInvariant(n[0]) + n.Substring(1);
        }

        /// <summary>The factory method whose product is the most specific one the type implements.</summary>
        internal static MethodInfo FactoryMethodFor(Type t)
        {
            // Candidates are factory methods whose return type the given type implements. A
            // candidate is dropped if its return type is a base of another candidate's, which
            // leaves the most specific ones. Among those, the return type named "I" plus the
            // type's name wins, otherwise the alphabetically first; null means the type has no
            // factory.
            return _factoryByType.GetOrAdd(t, type =>
            {
                List<MethodInfo> c = FactoryMethods.Values.Where(m => m.ReturnType.IsAssignableFrom(type)).ToList();
                c = c.Where(m => !c.Any(o => o != m && m.ReturnType != o.ReturnType && m.ReturnType.IsAssignableFrom(o.ReturnType))).ToList();
                return c.FirstOrDefault(m => m.ReturnType.Name == "I" + type.Name) ?? c.OrderBy(m => m.Name).FirstOrDefault();
            });
        }

        /// <summary>
        /// A name whose letters are all uppercase is lowercased whole ("ID" gives "id"); otherwise
        /// only the first letter is lowercased ("ObjID" gives "objID"). An empty name returns an
        /// empty string through the first branch.
        /// </summary>
        internal static string AttrName(string propName)
        {
            if (propName.All(ch => !char.IsLetter(ch) || char.IsUpper(ch)))
            {
                return propName.ToLowerInvariant();
            }
            return char.ToLowerInvariant(propName[0]) + propName.Substring(1);
        }

        /// <summary>
        /// Grouping by name keeps the first occurrence, so a public class property wins over an
        /// interface property of the same name; indexers and properties without a public getter are
        /// excluded.
        /// </summary>
        internal static PropertyInfo[] Props(Type t)
        {
            // interface properties come after the public ones, so explicit implementations (views) are seen too
            return _props.GetOrAdd(t, type => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Concat(type.GetInterfaces().SelectMany(i => i.GetProperties()))
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null)
                .GroupBy(p => p.Name).Select(g => g.First()).ToArray());
        }

        /// <summary>
        /// Matches names case-insensitively over the same list that Props returns.
        /// </summary>
        internal static PropertyInfo FindProp(Type t, string name)
        {
            return Props(t).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A getter that throws is treated as null, so that member is omitted from the output.
        /// </summary>
        internal static object Get(PropertyInfo p, object obj)
        {
            try
            {
                return p.GetValue(obj);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Nullable types are unwrapped first; double[], double[,] and int[] count as scalars and
        /// are written as attributes through Format.
        /// </summary>
        internal static bool IsScalar(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(double[]) || t == typeof(double[,]) || t == typeof(int[]);
        }

        /// <summary>
        /// Recognizes a section by the "Section" suffix on either the declared type or the runtime
        /// type.
        /// </summary>
        internal static bool IsSection(PropertyInfo p, object value)
        {
            return p.PropertyType.Name.EndsWith("Section") || (value != null && value.GetType().Name.EndsWith("Section"));
        }

        /// <summary>Element type of a collection type (dictionary values for dictionaries); null if none.</summary>
        internal static Type ElementType(Type t)
        {
            // Strings are excluded even though they are enumerable. For an interface type the type
            // itself is added, since GetInterfaces does not return it. IDictionary<,> is checked
            // before IEnumerable<> so that dictionaries yield their value type rather than
            // KeyValuePair; a non-generic enumerable yields null.
            if (t == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(t))
            {
                return null;
            }
            IEnumerable<Type> ifaces = t.IsInterface ? new[] { t }.Concat(t.GetInterfaces()) : t.GetInterfaces();
            Type dict = ifaces.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (dict != null)
            {
                return dict.GetGenericArguments()[1];
            }
            Type en = ifaces.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return en != null ? en.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// Non-generic dictionaries are checked first, then a generic IDictionary&lt;,&gt; through
        /// its Values property by reflection; any other collection is enumerated as it is.
        /// </summary>
        internal static IEnumerable Items(object collection)
        {
            IDictionary d = collection as IDictionary;
            if (d != null)
            {
                return d.Values;
            }
            Type dict = collection.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (dict != null)
            {
                return (IEnumerable)dict.GetProperty("Values").GetValue(collection);
            }
            return (IEnumerable)collection;
        }

        /// <summary>
        /// Uses ICpiObject.ID, else a string ID property found case-insensitively, else null.
        /// </summary>
        internal static string GetId(object obj)
        {
            ICpiObject co = obj as ICpiObject;
            if (co != null)
            {
                return co.ID;
            }
            PropertyInfo p = FindProp(obj.GetType(), "ID");
            return p != null && p.PropertyType == typeof(string) ? Get(p, obj) as string : null;
        }

        /// <summary>
        /// Null returns null, which callers use to omit the attribute or text.
        /// </summary>
        internal static string Format(object v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is double)
            {
                return CpiXmlConvert.ToString((double)v);
            }
            if (v is float)
            {
                // The "R" format lets a float parse back to the same value.
                return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            }
            if (v is bool)
            {
                return (bool)v ? "true" : "false";
            }
            if (v is DateTime)
            {
                // The "o" format keeps the DateTime kind, which Parse restores with RoundtripKind.
                return ((DateTime)v).ToString("o", CultureInfo.InvariantCulture);
            }
            if (v is byte[])
            {
                return Convert.ToBase64String((byte[])v);
            }
            if (v is double[])
            {
                return string.Join(" ", ((double[])v).Select(CpiXmlConvert.ToString));
            }
            if (v is int[])
            {
                return string.Join(" ", ((int[])v).Select(i => i.ToString(CultureInfo.InvariantCulture)));
            }
            // Elements in a row are joined by spaces and rows by semicolons, so a 2×2 matrix
            // becomes "a b;c d".
            double[,] m = v as double[,];
            if (m != null)
            {
                List<string> rows = new List<string>();
                for (int r = 0; r < m.GetLength(0); r++)
                {
                    rows.Add(string.Join(" ", Enumerable.Range(0, m.GetLength(1)).Select(c => CpiXmlConvert.ToString(m[r, c]))));
                }
                return string.Join(";", rows);
            }
            IFormattable f = v as IFormattable;
            // Other formattable values use the invariant culture, so the output does not depend on
            // the machine's locale.
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
        }

        /// <summary>
        /// Reverses Format for the given target type; nullable targets parse as their underlying
        /// type.
        /// </summary>
        internal static object Parse(string s, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string))
            {
                return s;
            }
            if (t.IsEnum)
            {
                // Enum names are matched case-insensitively.
                return Enum.Parse(t, s, true);
            }
            if (t == typeof(DateTime))
            {
                return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (t == typeof(TimeSpan))
            {
                return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Guid))
            {
                return Guid.Parse(s);
            }
            if (t == typeof(byte[]))
            {
                return Convert.FromBase64String(s);
            }
            if (t == typeof(double[]))
            {
                return Split(s, ' ').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }
            if (t == typeof(int[]))
            {
                return Split(s, ' ').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }
            if (t == typeof(double[,]))
            {
                // The column count comes from the first row. Extra entries in longer rows are
                // dropped and shorter rows keep zeros, so "1 2;3" gives a 2×2 matrix with m[1,1] =
                // 0, and an empty string gives a 0×0 matrix.
                string[][] rows = Split(s, ';').Select(r => Split(r, ' ')).ToArray();
                double[,] m = new double[rows.Length, rows.Length == 0 ? 0 : rows[0].Length];
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length && c < m.GetLength(1); c++)
                    {
                        m[r, c] = double.Parse(rows[r][c], CultureInfo.InvariantCulture);
                    }
                }
                return m;
            }
            // Remaining types, such as primitives and decimal, go through Convert.ChangeType with
            // the invariant culture.
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        private static string[] Split(string s, char sep)
        {
            // Removing empty entries means repeated or trailing separators produce no empty tokens
            // to parse.
            return s.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion

        /// <summary>
        /// Must run right after WriteStartElement, because XML attributes cannot follow content.
        /// The case-insensitive `done` set ensures each attribute name is written only once.
        /// </summary>
        private void WriteAttributes(object obj, XmlWriter writer, MethodInfo factoryMethod)
        {
            HashSet<string> done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (factoryMethod != null)
            {
                // constructor arguments first, taken from the product interface where it has them
                foreach (ParameterInfo pi in factoryMethod.GetParameters())
                {
                    // Each constructor parameter is looked up as a property on the product
                    // interface and its interfaces ignoring case, then on the runtime type.
                    PropertyInfo p = new[] { factoryMethod.ReturnType }.Concat(factoryMethod.ReturnType.GetInterfaces())
                        .Select(i => i.GetProperty(pi.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                        .FirstOrDefault(x => x != null) ?? FindProp(obj.GetType(), pi.Name);
                    string s = p != null ? Format(Get(p, obj)) : null;
                    if (s != null)
                    {
                        writer.WriteAttributeString(AttrName(pi.Name), s);
                    }
                    // The parameter name is marked done even when its value is null, so a
                    // same-named property is not written later.
                    done.Add(AttrName(pi.Name));
                }
            }
            foreach (PropertyInfo p in Props(obj.GetType()))
            {
                // Only settable scalars are written. A property named v is skipped so it cannot
                // collide with the vertex-index attribute that WriteTriangle and WritePolygon
                // write before calling this method; XmlWriter rejects duplicate attributes.
                if (IsScalar(p.PropertyType) && p.GetSetMethod() != null && !done.Contains(AttrName(p.Name)) && p.Name != "v")
                {
                    string s = Format(Get(p, obj));
                    if (s != null)
                    {
                        writer.WriteAttributeString(AttrName(p.Name), s);
                    }
                    done.Add(AttrName(p.Name));
                }
            }
            // a string kept through a Get…/Set… method pair (ClashGroup's set reference) is an attribute too
            foreach (MethodInfo g in obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name.StartsWith("Get") && m.ReturnType == typeof(string) && m.GetParameters().Length == 0))
            {
                string n = AttrName(g.Name.Substring(3));
                // The getter is invoked only when a matching Set…(string) exists and the name has
                // not already been written; a null result writes nothing.
                string s = obj.GetType().GetMethod("Set" + g.Name.Substring(3), new[] { typeof(string) }) != null && !done.Contains(n) ? (string)g.Invoke(obj, null) : null;
                if (s != null)
                {
                    writer.WriteAttributeString(n, s);
                }
            }
        }

        /// <summary>
        /// Writes the object's attributes, then sections, single members and collections, in that
        /// order.
        /// </summary>
        private void WriteAttributesAndChildren(object obj, XmlWriter writer, MethodInfo factoryMethod)
        {
            WriteAttributes(obj, writer, factoryMethod);
            // Parent and Context are excluded so that traversal never climbs back up the tree.
            PropertyInfo[] props = Props(obj.GetType()).Where(p => !IsScalar(p.PropertyType) && p.Name != "Parent" && p.Name != "Context").ToArray();
            // sections first, then single members, then collections
            foreach (PropertyInfo p in props)
            {
                object value = Get(p, obj);
                // This pass takes only non-collection values that are not factory products and are
                // recognized as sections.
                if (value == null || ElementType(p.PropertyType) != null || FactoryMethodFor(value.GetType()) != null || !IsSection(p, value))
                {
                    continue;
                }
                // a section is written once: back-references (a merged property section's ParentSection) are skipped
                if ((p.Name == "BsSection" && !_writeBs) || IsEmptySection(value) || !_written.Add(value))
                {
                    continue;
                }
                // Sections have no factory method, so the element is named after the member.
                writer.WriteStartElement(AttrName(p.Name));
                WriteAttributesAndChildren(value, writer, null);
                writer.WriteEndElement();
            }
            foreach (PropertyInfo p in props)
            {
                // a member with an id beside it (a bs item's Container and ContainerID) is kept by the id
                if (p.GetSetMethod() == null || ElementType(p.PropertyType) != null || FindProp(obj.GetType(), p.Name + "ID") != null)
                {
                    continue;
                }
                object value = Get(p, obj);
                // Only properties and factory products are written as single members; other values
                // are ignored.
                if (value != null && (value is IProperty || FactoryMethodFor(value.GetType()) != null))
                {
                    // a member typed as a plain object (a clash's LeftObject) is a reference, as in collections
                    writer.WriteStartElement(AttrName(p.Name));
                    WriteItem(value, writer, p.PropertyType == typeof(object) || p.PropertyType == typeof(ICpiObject));
                    writer.WriteEndElement();
                }
            }
            // An IObject3D ends here, so its triangle, polygon, face and solid collections are not
            // walked as ordinary collections.
            if (obj is IObject3D)
            {
                // the mesh is written explicitly, not through the geometry collections
                WriteObject3DData((IObject3D)obj, writer, ((IObject3D)obj).Unit, false);
                return;
            }
            // several members may show the same items (views); each item goes under the first one only,
            // a property section's under the contract's PropertyList, which every property section reads
            HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            // Holds string-list entries already written, each prefixed with its member's first
            // letter.
            HashSet<string> seenIds = new HashSet<string>();
            // All strings held in this object's string collections; used below to recognize
            // records the owner also keeps by id.
            HashSet<string> ownIds = new HashSet<string>(props.Where(p => ElementType(p.PropertyType) == typeof(string)).Select(p => Get(p, obj)).Where(v => v != null).SelectMany(v => Items(v).OfType<string>()));
            // Sorting by a boolean key puts PropertyList first for property sections;
            // OrderByDescending is stable, so the other members keep their order.
            foreach (PropertyInfo p in props.OrderByDescending(x => obj is ICpiPropertySection && x.Name == "PropertyList"))
            {
                Type et = ElementType(p.PropertyType);
                if (et == null)
                {
                    continue;
                }
                object value = Get(p, obj);
                if (value == null)
                {
                    continue;
                }
                // Drops nulls and items already written under an earlier member. A string "x" from
                // a member starting with S is keyed as "Sx", so two members sharing an initial
                // share keys.
                List<object> items = Items(value).Cast<object>().Where(i => i != null && !(i is string ? seenIds.Contains(p.Name[0] + (string)i) : seen.Contains(i))).ToList();
                if (et == typeof(string))
                {
                    // string lists are keyed by the member's initial so that different id lists stay apart
                    seenIds.UnionWith(items.Select(i => p.Name[0] + (string)i));
                    // An empty string list writes no element.
                    if (items.Count > 0)
                    {
                        writer.WriteStartElement(AttrName(p.Name));
                        foreach (object s in items)
                        {
                            writer.WriteStartElement("i");
                            writer.WriteAttributeString("v", (string)s);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    continue;
                }
                // members typed as plain objects (ICpiObject, object) are references, not owned children,
                // and so are records the owner also keeps by id (a clash stack's sets beside its set ids)
                bool refOnly = et == typeof(object) || et == typeof(ICpiObject) || (items.Count > 0 && items.All(i => ownIds.Contains(GetId(i) ?? string.Empty)));
                // Keeps properties and factory products; an item that would only become a ref is
                // kept only if it has an id, since WriteItem writes nothing for a ref without one.
                items = items.Where(i => i is IProperty || (FactoryMethodFor(i.GetType()) != null && (!(refOnly || _written.Contains(i)) || GetId(i) != null))).ToList();
                if (items.Count == 0)
                {
                    continue;
                }
                // Items are marked after filtering, so later members showing the same items skip
                // them.
                seen.UnionWith(items);
                writer.WriteStartElement(AttrName(p.Name));
                foreach (object item in items)
                {
                    WriteItem(item, writer, refOnly);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A section counts as empty only if it has a public parameterless IsEmpty returning true
        /// and no settable scalar with a non-null value.
        /// </summary>
        private static bool IsEmptySection(object section)
        {
            MethodInfo isEmpty = section.GetType().GetMethod("IsEmpty", Type.EmptyTypes);
            return isEmpty != null && isEmpty.ReturnType == typeof(bool) && (bool)isEmpty.Invoke(section, null)
                && !Props(section.GetType()).Any(p => IsScalar(p.PropertyType) && p.GetSetMethod() != null && Get(p, section) != null);
        }

        /// <summary>
        /// Properties are always written in full with objID and are not tracked. A factory product
        /// becomes a `ref` element when refOnly is set or it was already written; without an id
        /// nothing is written.
        /// </summary>
        private void WriteItem(object item, XmlWriter writer, bool refOnly)
        {
            IProperty prop = item as IProperty;
            if (prop != null)
            {
                WriteProperty(prop, writer, false);
                return;
            }
            MethodInfo m = FactoryMethodFor(item.GetType());
            string id = GetId(item);
            if (refOnly || _written.Contains(item))
            {
                if (id != null)
                {
                    writer.WriteStartElement(ElementName(m));
                    writer.WriteAttributeString("ref", id);
                    writer.WriteEndElement();
                }
                return;
            }
            // Marking the item before recursing means a cycle back to it produces a ref instead of
            // endless recursion.
            _written.Add(item);
            writer.WriteStartElement(ElementName(m));
            WriteAttributesAndChildren(item, writer, m);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Used only to gather vertices: covers the object's triangles, face and solid triangles,
        /// and polygon tessellations, with nulls removed.
        /// </summary>
        private static IEnumerable<ITriangle> AllTriangles(IObject3D o)
        {
            IEnumerable<IFace> faces = o.Faces.Concat(o.Solids.SelectMany(s => s.Faces));
            return o.Triangles.Concat(faces.SelectMany(f => f.Triangles)).Concat(AllPolygons(o).SelectMany(p => p.Tessellation)).Where(t => t != null);
        }

        /// <summary>
        /// Covers the object's polygons and those of its faces and its solids' faces, with nulls
        /// removed.
        /// </summary>
        private static IEnumerable<IPolygon> AllPolygons(IObject3D o)
        {
            IEnumerable<IFace> faces = o.Faces.Concat(o.Solids.SelectMany(s => s.Faces));
            return o.Polygons.Concat(faces.SelectMany(f => f.Polygons)).Where(p => p != null);
        }

        private void WriteTriangle(ITriangle t, Dictionary<IVertex, int> index, XmlWriter writer)
        {
            if (t == null)
            {
                return;
            }
            writer.WriteStartElement("triangle");
            // Three space-separated vertex indexes, written before WriteAttributes so the
            // attribute order stays fixed.
            writer.WriteAttributeString("v", string.Join(" ", Enumerable.Range(0, 3).Select(i => Idx(t[i], index))));
            WriteAttributes(t, writer, null);
            writer.WriteEndElement();
        }

        private void WritePolygon(IPolygon p, Dictionary<IVertex, int> index, XmlWriter writer)
        {
            if (p == null)
            {
                return;
            }
            writer.WriteStartElement("polygon");
            // One index for each polygon vertex, p.Length in all.
            writer.WriteAttributeString("v", string.Join(" ", Enumerable.Range(0, p.Length).Select(i => Idx(p.Vertex(i), index))));
            WriteAttributes(p, writer, null);
            // Tessellation triangles are nested inside their polygon element.
            foreach (ITriangle t in p.Tessellation)
            {
                WriteTriangle(t, index, writer);
            }
            writer.WriteEndElement();
        }

        private void WriteFace(IFace f, Dictionary<IVertex, int> index, XmlWriter writer)
        {
            if (f == null)
            {
                return;
            }
            writer.WriteStartElement("face");
            WriteAttributes(f, writer, null);
            foreach (ITriangle t in f.Triangles)
            {
                WriteTriangle(t, index, writer);
            }
            foreach (IPolygon p in f.Polygons)
            {
                WritePolygon(p, index, writer);
            }
            writer.WriteEndElement();
        }

        private static string Idx(IVertex v, Dictionary<IVertex, int> index)
        {
            int i;
            // "-1" marks a null vertex or one that was not indexed.
            return v != null && index.TryGetValue(v, out i) ? i.ToString(CultureInfo.InvariantCulture) : "-1";
        }
    }
}
