// Stand-in for the native engine grxCore: the in-memory scene model (address table, scene graph, geometry, materials, properties).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace grxCore
{
    /// <summary>
    /// Every native object owns one unmanaged block whose address is the pointer the wrappers
    /// hold; the table maps that address back to the object. Strings and values that wrappers
    /// read through a pointer live in buffers kept by the object.
    /// </summary>
    internal unsafe class NativeObject
    {
        private static readonly ConcurrentDictionary<IntPtr, NativeObject> addressTable = new ConcurrentDictionary<IntPtr, NativeObject>();
        private readonly Dictionary<string, IntPtr> buffers = new Dictionary<string, IntPtr>();

        public readonly IntPtr Address;

        public NativeObject() : this(Marshal.AllocHGlobal(16))
        {
        }

        public NativeObject(IntPtr block)
        {
            Address = block;
            addressTable[Address] = this;
        }

        public static T Find<T>(void* address) where T : NativeObject
        {
            NativeObject found;
            if (address != null && addressTable.TryGetValue((IntPtr)address, out found))
            {
                return found as T;
            }
            return null;
        }

        /// <summary>
        /// Leaves the address table and frees the object's buffers. The block itself is not
        /// freed, so a released object's address is never handed to a new one.
        /// </summary>
        public virtual void Release()
        {
            NativeObject removed;
            addressTable.TryRemove(Address, out removed);
            foreach (IntPtr buffer in buffers.Values)
            {
                Marshal.FreeHGlobal(buffer);
            }
            buffers.Clear();
        }

        public IntPtr Buffer(string key, int size)
        {
            IntPtr buffer;
            if (!buffers.TryGetValue(key, out buffer))
            {
                buffer = Marshal.AllocHGlobal(Math.Max(size, 4));
                buffers[key] = buffer;
            }
            else if (size > 0)
            {
                buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)size);
                buffers[key] = buffer;
            }
            return buffer;
        }

        public sbyte* AnsiText(string key, string value)
        {
            ReleaseBuffer(key);
            IntPtr text = Marshal.StringToHGlobalAnsi(value ?? "");
            buffers[key] = text;
            return (sbyte*)text;
        }

        public char* UnicodeText(string key, string value)
        {
            ReleaseBuffer(key);
            IntPtr text = Marshal.StringToHGlobalUni(value ?? "");
            buffers[key] = text;
            return (char*)text;
        }

        private void ReleaseBuffer(string key)
        {
            IntPtr old;
            if (buffers.TryGetValue(key, out old))
            {
                Marshal.FreeHGlobal(old);
                buffers.Remove(key);
            }
        }

        public float* Floats(string key, params float[] values)
        {
            float* target = (float*)Buffer(key, values.Length * 4);
            for (int i = 0; i < values.Length; i++)
            {
                target[i] = values[i];
            }
            return target;
        }

        public static string Text(sbyte* text)
        {
            return text == null ? null : Marshal.PtrToStringAnsi((IntPtr)text);
        }
    }

    internal enum PropertyKind { Bool, Int, Float, Double, String, Vec3, Vec4, IntArray }

    internal class PropertyNode : NativeObject
    {
        public string Name;
        public PropertyKind Kind;
        public bool BoolValue;
        public int IntValue;
        public float FloatValue;
        public double DoubleValue;
        public string StringValue = "";
        public float[] Vector = new float[4];
        public List<int> IntArray = new List<int>();

        private static readonly PropertyNode released = new PropertyNode { Kind = PropertyKind.String };

        /// <summary>
        /// A property of a released scene reads as an empty one: a window may repaint with it before
        /// the event of the new scene has it rebuilt.
        /// </summary>
        public static unsafe PropertyNode Readable(void* address)
        {
            return Find<PropertyNode>(address) ?? released;
        }

        public string ValueAsString()
        {
            switch (Kind)
            {
                case PropertyKind.Bool: return BoolValue ? "true" : "false";
                case PropertyKind.Int: return IntValue.ToString();
                case PropertyKind.Float: return FloatValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case PropertyKind.Double: return DoubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case PropertyKind.String: return StringValue;
                case PropertyKind.IntArray: return string.Join(",", IntArray);
                case PropertyKind.Vec3: return string.Join(",", Vector.Take(3).Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                default: return string.Join(",", Vector.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        public PropertyNode Copy()
        {
            return new PropertyNode { Name = Name, Kind = Kind, BoolValue = BoolValue, IntValue = IntValue, FloatValue = FloatValue, DoubleValue = DoubleValue, StringValue = StringValue, Vector = (float[])Vector.Clone(), IntArray = new List<int>(IntArray) };
        }
    }

    internal class PropertySetNode : NativeObject
    {
        public string Name;
        public List<PropertyNode> Properties = new List<PropertyNode>();

        /// <summary>
        /// A property of the same name is replaced by the new kind and value.
        /// </summary>
        public PropertyNode GetOrAdd(string name, PropertyKind kind)
        {
            PropertyNode property = Properties.FirstOrDefault(p => p.Name == name);
            if (property == null)
            {
                property = new PropertyNode { Name = name };
                Properties.Add(property);
            }
            property.Kind = kind;
            return property;
        }
    }

    /// <summary>Anything that carries property sets: groups, scene objects, instances and property holders.</summary>
    internal class HolderNode : NativeObject
    {
        public string Name = "";
        public string Category = "";
        public int UniqueId;
        public List<PropertySetNode> PropertySets = new List<PropertySetNode>();

        public PropertySetNode GetOrAddSet(string name)
        {
            PropertySetNode set = PropertySets.FirstOrDefault(s => s.Name == name);
            if (set == null)
            {
                set = new PropertySetNode { Name = name };
                PropertySets.Add(set);
            }
            return set;
        }

        public override void Release()
        {
            base.Release();
            foreach (PropertySetNode set in PropertySets)
            {
                set.Release();
                set.Properties.ForEach(p => p.Release());
            }
        }

        public void CopyPropertiesFrom(HolderNode source)
        {
            foreach (PropertySetNode set in source.PropertySets)
            {
                PropertySetNode target = GetOrAddSet(set.Name);
                foreach (PropertyNode property in set.Properties)
                {
                    target.Properties.RemoveAll(p => p.Name == property.Name);
                    target.Properties.Add(property.Copy());
                }
            }
        }
    }

    internal class SpatialNode : HolderNode
    {
        public Engine Engine;
        public GroupNode Parent;
        private bool visible = true;
        private bool selected;
        public float[] Matrix = Identity();

        public virtual bool Visible { get { return visible; } set { visible = value; } }
        public virtual bool Selected { get { return selected; } set { selected = value; } }
        public virtual float[] WorldMatrix { get { return Matrix; } }

        public static float[] Identity()
        {
            return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>
        /// Rows 0-2 are the x, y and z axes and row 3 the position, as the importers pass them.
        /// </summary>
        public static float[] FromPlacement(float[] p)
        {
            float ax = p[0], ay = p[1], az = p[2], rx = p[3], ry = p[4], rz = p[5];
            float yx = ay * rz - az * ry, yy = az * rx - ax * rz, yz = ax * ry - ay * rx;
            return new float[] { rx, ry, rz, 0, yx, yy, yz, 0, ax, ay, az, 0, p[6], p[7], p[8], 1 };
        }
    }

    internal class GroupNode : SpatialNode
    {
        public List<SpatialNode> Children = new List<SpatialNode>();
        public bool IsSceneObjectGroup;
        public bool IsAggregationGroup;
        public List<float[]> Placements = new List<float[]>();
        public double[] XbimWcs;

        public void Add(SpatialNode child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        /// <summary>The node and everything below it, parents before children.</summary>
        public static IEnumerable<SpatialNode> Subtree(SpatialNode top)
        {
            var pending = new Stack<SpatialNode>();
            pending.Push(top);
            while (pending.Count > 0)
            {
                SpatialNode node = pending.Pop();
                yield return node;
                GroupNode group = node as GroupNode;
                if (group != null)
                {
                    for (int i = group.Children.Count - 1; i >= 0; i--)
                    {
                        pending.Push(group.Children[i]);
                    }
                }
            }
        }
    }

    internal class SceneObjectNode : SpatialNode
    {
        public GeomObjectNode Geom = new GeomObjectNode();

        public SceneObjectNode()
        {
            Geom.Owner = this;
        }

        public override void Release()
        {
            base.Release();
            Geom.Release();
            foreach (RenderableNode renderable in Geom.Renderables)
            {
                renderable.Release();
                renderable.Mesh.Release();
            }
        }
    }

    internal class InstanceNode : SpatialNode
    {
        public PrototypeNode Prototype;
        private InstanceViewNode view;

        /// <summary>
        /// What the instance shows: the prototype's group, or for a scene object a view of it
        /// placed, named, shown and selected as this instance.
        /// </summary>
        public SpatialNode Content()
        {
            if (Prototype == null || !(Prototype.Content is SceneObjectNode))
            {
                return Prototype == null ? null : Prototype.Content;
            }
            if (view == null || view.Geom != ((SceneObjectNode)Prototype.Content).Geom)
            {
                view = new InstanceViewNode(this);
            }
            return view;
        }

        /// <summary>The view shares the prototype's geometry and property sets, so only its address goes.</summary>
        public override void Release()
        {
            base.Release();
            if (view != null)
            {
                view.ReleaseAddress();
            }
        }
    }

    internal class InstanceViewNode : SceneObjectNode
    {
        private readonly InstanceNode instance;

        public PrototypeNode Prototype { get { return instance.Prototype; } }

        public InstanceViewNode(InstanceNode instance)
        {
            this.instance = instance;
            Engine = instance.Engine;
            Name = instance.Name;
            Category = instance.Category;
            UniqueId = instance.UniqueId;
            PropertySets = instance.PropertySets;
            Geom = ((SceneObjectNode)instance.Prototype.Content).Geom;
        }

        public void ReleaseAddress()
        {
            Geom = new GeomObjectNode();
            PropertySets = new List<PropertySetNode>();
            Release();
        }

        public override bool Visible { get { return instance.Visible; } set { instance.Visible = value; } }
        public override bool Selected { get { return instance.Selected; } set { instance.Selected = value; } }

        /// <summary>The prototype object's matrix followed by the instance's (rows are axes, row 3 the position).</summary>
        public override float[] WorldMatrix
        {
            get
            {
                float[] a = instance.Prototype.Content.Matrix, b = instance.Matrix, product = new float[16];
                for (int row = 0; row < 4; row++)
                {
                    for (int col = 0; col < 4; col++)
                    {
                        for (int k = 0; k < 4; k++)
                        {
                            product[row * 4 + col] += a[row * 4 + k] * b[k * 4 + col];
                        }
                    }
                }
                return product;
            }
        }
    }

    internal class PrototypeNode : NativeObject
    {
        public string FileTitle = "";
        public int Id;
        public int UniqueId;
        public string Name = "";
        public bool IsLink;
        public bool IsModel;
        public int LayerId = -1;
        public string Guid = "";
        public string TimeStamp = "";
        public float[] OverrideColor;
        public SpatialNode Content;
        public List<InstanceNode> Instances = new List<InstanceNode>();
    }

    internal unsafe class MeshNode : NativeObject
    {
        public List<float> Vertices = new List<float>();
        public List<float> Normals = new List<float>();
        public List<float> TexCoords = new List<float>();
        public List<int> FaceIds = new List<int>();
        public List<int> Indices = new List<int>();

        public int VertexCount { get { return Vertices.Count / 3; } }

        public int* IndexAt(uint pos)
        {
            int* index = (int*)Buffer("index", 4);
            *index = pos < Indices.Count ? Indices[(int)pos] : 0;
            return index;
        }
    }

    internal class RenderableNode : NativeObject
    {
        public GeomObjectNode Geom;
        public int MaterialId;
        public MeshNode Mesh = new MeshNode();
    }

    internal class GeomObjectNode : NativeObject
    {
        public SceneObjectNode Owner;
        public List<RenderableNode> Renderables = new List<RenderableNode>();

        public RenderableNode ForMaterial(int materialId)
        {
            RenderableNode renderable = Renderables.FirstOrDefault(r => r.MaterialId == materialId);
            if (renderable == null)
            {
                renderable = new RenderableNode { Geom = this, MaterialId = materialId };
                Renderables.Add(renderable);
            }
            return renderable;
        }
    }

    internal class MaterialInfo
    {
        public int Id;
        public int Kind;
        public float[] Diffuse = { 0.8f, 0.8f, 0.8f, 1 };
        public bool Transparent;
        public string Texture = "";
        public float[] TextureWorldScale = { 1, 1 };
        public float[] TextureScaleFactor = { 1, 1 };
        public float[] Tint = { 1, 1, 1, 1 };
    }

    internal class StoreyFileNode : NativeObject
    {
        public string FileName = "";
        public List<string> Names = new List<string>();
        public List<float> Elevations = new List<float>();
    }

    internal class DatabaseNode : NativeObject
    {
        public Engine Engine;
        public GroupNode Root;
        public List<PrototypeNode> Prototypes = new List<PrototypeNode>();
        public Dictionary<int, MaterialInfo> Materials = new Dictionary<int, MaterialInfo>();
        public Dictionary<string, HolderNode> PropertyHolders = new Dictionary<string, HolderNode>();
        public List<StoreyFileNode> StoreyFiles = new List<StoreyFileNode>();
        public List<float[]> CameraPositions = new List<float[]>();

        public PrototypeNode FindPrototype(string fileTitle, int id)
        {
            return Prototypes.FirstOrDefault(p => p.FileTitle == fileTitle && p.Id == id);
        }

        public static string HolderKey(string fileTitle, int id)
        {
            return fileTitle + "\n" + id;
        }

        /// <summary>Everything the scene holds leaves the address table when the scene is replaced.</summary>
        public override void Release()
        {
            base.Release();
            foreach (SpatialNode node in AllNodes())
            {
                node.Release();
            }
            Prototypes.ForEach(p => p.Release());
            StoreyFiles.ForEach(s => s.Release());
            foreach (HolderNode holder in PropertyHolders.Values)
            {
                holder.Release();
            }
        }

        /// <summary>The scene graph in order: the root's tree first, then each prototype's content.</summary>
        public IEnumerable<SpatialNode> AllNodes()
        {
            return new SpatialNode[] { Root }.Concat(Prototypes.Where(p => p.Content != null).Select(p => p.Content)).SelectMany(GroupNode.Subtree);
        }
    }

    internal class FileIOInfoNode : NativeObject
    {
        public string FileName = "";
        public bool AnyChanges;
        public bool GeometryChanges;
    }

    internal class EventManagerNode : NativeObject
    {
    }
}
