// Stand-in for the xbim IFC toolkit (not served here): the model store, reading and writing IFC STEP files (ISO 10303-21), surface style colours.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.IO;

namespace Xbim.IO
{
    public enum XbimDBAccess { Read }
    public enum StorageType { Ifc }
    public enum XbimStoreType { EsentDatabase }
}


namespace Xbim.Ifc
{
    public class XbimEditorCredentials
    {
        public string ApplicationDevelopersName { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }
        public string ApplicationVersion { get; set; }
        public string EditorsFamilyName { get; set; }
        public string EditorsGivenName { get; set; }
        public string EditorsOrganisationName { get; set; }
    }

    /// <summary>
    /// UseHeuristicModelProvider does nothing in this stub, while in xbim it makes IfcStore keep
    /// small files in memory and put large ones in a database-backed model.
    /// </summary>
    public class ModelProviderFactory
    {
        /// <summary>There is one model provider here, in memory.</summary>
        public void UseHeuristicModelProvider() { }
    }

    public class IfcStore : IDisposable
    {
        static readonly Dictionary<string, Type> Ifc4Types = EntityTypes("Xbim.Ifc4."), Ifc2x3Types = EntityTypes("Xbim.Ifc2x3.");
        static readonly int[] PrefixExponents = { 18, 15, 12, 9, 6, 3, 2, 1, -1, -2, -3, -6, -9, -12, -15, -18 };
        /// <summary>Attribute counts of the entities that a created model writes, for the trailing $.</summary>
        static readonly Dictionary<string, int> AttributeCounts = new Dictionary<string, int>
        {
            { "IFCPROJECT", 9 }, { "IFCSITE", 14 }, { "IFCBUILDING", 12 }, { "IFCBUILDINGSTOREY", 10 }, { "IFCBUILDINGELEMENTPROXY", 9 },
            { "IFCRELAGGREGATES", 6 }, { "IFCRELCONTAINEDINSPATIALSTRUCTURE", 6 }, { "IFCSIUNIT", 4 }, { "IFCGEOMETRICREPRESENTATIONCONTEXT", 6 },
            { "IFCSHAPEREPRESENTATION", 4 }, { "IFCPRODUCTDEFINITIONSHAPE", 3 }, { "IFCAXIS2PLACEMENT3D", 3 }, { "IFCLOCALPLACEMENT", 2 },
            { "IFCREPRESENTATIONMAP", 2 }, { "IFCMAPPEDITEM", 2 }, { "IFCCARTESIANTRANSFORMATIONOPERATOR3DNONUNIFORM", 7 },
            { "IFCTRIANGULATEDFACESET", 5 }, { "IFCCOLOURRGB", 4 }, { "IFCSURFACESTYLERENDERING", 9 }, { "IFCSURFACESTYLE", 3 }, { "IFCSTYLEDITEM", 3 },
        };

        public static ModelProviderFactory ModelProviderFactory { get; } = new ModelProviderFactory();
        public StepFileHeader Header { get; private set; }
        public EntityCollection Instances { get; }
        public IModelFactors ModelFactors { get; private set; }
        public IGeometryStore GeometryStore { get; internal set; }
        internal bool IsIfc2x3 { get { return Header.FileSchema.StartsWith("IFC2X"); } }
        XbimEditorCredentials _credentials;

        IfcStore(XbimEditorCredentials credentials, StepFileHeader header)
        {
            _credentials = credentials;
            Header = header;
            Instances = new EntityCollection(this);
            ModelFactors = new XbimModelFactors(1.0, 1e-5);
            GeometryStore = new Xbim.ModelGeometry.Scene.XbimGeometryStore();
        }

        static Dictionary<string, Type> EntityTypes(string ns)
        {
            return typeof(IfcStore).Assembly.GetTypes().Where(t => t.Namespace != null && t.Namespace.StartsWith(ns) && !t.IsAbstract && typeof(StepEntity).IsAssignableFrom(t))
                .ToDictionary(t => t.Name.ToUpperInvariant());
        }

        /// <summary>Reads the STEP file at path into a model in memory. A file that is not ISO 10303-21 throws an XbimException.</summary>
        public static IfcStore Open(string path, XbimEditorCredentials editorDetails, double? ifcDatabaseSizeThreshHold, ReportProgressDelegate progDelegate, XbimDBAccess accessMode, int codePageOverride)
        {
            // This stub parses every file as STEP text and ignores the size threshold, access mode
            // and code page, while xbim's Open also reads ifcXML and ifcZIP files, chosen by
            // extension.
            var p = new StepParser(File.ReadAllText(path), path);
            p.Keyword("ISO-10303-21");
            p.Keyword("HEADER");
            var header = new StepFileHeader();
            for (string name; (name = p.Word()) != "ENDSEC";)
            {
                var args = p.Arguments();
                if (name == "FILE_NAME") header.TimeStamp = args[1] as string;
                if (name == "FILE_SCHEMA") header.FileSchema = ((List<object>)args[0]).OfType<string>().FirstOrDefault();
            }
            p.Expect(';');
            if (header.FileSchema == null) throw p.Error("no FILE_SCHEMA in the header");
            var model = new IfcStore(editorDetails, header);
            var types = model.IsIfc2x3 ? Ifc2x3Types : new Dictionary<string, Type>();
            p.Keyword("DATA");
            while (p.Peek() == '#')
            {
                int label = p.Label();
                p.Expect('=');
                var name = p.Word();
                Type t;
                var e = types.TryGetValue(name, out t) || Ifc4Types.TryGetValue(name, out t) ? (StepEntity)Activator.CreateInstance(t) : new StepEntity { StepName = name };
                e.Values = p.Arguments();
                model.Instances.Add(e, label);
            }
            p.Keyword("ENDSEC");
            foreach (var e in model.Instances) Resolve(model, e.Values);
            progDelegate?.Invoke(100, "Parsed");

            var lengthUnit = model.Instances.OfType<IfcSIUnit>().FirstOrDefault(u => u.UnitType == IfcUnitEnum.LENGTHUNIT);
            var prefix = lengthUnit?.Prefix;
            var context = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            model.ModelFactors = new XbimModelFactors(prefix == null ? 1.0 : Math.Pow(10, -PrefixExponents[(int)prefix.Value]), context?.Precision ?? 1e-5);
            return model;
        }

        static void Resolve(IfcStore model, List<object> values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i] is StepParser.Ref) values[i] = model.Instances[((StepParser.Ref)values[i]).Label];
                else if (values[i] is List<object>) Resolve(model, (List<object>)values[i]);
            }
        }

        /// <summary>A new empty model of the schema; the credentials go into the header when it is saved.</summary>
        public static IfcStore Create(XbimEditorCredentials credentials, XbimSchemaVersion schema, XbimStoreType storeType)
        {
            return new IfcStore(credentials, new StepFileHeader { FileSchema = schema.ToString().ToUpperInvariant() });
        }

        /// <summary>
        /// The transaction does nothing in this stub, while xbim requires an open transaction for
        /// any change to the model and throws without one, a check this stub lacks.
        /// </summary>
        public XbimTransaction BeginTransaction(string name) { return new XbimTransaction(); }

        /// <summary>
        /// This stub ignores the storage type and always writes STEP text, while xbim picks the
        /// output format from it or from the path's extension, so it can also write ifcXML or
        /// ifcZIP.
        /// </summary>
        public void SaveAs(string path, StorageType storageType)
        {
            var c = _credentials ?? new XbimEditorCredentials();
            var sb = new StringBuilder("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n");
            sb.AppendFormat("FILE_NAME({0},{1},({2}),({3}),{4},{5},'');\n", Format(Path.GetFileName(path)), Format(DateTime.Now.ToString("s")),
                Format(c.EditorsGivenName + " " + c.EditorsFamilyName), Format(c.EditorsOrganisationName), Format(c.ApplicationFullName + " " + c.ApplicationVersion), Format(c.ApplicationFullName));
            sb.AppendFormat("FILE_SCHEMA(({0}));\nENDSEC;\nDATA;\n", Format(Header.FileSchema));
            foreach (var e in Instances)
            {
                var name = e.StepName ?? e.GetType().Name.ToUpperInvariant();
                int count;
                AttributeCounts.TryGetValue(name, out count);
                var values = e.Values.Concat(Enumerable.Repeat<object>(null, Math.Max(0, count - e.Values.Count)));
                sb.AppendFormat("#{0}={1}({2});\n", e.EntityLabel, name, string.Join(",", values.Select(Format)));
            }
            sb.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            File.WriteAllText(path, sb.ToString());
        }

        static string Format(object v)
        {
            if (v == null) return "$";
            if (v == StepEntity.Derived) return "*";
            if (v is StepEntity) return "#" + ((StepEntity)v).EntityLabel;
            if (v is StepEnum) return "." + ((StepEnum)v).Name + ".";
            if (v is StepTyped) return ((StepTyped)v).TypeName + "(" + Format(((StepTyped)v).Value) + ")";
            if (v is List<object>) return "(" + string.Join(",", ((List<object>)v).Select(Format)) + ")";
            if (v is double)
            {
                var s = ((double)v).ToString("R", CultureInfo.InvariantCulture);
                return s.Contains(".") ? s : s.Contains("E") ? s.Replace("E", ".E") : s + ".";
            }
            if (v is string)
            {
                var sb = new StringBuilder("'");
                foreach (char ch in (string)v)
                    sb.Append(ch == '\'' ? "''" : ch == '\\' ? "\\\\" : ch > 126 || ch < 32 ? "\\X2\\" + ((int)ch).ToString("X4") + "\\X0\\" : ch.ToString());
                return sb.Append("'").ToString();
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Close and Dispose do nothing in this stub, since the model lives only in memory, while
        /// in xbim they close the model and release what backs it.
        /// </summary>
        public void Close() { }
        public void Dispose() { }
    }

    /// <summary>Reads the tokens of an ISO 10303-21 file.</summary>
    class StepParser
    {
        internal class Ref { public int Label; }
        readonly string _s, _path;
        int _i;

        public StepParser(string text, string path) { _s = text; _path = path; }

        public XbimException Error(string what) { return new XbimException(_path + " is not a readable IFC file: " + what + " at character " + _i); }

        void Space()
        {
            while (_i < _s.Length)
            {
                if (char.IsWhiteSpace(_s[_i])) _i++;
                else if (string.CompareOrdinal(_s, _i, "/*", 0, 2) == 0) { int e = _s.IndexOf("*/", _i + 2); _i = e < 0 ? _s.Length : e + 2; }
                else break;
            }
        }

        public char Peek() { Space(); return _i < _s.Length ? _s[_i] : '\0'; }
        public void Expect(char c) { if (Peek() != c) throw Error("'" + c + "' expected"); _i++; }
        public string Word()
        {
            Space();
            int start = _i;
            while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_' || _s[_i] == '-')) _i++;
            if (_i == start) throw Error("a name expected");
            return _s.Substring(start, _i - start).ToUpperInvariant();
        }
        public void Keyword(string word) { if (Word() != word) throw Error(word + " expected"); Expect(';'); }
        public int Label() { Expect('#'); return (int)(long)Number(); }

        /// <summary>The parenthesised attribute list of an entity, then its ';'.</summary>
        public List<object> Arguments() { var args = (List<object>)Value(); Expect(';'); return args; }

        object Number()
        {
            int start = _i;
            while (_i < _s.Length && "+-.0123456789Ee".IndexOf(_s[_i]) >= 0) _i++;
            var text = _s.Substring(start, _i - start);
            return text.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0 ? (object)double.Parse(text, CultureInfo.InvariantCulture) : long.Parse(text, CultureInfo.InvariantCulture);
        }

        object Value()
        {
            char c = Peek();
            switch (c)
            {
                case '$': _i++; return null;
                case '*': _i++; return StepEntity.Derived;
                case '#': return new Ref { Label = Label() };
                case '\'': return Text();
                case '.': { int end = _s.IndexOf('.', _i + 1); var name = _s.Substring(_i + 1, end - _i - 1); _i = end + 1; return new StepEnum(name); }
                case '"': { int end = _s.IndexOf('"', _i + 1); var hex = _s.Substring(_i + 1, end - _i - 1); _i = end + 1; return hex; }
                case '(':
                    {
                        _i++;
                        var list = new List<object>();
                        if (Peek() == ')') { _i++; return list; }
                        for (;;)
                        {
                            list.Add(Value());
                            if (Peek() == ')') { _i++; return list; }
                            Expect(',');
                        }
                    }
            }
            if (char.IsDigit(c) || c == '-' || c == '+') return Number();
            if (char.IsLetter(c))
            {
                var type = Word();
                Expect('(');
                var v = Value();
                Expect(')');
                return new StepTyped(type, v);
            }
            throw Error("a value expected");
        }

        /// <summary>A quoted string: '' is a quote, \\ a backslash, \X2\hhhh...\X0\ and \X\hh characters by code.</summary>
        string Text()
        {
            var sb = new StringBuilder();
            for (_i++; ; _i++)
            {
                if (_i >= _s.Length) throw Error("unterminated string");
                char c = _s[_i];
                if (c == '\'')
                {
                    if (_i + 1 < _s.Length && _s[_i + 1] == '\'') { sb.Append('\''); _i++; continue; }
                    _i++;
                    return sb.ToString();
                }
                if (c == '\\' && string.CompareOrdinal(_s, _i, "\\X2\\", 0, 4) == 0)
                {
                    for (_i += 4; _s[_i] != '\\'; _i += 4) sb.Append((char)Convert.ToInt32(_s.Substring(_i, 4), 16));
                    _i += 3;
                }
                else if (c == '\\' && string.CompareOrdinal(_s, _i, "\\X\\", 0, 3) == 0) { sb.Append((char)Convert.ToInt32(_s.Substring(_i + 3, 2), 16)); _i += 4; }
                else if (c == '\\' && _i + 1 < _s.Length && _s[_i + 1] == '\\') { sb.Append('\\'); _i++; }
                else sb.Append(c);
            }
        }
    }

    public class XbimColour
    {
        public XbimColour(float red, float green, float blue, float alpha) { Red = red; Green = green; Blue = blue; Alpha = alpha; }
        public float Red { get; }
        public float Green { get; }
        public float Blue { get; }
        public float Alpha { get; }
        public bool IsTransparent { get { return Alpha < 1.0f; } }
    }

    /// <summary>The colour of a surface style: its first shading or rendering colour with the alpha from its transparency;
    /// light grey for no style.</summary>
    public class XbimTexture
    {
        public int DefinedObjectId { get; set; }
        public List<XbimColour> ColourMap { get; } = new List<XbimColour>();
        public bool IsTransparent { get { return ColourMap.Any(c => c.IsTransparent); } }

        public static XbimTexture Create(IIfcSurfaceStyle style)
        {
            var texture = new XbimTexture();
            var shading = (style as IfcSurfaceStyle)?.Styles.OfType<IfcSurfaceStyleShading>().FirstOrDefault(s => s.SurfaceColour != null);
            if (shading == null) texture.ColourMap.Add(new XbimColour(0.75f, 0.75f, 0.75f, 1.0f));
            else
            {
                var c = shading.SurfaceColour;
                texture.ColourMap.Add(new XbimColour((float)(double)c.Red, (float)(double)c.Green, (float)(double)c.Blue, (float)(1.0 - (double)(shading.Transparency ?? 0.0))));
            }
            return texture;
        }
    }
}
