// Stand-in for the native engine grxCore: one scene handler's state, the import builder, events and the binary file of its own format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace grxCore
{
    internal class Engine : NativeObject
    {
        public string UserRoamingPath;

        public DatabaseNode Database;
        public readonly FileIOInfoNode FileIO = new FileIOInfoNode();
        public readonly EventManagerNode EventManager = new EventManagerNode();
        public readonly SelectManagerNode SelectManager;
        public readonly BcfManagerNode Bcf;
        public readonly ColorCodingManagerNode ColorCoding;
        public readonly PropertyManagerNode PropertyManager;
        public readonly PrefabManagerNode Prefabs;
        // The camera variables start at working values (degrees, metres, metres per second); the settings file may change them.
        public readonly Dictionary<string, object> Settings = new Dictionary<string, object>
        {
            { "var.CAM_FOV", 60f }, { "var.CAM_NEAR_PLANE", 0.1f }, { "var.CAM_FAR_PLANE", 1000f },
            { "var.CAM_SPEED", 1f }, { "var.CAM_SPEED_MULTIPLIER", 1f }, { "var.CAM_EYE_HEIGHT", 1.7f },
        };
        public readonly Queue<string> Events = new Queue<string>();
        public readonly List<string> ConsoleLog = new List<string>();
        public int ViewportWidth = 1;
        public int ViewportHeight = 1;
        public float[] Camera = { 0, 0, 0, 0, 0, -1 };
        public readonly Dictionary<SpatialNode, int> CollisionMeshes = new Dictionary<SpatialNode, int>();

        private int nextUniqueId = 1;
        private readonly Stack<GroupNode> groups = new Stack<GroupNode>();
        private readonly Stack<GroupNode> linkGroups = new Stack<GroupNode>();
        private SceneObjectNode currentObject;
        private GeomObjectNode currentGeom;
        private InstanceNode currentInstance;
        private HolderNode currentHolder;
        private MaterialInfo currentMaterial;
        private StoreyFileNode pendingStoreys = new StoreyFileNode();
        private GroupNode modelGroup;
        private Dictionary<int, int> importMaterialIds;
        private int lastMaterialId;

        public Engine(IntPtr block, string userRoamingPath) : base(block)
        {
            UserRoamingPath = userRoamingPath;
            SelectManager = new SelectManagerNode(this);
            Bcf = new BcfManagerNode(this);
            ColorCoding = new ColorCodingManagerNode(this);
            PropertyManager = new PropertyManagerNode(this);
            Prefabs = new PrefabManagerNode(this);
            ClearScene();
            if (userRoamingPath != null)
            {
                LoadSettings();
                ColorCoding.LoadFiles();
            }
        }

        public void Raise(string engineEvent)
        {
            lock (Events)
            {
                Events.Enqueue(engineEvent);
            }
        }

        public void Changed(bool geometry)
        {
            FileIO.AnyChanges = true;
            FileIO.GeometryChanges |= geometry;
            Raise("SCENE_CHANGED");
        }

        public T Get<T>(string name, T fallback)
        {
            object value;
            return Settings.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }

        public void Set(string name, object value)
        {
            Settings[name] = value;
        }

        // Scene graph building.
        public GroupNode NewGroup(string name)
        {
            return new GroupNode { Engine = this, Name = name ?? "", UniqueId = nextUniqueId++ };
        }

        private T NewSpatial<T>(string name, string category) where T : SpatialNode, new()
        {
            return new T { Engine = this, Name = name ?? "", Category = category ?? "", UniqueId = nextUniqueId++ };
        }

        public void ClearScene()
        {
            if (Database != null)
            {
                Database.Release();
                SelectManager.Clear();
            }
            Database = new DatabaseNode { Engine = this };
            Database.Root = NewGroup("Root");
            groups.Clear();
            groups.Push(Database.Root);
            linkGroups.Clear();
            FileIO.FileName = "";
            FileIO.AnyChanges = false;
            FileIO.GeometryChanges = false;
            CollisionMeshes.Clear();
            if (Bcf.Sessions.Count > 0 || Bcf.Viewpoints.Count > 0)
            {
                Bcf.Clear();
            }
        }

        public GroupNode CurrentGroup { get { return groups.Peek(); } }

        public void BeginModelImport(string modelType, bool addModel)
        {
            if (!addModel)
            {
                ClearScene();
            }
            modelGroup = NewGroup(modelType);
            importMaterialIds = new Dictionary<int, int>();
            groups.Clear();
            groups.Push(modelGroup);
        }

        /// <summary>
        /// The model's group becomes a model prototype with one instance under the root, so
        /// each model can be shown, hidden and removed on its own.
        /// </summary>
        public void EndModelImport(string fileName, string category, string guid, string timeStamp)
        {
            modelGroup = modelGroup ?? NewGroup("");
            modelGroup.Name = fileName;
            var prototype = new PrototypeNode { FileTitle = fileName, UniqueId = nextUniqueId++, Name = fileName, IsModel = true, Guid = guid ?? "", TimeStamp = timeStamp ?? "", Content = modelGroup };
            prototype.Id = FreePrototypeId(fileName);
            Database.Prototypes.Add(prototype);
            InstanceNode instance = NewSpatial<InstanceNode>(fileName, category);
            instance.Prototype = prototype;
            prototype.Instances.Add(instance);
            Database.Root.Add(instance);
            if (pendingStoreys.Names.Count > 0)
            {
                pendingStoreys.FileName = fileName;
                Database.StoreyFiles.Add(pendingStoreys);
            }
            pendingStoreys = new StoreyFileNode();
            modelGroup = null;
            EndImport();
        }

        /// <summary>The first id not used by the file's prototypes, as the importers pick one for a link.</summary>
        private int FreePrototypeId(string fileTitle)
        {
            int id = 0;
            while (Database.FindPrototype(fileTitle, id) != null)
            {
                id++;
            }
            return id;
        }

        public void AddStoreyInfo(string name, float elevation)
        {
            pendingStoreys.Names.Add(name);
            pendingStoreys.Elevations.Add(elevation);
        }

        public void BeginImport(bool append)
        {
            if (!append)
            {
                ClearScene();
            }
            groups.Clear();
            groups.Push(Database.Root);
        }

        public void EndImport()
        {
            groups.Clear();
            groups.Push(Database.Root);
            linkGroups.Clear();
            importMaterialIds = null;
            Changed(true);
        }

        public void PushGroup(string name, bool makeCurrent)
        {
            GroupNode group = NewGroup(name);
            CurrentGroup.Add(group);
            if (makeCurrent)
            {
                groups.Push(group);
            }
        }

        public void PopGroup()
        {
            if (groups.Count > 1)
            {
                groups.Pop();
            }
        }

        public void BeginLinkObject()
        {
            GroupNode linkGroup = NewGroup("Link");
            linkGroups.Push(linkGroup);
            groups.Push(linkGroup);
        }

        public void EndLinkObjectAsPrototype(string fileTitle, int prototypeId, string name)
        {
            if (linkGroups.Count == 0)
            {
                return;
            }
            GroupNode linkGroup = linkGroups.Pop();
            while (groups.Count > 1 && groups.Pop() != linkGroup)
            {
            }
            linkGroup.Name = name ?? "";
            Database.Prototypes.Add(new PrototypeNode { FileTitle = fileTitle ?? "", Id = prototypeId, UniqueId = nextUniqueId++, Name = name ?? "", IsLink = true, Content = linkGroup });
        }

        public void BeginInstance(string fileTitle, int prototypeId, string name, string category)
        {
            currentInstance = NewSpatial<InstanceNode>(name, category);
            currentInstance.Prototype = Database.FindPrototype(fileTitle, prototypeId);
        }

        public void SetInstanceMatrix(float[] matrix)
        {
            if (currentInstance != null)
            {
                currentInstance.Matrix = matrix;
            }
        }

        public void EndInstance()
        {
            if (currentInstance == null)
            {
                return;
            }
            if (currentInstance.Prototype != null)
            {
                currentInstance.Prototype.Instances.Add(currentInstance);
            }
            CurrentGroup.Add(currentInstance);
            currentInstance = null;
        }

        public void BeginSceneObject(string name, string category)
        {
            currentObject = NewSpatial<SceneObjectNode>(name, category);
        }

        public void SetObjectMatrix(float[] matrix)
        {
            if (currentObject != null)
            {
                currentObject.Matrix = matrix;
            }
        }

        public void EndSceneObject()
        {
            if (currentObject != null)
            {
                CurrentGroup.Add(currentObject);
            }
            currentObject = null;
        }

        public void EndSceneObjectAsPrototype(string fileTitle, int prototypeId)
        {
            if (currentObject != null)
            {
                Database.Prototypes.Add(new PrototypeNode { FileTitle = fileTitle ?? "", Id = prototypeId, UniqueId = nextUniqueId++, Name = currentObject.Name, Content = currentObject });
            }
            currentObject = null;
        }

        public void BeginPropertyHolder(string name)
        {
            currentHolder = new HolderNode { Name = name ?? "", UniqueId = nextUniqueId++ };
        }

        public void EndPropertyHolder(string fileTitle, int id)
        {
            if (currentHolder != null)
            {
                Database.PropertyHolders[DatabaseNode.HolderKey(fileTitle, id)] = currentHolder;
            }
            currentHolder = null;
        }

        public void TransferPropsFromPropertyHolder(string fileTitle, int id, bool placeOnGroup)
        {
            HolderNode holder;
            if (Database.PropertyHolders.TryGetValue(DatabaseNode.HolderKey(fileTitle, id), out holder))
            {
                PropertyTarget(placeOnGroup, false).CopyPropertiesFrom(holder);
            }
        }

        /// <summary>
        /// Properties go to the object being built unless the caller asks for the current group
        /// or the open property holder.
        /// </summary>
        public HolderNode PropertyTarget(bool placeOnGroup, bool placeOnPropertyHolder)
        {
            if (placeOnPropertyHolder && currentHolder != null)
            {
                return currentHolder;
            }
            if (!placeOnGroup)
            {
                if (currentInstance != null)
                {
                    return currentInstance;
                }
                if (currentObject != null)
                {
                    return currentObject;
                }
            }
            return CurrentGroup;
        }

        public PropertyNode SetProperty(string propSetName, string propName, PropertyKind kind, bool placeOnGroup, bool placeOnPropertyHolder)
        {
            return PropertyTarget(placeOnGroup, placeOnPropertyHolder).GetOrAddSet(propSetName).GetOrAdd(propName, kind);
        }

        // Geometry.
        public void BeginTriangleMesh()
        {
            currentGeom = currentObject != null ? currentObject.Geom : new GeomObjectNode();
        }

        public void EndTriangleMesh()
        {
            currentGeom = null;
        }

        public MeshNode MeshFor(int materialId)
        {
            if (currentGeom == null)
            {
                BeginTriangleMesh();
            }
            return currentGeom.ForMaterial(MaterialId(materialId)).Mesh;
        }

        // Materials.
        /// <summary>
        /// Within a model import the importer's material ids are the file's own: each one gets an id of the
        /// engine's at its first use, so the files added to one scene keep their materials apart.
        /// </summary>
        public int MaterialId(int importerId)
        {
            int id;
            if (importMaterialIds == null)
            {
                return importerId;
            }
            if (!importMaterialIds.TryGetValue(importerId, out id))
            {
                id = importMaterialIds[importerId] = NewMaterialId();
            }
            return id;
        }

        private int NewMaterialId()
        {
            return lastMaterialId = Math.Max(lastMaterialId, Database.Materials.Keys.DefaultIfEmpty(0).Max()) + 1;
        }

        public void BeginMaterial(int id, int kind)
        {
            currentMaterial = new MaterialInfo { Id = MaterialId(id), Kind = kind };
        }

        public MaterialInfo CurrentMaterial { get { return currentMaterial ?? new MaterialInfo(); } }

        public void EndMaterial()
        {
            if (currentMaterial != null)
            {
                Database.Materials[currentMaterial.Id] = currentMaterial;
            }
            currentMaterial = null;
        }

        public int CreateTreeMaterial(string textureName)
        {
            int id = NewMaterialId();
            Database.Materials[id] = new MaterialInfo { Id = id, Kind = 2, Texture = textureName ?? "", Transparent = true };
            return id;
        }

        /// <summary>A tree is one upright quad of the given size carrying the tree's texture material.</summary>
        public void CreateTreePrototype(string fileTitle, int prototypeId, float width, float height, int materialId)
        {
            SceneObjectNode tree = NewSpatial<SceneObjectNode>("RPC tree", "Planting");
            MeshNode mesh = tree.Geom.ForMaterial(materialId).Mesh;
            float w = width / 2;
            mesh.Vertices.AddRange(new[] { -w, 0, 0, w, 0, 0, w, 0, height, -w, 0, height });
            mesh.TexCoords.AddRange(new float[] { 0, 0, 1, 0, 1, 1, 0, 1 });
            mesh.Indices.AddRange(new[] { 0, 1, 2, 0, 2, 3 });
            Database.Prototypes.Add(new PrototypeNode { FileTitle = fileTitle ?? "", Id = prototypeId, UniqueId = nextUniqueId++, Name = tree.Name, Content = tree });
        }

        /// <summary>
        /// A test scene: numObjectTypes cube prototypes of objectSize, each in a colour of its own,
        /// and numObjects instances of them at random places within sceneSize around the origin.
        /// </summary>
        public void SetupTestScene(int numObjects, int numObjectTypes, float objectSize, float sceneSize)
        {
            BeginImport(false);
            var random = new Random();
            float h = objectSize / 2;
            for (int type = 0; type < numObjectTypes; type++)
            {
                Database.Materials[type] = new MaterialInfo { Id = type, Diffuse = new[] { (float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble(), 1f } };
                SceneObjectNode cube = NewSpatial<SceneObjectNode>("Test object " + type, "Test object");
                MeshNode mesh = cube.Geom.ForMaterial(type).Mesh;
                for (int corner = 0; corner < 8; corner++)
                {
                    mesh.Vertices.AddRange(new[] { (corner & 1) == 0 ? -h : h, (corner & 2) == 0 ? -h : h, (corner & 4) == 0 ? -h : h });
                }
                mesh.Indices.AddRange(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 });
                Database.Prototypes.Add(new PrototypeNode { FileTitle = "Test scene", Id = type, UniqueId = nextUniqueId++, Name = cube.Name, Content = cube });
            }
            for (int i = 0; numObjectTypes > 0 && i < numObjects; i++)
            {
                BeginInstance("Test scene", i % numObjectTypes, "Test instance " + i, "Test object");
                float[] matrix = SpatialNode.Identity();
                matrix[12] = ((float)random.NextDouble() - 0.5f) * sceneSize;
                matrix[13] = ((float)random.NextDouble() - 0.5f) * sceneSize;
                SetInstanceMatrix(matrix);
                EndInstance();
            }
            EndImport();
        }

        /// <summary>The scene objects to work on: the selected ones (an instance gives its prototype's), or all of them.</summary>
        private List<SceneObjectNode> SceneObjects(bool selectedOnly)
        {
            return Database.AllNodes().Where(n => !selectedOnly || n.Selected)
                .Select(n => n is InstanceNode ? ((InstanceNode)n).Content() : n).OfType<SceneObjectNode>()
                .Select(o => o is InstanceViewNode ? (SceneObjectNode)((InstanceViewNode)o).Prototype.Content : o).Distinct().ToList();
        }

        public void CalculateNormals(bool selectedOnly)
        {
            CalculateNormals(SceneObjects(selectedOnly));
            Changed(true);
        }

        /// <summary>Each vertex gets the normalised sum of the normals of the triangles that use it.</summary>
        private static void CalculateNormals(IEnumerable<SceneObjectNode> sceneObjects)
        {
            foreach (MeshNode mesh in sceneObjects.SelectMany(o => o.Geom.Renderables).Select(r => r.Mesh))
            {
                float[] normals = new float[mesh.Vertices.Count];
                for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
                {
                    int a = mesh.Indices[t] * 3, b = mesh.Indices[t + 1] * 3, c = mesh.Indices[t + 2] * 3;
                    if (Math.Max(a, Math.Max(b, c)) + 2 >= normals.Length || Math.Min(a, Math.Min(b, c)) < 0)
                    {
                        continue;
                    }
                    float ux = mesh.Vertices[b] - mesh.Vertices[a], uy = mesh.Vertices[b + 1] - mesh.Vertices[a + 1], uz = mesh.Vertices[b + 2] - mesh.Vertices[a + 2];
                    float vx = mesh.Vertices[c] - mesh.Vertices[a], vy = mesh.Vertices[c + 1] - mesh.Vertices[a + 1], vz = mesh.Vertices[c + 2] - mesh.Vertices[a + 2];
                    float[] face = { uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx };
                    foreach (int corner in new[] { a, b, c })
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            normals[corner + k] += face[k];
                        }
                    }
                }
                for (int v = 0; v < normals.Length; v += 3)
                {
                    float length = (float)Math.Sqrt(normals[v] * normals[v] + normals[v + 1] * normals[v + 1] + normals[v + 2] * normals[v + 2]);
                    for (int k = 0; length > 0 && k < 3; k++)
                    {
                        normals[v + k] /= length;
                    }
                }
                mesh.Normals = normals.ToList();
            }
        }

        /// <summary>Normals point the other way and each triangle turns round.</summary>
        public void FlipNormalsOfSelection()
        {
            foreach (MeshNode mesh in SceneObjects(true).SelectMany(o => o.Geom.Renderables).Select(r => r.Mesh))
            {
                mesh.Normals = mesh.Normals.Select(n => -n).ToList();
                for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
                {
                    int second = mesh.Indices[t + 1];
                    mesh.Indices[t + 1] = mesh.Indices[t + 2];
                    mesh.Indices[t + 2] = second;
                }
            }
            Changed(true);
        }

        // Editing.
        public void DeleteInstance(InstanceNode instance)
        {
            if (instance.Parent != null)
            {
                instance.Parent.Children.Remove(instance);
            }
            if (instance.Prototype != null)
            {
                instance.Prototype.Instances.Remove(instance);
            }
            instance.Release();
            Changed(true);
        }

        public void DeletePrototype(PrototypeNode prototype)
        {
            foreach (InstanceNode instance in prototype.Instances.ToList())
            {
                DeleteInstance(instance);
            }
            Database.Prototypes.Remove(prototype);
            if (prototype.IsModel)
            {
                Database.StoreyFiles.RemoveAll(storeys => storeys.FileName == prototype.FileTitle);
            }
            prototype.Release();
            if (prototype.Content != null)
            {
                GroupNode.Subtree(prototype.Content).ToList().ForEach(n => n.Release());
            }
            Changed(true);
        }

        /// <summary>A group is shown or hidden with everything below it.</summary>
        public void SetVisible(SpatialNode node, bool visible)
        {
            bool changed = false;
            foreach (SpatialNode current in GroupNode.Subtree(node))
            {
                changed |= current.Visible != visible;
                current.Visible = visible;
            }
            if (changed)
            {
                Changed(false);
            }
        }

        public void SetSelected(SpatialNode node, bool selected)
        {
            if (node.Selected != selected)
            {
                node.Selected = selected;
                Raise("SELECTION_CHANGED");
            }
        }

        public void HideSelected()
        {
            foreach (SpatialNode node in Database.AllNodes().Where(n => n.Selected).ToList())
            {
                SetVisible(node, false);
            }
        }

        public void UnhideAll()
        {
            foreach (SpatialNode node in Database.AllNodes().Where(n => !n.Visible).ToList())
            {
                SetVisible(node, true);
            }
        }

        // Collision meshes: the objects that have one, with the mesh style (0 triangles, 1 convex).
        private static readonly string[][] collisionPresets = { new[] { "" }, new[] { "Slab", "Floor", "Stair" }, new[] { "Slab", "Floor", "Stair", "Site", "Topography" },
            new[] { "Slab", "Floor", "Stair", "Wall", "Column" }, new[] { "Slab", "Floor", "Stair", "Wall", "Column", "Site", "Topography" } };

        /// <summary>
        /// Presets as the menus name them: 0 everything, 1 floors and stairs, 2 with topography,
        /// 3 with walls and columns, 4 with both; in one link's content only, or in the scene with
        /// or without the links' contents.
        /// </summary>
        public void GenerateCollisionMeshes(int preset, bool includeLinks, SpatialNode onlyIn)
        {
            foreach (SpatialNode node in Database.AllNodes().Where(n => !(n is GroupNode) && collisionPresets[preset].Any(n.Category.Contains)).ToList())
            {
                SpatialNode top = node;
                while (top.Parent != null)
                {
                    top = top.Parent;
                }
                if (onlyIn != null ? top == onlyIn : includeLinks || !Database.Prototypes.Any(p => p.IsLink && p.Content == top))
                {
                    CollisionMeshes[node] = 0;
                }
            }
        }

        // Settings kept in the roaming folder.
        private string SettingsFile { get { return Path.Combine(UserRoamingPath, "config", "engine_settings.txt"); } }

        public void LoadSettings()
        {
            if (!File.Exists(SettingsFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(SettingsFile))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                switch (parts[1])
                {
                    case "bool": Settings[parts[0]] = parts[2] == "True"; break;
                    case "int": Settings[parts[0]] = int.Parse(parts[2], inv); break;
                    case "float": Settings[parts[0]] = float.Parse(parts[2], inv); break;
                    case "string": Settings[parts[0]] = parts[2]; break;
                    case "vec": Settings[parts[0]] = parts[2].Split(',').Select(v => float.Parse(v, inv)).ToArray(); break;
                }
            }
        }

        public void SaveSettings()
        {
            if (UserRoamingPath == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            var lines = new List<string>();
            // Modes and other state of the running session start afresh each time.
            foreach (KeyValuePair<string, object> setting in Settings.Where(s => !s.Key.StartsWith("state.")))
            {
                object v = setting.Value;
                if (v is bool) lines.Add(setting.Key + "\tbool\t" + v);
                else if (v is int) lines.Add(setting.Key + "\tint\t" + ((int)v).ToString(inv));
                else if (v is float) lines.Add(setting.Key + "\tfloat\t" + ((float)v).ToString("R", inv));
                else if (v is string && ((string)v).IndexOfAny(new[] { '\t', '\n' }) < 0) lines.Add(setting.Key + "\tstring\t" + v);
                else if (v is float[]) lines.Add(setting.Key + "\tvec\t" + string.Join(",", ((float[])v).Select(f => f.ToString("R", inv))));
            }
            File.WriteAllLines(SettingsFile, lines);
        }

        // The binary file: a format of this stand-in's own, holding the whole model.
        internal const string FileMagic = "grxCore stand-in scene";

        /// <summary>Whether the file begins with this format's magic; a foreign file, however short, does not.</summary>
        private static bool IsOwnFile(BinaryReader reader)
        {
            var magic = new MemoryStream();
            new BinaryWriter(magic).Write(FileMagic);
            return reader.ReadBytes((int)magic.Length).SequenceEqual(magic.ToArray());
        }

        public void SaveBinaryFile(string fileName)
        {
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                new SceneWriter(writer, Database).WriteAll(nextUniqueId, Bcf);
            }
            FileIO.FileName = fileName;
            FileIO.AnyChanges = false;
            FileIO.GeometryChanges = false;
        }

        /// <summary>
        /// A plain load replaces the scene; adding merges the file's scene into this one, as a
        /// link prototype with one instance when asked.
        /// </summary>
        public bool LoadBinaryFile(string fileName, bool addModel, bool asLink)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }
            DatabaseNode loaded = new DatabaseNode { Engine = this };
            BcfManagerNode loadedBcf = new BcfManagerNode(this);
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (!IsOwnFile(reader))
                {
                    ConsoleLog.Add("Not opened, not a file of this engine: " + fileName);
                    return false;
                }
                int idBase = addModel ? nextUniqueId : 0;
                int lastId = new SceneReader(reader, loaded, idBase).ReadAll(loadedBcf);
                nextUniqueId = Math.Max(nextUniqueId, lastId + 1);
            }
            if (!addModel)
            {
                ClearScene();
                Database = loaded;
                groups.Clear();
                groups.Push(Database.Root);
                Bcf.Take(loadedBcf);
                FileIO.FileName = fileName;
                Raise("SCENE_CHANGED");
                return true;
            }
            // The added file's materials whose ids the scene already holds get new ids, and its renderables follow them.
            var materialIds = new Dictionary<int, int>();
            foreach (KeyValuePair<int, MaterialInfo> material in loaded.Materials)
            {
                material.Value.Id = materialIds[material.Key] = Database.Materials.ContainsKey(material.Key) ? NewMaterialId() : material.Key;
                Database.Materials[material.Value.Id] = material.Value;
            }
            foreach (RenderableNode renderable in loaded.AllNodes().OfType<SceneObjectNode>().SelectMany(o => o.Geom.Renderables))
            {
                int id;
                if (materialIds.TryGetValue(renderable.MaterialId, out id))
                {
                    renderable.MaterialId = id;
                }
            }
            foreach (KeyValuePair<string, HolderNode> holder in loaded.PropertyHolders)
            {
                Database.PropertyHolders[holder.Key] = holder.Value;
            }
            Database.Prototypes.AddRange(loaded.Prototypes);
            Database.StoreyFiles.AddRange(loaded.StoreyFiles);
            Database.CameraPositions.AddRange(loaded.CameraPositions);
            if (asLink)
            {
                string title = Path.GetFileNameWithoutExtension(fileName);
                loaded.Root.Name = title;
                var link = new PrototypeNode { FileTitle = title, UniqueId = nextUniqueId++, Name = title, IsLink = true, Content = loaded.Root };
                link.Id = FreePrototypeId(title);
                Database.Prototypes.Add(link);
                InstanceNode instance = NewSpatial<InstanceNode>(title, "Link");
                instance.Prototype = link;
                link.Instances.Add(instance);
                Database.Root.Add(instance);
            }
            else
            {
                foreach (SpatialNode child in loaded.Root.Children)
                {
                    Database.Root.Add(child);
                }
            }
            Changed(true);
            return true;
        }

        /// <summary>
        /// Takes the BCF sessions and viewpoints of a saved file, leaving the scene's objects as they are.
        /// They are saved with the scene, so the windows that show them rebuild as on any change of it.
        /// </summary>
        public void LoadBcfAndViewpoints(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }
            BcfManagerNode loadedBcf = new BcfManagerNode(this);
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (!IsOwnFile(reader))
                {
                    ConsoleLog.Add("Not opened, not a file of this engine: " + fileName);
                    return;
                }
                new SceneReader(reader, new DatabaseNode { Engine = this }, 0).ReadAll(loadedBcf);
            }
            Bcf.Take(loadedBcf);
            Raise("SCENE_CHANGED");
        }

        /// <summary>
        /// The console commands this engine knows; false for any other.
        /// </summary>
        public bool RunCommand(string command, string argument)
        {
            switch (command)
            {
                case "UPDATE_PREFAB_SELECTION":
                    return true;
                case "SAVE_SELECTED_AS_PREFAB":
                    string fileName = argument;
                    if (string.IsNullOrEmpty(fileName))
                    {
                        string folder = Path.Combine(UserRoamingPath ?? Path.GetTempPath(), "prefabs_export");
                        Directory.CreateDirectory(folder);
                        fileName = Path.Combine(folder, "prefab_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".grz");
                    }
                    SaveSelection(fileName);
                    return true;
                case "vicode fix normals":
                    // The chosen .grz file is read, its normals calculated and saved back; the open scene stays as it is.
                    if (!File.Exists(argument))
                    {
                        return false;
                    }
                    var file = new DatabaseNode { Engine = this };
                    var fileBcf = new BcfManagerNode(this);
                    int fileNextId;
                    using (var reader = new BinaryReader(File.OpenRead(argument)))
                    {
                        if (!IsOwnFile(reader))
                        {
                            return false;
                        }
                        fileNextId = new SceneReader(reader, file, 0).ReadAll(fileBcf);
                    }
                    CalculateNormals(file.AllNodes().OfType<SceneObjectNode>());
                    using (var writer = new BinaryWriter(File.Create(argument)))
                    {
                        new SceneWriter(writer, file).WriteAll(fileNextId, fileBcf);
                    }
                    file.Release();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The selected objects as the root's children of a file of the binary format.</summary>
        private void SaveSelection(string fileName)
        {
            var selection = new DatabaseNode { Engine = this, Root = new GroupNode { Name = "Prefab" }, Prototypes = Database.Prototypes, Materials = Database.Materials };
            selection.Root.Children = Database.AllNodes().Where(n => n.Selected && n != Database.Root).ToList();
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                new SceneWriter(writer, selection).WriteAll(nextUniqueId, new BcfManagerNode(this));
            }
        }

        public SpatialNode NewNodeForReading(byte kind)
        {
            switch (kind)
            {
                case 0: return new GroupNode { Engine = this };
                case 1: return new SceneObjectNode { Engine = this };
                default: return new InstanceNode { Engine = this };
            }
        }
    }

    internal class SceneWriter
    {
        private readonly BinaryWriter writer;
        private readonly DatabaseNode database;

        public SceneWriter(BinaryWriter writer, DatabaseNode database)
        {
            this.writer = writer;
            this.database = database;
        }

        private void Floats(IList<float> values)
        {
            writer.Write(values.Count);
            foreach (float v in values)
            {
                writer.Write(v);
            }
        }

        private void Ints(IList<int> values)
        {
            writer.Write(values.Count);
            foreach (int v in values)
            {
                writer.Write(v);
            }
        }

        public void WriteAll(int nextUniqueId, BcfManagerNode bcf)
        {
            writer.Write(Engine.FileMagic);
            writer.Write(nextUniqueId);
            writer.Write(database.Materials.Count);
            foreach (MaterialInfo m in database.Materials.Values)
            {
                writer.Write(m.Id);
                writer.Write(m.Kind);
                Floats(m.Diffuse);
                writer.Write(m.Transparent);
                writer.Write(m.Texture ?? "");
                Floats(m.TextureWorldScale);
                Floats(m.TextureScaleFactor);
                Floats(m.Tint);
            }
            writer.Write(database.PropertyHolders.Count);
            foreach (KeyValuePair<string, HolderNode> holder in database.PropertyHolders)
            {
                writer.Write(holder.Key);
                Holder(holder.Value);
            }
            writer.Write(database.Prototypes.Count);
            foreach (PrototypeNode p in database.Prototypes)
            {
                writer.Write(p.FileTitle);
                writer.Write(p.Id);
                writer.Write(p.UniqueId);
                writer.Write(p.Name);
                writer.Write(p.IsLink);
                writer.Write(p.IsModel);
                writer.Write(p.LayerId);
                writer.Write(p.Guid);
                writer.Write(p.TimeStamp);
                Floats(p.OverrideColor ?? new float[0]);
            }
            foreach (PrototypeNode p in database.Prototypes)
            {
                writer.Write(p.Content != null);
                if (p.Content != null)
                {
                    Node(p.Content);
                }
            }
            Node(database.Root);
            writer.Write(database.StoreyFiles.Count);
            foreach (StoreyFileNode storeys in database.StoreyFiles)
            {
                writer.Write(storeys.FileName);
                writer.Write(storeys.Names.Count);
                for (int i = 0; i < storeys.Names.Count; i++)
                {
                    writer.Write(storeys.Names[i]);
                    writer.Write(storeys.Elevations[i]);
                }
            }
            writer.Write(database.CameraPositions.Count);
            foreach (float[] camera in database.CameraPositions)
            {
                Floats(camera);
            }
            bcf.Write(writer);
        }

        private void Holder(HolderNode holder)
        {
            writer.Write(holder.Name);
            writer.Write(holder.Category);
            writer.Write(holder.UniqueId);
            writer.Write(holder.PropertySets.Count);
            foreach (PropertySetNode set in holder.PropertySets)
            {
                writer.Write(set.Name ?? "");
                writer.Write(set.Properties.Count);
                foreach (PropertyNode p in set.Properties)
                {
                    writer.Write(p.Name ?? "");
                    writer.Write((int)p.Kind);
                    writer.Write(p.BoolValue);
                    writer.Write(p.IntValue);
                    writer.Write(p.FloatValue);
                    writer.Write(p.DoubleValue);
                    writer.Write(p.StringValue ?? "");
                    Floats(p.Vector);
                    Ints(p.IntArray);
                }
            }
        }

        private void Node(SpatialNode node)
        {
            GroupNode group = node as GroupNode;
            SceneObjectNode sceneObject = node as SceneObjectNode;
            InstanceNode instance = node as InstanceNode;
            writer.Write((byte)(group != null ? 0 : sceneObject != null ? 1 : 2));
            Holder(node);
            writer.Write(node.Visible);
            Floats(node.Matrix);
            if (group != null)
            {
                writer.Write(group.IsSceneObjectGroup);
                writer.Write(group.IsAggregationGroup);
                writer.Write(group.Placements.Count);
                group.Placements.ForEach(Floats);
                writer.Write(group.XbimWcs != null);
                if (group.XbimWcs != null)
                {
                    foreach (double d in group.XbimWcs)
                    {
                        writer.Write(d);
                    }
                }
                writer.Write(group.Children.Count);
                group.Children.ForEach(Node);
            }
            else if (sceneObject != null)
            {
                writer.Write(sceneObject.Geom.Renderables.Count);
                foreach (RenderableNode r in sceneObject.Geom.Renderables)
                {
                    writer.Write(r.MaterialId);
                    Floats(r.Mesh.Vertices);
                    Floats(r.Mesh.Normals);
                    Floats(r.Mesh.TexCoords);
                    Ints(r.Mesh.FaceIds);
                    Ints(r.Mesh.Indices);
                }
            }
            else
            {
                writer.Write(database.Prototypes.IndexOf(instance.Prototype));
            }
        }
    }

    internal class SceneReader
    {
        private readonly BinaryReader reader;
        private readonly DatabaseNode database;
        private readonly int idBase;

        public SceneReader(BinaryReader reader, DatabaseNode database, int idBase)
        {
            this.reader = reader;
            this.database = database;
            this.idBase = idBase;
        }

        private List<float> Floats()
        {
            int count = reader.ReadInt32();
            var values = new List<float>(count);
            for (int i = 0; i < count; i++)
            {
                values.Add(reader.ReadSingle());
            }
            return values;
        }

        private List<int> Ints()
        {
            int count = reader.ReadInt32();
            var values = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                values.Add(reader.ReadInt32());
            }
            return values;
        }

        /// <summary>Returns the highest unique id handed out, after the shift for an added model.</summary>
        public int ReadAll(BcfManagerNode bcf)
        {
            int lastId = idBase + reader.ReadInt32();
            int materials = reader.ReadInt32();
            for (int i = 0; i < materials; i++)
            {
                var m = new MaterialInfo { Id = reader.ReadInt32(), Kind = reader.ReadInt32() };
                m.Diffuse = Floats().ToArray();
                m.Transparent = reader.ReadBoolean();
                m.Texture = reader.ReadString();
                m.TextureWorldScale = Floats().ToArray();
                m.TextureScaleFactor = Floats().ToArray();
                m.Tint = Floats().ToArray();
                database.Materials[m.Id] = m;
            }
            int holders = reader.ReadInt32();
            for (int i = 0; i < holders; i++)
            {
                string key = reader.ReadString();
                var holder = new HolderNode();
                Holder(holder);
                database.PropertyHolders[key] = holder;
            }
            int prototypes = reader.ReadInt32();
            for (int i = 0; i < prototypes; i++)
            {
                var p = new PrototypeNode { FileTitle = reader.ReadString(), Id = reader.ReadInt32(), UniqueId = idBase + reader.ReadInt32(), Name = reader.ReadString(), IsLink = reader.ReadBoolean(), IsModel = reader.ReadBoolean(), LayerId = reader.ReadInt32(), Guid = reader.ReadString(), TimeStamp = reader.ReadString() };
                List<float> color = Floats();
                p.OverrideColor = color.Count > 0 ? color.ToArray() : null;
                database.Prototypes.Add(p);
            }
            foreach (PrototypeNode p in database.Prototypes)
            {
                if (reader.ReadBoolean())
                {
                    p.Content = Node();
                }
            }
            database.Root = (GroupNode)Node();
            int storeyFiles = reader.ReadInt32();
            for (int i = 0; i < storeyFiles; i++)
            {
                var storeys = new StoreyFileNode { FileName = reader.ReadString() };
                int count = reader.ReadInt32();
                for (int j = 0; j < count; j++)
                {
                    storeys.Names.Add(reader.ReadString());
                    storeys.Elevations.Add(reader.ReadSingle());
                }
                database.StoreyFiles.Add(storeys);
            }
            int cameras = reader.ReadInt32();
            for (int i = 0; i < cameras; i++)
            {
                database.CameraPositions.Add(Floats().ToArray());
            }
            bcf.Read(reader);
            return lastId;
        }

        private void Holder(HolderNode holder)
        {
            holder.Name = reader.ReadString();
            holder.Category = reader.ReadString();
            holder.UniqueId = idBase + reader.ReadInt32();
            int sets = reader.ReadInt32();
            for (int i = 0; i < sets; i++)
            {
                var set = new PropertySetNode { Name = reader.ReadString() };
                int count = reader.ReadInt32();
                for (int j = 0; j < count; j++)
                {
                    var p = new PropertyNode { Name = reader.ReadString(), Kind = (PropertyKind)reader.ReadInt32() };
                    p.BoolValue = reader.ReadBoolean();
                    p.IntValue = reader.ReadInt32();
                    p.FloatValue = reader.ReadSingle();
                    p.DoubleValue = reader.ReadDouble();
                    p.StringValue = reader.ReadString();
                    p.Vector = Floats().ToArray();
                    p.IntArray = Ints();
                    set.Properties.Add(p);
                }
                holder.PropertySets.Add(set);
            }
        }

        private SpatialNode Node()
        {
            SpatialNode node = database.Engine.NewNodeForReading(reader.ReadByte());
            Holder(node);
            node.Visible = reader.ReadBoolean();
            node.Matrix = Floats().ToArray();
            GroupNode group = node as GroupNode;
            SceneObjectNode sceneObject = node as SceneObjectNode;
            if (group != null)
            {
                group.IsSceneObjectGroup = reader.ReadBoolean();
                group.IsAggregationGroup = reader.ReadBoolean();
                int placements = reader.ReadInt32();
                for (int i = 0; i < placements; i++)
                {
                    group.Placements.Add(Floats().ToArray());
                }
                if (reader.ReadBoolean())
                {
                    group.XbimWcs = new double[16];
                    for (int i = 0; i < 16; i++)
                    {
                        group.XbimWcs[i] = reader.ReadDouble();
                    }
                }
                int children = reader.ReadInt32();
                for (int i = 0; i < children; i++)
                {
                    group.Add(Node());
                }
            }
            else if (sceneObject != null)
            {
                int renderables = reader.ReadInt32();
                for (int i = 0; i < renderables; i++)
                {
                    RenderableNode r = sceneObject.Geom.ForMaterial(reader.ReadInt32());
                    r.Mesh.Vertices = Floats();
                    r.Mesh.Normals = Floats();
                    r.Mesh.TexCoords = Floats();
                    r.Mesh.FaceIds = Ints();
                    r.Mesh.Indices = Ints();
                }
            }
            else
            {
                InstanceNode instance = (InstanceNode)node;
                int prototype = reader.ReadInt32();
                if (prototype >= 0 && prototype < database.Prototypes.Count)
                {
                    instance.Prototype = database.Prototypes[prototype];
                    instance.Prototype.Instances.Add(instance);
                }
            }
            return node;
        }
    }
}
