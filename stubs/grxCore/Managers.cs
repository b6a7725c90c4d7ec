// Stand-in for the native engine grxCore: selection, BCF, colour coding, the property-manager index and prefabs, kept in the same model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace grxCore
{
    internal class SelectionNode : NativeObject
    {
        public string Type;
        public SpatialNode Node;
    }

    /// <summary>The selections are the scene's selected flags, read in scene order.</summary>
    internal class SelectManagerNode : NativeObject
    {
        private readonly Engine engine;
        private readonly Dictionary<SpatialNode, SelectionNode> known = new Dictionary<SpatialNode, SelectionNode>();
        private List<SelectionNode> selections = new List<SelectionNode>();

        public SelectManagerNode(Engine engine)
        {
            this.engine = engine;
        }

        public List<SelectionNode> Refresh()
        {
            selections = engine.Database.AllNodes().Where(n => n.Selected).Select(SelectionOf).ToList();
            return selections;
        }

        public void Clear()
        {
            foreach (SelectionNode selection in known.Values)
            {
                selection.Release();
            }
            known.Clear();
            selections.Clear();
        }

        /// <summary>A node keeps one selection object, so earlier results stay valid.</summary>
        private SelectionNode SelectionOf(SpatialNode node)
        {
            SelectionNode selection;
            if (!known.TryGetValue(node, out selection))
            {
                selection = new SelectionNode { Node = node, Type = node is GroupNode ? "GROUP" : node is InstanceNode ? "INSTANCE" : "SCENEOBJECT" };
                known[node] = selection;
            }
            return selection;
        }

        public SelectionNode At(int pos)
        {
            return pos >= 0 && pos < selections.Count ? selections[pos] : null;
        }

        public int ApproxSceneObjectCount()
        {
            return engine.Database.AllNodes().Count(n => n.Selected && !(n is GroupNode));
        }
    }

    internal unsafe class ImageNode : NativeObject
    {
        public int Width;
        public int Height;
        public int Channels = 4;

        public byte* Data()
        {
            int size = Math.Max(Width * Height * Channels, 1);
            byte* data = (byte*)Buffer("pixels", size);
            for (int i = 0; i < size; i++)
            {
                data[i] = 255;
            }
            return data;
        }
    }

    internal class BcfViewpointNode : NativeObject
    {
        public float[] Camera;
        public ImageNode Image = new ImageNode();
    }

    internal class BcfMarkupNode : NativeObject
    {
        public string Guid = System.Guid.NewGuid().ToString();
        public BcfViewpointNode Viewpoint = new BcfViewpointNode();
    }

    internal class BcfSessionNode : NativeObject
    {
        public BcfManagerNode Manager;
        public string StartDateTime = "";
        public List<BcfMarkupNode> Markups = new List<BcfMarkupNode>();

        /// <summary>
        /// BCF 2.1: bcf.version, and one folder per markup, named by its guid, with markup.bcf, viewpoint.bcfv
        /// and snapshot.png. A topic's title is its number in the session, with the session's start; its author is the user.
        /// </summary>
        public void SaveAsBcfZip(string fileName)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            using (var zip = new System.IO.Compression.ZipArchive(File.Create(fileName), System.IO.Compression.ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("bcf.version").Open()))
                {
                    writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Version VersionId=\"2.1\">\n  <DetailedVersion>2.1</DetailedVersion>\n</Version>\n");
                }
                foreach (BcfMarkupNode markup in Markups)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(markup.Guid + "/markup.bcf").Open()))
                    {
                        writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Markup>\n  <Topic Guid=\"" + markup.Guid + "\">\n    <Title>Issue " + (Markups.IndexOf(markup) + 1) + " (" + StartDateTime
                            + ")</Title>\n    <CreationDate>" + StartDateTime.Replace(' ', 'T') + "</CreationDate>\n    <CreationAuthor>"
                            + System.Security.SecurityElement.Escape(Environment.UserName) + "</CreationAuthor>\n  </Topic>\n  <Viewpoints Guid=\"" + markup.Guid + "\">\n    <Viewpoint>viewpoint.bcfv</Viewpoint>\n    <Snapshot>snapshot.png</Snapshot>\n  </Viewpoints>\n</Markup>\n");
                    }
                    float[] c = markup.Viewpoint.Camera;
                    using (var writer = new StreamWriter(zip.CreateEntry(markup.Guid + "/viewpoint.bcfv").Open()))
                    {
                        writer.Write(string.Format(inv, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<VisualizationInfo Guid=\"{0}\">\n  <PerspectiveCamera>\n    <CameraViewPoint><X>{1}</X><Y>{2}</Y><Z>{3}</Z></CameraViewPoint>\n"
                            + "    <CameraDirection><X>{4}</X><Y>{5}</Y><Z>{6}</Z></CameraDirection>\n  </PerspectiveCamera>\n</VisualizationInfo>\n",
                            markup.Guid, c[0], c[1], c[2], c[3] - c[0], c[4] - c[1], c[5] - c[2]));
                    }
                    using (var bitmap = new System.Drawing.Bitmap(Math.Max(markup.Viewpoint.Image.Width, 1), Math.Max(markup.Viewpoint.Image.Height, 1)))
                    using (var stream = zip.CreateEntry(markup.Guid + "/snapshot.png").Open())
                    using (var png = new MemoryStream())
                    {
                        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        png.WriteTo(stream);
                    }
                }
            }
        }
    }

    internal class BcfManagerNode : NativeObject
    {
        private readonly Engine engine;
        public List<BcfSessionNode> Sessions = new List<BcfSessionNode>();
        public List<BcfViewpointNode> Viewpoints = new List<BcfViewpointNode>();

        public BcfManagerNode(Engine engine)
        {
            this.engine = engine;
        }

        private BcfSessionNode currentSession;

        /// <summary>Each run of the program gets its own session; sessions from a loaded file are older ones.</summary>
        public BcfSessionNode CurrentSession()
        {
            if (currentSession == null || !Sessions.Contains(currentSession))
            {
                currentSession = new BcfSessionNode { Manager = this, StartDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                Sessions.Add(currentSession);
            }
            return currentSession;
        }

        public BcfViewpointNode Snapshot()
        {
            return new BcfViewpointNode { Camera = (float[])engine.Camera.Clone(), Image = new ImageNode { Width = engine.ViewportWidth, Height = engine.ViewportHeight } };
        }

        public void AddMarkup(int sessionIndex)
        {
            BcfSessionNode session = sessionIndex >= 0 && sessionIndex < Sessions.Count ? Sessions[sessionIndex] : CurrentSession();
            session.Markups.Add(new BcfMarkupNode { Viewpoint = Snapshot() });
            engine.Raise("ISSUE_ADDED");
        }

        public void AddViewpoint()
        {
            Viewpoints.Add(Snapshot());
        }

        public void RemoveMarkup(BcfSessionNode session, uint pos)
        {
            if (pos < session.Markups.Count)
            {
                session.Markups.RemoveAt((int)pos);
                engine.Raise("ISSUE_REMOVED");
            }
        }

        public void Clear()
        {
            Sessions.Clear();
            Viewpoints.Clear();
            engine.Raise("BCF_MANAGER_CLEARED");
        }

        public void Take(BcfManagerNode other)
        {
            Sessions = other.Sessions;
            Viewpoints = other.Viewpoints;
            Sessions.ForEach(s => s.Manager = this);
        }

        private static void WriteViewpoint(BinaryWriter writer, BcfViewpointNode viewpoint)
        {
            writer.Write(viewpoint.Image.Width);
            writer.Write(viewpoint.Image.Height);
            foreach (float f in viewpoint.Camera)
            {
                writer.Write(f);
            }
        }

        private static BcfViewpointNode ReadViewpoint(BinaryReader reader)
        {
            var viewpoint = new BcfViewpointNode();
            viewpoint.Image.Width = reader.ReadInt32();
            viewpoint.Image.Height = reader.ReadInt32();
            viewpoint.Camera = new float[6];
            for (int i = 0; i < 6; i++)
            {
                viewpoint.Camera[i] = reader.ReadSingle();
            }
            return viewpoint;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Sessions.Count);
            foreach (BcfSessionNode session in Sessions)
            {
                writer.Write(session.StartDateTime);
                writer.Write(session.Markups.Count);
                session.Markups.ForEach(m => WriteViewpoint(writer, m.Viewpoint));
            }
            writer.Write(Viewpoints.Count);
            Viewpoints.ForEach(v => WriteViewpoint(writer, v));
        }

        public void Read(BinaryReader reader)
        {
            int sessions = reader.ReadInt32();
            for (int i = 0; i < sessions; i++)
            {
                var session = new BcfSessionNode { Manager = this, StartDateTime = reader.ReadString() };
                int markups = reader.ReadInt32();
                for (int j = 0; j < markups; j++)
                {
                    session.Markups.Add(new BcfMarkupNode { Viewpoint = ReadViewpoint(reader) });
                }
                Sessions.Add(session);
            }
            int viewpoints = reader.ReadInt32();
            for (int i = 0; i < viewpoints; i++)
            {
                Viewpoints.Add(ReadViewpoint(reader));
            }
        }
    }

    // The property-manager index, derived from the scene's categories and property sets.
    internal class PropDataNode : NativeObject
    {
        public string Name;
        public int DataType;
    }

    internal class PropSetDataNode : NativeObject
    {
        public string Name;
        public List<PropDataNode> Properties = new List<PropDataNode>();
    }

    internal class PropSetDataCollectionNode : NativeObject
    {
        public string Name;
        public List<PropSetDataNode> PropertySets = new List<PropSetDataNode>();
    }

    internal class PropertyManagerNode : NativeObject
    {
        private readonly Engine engine;
        public List<PropSetDataCollectionNode> Collections = new List<PropSetDataCollectionNode>();
        public List<string> ElementTypeNames = new List<string>();
        public List<string> PropertySetNames = new List<string>();
        public List<string> PropertyNames = new List<string>();
        public List<string> LinkNames = new List<string>();

        private readonly Dictionary<string, NativeObject> known = new Dictionary<string, NativeObject>();

        public PropertyManagerNode(Engine engine)
        {
            this.engine = engine;
        }

        /// <summary>A name keeps its index object from one refresh to the next, so earlier results stay valid.</summary>
        private T Known<T>(string key, Func<T> create) where T : NativeObject
        {
            NativeObject node;
            if (!known.TryGetValue(key, out node) || !(node is T))
            {
                node = create();
                known[key] = node;
            }
            return (T)node;
        }

        private static bool IsModelOrLinkInstance(SpatialNode node)
        {
            InstanceNode instance = node as InstanceNode;
            return instance != null && instance.Prototype != null && (instance.Prototype.IsModel || instance.Prototype.IsLink);
        }

        /// <summary>
        /// The rule editor's data type of each PropertyKind: 0 any, 1 boolean, 2 integer, 3 float, 4 text.
        /// Vectors and integer lists have none of their own.
        /// </summary>
        private static readonly int[] dataTypes = { 1, 2, 3, 3, 4, 0, 0, 0 };

        /// <summary>Each element type (an object's category) collects the property sets and properties found on objects of that type.</summary>
        public PropertyManagerNode Refresh()
        {
            var collections = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, int>>>(StringComparer.Ordinal);
            foreach (SpatialNode node in engine.Database.AllNodes().Where(n => !(n is GroupNode) && n.Category != "" && !IsModelOrLinkInstance(n)))
            {
                SortedDictionary<string, SortedDictionary<string, int>> sets;
                if (!collections.TryGetValue(node.Category, out sets))
                {
                    collections[node.Category] = sets = new SortedDictionary<string, SortedDictionary<string, int>>(StringComparer.Ordinal);
                }
                foreach (PropertySetNode set in node.PropertySets)
                {
                    SortedDictionary<string, int> properties;
                    if (!sets.TryGetValue(set.Name, out properties))
                    {
                        sets[set.Name] = properties = new SortedDictionary<string, int>(StringComparer.Ordinal);
                    }
                    foreach (PropertyNode property in set.Properties)
                    {
                        properties[property.Name] = dataTypes[(int)property.Kind];
                    }
                }
            }
            // The element type "Any" has every property set; each list starts with the property set and property "Any".
            var any = new SortedDictionary<string, SortedDictionary<string, int>>(StringComparer.Ordinal);
            foreach (var set in collections.Values.SelectMany(sets => sets))
            {
                if (!any.ContainsKey(set.Key))
                {
                    any[set.Key] = new SortedDictionary<string, int>(StringComparer.Ordinal);
                }
                foreach (var property in set.Value)
                {
                    any[set.Key][property.Key] = property.Value;
                }
            }
            collections["Any"] = any;
            Collections = new List<PropSetDataCollectionNode>();
            foreach (var c in collections)
            {
                var collection = Known(c.Key, () => new PropSetDataCollectionNode { Name = c.Key });
                collection.PropertySets = new List<PropSetDataNode> { Known(c.Key + "\nAny", () => new PropSetDataNode { Name = "Any", Properties = { new PropDataNode { Name = "Any" } } }) };
                foreach (var set in c.Value)
                {
                    var setNode = Known(c.Key + "\n" + set.Key, () => new PropSetDataNode { Name = set.Key });
                    setNode.Properties = new List<PropDataNode>();
                    foreach (var property in set.Value)
                    {
                        var propertyNode = Known(c.Key + "\n" + set.Key + "\n" + property.Key, () => new PropDataNode { Name = property.Key });
                        propertyNode.DataType = property.Value;
                        setNode.Properties.Add(propertyNode);
                    }
                    collection.PropertySets.Add(setNode);
                }
                Collections.Add(collection);
            }
            ElementTypeNames = collections.Keys.ToList();
            PropertySetNames = collections.Values.SelectMany(s => s.Keys).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToList();
            PropertyNames = collections.Values.SelectMany(s => s.Values).SelectMany(p => p.Keys).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToList();
            LinkNames = engine.Database.Prototypes.Where(p => p.IsLink).Select(p => p.Name).Distinct().ToList();
            return this;
        }
    }

    // Colour coding.
    internal class ColorCodingObjectNode : NativeObject
    {
        public string ElementType = "Any";
        public string PropSet = "Any";
        public string Prop = "Any";
        public int DataType;
        public int OperatorType;
        public int ActionType;
        public bool ReferenceIsDefined;
        public bool HasString, HasInt, HasFloat, HasBool;
        public string ReferenceString = "";
        public int ReferenceInt;
        public float ReferenceFloat;
        public bool ReferenceBool;
        public float[] Color = { 1, 1, 1, 1 };
        public int TransparencyLevel;
        public bool UseReflection;

        public void ResetReferences()
        {
            HasString = HasInt = HasFloat = HasBool = false;
            ReferenceString = "";
            ReferenceInt = 0;
            ReferenceFloat = 0;
            ReferenceBool = false;
        }
    }

    internal class ColorCodingSetNode : NativeObject
    {
        public ColorCodingManagerNode Manager;
        public string Name = "";
        public bool Enabled = true;
        public bool Active;
        public int LinkNameOperatorType;
        public string LinkNameReferenceValue = "";
        public List<ColorCodingObjectNode> Objects = new List<ColorCodingObjectNode>();

        public static void Move<T>(List<T> list, int from, int to)
        {
            if (from >= 0 && from < list.Count && to >= 0 && to < list.Count)
            {
                T item = list[from];
                list[from] = list[to];
                list[to] = item;
            }
        }
    }

    internal class ColorCodingManagerNode : NativeObject
    {
        private readonly Engine engine;
        public List<ColorCodingSetNode> Sets = new List<ColorCodingSetNode>();

        public ColorCodingManagerNode(Engine engine)
        {
            this.engine = engine;
        }

        private string Folder { get { return Path.Combine(engine.UserRoamingPath, "filtering"); } }
        private string ConfigFile { get { return Path.Combine(Folder, "colorcoding_config.txt"); } }

        public PropertyManagerNode PropertyIndex()
        {
            return engine.PropertyManager.Refresh();
        }

        public bool IsFileNameSuitable(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && !Sets.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public ColorCodingSetNode At(int pos)
        {
            return pos >= 0 && pos < Sets.Count ? Sets[pos] : null;
        }

        public int Create(string name)
        {
            if (!IsFileNameSuitable(name))
            {
                return -1;
            }
            Sets.Add(new ColorCodingSetNode { Manager = this, Name = name });
            SaveSet(Sets.Count - 1);
            return Sets.Count - 1;
        }

        public void Duplicate(int pos, string newName)
        {
            ColorCodingSetNode source = At(pos);
            if (source == null || !IsFileNameSuitable(newName))
            {
                return;
            }
            var copy = new ColorCodingSetNode { Manager = this, Name = newName, Enabled = source.Enabled, Active = false, LinkNameOperatorType = source.LinkNameOperatorType, LinkNameReferenceValue = source.LinkNameReferenceValue };
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                source.Objects.ForEach(o => WriteObject(writer, o));
                stream.Position = 0;
                var reader = new BinaryReader(stream);
                for (int i = 0; i < source.Objects.Count; i++)
                {
                    copy.Objects.Add(ReadObject(reader));
                }
            }
            Sets.Insert(pos + 1, copy);
            SaveSet(pos + 1);
        }

        public void Delete(int pos)
        {
            ColorCodingSetNode set = At(pos);
            if (set != null)
            {
                Sets.RemoveAt(pos);
                if (engine.UserRoamingPath != null && File.Exists(SetFile(set.Name)))
                {
                    File.Delete(SetFile(set.Name));
                }
            }
        }

        public void Rename(int pos, string newName)
        {
            ColorCodingSetNode set = At(pos);
            if (set != null && IsFileNameSuitable(newName))
            {
                if (engine.UserRoamingPath != null && File.Exists(SetFile(set.Name)))
                {
                    File.Delete(SetFile(set.Name));
                }
                set.Name = newName;
                SaveSet(pos);
            }
        }

        public void MoveSet(int from, int to)
        {
            ColorCodingSetNode.Move(Sets, from, to);
        }

        private string SetFile(string name)
        {
            return Path.Combine(Folder, name + ".ccs");
        }

        private static void WriteObject(BinaryWriter w, ColorCodingObjectNode o)
        {
            w.Write(o.ElementType); w.Write(o.PropSet); w.Write(o.Prop);
            w.Write(o.DataType); w.Write(o.OperatorType); w.Write(o.ActionType);
            w.Write(o.ReferenceIsDefined); w.Write(o.HasString); w.Write(o.HasInt); w.Write(o.HasFloat); w.Write(o.HasBool);
            w.Write(o.ReferenceString); w.Write(o.ReferenceInt); w.Write(o.ReferenceFloat); w.Write(o.ReferenceBool);
            foreach (float f in o.Color) w.Write(f);
            w.Write(o.TransparencyLevel); w.Write(o.UseReflection);
        }

        private static ColorCodingObjectNode ReadObject(BinaryReader r)
        {
            var o = new ColorCodingObjectNode { ElementType = r.ReadString(), PropSet = r.ReadString(), Prop = r.ReadString() };
            o.DataType = r.ReadInt32(); o.OperatorType = r.ReadInt32(); o.ActionType = r.ReadInt32();
            o.ReferenceIsDefined = r.ReadBoolean(); o.HasString = r.ReadBoolean(); o.HasInt = r.ReadBoolean(); o.HasFloat = r.ReadBoolean(); o.HasBool = r.ReadBoolean();
            o.ReferenceString = r.ReadString(); o.ReferenceInt = r.ReadInt32(); o.ReferenceFloat = r.ReadSingle(); o.ReferenceBool = r.ReadBoolean();
            for (int i = 0; i < 4; i++) o.Color[i] = r.ReadSingle();
            o.TransparencyLevel = r.ReadInt32(); o.UseReflection = r.ReadBoolean();
            return o;
        }

        public void SaveSet(int pos)
        {
            ColorCodingSetNode set = At(pos);
            if (set == null || engine.UserRoamingPath == null)
            {
                return;
            }
            Directory.CreateDirectory(Folder);
            using (var w = new BinaryWriter(File.Create(SetFile(set.Name))))
            {
                w.Write(set.Name); w.Write(set.LinkNameOperatorType); w.Write(set.LinkNameReferenceValue);
                w.Write(set.Objects.Count);
                set.Objects.ForEach(o => WriteObject(w, o));
            }
        }

        /// <summary>The config file keeps the order of the sets and their enabled and active flags.</summary>
        public void SaveConfig()
        {
            if (engine.UserRoamingPath == null)
            {
                return;
            }
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(ConfigFile, Sets.Select(s => s.Name + "\t" + s.Enabled + "\t" + s.Active));
        }

        public void LoadFiles()
        {
            if (!File.Exists(ConfigFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(ConfigFile))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3 || !File.Exists(SetFile(parts[0])))
                {
                    continue;
                }
                var set = new ColorCodingSetNode { Manager = this, Enabled = parts[1] == "True", Active = parts[2] == "True" };
                using (var r = new BinaryReader(File.OpenRead(SetFile(parts[0]))))
                {
                    set.Name = r.ReadString(); set.LinkNameOperatorType = r.ReadInt32(); set.LinkNameReferenceValue = r.ReadString();
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        set.Objects.Add(ReadObject(r));
                    }
                }
                Sets.Add(set);
            }
        }
    }

    internal class PrefabManagerNode : NativeObject
    {
        public GroupNode Root;

        public PrefabManagerNode(Engine engine)
        {
            Root = engine.NewGroup("Prefabs");
        }
    }
}
