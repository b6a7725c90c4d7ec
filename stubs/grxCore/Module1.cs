// Stand-in for the native engine grxCore: the engine functions the scene-handler wrapper calls, forwarding into the in-memory model.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace grxCore
{
    internal static unsafe partial class Module1
    {
        private static Engine detached;

        /// <summary>A released or missing handler gets a detached engine, so late calls do no harm.</summary>
        private static Engine E(SceneHandler* sceneHandler)
        {
            return NativeObject.Find<Engine>(sceneHandler) ?? (detached = detached ?? new Engine(Marshal.AllocHGlobal(16), null));
        }

        private static string S(sbyte* text)
        {
            return NativeObject.Text(text);
        }

        private static float[] M(params float[] values)
        {
            return values;
        }

        private static void Set(SceneHandler* p, string name, object value)
        {
            E(p).Set(name, value);
        }

        private static T Get<T>(SceneHandler* p, string name, T fallback)
        {
            return E(p).Get(name, fallback);
        }

        public static void* @new(ulong size) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)size); }
        public static void delete(void* block, ulong size) { Marshal.FreeHGlobal((IntPtr)block); }
        public static void vq(Matrix* target, Matrix* source) { Buffer.MemoryCopy(source, target, 64, 64); }
        public static void vr(Matrix* matrix) { }

        public static SceneHandler* wg(SceneHandler* block, sbyte* executablePath, sbyte* userRoamingPath, sbyte* documentsPath)
        {
            return (SceneHandler*)new Engine((IntPtr)block, S(userRoamingPath)).Address;
        }
        public static void yz(SceneHandler* p) { }
        public static void wh(SceneHandler* p) { E(p).Release(); }

        // Renderer settings.
        public static bool vy(SceneHandler* p) { return Get(p, "tryToUseGpuRenderer", false); }
        public static bool vz(SceneHandler* p) { return Get(p, "tryToUseNvSinglePassStereo", false); }
        public static bool wa(SceneHandler* p) { return Get(p, "tryToUseStereoInstancing", false); }
        public static int wb(SceneHandler* p) { return Get(p, "maxNumDrawCallsPerSSBO", 1024); }
        public static void adr(SceneHandler* p, bool gpu, bool singlePassStereo, bool stereoInstancing, int maxDrawCalls)
        {
            Set(p, "tryToUseGpuRenderer", gpu); Set(p, "tryToUseNvSinglePassStereo", singlePassStereo);
            Set(p, "tryToUseStereoInstancing", stereoInstancing); Set(p, "maxNumDrawCallsPerSSBO", maxDrawCalls);
            E(p).SaveSettings();
        }
        public static bool wj(SceneHandler* p) { return false; }
        public static bool afd(SceneHandler* p) { return false; }
        public static void wk(SceneHandler* p) { E(p).SetupTestScene(1, 1, 1f, 0f); }
        public static void wl(SceneHandler* p, int numObjects, int numObjectTypes, float objectSize, float sceneSize) { E(p).SetupTestScene(numObjects, numObjectTypes, objectSize, sceneSize); }
        public static void wn(SceneHandler* p) { Set(p, "sky", !Get(p, "sky", true)); }
        public static void acn(SceneHandler* p) { Set(p, "ssao", !Get(p, "ssao", false)); }
        public static void wo(SceneHandler* p, int width, int height) { E(p).ViewportWidth = width; E(p).ViewportHeight = height; }

        // Files.
        public static void wp(SceneHandler* p, sbyte* fileName, bool useOverrideMaterials) { E(p).SaveBinaryFile(S(fileName)); }
        public static bool wq(SceneHandler* p)
        {
            Engine engine = E(p);
            if (engine.FileIO.FileName == "")
            {
                return false;
            }
            engine.SaveBinaryFile(engine.FileIO.FileName);
            return true;
        }
        public static bool wr(SceneHandler* p) { return false; }
        public static void ws(SceneHandler* p, sbyte* fileName) { }
        public static void wt(SceneHandler* p, int style, bool includeLinks) { E(p).GenerateCollisionMeshes(style, includeLinks, null); }
        public static void wu(SceneHandler* p, sbyte* fileName, bool append, bool createLink) { }
        public static bool wv(SceneHandler* p, sbyte* fileName, bool append, bool createLink, bool twoSided) { return false; }
        public static bool ww(SceneHandler* p, int fileType, sbyte* fileName, bool addModel, bool rebuild, bool twoSided, bool duplicateTwoSided, float scale) { return false; }
        public static void wx(SceneHandler* p, sbyte* fileName) { E(p).LoadBinaryFile(S(fileName), false, false); }
        public static void wy(SceneHandler* p, sbyte* fileName, bool addModel, bool loadAsLink, bool mergeMarkupsAndLabels) { E(p).LoadBinaryFile(S(fileName), addModel, loadAsLink); }
        public static void xa(SceneHandler* p, sbyte* fileName, bool createLink) { E(p).LoadBinaryFile(S(fileName), true, createLink); }
        public static void zf(SceneHandler* p, bool saveScene, sbyte* fileName) { Set(p, "state.saveSceneAfterImport", saveScene); Set(p, "state.saveSceneAfterImportFile", S(fileName)); }

        // Camera.
        public static void wz(SceneHandler* p) { E(p).Camera = new float[] { 0, 0, 0, 0, 0, -1 }; }
        public static void aff(SceneHandler* p, float x, float y, float z) { E(p).Camera[0] = x; E(p).Camera[1] = y; E(p).Camera[2] = z; }
        public static void afg(SceneHandler* p, ISpatial* spatial)
        {
            SpatialNode node = NativeObject.Find<SpatialNode>(spatial);
            if (node != null)
            {
                aff(p, node.Matrix[12], node.Matrix[13], node.Matrix[14]);
            }
        }
        public static void abn(SceneHandler* p, float ex, float ey, float ez, float lx, float ly, float lz) { E(p).Database.CameraPositions.Add(M(ex, ey, ez, lx, ly, lz)); }

        // Console, input and full screen: the console keeps its lines, input is not used.
        public static void xb(SceneHandler* p, sbyte* text) { E(p).ConsoleLog.Add(S(text)); }
        public static void xc(SceneHandler* p, bool fullScreen) { }
        public static void xp(SceneHandler* p, int x, int y, bool ctrl, bool shift) { }
        public static void xq(SceneHandler* p, int x, int y, bool ctrl, bool shift) { }
        public static void xr(SceneHandler* p, int x, int y) { }
        public static void xu(SceneHandler* p, int key) { }
        public static void xv(SceneHandler* p, int key) { }
        public static void xw(SceneHandler* p, int key) { }
        public static void xz(SceneHandler* p, sbyte* path) { }

        // Managers.
        public static FileIOInfoManager* xg(SceneHandler* p) { return (FileIOInfoManager*)E(p).FileIO.Address; }
        public static BcfManager* xh(SceneHandler* p) { return (BcfManager*)E(p).Bcf.Address; }
        public static Database* xi(SceneHandler* p) { return (Database*)E(p).Database.Address; }
        public static EventManager* xj(SceneHandler* p) { return (EventManager*)E(p).EventManager.Address; }
        public static SelectManager* xk(SceneHandler* p) { return (SelectManager*)E(p).SelectManager.Address; }

        // Variables and environment variables by name.
        public static void ya(SceneHandler* p, sbyte* name, int value) { Set(p, "env." + S(name), value); }
        public static void yb(SceneHandler* p, sbyte* name, bool value) { Set(p, "env." + S(name), value); }
        public static void yc(SceneHandler* p, sbyte* name, float value) { Set(p, "env." + S(name), value); }
        public static int yd(SceneHandler* p, sbyte* name) { return Get(p, "env." + S(name), 0); }
        public static bool ye(SceneHandler* p, sbyte* name) { return Get(p, "env." + S(name), false); }
        public static float yf(SceneHandler* p, sbyte* name) { return Get(p, "env." + S(name), 0f); }
        public static void yg(SceneHandler* p) { E(p).SaveSettings(); }
        public static void yl(SceneHandler* p, sbyte* name, bool value) { Set(p, "var." + S(name), value); }
        public static bool ym(SceneHandler* p, sbyte* name) { return Get(p, "var." + S(name), false); }
        public static void yn(SceneHandler* p, sbyte* name, int value) { Set(p, "var." + S(name), value); }
        public static int yo(SceneHandler* p, sbyte* name) { return Get(p, "var." + S(name), 0); }
        public static void yp(SceneHandler* p, sbyte* name, float value) { Set(p, "var." + S(name), value); }
        public static float yq(SceneHandler* p, sbyte* name) { return Get(p, "var." + S(name), 0f); }
        public static void yr(SceneHandler* p, sbyte* name, sbyte* value) { }
        public static void ys(SceneHandler* p, sbyte* name, float x, float y, float z) { }
        public static void yj(SceneHandler* p, float r, float g, float b) { Set(p, "horizonColor", M(r, g, b)); }
        public static void yk(SceneHandler* p, float r, float g, float b) { Set(p, "skyColor", M(r, g, b)); }

        // Properties on the object being built, the current group or the open property holder.
        public static void yt(SceneHandler* p, sbyte* set, sbyte* name, bool value, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.Bool, onGroup, onHolder).BoolValue = value; }
        public static void yu(SceneHandler* p, sbyte* set, sbyte* name, int value, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.Int, onGroup, onHolder).IntValue = value; }
        public static void yv(SceneHandler* p, sbyte* set, sbyte* name, float value, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.Float, onGroup, onHolder).FloatValue = value; }
        public static void yw(SceneHandler* p, sbyte* set, sbyte* name, sbyte* value, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.String, onGroup, onHolder).StringValue = S(value) ?? ""; }
        public static void yx(SceneHandler* p, sbyte* set, sbyte* name, float x, float y, float z, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.Vec3, onGroup, onHolder).Vector = M(x, y, z, 0); }
        public static void yy(SceneHandler* p, sbyte* set, sbyte* name, float x, float y, float z, float w, bool onGroup, bool onHolder) { E(p).SetProperty(S(set), S(name), PropertyKind.Vec4, onGroup, onHolder).Vector = M(x, y, z, w); }

        // Import sessions and the group stack.
        public static void za(SceneHandler* p) { E(p).BeginImport(false); }
        public static void zb(SceneHandler* p) { E(p).EndImport(); }
        public static void zc(SceneHandler* p, sbyte* modelType, bool addModel) { E(p).BeginModelImport(S(modelType), addModel); }
        public static void zd(SceneHandler* p, sbyte* fileName, sbyte* category, sbyte* guid, sbyte* timeStamp, bool rebuild)
        {
            Engine engine = E(p);
            engine.EndModelImport(S(fileName), S(category), S(guid), S(timeStamp));
            if (engine.Get("state.saveSceneAfterImport", false))
            {
                engine.SaveBinaryFile(engine.Get("state.saveSceneAfterImportFile", ""));
            }
        }
        public static void ze(SceneHandler* p, sbyte* storeyName, float elevation) { E(p).AddStoreyInfo(S(storeyName), elevation); }
        public static void zg(SceneHandler* p) { E(p).BeginImport(true); }
        public static void zh(SceneHandler* p, bool createLink, bool rebuild) { E(p).EndImport(); }
        public static void zi(SceneHandler* p) { }
        public static void zj(SceneHandler* p, sbyte* name) { E(p).PushGroup(S(name), true); }
        public static void zk(SceneHandler* p, sbyte* name) { E(p).PushGroup(S(name), false); }
        public static void zl(SceneHandler* p) { E(p).CurrentGroup.Placements.Clear(); }
        public static void zm(SceneHandler* p, float ax, float ay, float az, float rx, float ry, float rz, float lx, float ly, float lz) { E(p).CurrentGroup.Placements.Add(M(ax, ay, az, rx, ry, rz, lx, ly, lz)); }
        public static void zn(SceneHandler* p, float a00, float a01, float a02, float a03, float a10, float a11, float a12, float a13, float a20, float a21, float a22, float a23, float a30, float a31, float a32, float a33)
        {
            zo(p, a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33);
        }
        public static void zo(SceneHandler* p, double a00, double a01, double a02, double a03, double a10, double a11, double a12, double a13, double a20, double a21, double a22, double a23, double a30, double a31, double a32, double a33)
        {
            E(p).CurrentGroup.XbimWcs = new[] { a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33 };
        }
        public static void zp(SceneHandler* p) { E(p).PopGroup(); }
        public static void aan(SceneHandler* p, bool isSceneObjectGroup) { E(p).CurrentGroup.IsSceneObjectGroup = isSceneObjectGroup; }

        // Sun.
        public static void zq(SceneHandler* p, float azimuth, float altitude) { Set(p, "sunAzimuth", azimuth); Set(p, "sunAltitude", altitude); }
        public static float zr(SceneHandler* p) { return Get(p, "sunAzimuth", 0f); }
        public static float zs(SceneHandler* p) { return Get(p, "sunAltitude", 45f); }

        // Links, instances and scene objects.
        public static void zt(SceneHandler* p, int id) { E(p).BeginLinkObject(); }
        public static void zu(SceneHandler* p, sbyte* fileTitle, int prototypeId, sbyte* name) { E(p).EndLinkObjectAsPrototype(S(fileTitle), prototypeId, S(name)); }
        public static void zv(SceneHandler* p, int id, sbyte* fileTitle, int prototypeId, sbyte* name, sbyte* category) { E(p).BeginInstance(S(fileTitle), prototypeId, S(name), S(category)); }
        public static void zw(SceneHandler* p, float a00, float a01, float a02, float a03, float a10, float a11, float a12, float a13, float a20, float a21, float a22, float a23, float a30, float a31, float a32, float a33)
        {
            E(p).SetInstanceMatrix(M(a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33));
        }
        public static void zx(SceneHandler* p, float ax, float ay, float az, float rx, float ry, float rz, float lx, float ly, float lz) { E(p).SetInstanceMatrix(SpatialNode.FromPlacement(M(ax, ay, az, rx, ry, rz, lx, ly, lz))); }
        public static void zy(SceneHandler* p) { E(p).EndInstance(); }
        public static void zz(SceneHandler* p, int id, sbyte* fileTitle, int prototypeId, sbyte* name, sbyte* category) { E(p).BeginInstance(S(fileTitle), prototypeId, S(name), S(category)); }
        public static void aaa(SceneHandler* p, float a00, float a01, float a02, float a03, float a10, float a11, float a12, float a13, float a20, float a21, float a22, float a23, float a30, float a31, float a32, float a33)
        {
            E(p).SetInstanceMatrix(M(a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33));
        }
        public static void aab(SceneHandler* p, float a00, float a01, float a02, float a03, float a10, float a11, float a12, float a13, float a20, float a21, float a22, float a23, float a30, float a31, float a32, float a33)
        {
            E(p).SetInstanceMatrix(M(a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33));
        }
        public static void aac(SceneHandler* p, float ax, float ay, float az, float rx, float ry, float rz, float lx, float ly, float lz) { E(p).SetInstanceMatrix(SpatialNode.FromPlacement(M(ax, ay, az, rx, ry, rz, lx, ly, lz))); }
        public static void aad(SceneHandler* p) { E(p).EndInstance(); }
        public static void aae(SceneHandler* p, int id, sbyte* name, sbyte* category) { E(p).BeginSceneObject(S(name), S(category)); }
        public static void aaf(SceneHandler* p, float a00, float a01, float a02, float a03, float a10, float a11, float a12, float a13, float a20, float a21, float a22, float a23, float a30, float a31, float a32, float a33)
        {
            E(p).SetObjectMatrix(M(a00, a01, a02, a03, a10, a11, a12, a13, a20, a21, a22, a23, a30, a31, a32, a33));
        }
        public static void aag(SceneHandler* p, float ax, float ay, float az, float rx, float ry, float rz, float lx, float ly, float lz) { E(p).SetObjectMatrix(SpatialNode.FromPlacement(M(ax, ay, az, rx, ry, rz, lx, ly, lz))); }
        public static void aah(SceneHandler* p) { E(p).EndSceneObject(); }
        public static void aai(SceneHandler* p, sbyte* fileTitle, int prototypeId) { E(p).EndSceneObjectAsPrototype(S(fileTitle), prototypeId); }
        public static bool aax(SceneHandler* p, sbyte* fileTitle, int prototypeId) { return E(p).Database.FindPrototype(S(fileTitle), prototypeId) != null; }

        // Property holders.
        public static void aaj(SceneHandler* p, sbyte* name) { E(p).BeginPropertyHolder(S(name)); }
        public static void aak(SceneHandler* p, sbyte* fileTitle, int id) { E(p).EndPropertyHolder(S(fileTitle), id); }
        public static bool aal(SceneHandler* p, sbyte* fileTitle, int id) { return E(p).Database.PropertyHolders.ContainsKey(DatabaseNode.HolderKey(S(fileTitle), id)); }
        public static void aam(SceneHandler* p, sbyte* fileTitle, int id, bool placeOnGroup) { E(p).TransferPropsFromPropertyHolder(S(fileTitle), id, placeOnGroup); }

        // Triangle meshes, per material.
        public static void aao(SceneHandler* p) { E(p).BeginTriangleMesh(); }
        public static void aap(SceneHandler* p) { E(p).EndTriangleMesh(); }
        public static int aaq(SceneHandler* p, int materialId) { return E(p).MeshFor(materialId).VertexCount; }
        public static void aar(SceneHandler* p, int materialId, float x, float y, float z, int faceId)
        {
            MeshNode mesh = E(p).MeshFor(materialId);
            mesh.Vertices.AddRange(M(x, y, z));
            mesh.FaceIds.Add(faceId);
        }
        public static void aas(SceneHandler* p, int materialId, int index) { E(p).MeshFor(materialId).Indices.Add(index); }
        public static void aat(SceneHandler* p, int materialId, float x, float y, float z) { E(p).MeshFor(materialId).Normals.AddRange(M(x, y, z)); }
        public static void aau(SceneHandler* p, int materialId, int pos, float x, float y, float z)
        {
            MeshNode mesh = E(p).MeshFor(materialId);
            if (pos >= 0 && pos * 3 + 2 < mesh.Normals.Count)
            {
                mesh.Normals[pos * 3] = x; mesh.Normals[pos * 3 + 1] = y; mesh.Normals[pos * 3 + 2] = z;
            }
        }
        public static void aav(SceneHandler* p, int materialId, int pos, int faceId)
        {
            MeshNode mesh = E(p).MeshFor(materialId);
            if (pos >= 0 && pos < mesh.FaceIds.Count)
            {
                mesh.FaceIds[pos] = faceId;
            }
        }
        public static void aaw(SceneHandler* p, int materialId, float u, float v) { E(p).MeshFor(materialId).TexCoords.AddRange(M(u, v)); }

        // Materials.
        public static bool aay(SceneHandler* p, int materialId) { return E(p).Database.Materials.ContainsKey(E(p).MaterialId(materialId)); }
        public static void aaz(SceneHandler* p, int materialId) { E(p).BeginMaterial(materialId, 0); }
        public static void aba(SceneHandler* p, int materialId) { E(p).BeginMaterial(materialId, 1); }
        public static void abb(SceneHandler* p, int materialId) { E(p).BeginMaterial(materialId, 3); }
        public static void abc(SceneHandler* p, int materialId) { E(p).BeginMaterial(materialId, 2); }
        public static void abd(SceneHandler* p, float r, float g, float b, float a) { E(p).CurrentMaterial.Diffuse = M(r, g, b, a); }
        public static void abe(SceneHandler* p, float r, float g, float b, float a) { E(p).CurrentMaterial.Diffuse = M(r, g, b, a); }
        public static void abf(SceneHandler* p, bool transparent) { E(p).CurrentMaterial.Transparent = transparent; }
        public static bool abg(SceneHandler* p, sbyte* textureName) { E(p).CurrentMaterial.Texture = S(textureName) ?? ""; return System.IO.File.Exists(S(textureName)); }
        public static void abh(SceneHandler* p, float x, float y) { E(p).CurrentMaterial.TextureWorldScale = M(x, y); }
        public static void abi(SceneHandler* p, float x, float y) { E(p).CurrentMaterial.TextureScaleFactor = M(x, y); }
        public static void abj(SceneHandler* p, float r, float g, float b, float a) { E(p).CurrentMaterial.Tint = M(r, g, b, a); }
        public static void abk(SceneHandler* p) { E(p).EndMaterial(); }
        public static int abl(SceneHandler* p, sbyte* textureName) { return E(p).CreateTreeMaterial(S(textureName)); }
        public static void abm(SceneHandler* p, sbyte* fileTitle, int prototypeId, float width, float height, int materialId) { E(p).CreateTreePrototype(S(fileTitle), prototypeId, width, height, materialId); }

        // Prototype and instance editing.
        private static readonly Random random = new Random();
        public static void abo(SceneHandler* p, Prototype* prototype)
        {
            PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype);
            if (node != null)
            {
                node.OverrideColor = M((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble(), 1);
                E(p).Changed(false);
            }
        }
        public static void abp(SceneHandler* p, Prototype* prototype, float r, float g, float b, float a)
        {
            PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype);
            if (node != null)
            {
                node.OverrideColor = M(r, g, b, a);
                E(p).Changed(false);
            }
        }
        public static void abq(SceneHandler* p, Prototype* prototype)
        {
            PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype);
            if (node != null)
            {
                node.OverrideColor = null;
                E(p).Changed(false);
            }
        }
        public static void abr(SceneHandler* p, Prototype* prototype)
        {
            PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype);
            if (node != null)
            {
                E(p).DeletePrototype(node);
            }
        }
        public static void abs(SceneHandler* p, Instance* instance)
        {
            InstanceNode node = NativeObject.Find<InstanceNode>(instance);
            if (node != null)
            {
                E(p).DeleteInstance(node);
            }
        }
        public static void acb(SceneHandler* p, Instance* instance, bool visible)
        {
            InstanceNode node = NativeObject.Find<InstanceNode>(instance);
            if (node != null)
            {
                E(p).SetVisible(node, visible);
            }
        }
        public static void aby(SceneHandler* p) { E(p).HideSelected(); }
        public static void abz(SceneHandler* p) { E(p).UnhideAll(); }

        // Normals.
        public static void ack(SceneHandler* p) { E(p).CalculateNormals(true); }
        public static void acl(SceneHandler* p) { E(p).CalculateNormals(false); }
        public static void acm(SceneHandler* p) { E(p).FlipNormalsOfSelection(); }

        // Collision meshes are kept per object; VPP events are renderer work, not done here.
        public static void abt(SceneHandler* p, Prototype* prototype, int style)
        {
            PrototypeNode node = NativeObject.Find<PrototypeNode>(prototype);
            if (node != null && node.Content != null)
            {
                E(p).GenerateCollisionMeshes(style, true, node.Content);
            }
        }
        public static void abu(SceneHandler* p, Instance* instance, int style)
        {
            InstanceNode node = NativeObject.Find<InstanceNode>(instance);
            if (node != null && node.Prototype != null && node.Prototype.Content != null)
            {
                E(p).GenerateCollisionMeshes(style, true, node.Prototype.Content);
            }
        }
        public static void aca(SceneHandler* p) { }
        public static void acc(SceneHandler* p, sbyte* bimId) { }
        public static void acd(SceneHandler* p, sbyte* bimId) { }
        public static void ace(SceneHandler* p, sbyte* bimId, int value) { }
        public static void acf(SceneHandler* p) { }
        public static void afe(SceneHandler* p) { }
        public static void acg(SceneHandler* p) { E(p).CollisionMeshes.Clear(); }
        public static void ach(SceneHandler* p, int style) { E(p).Database.AllNodes().Where(n => n.Selected).ToList().ForEach(n => E(p).CollisionMeshes[n] = style); }
        public static void aci(SceneHandler* p) { Set(p, "state.collision", !Get(p, "state.collision", false)); }
        public static void acj(SceneHandler* p) { E(p).Database.AllNodes().Where(n => n.Selected).ToList().ForEach(n => E(p).CollisionMeshes.Remove(n)); }

        // Settings files.
        public static void abv(SceneHandler* p) { E(p).SaveSettings(); }
        public static void abw(SceneHandler* p, bool useOptimalResolution) { Set(p, "vrUseOptimalResolution", useOptimalResolution); E(p).SaveSettings(); }
        public static void abx(SceneHandler* p) { E(p).SaveSettings(); }
        public static void adq(SceneHandler* p) { E(p).SaveSettings(); }

        // SSAO, sky and shadows.
        public static void aco(SceneHandler* p, bool enabled) { Set(p, "ssao", enabled); }
        public static bool acp(SceneHandler* p) { return Get(p, "ssao", false); }
        public static void acq(SceneHandler* p, bool enabled) { Set(p, "sky", enabled); }
        public static bool acr(SceneHandler* p) { return Get(p, "sky", true); }
        public static void acs(SceneHandler* p, bool value) { Set(p, "useShadows", value); }
        public static bool act(SceneHandler* p) { return Get(p, "useShadows", true); }
        public static void acu(SceneHandler* p, bool value) { Set(p, "useEVSM", value); }
        public static bool acv(SceneHandler* p) { return Get(p, "useEVSM", false); }
        public static void acw(SceneHandler* p, int value) { Set(p, "shadowMapSize", value); }
        public static int acx(SceneHandler* p) { return Get(p, "shadowMapSize", 2048); }
        public static void acy(SceneHandler* p, int value) { Set(p, "numCSM", value); }
        public static int acz(SceneHandler* p) { return Get(p, "numCSM", 4); }
        public static void ada(SceneHandler* p, float near, float far, float distribution) { Set(p, "shadowNear", near); Set(p, "shadowFar", far); Set(p, "shadowDistribution", distribution); }
        public static float adb(SceneHandler* p) { return Get(p, "shadowNear", 0.1f); }
        public static float adc(SceneHandler* p) { return Get(p, "shadowFar", 200f); }
        public static float ade(SceneHandler* p) { return Get(p, "shadowDistribution", 0.8f); }
        public static void adf(SceneHandler* p, bool blur, bool msaa, bool aniso) { Set(p, "useEvsmBlur", blur); Set(p, "useEvsmMsaa", msaa); Set(p, "useAniso", aniso); }
        public static bool adg(SceneHandler* p) { return Get(p, "useEvsmBlur", false); }
        public static bool adh(SceneHandler* p) { return Get(p, "useEvsmMsaa", false); }
        public static bool adi(SceneHandler* p) { return Get(p, "useAniso", false); }
        public static void adj(SceneHandler* p, float positive, float negative, float minVariance) { Set(p, "evsmPositiveExponent", positive); Set(p, "evsmNegativeExponent", negative); Set(p, "evsmMinimumVariance", minVariance); }
        public static float adk(SceneHandler* p) { return Get(p, "evsmPositiveExponent", 40f); }
        public static float adl(SceneHandler* p) { return Get(p, "evsmNegativeExponent", 5f); }
        public static float adm(SceneHandler* p) { return Get(p, "evsmMinimumVariance", 0.0001f); }
        public static void adn(SceneHandler* p, float factor, float units) { Set(p, "polygonOffsetFactor", factor); Set(p, "polygonOffsetUnits", units); }
        public static float ado(SceneHandler* p) { return Get(p, "polygonOffsetFactor", 1f); }
        public static float adp(SceneHandler* p) { return Get(p, "polygonOffsetUnits", 1f); }

        // Labels, markups, section planes, measuring and selection mode: state only.
        public static void ads(SceneHandler* p) { Set(p, "state.labelCount", 0); }
        public static void adt(SceneHandler* p) { Set(p, "state.markupCount", 0); }
        public static void adu(SceneHandler* p, bool on) { Set(p, "state.defineSectionPlaneMode", on); }
        public static void adv(SceneHandler* p, uint planeId) { E(p).Settings.Keys.Where(k => k.StartsWith("state.sectionPlane." + planeId)).ToList().ForEach(k => E(p).Settings.Remove(k)); }
        public static void adw(SceneHandler* p, uint planeId, bool active) { Set(p, "state.sectionPlane." + planeId, active); }
        public static void adx(SceneHandler* p, int fileIndex, int storeyIndex, float offset)
        {
            Engine engine = E(p);
            if (fileIndex >= 0 && fileIndex < engine.Database.StoreyFiles.Count && storeyIndex >= 0 && storeyIndex < engine.Database.StoreyFiles[fileIndex].Elevations.Count)
            {
                engine.Set("state.sectionPlane.0.elevation", engine.Database.StoreyFiles[fileIndex].Elevations[storeyIndex] + offset);
            }
        }
        public static void ady(SceneHandler* p, bool on) { Set(p, "state.measureDistanceMode", on); }
        public static void adz(SceneHandler* p, float radius, bool vertex, bool edge, bool plane, bool section, bool center, bool forceCenter)
        {
            Set(p, "state.snapRadius", radius);
            Set(p, "state.snapFlags", M(vertex ? 1 : 0, edge ? 1 : 0, plane ? 1 : 0, section ? 1 : 0, center ? 1 : 0, forceCenter ? 1 : 0));
        }
        public static void aea(SceneHandler* p, int mode) { Set(p, "state.selectionMode", mode); }

        public static Image* aeb(SceneHandler* p)
        {
            Engine engine = E(p);
            ImageNode image = engine.Get<ImageNode>("state.testImage", null) ?? new ImageNode();
            image.Width = engine.ViewportWidth;
            image.Height = engine.ViewportHeight;
            engine.Set("state.testImage", image);
            return (Image*)image.Address;
        }

        // Multi-user: remote users are drawn by the renderer, so nothing is kept.
        public static void aed(SceneHandler* p) { }
        public static void aee(SceneHandler* p, int id, sbyte* name) { }
        public static void aef(SceneHandler* p) { }
        public static void aeg(SceneHandler* p, int id, sbyte* name, bool inVR, int version) { }
        public static void aeh(SceneHandler* p, int id) { }
        public static void aei(SceneHandler* p, int id, float x, float y, float z) { }
        public static void aej(SceneHandler* p, int id, float x, float y, float z) { }
        public static void aek(SceneHandler* p, int id, float x, float y, float z, float x2, float y2, float z2) { }
        public static void ael(SceneHandler* p, int id, float x, float y, float z, float x2, float y2, float z2) { }
        public static void aem(SceneHandler* p, int id, float length) { }
        public static void aen(SceneHandler* p, int id, bool miniModel) { }

        // BCF.
        public static void afh(SceneHandler* p, uint pos)
        {
            Engine engine = E(p);
            if (pos < engine.Bcf.Viewpoints.Count)
            {
                engine.Camera = (float[])engine.Bcf.Viewpoints[(int)pos].Camera.Clone();
            }
        }
        public static void afi(SceneHandler* p, uint session, uint markup)
        {
            Engine engine = E(p);
            if (session < engine.Bcf.Sessions.Count && markup < engine.Bcf.Sessions[(int)session].Markups.Count)
            {
                engine.Camera = (float[])engine.Bcf.Sessions[(int)session].Markups[(int)markup].Viewpoint.Camera.Clone();
            }
        }
        public static void afj(SceneHandler* p, int session) { E(p).Bcf.AddMarkup(session); }
        public static void afk(SceneHandler* p) { E(p).Bcf.AddViewpoint(); }
    }
}
