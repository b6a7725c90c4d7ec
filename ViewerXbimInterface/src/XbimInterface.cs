/*
 * Turns xBIM shape geometry blobs into per-material vertex, normal and index streams for a
 * SceneHandlerDotNET, turns single-value IFC properties into typed IfcPropertyInfo records, and
 * queues summaries of Serilog events. The three extract methods read the same binary layout: a tag
 * byte, vertex and triangle counts, float vertex triples, then faces whose signed triangle count
 * says whether one packed normal covers the face or each index carries its own. They differ in
 * output: the Slim variant appends shared vertices and patches their normals later, the Opt
 * variant copies vertices per face before emitting, and the PerFace variant writes one vertex per
 * index under a random material. All of them divide coordinates by _oneMetre, may subtract the
 * _additional offsets, draw colours from rand_gen and add to the shared running counters. The
 * constructor stores only the scene handler, so rand_gen, _oneMetre and the log queue need values
 * before extraction or logging runs.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Microsoft.Extensions.Logging;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Xbim.ModelGeometry.Scene;
using Xbim.IO.Esent;
using System.Collections.Generic;
using Xbim.Common.Geometry;
using Xbim.Common.XbimExtensions;
using System.IO;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MaterialResource;
using Xbim.Common.Configuration;
using Xbim.Common;
using Serilog;
using Xbim.Common.Step21;
using Xbim.IO.Memory;
using Xbim.Ifc4.QuantityResource;
using daltaRio;
using Serilog.Core;
using ViewerXbimInterface.ViewModel;

namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        public InMemoryLogSink LogSink { get; private set; }
        public static ILoggerFactory LoggerFactory { get; private set; }
        /// <summary>
        /// Serilog output template: timestamp with milliseconds and UTC offset, three-letter
        /// upper-case level, message with literal strings, the ThreadId property, a newline, then
        /// any exception.
        /// </summary>
        public const string LogOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj} ({ThreadId}){NewLine}{Exception}";
        /// <summary>
        /// The getter returns a constant, so this level is always Information whatever the switch
        /// below holds.
        /// </summary>
        private LogEventLevel LoggingLevel { get { return LogEventLevel.Information; } }
        /// <summary>
        /// Filled by LogEvent_Added with one summary string per event. A ConcurrentQueue lets
        /// logging threads enqueue while another thread drains it.
        /// </summary>
        private ConcurrentQueue<String> _xBIM_log_messages;
        /// <summary>
        /// Starts at Debug, one step below the fixed LoggingLevel above.
        /// </summary>
        private Serilog.Core.LoggingLevelSwitch loggingLevelSwitch = new Serilog.Core.LoggingLevelSwitch(LogEventLevel.Debug);
        /// <summary>
        /// Each event in the batch is wrapped in an EventViewModel and only its Summary text is
        /// queued, in the order the batch lists them. The queue must be created before the first
        /// call, or Enqueue fails on null.
        /// </summary>
        internal void LogEvent_Added(object sender, LogEventArgs e)
        {
            foreach (var logEvent in e.LoggingEvents)
            {
               
                EventViewModel vm = new EventViewModel(logEvent);
                
                _xBIM_log_messages.Enqueue(vm.Summary);
            }
        }
        /// <summary>
        /// Receives every vertex, normal, index and material made by the extract methods. Indices
        /// are always relative to what it already stores for a material id.
        /// </summary>
        private SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Incremented before each random material is begun, so each random material gets a new id
        /// one above the previous one.
        /// </summary>
        private int _matIdCounter;
        /// <summary>
        /// When positive, it replaces the caller's material id for IfcSpace geometry in the Slim
        /// and Opt extractors.
        /// </summary>
        private int _ifcSpaceMaterialId;
        private Random rand_gen;
        /// <summary>
        /// Every emitted coordinate is divided by this value. With 1000, a vertex at x = 2500 is
        /// emitted as 2.5.
        /// </summary>
        private float _oneMetre;
        private double _oneMetreD;
        private bool _performAdditionalOffset = false;
        private bool _allowSuitablePrecisionToBeSet = true;
        private bool _processOpeningElements = true;
        private bool _handleAggregation = true;
        private bool useMergePrototype = false;
        private bool _allowAdditionalOffset = true;
        private double _additionalOffsetThresholdMetres = 3000;
        // _additionalOffsetThresholdMetres in the loaded model's units, set by loadIFC.
        private double _additionalOffsetThreshold;
        /// <summary>
        /// Subtracted from every vertex coordinate, before the division by _oneMetre, when an
        /// extract method is called with performAdditionalOffset true.
        /// </summary>
        private double _additionalOffsetX;
        private double _additionalOffsetY;
        private double _additionalOffsetZ;
        private IVector3D _additionalOffsetVec;
        private bool _useNewModelImportInterface = true;
        private bool _useProxyPrototypeIds = true;
        private bool _usePropSetCaching = true;
        private string _ifcProjectGuid;
        private string _ifcTimeStamp;
        private int _ifcSitePlacementId;
        private int _proxyPrototypeIdCounter;
        private Dictionary<string, int> _proxyPrototypeIdDict;
        private Dictionary<int, IfcPropertyInfo> _propInfoDict;
        private Dictionary<int, IfcPropertySetInfo> _propSetInfoDict;
        private Dictionary<int, IfcPropertySetInfo> _quantitiesPropSetInfoDict;
        private Dictionary<int, IfcTypeObjectInfo> _typeObjectInfoDict;
        private Dictionary<int, IfcGeneralInfo> _generalInfoDict;
        private Dictionary<int, IfcPropertySetInfo> _systemInfoDict;
        private Dictionary<int, IfcMaterialInfo> _materialInfoDict;
        private Dictionary<int, IfcMaterialLayerInfo> _materialLayerInfoDict;
        private Dictionary<int, IfcMaterialLayerSetInfo> _materialLayerSetInfoDict;
        private Dictionary<int, IfcAggregatesInfo> _aggregatesInfoDict;
        private Dictionary<int, bool> _aggregatedObjectsToSkipWhileIterating;
        private Dictionary<int, int> _materialIdByProtoId;
        /// <summary>
        /// Running totals across all extract calls; none of the methods here reset them.
        /// _totalNumIndicesCounter and _totalNumVerticesCounter come from the blob header, while
        /// the two _totalNumIndexed counters follow what each method actually collected or emitted.
        /// </summary>
        private int _totalNumIndicesCounter = 0;
        private int _totalNumVerticesCounter = 0;
        private int _totalNumFacesCounter = 0;
        private int _totalNumIndexedVertices = 0;
        private int _totalNumIndexedIndices = 0;

        /// <summary>
        /// Returns null when the argument, its NominalValue or the underlying Value is null.
        /// Otherwise it always returns a record with Name and EntityLabel set and TypeOfValue coded
        /// as 0 bool, 1 int, 2 float or 3 string, with the matching Value field filled.
        /// </summary>
        public IfcPropertyInfo getPropertyInfoFromIIfcProperty(IIfcPropertySingleValue propSingleValue)
        {
            IfcPropertyInfo propInfo = null;
            if (propSingleValue != null)
            {
                IIfcValue nominalValue = propSingleValue.NominalValue;
                if (nominalValue == null)
                {
                    return propInfo;
                }
                if (nominalValue.Value == null)
                {
                    return propInfo;
                }
                propInfo = new IfcPropertyInfo();
                int theEntityLabel = propSingleValue.EntityLabel;
                // int and long both map to code 1. float and double both map to code 2.
                if (nominalValue.Value is int)
                {
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueInt = (int)nominalValue.Value;
                    propInfo.TypeOfValue = 1;
                }
                else if (nominalValue.Value is long)
                {
                    long tempLong = (long)nominalValue.Value;
                    int tempInt = 0;
                    // A long outside the int range makes Convert.ToInt32 throw OverflowException,
                    // which is swallowed. ValueInt then stays 0; for example 3000000000 is stored
                    // as 0.
                    try
                    {
                        tempInt = Convert.ToInt32(tempLong);
                    }
                    catch (Exception)
                    {
                        //do nothing
                    }
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueInt = tempInt;
                    propInfo.TypeOfValue = 1;
                }
                else if (nominalValue.Value is float)
                {
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueFloat = (float)nominalValue.Value;
                    propInfo.TypeOfValue = 2;
                }
                else if (nominalValue.Value is bool)
                {
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueBool = (bool)nominalValue.Value;
                    propInfo.TypeOfValue = 0;
                }
                else if (nominalValue.Value is string)
                {
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueString = (string)nominalValue.Value;
                    propInfo.TypeOfValue = 3;
                }
                else if (nominalValue.Value is double)
                {
                    // Narrowing to float loses precision. Convert.ToSingle does not throw here,
                    // and a double beyond float range becomes infinity.
                    float tempFloat = Convert.ToSingle((double)nominalValue.Value);
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueFloat = tempFloat;
                    propInfo.TypeOfValue = 2;
                }
                else
                {
                    // Any other CLR type becomes a string record holding this prefix plus the full
                    // type name, so consumers still get code 3 rather than null.
                    string tempStr = "Unknown Value Type: ";
                    tempStr += nominalValue.Value.GetType().ToString();
                    propInfo.Name = propSingleValue.Name;
                    propInfo.EntityLabel = theEntityLabel;
                    propInfo.ValueString = tempStr;
                    propInfo.TypeOfValue = 3;
                }
            }
            return propInfo;
        }

        public XbimInterface(SceneHandlerDotNET theSceneHandler)
        {
            this._sceneHandlerDotNET = theSceneHandler;
        }
        /// <summary>
        /// Index width depends on the shape's vertex count: up to 255 vertices gives one byte, up
        /// to 65535 gives two bytes, and above that four bytes. For example, 300 vertices means
        /// each index is read as a UInt16. Passing a different count from the one used when the
        /// blob was written misaligns every later read.
        /// </summary>
        static int ReadIndex(BinaryReader br, int maxVertexCount)
        {
            if (maxVertexCount <= 0xFF)
                return br.ReadByte();
            if (maxVertexCount <= 0xFFFF)
                return br.ReadUInt16();
            return (int)br.ReadUInt32();
        }
        /// <summary>
        /// Appends every blob vertex once to the material's arrays, with a placeholder +Z normal
        /// and face id 0. Each triangle's indices are then emitted, and the normals and face ids of
        /// its three vertices are overwritten through updateNormalAtPos and updateFaceIdAtPos.
        /// Vertices are shared across faces, so the last face that touches a vertex decides its
        /// normal and face id.
        /// </summary>
        private void extractFromShapeGeomIndexedSlim(Xbim.Common.Geometry.IXbimShapeGeometryData shapeGeom, int materialId,
            bool generateRandomMat = false, bool generateTwoSided = false, bool isIfcSite = false, bool isIfcSpace = false, bool performAdditionalOffset = false)
        {
            double offsetx = 0.0;
            double offsety = 0.0;
            double offsetz = 0.0;
            // Without the flag the offsets stay zero and vertices are only scaled.
            if (performAdditionalOffset == true)
            {
                offsetx = _additionalOffsetX;
                offsety = _additionalOffsetY;
                offsetz = _additionalOffsetZ;
            }
            IVector3D offsetVec = new XbimVector3D(offsetx, offsety, offsetz);
            // The random material is begun before MatId is chosen. Its new counter id then
            // overrides both the caller's id and the IfcSpace id.
            if (generateRandomMat)
            {
                _matIdCounter++;
                _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                _sceneHandlerDotNET.endMaterial();
            }
            //material processing
            int MatId = materialId;
            if (isIfcSpace && _ifcSpaceMaterialId > 0)
            {
                MatId = _ifcSpaceMaterialId;
            }
            if (generateRandomMat)
            {
                MatId = _matIdCounter;
            }
            // Blob indices run from 0 to numVertices - 1 for this shape alone. Adding this base
            // makes them point at the vertices appended below. If the material already holds 120
            // vertices, local index 5 becomes 125. It must be read before any addVertex call for
            // this shape.
            int curVertexOffset = _sceneHandlerDotNET.getVertexArraySizeForMaterialId(MatId);
            //reading in the data
            using (MemoryStream ms = new MemoryStream(shapeGeom.ShapeData))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // An empty ShapeData returns here before any counter or scene handler call.
                    if (br.PeekChar() == -1)
                    {
                        // no geometry data
                        return;
                    }
                    // The tag is read only to advance past it; its value is not checked.
                    var tag = br.ReadByte(); // should be 0x2A
                    int numVertices = br.ReadInt32();
                    int numTriangles = br.ReadInt32();
                    _totalNumIndicesCounter += numTriangles * 3;
                    _totalNumVerticesCounter += numVertices;
                    _totalNumIndexedVertices += numVertices;
                    // Local copy of the scale, used for every vertex of this shape.
                    float oneMetre = _oneMetre;

                    for (int v = 0; v < numVertices; v++)
                    {
                        // A float minus a double offset gives a double, which is narrowed back to
                        // float before scaling.
                        var x = br.ReadSingle() - offsetx;
                        var y = br.ReadSingle() - offsety;
                        var z = br.ReadSingle() - offsetz;
                        _sceneHandlerDotNET.addVertex(MatId, (float)x / oneMetre, (float)y / oneMetre, (float)z / oneMetre, 0);                        
                        // Placeholder normal. Vertices that no triangle references keep +Z.
                        _sceneHandlerDotNET.addNormal(MatId, 0.0f, 0.0f, 1.0f);
                    }

                    var numFaces = br.ReadInt32();
                    _totalNumFacesCounter += numFaces;
                    // World up vector, used only to decide whether an IfcSite triangle faces
                    // downward.
                    XbimVector3D defaultNormal = new XbimVector3D(0, 0, 1);
                    for (int f = 0; f < numFaces; f++)
                    {
                        // The sign picks the layout. A positive count is followed by one packed
                        // normal for the whole face and then plain indices. A negative count has a
                        // packed normal after every index. Zero means an empty face and nothing
                        // more is read for it.
                        int triangleCount = br.ReadInt32();

                        if (triangleCount != 0)
                        {
                            // Normal Orientation - The orientation of the face
                            bool correctNormalOrientation = triangleCount > 0;
                            triangleCount = Math.Abs(triangleCount); // make abs

                            _totalNumIndexedIndices += triangleCount * 3;
                            // Two-sided output emits each triangle twice, so the indexed total is
                            // doubled.
                            if (generateTwoSided)
                            {
                                _totalNumIndexedIndices += triangleCount * 3;
                            }


                            if (correctNormalOrientation)
                            {
                                // reader
                                XbimVector3D normal = br.ReadPackedNormal().Normal;

                                for (int i = 0; i < triangleCount; i++)
                                {
                                    var p1 = ReadIndex(br, numVertices) + curVertexOffset;
                                    var p2 = ReadIndex(br, numVertices) + curVertexOffset;
                                    var p3 = ReadIndex(br, numVertices) + curVertexOffset;
                                    float normalMultiplier = 1.0f;
                                    // Each triangle is emitted in both windings, (p1,p2,p3) and
                                    // (p1,p3,p2), over the same vertices, so both sides share one
                                    // normal.
                                    if (generateTwoSided)
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);                                        
                                    }
                                    else if (isIfcSite)
                                    {
                                        // A face whose normal points below the horizon gets
                                        // reversed winding and a negated normal, so site terrain
                                        // faces up. For example, normal (0,0,-1) gives a dot of
                                        // -1, the order p1,p3,p2 and a stored normal of (0,0,1).
                                        if (defaultNormal.DotProduct(normal) < 0)
                                        {
                                            normalMultiplier = -1.0f;
                                            _sceneHandlerDotNET.addIndex(MatId, p1);
                                            _sceneHandlerDotNET.addIndex(MatId, p3);
                                            _sceneHandlerDotNET.addIndex(MatId, p2);
                                        }
                                        else
                                        {
                                            _sceneHandlerDotNET.addIndex(MatId, p1);
                                            _sceneHandlerDotNET.addIndex(MatId, p2);
                                            _sceneHandlerDotNET.addIndex(MatId, p3);
                                        }
                                    }
                                    else
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                    }
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p1, (float)normal.X * normalMultiplier, (float)normal.Y * normalMultiplier, (float)normal.Z * normalMultiplier);
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p2, (float)normal.X * normalMultiplier, (float)normal.Y * normalMultiplier, (float)normal.Z * normalMultiplier);
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p3, (float)normal.X * normalMultiplier, (float)normal.Y * normalMultiplier, (float)normal.Z * normalMultiplier);
                                    // The face index f is stamped on all three vertices. It
                                    // overwrites the 0 given in addVertex and any earlier face's
                                    // value.
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p1, f);
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p2, f);
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p3, f);
                                }
                            }
                            else
                            {
                                // reader
                                for (int i = 0; i < triangleCount; i++)
                                {
                                    // In this layout each index is immediately followed by its own
                                    // packed normal, so reads must alternate exactly in this
                                    // order.
                                    var p1 = ReadIndex(br, numVertices) + curVertexOffset;
                                    var n1 = br.ReadPackedNormal().Normal;
                                    var p2 = ReadIndex(br, numVertices) + curVertexOffset;
                                    var n2 = br.ReadPackedNormal().Normal;
                                    var p3 = ReadIndex(br, numVertices) + curVertexOffset;
                                    var n3 = br.ReadPackedNormal().Normal;
                                    float normalMultiplier = 1.0f;

                                    if (generateTwoSided)
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);                                        
                                    }
                                    else if(isIfcSite)
                                    {
                                        // Only the first vertex's normal decides whether the whole
                                        // triangle is flipped. The multiplier then applies to all
                                        // three normals.
                                        if(defaultNormal.DotProduct(n1)<0)
                                        {
                                            normalMultiplier = -1.0f;
                                            _sceneHandlerDotNET.addIndex(MatId, p1);
                                            _sceneHandlerDotNET.addIndex(MatId, p3);
                                            _sceneHandlerDotNET.addIndex(MatId, p2);
                                        }
                                        else
                                        {
                                            _sceneHandlerDotNET.addIndex(MatId, p1);
                                            _sceneHandlerDotNET.addIndex(MatId, p2);
                                            _sceneHandlerDotNET.addIndex(MatId, p3);
                                        }
                                    }
                                    else
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, p1);
                                        _sceneHandlerDotNET.addIndex(MatId, p2);
                                        _sceneHandlerDotNET.addIndex(MatId, p3);
                                    }
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p1, (float)n1.X * normalMultiplier, (float)n1.Y * normalMultiplier, (float)n1.Z * normalMultiplier);
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p2, (float)n2.X * normalMultiplier, (float)n2.Y * normalMultiplier, (float)n2.Z * normalMultiplier);
                                    _sceneHandlerDotNET.updateNormalAtPos(MatId, p3, (float)n3.X * normalMultiplier, (float)n3.Y * normalMultiplier, (float)n3.Z * normalMultiplier);
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p1, f);
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p2, f);
                                    _sceneHandlerDotNET.updateFaceIdAtPos(MatId, p3, f);
                                }
                            }
                        }
                    }
                }
            }
        }

       
        /// <summary>
        /// Copies vertices per face: within one face, repeated references to a source vertex reuse
        /// one copy, but a vertex shared by two faces is copied twice, so each copy keeps its own
        /// face's normal and face id. The collected vertices, normals and already offset indices
        /// are then emitted in one block, with extra handling for two-sided and IfcSite output.
        /// </summary>
        private void extractFromShapeGeomIndexedOpt(Xbim.Common.Geometry.IXbimShapeGeometryData shapeGeom, int materialId, 
            bool generateRandomMat=false,bool generateTwoSided=false,bool isIfcSite=false, bool isIfcSpace=false, bool performAdditionalOffset = false)
        {
            double offsetx = 0.0;
            double offsety = 0.0;
            double offsetz = 0.0;
            if(performAdditionalOffset == true)
            {
                offsetx = _additionalOffsetX;
                offsety = _additionalOffsetY;
                offsetz = _additionalOffsetZ;
            }
            // Subtracted from each collected point when it is emitted, not while the blob is read.
            XbimVector3D offsetVec = new XbimVector3D(offsetx,offsety,offsetz);
            if (generateRandomMat)
            {
                _matIdCounter++;
                _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                _sceneHandlerDotNET.endMaterial();
            }
            //material processing
            int MatId = materialId;
            if(isIfcSpace && _ifcSpaceMaterialId > 0)
            {
                MatId = _ifcSpaceMaterialId;
            }
            if(generateRandomMat)
            {
                MatId = _matIdCounter;
            }
            // This is the base vertex count already stored for MatId. The indices pushed below
            // are built from ixStart, which takes this value.
            int verO = _sceneHandlerDotNET.getVertexArraySizeForMaterialId(MatId);
            //reading in the data
            byte[] byteDataBuffer = shapeGeom.ShapeData;
            // Stored indices already include this base, so later lookups into faceverts subtract
            // it again.
            int ixStart = verO;
            using (MemoryStream ms = new MemoryStream(byteDataBuffer))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    if (br.PeekChar() == -1)
                    {
                        // no geometry data
                        return;
                    }
                    var tag = br.ReadByte(); // should be 0x2A                    
                    int numVertices = br.ReadInt32();
                    int numTriangles = br.ReadInt32();
                    _totalNumIndicesCounter += numTriangles * 3;
                    _totalNumVerticesCounter += numVertices;
                    // These sizes from the header are only initial capacities; the lists grow as
                    // needed.
                    List<XbimPoint3D> verts = new List<XbimPoint3D>(numVertices);
                    List<XbimPoint3D> faceverts = new List<XbimPoint3D>((numTriangles*3));
                    List<int> faceixs = new List<int>((numTriangles*3));
                    List<XbimVector3D> facenomls = new List<XbimVector3D>((numTriangles*3));
                    List<int> faceIds = new List<int>((numVertices * 4));
                    for (int v = 0; v < numVertices; v++)
                    {
                        var x = br.ReadSingle();
                        var y = br.ReadSingle();
                        var z = br.ReadSingle();
                        XbimPoint3D p = new XbimPoint3D(x, y, z);
                        verts.Add(p);
                    }
                    int numFaces = br.ReadInt32();
                    _totalNumFacesCounter += numFaces;
                    for (int f = 0; f < numFaces; f++)
                    {
                        int triangleCount = br.ReadInt32();
                        if (triangleCount != 0)
                        {
                            // Normal Orientation - The orientation of the face
                            bool correctNormalOrientation = triangleCount > 0;                            
                            triangleCount = Math.Abs(triangleCount); // make abs
                            if (correctNormalOrientation)
                            {
                                XbimVector3D normal = br.ReadPackedNormal().Normal;
                                XbimVector3D defaultNormal = new XbimVector3D(normal.X,normal.Y,normal.Z);
                                // Maps source vertex index to copy index, and is rebuilt for each
                                // face so copies never cross faces.
                                Dictionary<int, int> tmpVIxs = new Dictionary<int, int>();
                                for (int i = 0; i < triangleCount; i++)
                                {                                    
                                    for (int j = 0; j < 3; j++)
                                    {
                                        int p = ReadIndex(br, numVertices);
                                        int vIx;
                                        if (!tmpVIxs.TryGetValue(p, out vIx))
                                        {
                                            // The new copy's index is the current list length. If
                                            // face 0 uses source vertices 4, 7 and 9, they become
                                            // 0, 1 and 2; if face 1 uses 7 again, that reference
                                            // becomes 3.
                                            vIx = faceverts.Count;
                                            faceverts.Add(verts[p]);
                                            faceIds.Add(f);
                                            tmpVIxs.Add(p, vIx);
                                            // Every copy in a positive-count face gets the single
                                            // face normal.
                                            facenomls.Add(defaultNormal);
                                        }
                                        faceixs.Add(ixStart + vIx);
                                    }
                                }
                            }
                            else // incorrect normal orientation
                            {
                                Dictionary<int, int> tmpVIxs = new Dictionary<int, int>();
                                for (int i = 0; i < triangleCount; i++)
                                {                                    
                                    for (int j = 0; j < 3; j++)
                                    {
                                        int p = ReadIndex(br, numVertices);
                                        // A normal is read for every index to keep the stream
                                        // aligned, but only the one from a vertex's first
                                        // reference in the face is kept.
                                        XbimVector3D n = br.ReadPackedNormal().Normal;
                                        int vIx;
                                        if (!tmpVIxs.TryGetValue(p, out vIx))
                                        {
                                            vIx = faceverts.Count;
                                            faceverts.Add(verts[p]);
                                            faceIds.Add(f);
                                            tmpVIxs.Add(p, vIx);
                                            XbimVector3D defaultNormal = new XbimVector3D(n.X, n.Y, n.Z);
                                            facenomls.Add(defaultNormal);
                                        }
                                        faceixs.Add(ixStart + vIx);
                                    }
                                }
                            }
                        }
                    }
                    _totalNumIndexedVertices += faceverts.Count;
                    _totalNumIndexedIndices += faceixs.Count;
                    // Each new copy above adds exactly one normal, so the two counts match
                    // whenever the loops finish. When they do, normals are emitted; otherwise they
                    // are not.
                    bool correctCoverage = false;
                    if(faceverts.Count==facenomls.Count)
                    {
                        correctCoverage = true;
                    }
                    // Emits the copies twice: first with face ids, then with negated face ids and
                    // negated normals. The back triangles point at the second copy with reversed
                    // winding. With 10 copies and ixStart 50, front triangle (50,51,52) gets back
                    // triangle (60,62,61). Face 0 stays 0 when negated.
                    if(generateTwoSided)
                    {
                        for (int ixas = 0; ixas < faceverts.Count; ixas++)
                        {
                            XbimPoint3D p = faceverts[ixas]-offsetVec;
                            int fId = faceIds[ixas];
                            _sceneHandlerDotNET.addVertex(MatId, (float)p.X/_oneMetre, (float)p.Y / _oneMetre, (float)p.Z / _oneMetre, fId);
                        }
                        for (int ixas = 0; ixas < faceverts.Count; ixas++)
                        {
                            XbimPoint3D p = faceverts[ixas]-offsetVec;
                            int fId = -faceIds[ixas];
                            _sceneHandlerDotNET.addVertex(MatId, (float)p.X / _oneMetre, (float)p.Y / _oneMetre, (float)p.Z / _oneMetre, fId);
                        }
                        if(correctCoverage)
                        {
                            for (int ixas = 0; ixas < facenomls.Count; ixas++)
                            {
                                XbimVector3D n = facenomls[ixas];
                                n.Normalized();
                                _sceneHandlerDotNET.addNormal(MatId,(float) n.X, (float) n.Y, (float) n.Z);
                            }
                            for (int ixas = 0; ixas < facenomls.Count; ixas++)
                            {
                                XbimVector3D n = facenomls[ixas];
                                n.Normalized();
                                _sceneHandlerDotNET.addNormal(MatId,(float)-n.X, (float)-n.Y, (float)-n.Z);
                            }
                        }
                        int numb_tris = faceixs.Count / 3;
                        for (int ixas = 0; ixas < numb_tris;ixas++)
                        {
                            int ix1 = faceixs[ixas * 3];
                            int ix2 = faceixs[ixas * 3+1];
                            int ix3 = faceixs[ixas * 3 + 2];
                            _sceneHandlerDotNET.addIndex(MatId, ix1);
                            _sceneHandlerDotNET.addIndex(MatId, ix2);
                            _sceneHandlerDotNET.addIndex(MatId, ix3);                            
                        }
                        // The second vertex block starts exactly faceverts.Count after the first,
                        // so this shift reaches the matching back copies.
                        int offsetforneg = faceverts.Count;
                        for (int ixas = 0; ixas < numb_tris; ixas++)
                        {
                            int ix1 = faceixs[ixas * 3];
                            int ix2 = faceixs[ixas * 3 + 1];
                            int ix3 = faceixs[ixas * 3 + 2];
                            _sceneHandlerDotNET.addIndex(MatId, ix1+ offsetforneg);
                            _sceneHandlerDotNET.addIndex(MatId, ix3 + offsetforneg);
                            _sceneHandlerDotNET.addIndex(MatId, ix2 + offsetforneg);
                        }
                    }
                    else if(isIfcSite)
                    {                        
                        // One sign per copy, starting at +1. Copies in downward triangles are set
                        // to -1, which flips both their normal and their face id when emitted
                        // below.
                        List<double> multiplier = new List<double>(faceverts.Count);
                        for(int ixas=0;ixas<faceverts.Count;ixas++)
                        {
                            multiplier.Add(1.0);
                        }
                        int num_tris = faceixs.Count / 3;
                        for (int ixas = 0; ixas < num_tris; ixas++)
                        {
                            int ix1 = faceixs[ixas * 3];
                            int ix2 = faceixs[ixas * 3 + 1];
                            int ix3 = faceixs[ixas * 3 + 2];
                            // Triangles whose third index lies beyond the collected copies are
                            // dropped here, before any index is emitted.
                            if (ix3 - ixStart < faceverts.Count)
                            {
                                if (correctCoverage)
                                {                                    
                                    XbimPoint3D p1 = faceverts[ix1 - ixStart]- offsetVec;
                                    XbimPoint3D p2 = faceverts[ix2 - ixStart] - offsetVec;
                                    XbimPoint3D p3 = faceverts[ix3 - ixStart] - offsetVec;
                                    // Within a positive-count face all copies share the face
                                    // normal, so testing ix1 settles the whole triangle.
                                    XbimVector3D tmpNorm = facenomls[ix1 - ixStart];
                                    tmpNorm.Normalized();
                                    bool isRev = false;
                                    XbimVector3D defNorm = new XbimVector3D(0.0,0.0,1.0);
                                    // A negative dot with +Z means the triangle faces down. Its
                                    // winding is then reversed and its three copies are marked for
                                    // flipping.
                                    if (defNorm.DotProduct(tmpNorm)<0.0)
                                    {
                                        isRev = true;
                                    }
                                    if (!isRev)
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, ix1);
                                        _sceneHandlerDotNET.addIndex(MatId, ix2);
                                        _sceneHandlerDotNET.addIndex(MatId, ix3);
                                    }
                                    else
                                    {
                                        _sceneHandlerDotNET.addIndex(MatId, ix1);
                                        _sceneHandlerDotNET.addIndex(MatId, ix3);
                                        _sceneHandlerDotNET.addIndex(MatId, ix2);
                                        multiplier[ix1 - ixStart] = -1.0;
                                        multiplier[ix2 - ixStart] = -1.0;
                                        multiplier[ix3 - ixStart] = -1.0;
                                    }
                                }
                                else
                                {
                                    _sceneHandlerDotNET.addIndex(MatId, ix1);
                                    _sceneHandlerDotNET.addIndex(MatId, ix2);
                                    _sceneHandlerDotNET.addIndex(MatId, ix3);
                                }
                            }
                        }
                        // Vertices are emitted after the index loop so the signs set there are
                        // already known.
                        for (int ixas = 0; ixas < faceverts.Count; ixas++)
                        {
                            XbimPoint3D p = faceverts[ixas]-offsetVec;
                            int fId = faceIds[ixas];
                            // The sign becomes an int of +1 or -1 and multiplies the face id. A
                            // flipped copy of face 3 is tagged -3, while face 0 stays 0.
                            int integerMultipler = Convert.ToInt32(multiplier[ixas]);
                            fId = integerMultipler * fId;
                            _sceneHandlerDotNET.addVertex(MatId, (float)p.X / _oneMetre, (float)p.Y / _oneMetre, (float)p.Z / _oneMetre, fId);
                        }
                        if (correctCoverage)
                        {
                            for (int ixas = 0; ixas < facenomls.Count; ixas++)
                            {
                                XbimVector3D n = new XbimVector3D(facenomls[ixas].X, facenomls[ixas].Y, facenomls[ixas].Z);
                                n.Normalized();
                                double integerMultipler = multiplier[ixas];
                                _sceneHandlerDotNET.addNormal(MatId, (float)(n.X * integerMultipler), (float)(n.Y * integerMultipler), (float)(n.Z * integerMultipler));
                            }
                        }
                    }
                    else
                    {
                        // Default case: copies, normals and indices are emitted exactly as
                        // collected.
                        for (int ixas = 0; ixas < faceverts.Count; ixas++)
                        {
                            XbimPoint3D p = faceverts[ixas]-offsetVec;
                            int fId = faceIds[ixas];
                            _sceneHandlerDotNET.addVertex(MatId, (float)p.X / _oneMetre, (float)p.Y / _oneMetre, (float)p.Z / _oneMetre, fId);
                        }
                        if (correctCoverage)
                        {
                            for (int ixas = 0; ixas < facenomls.Count; ixas++)
                            {
                                XbimVector3D n = new XbimVector3D(facenomls[ixas].X, facenomls[ixas].Y, facenomls[ixas].Z);
                                n.Normalized();
                                _sceneHandlerDotNET.addNormal(MatId, (float)n.X, (float)n.Y, (float)n.Z);
                            }
                        }
                        for (int ixas = 0; ixas < faceixs.Count; ixas++)
                        {
                            int ix = faceixs[ixas];
                            _sceneHandlerDotNET.addIndex(MatId, ix);
                        }                       
                    }                    
                }
            }
        }
        /// <summary>
        /// Begins one random-colour material at face 0 and writes every triangle of the shape into
        /// it with no vertex sharing. Each index read from the blob produces a new vertex, normal
        /// and index, and the emitted index is the running counter trItCounter starting at 0 for
        /// that material id. Coordinates are only divided by _oneMetre.
        /// </summary>
        private void extractFromShapeGeomIndexed_PerFace(Xbim.Common.Geometry.IXbimShapeGeometryData shapeGeom, int materialId,
            bool generateRandomMat= false, bool generateTwoSided= false, bool isIfcSite = false, bool isIfcSpace = false, bool performAdditionalOffset = false)
        {
            using (MemoryStream ms = new MemoryStream(shapeGeom.ShapeData))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    if (br.PeekChar() == -1)
                    {
                        // no geometry data
                        return;
                    }
                    var tag = br.ReadByte(); // should be 0x2A
                    int numVertices = br.ReadInt32();
                    int numTriangles = br.ReadInt32();
                    _totalNumIndicesCounter += numTriangles * 3;
                    _totalNumVerticesCounter += numVertices;

                    List<XbimPoint3D> verts = new List<XbimPoint3D>(numVertices);
                    List<XbimPoint3D> faceverts = new List<XbimPoint3D>(numTriangles*3);
                    List<int> faceixs = new List<int>(numTriangles*3);
                    List<XbimVector3D> facenomls = new List<XbimVector3D>(numTriangles * 3);
                    List<int> faceIds = new List<int>(numVertices * 4);
                    
                    for (int v = 0; v < numVertices; v++)
                    {
                        var x = br.ReadSingle();
                        var y = br.ReadSingle();
                        var z = br.ReadSingle();                        
                        
                        XbimPoint3D p = new XbimPoint3D(x, y, z);
                        verts.Add(p);
                    }
                    int numFaces = br.ReadInt32();
                    _totalNumFacesCounter += numFaces;
                    // With these values only the f == 0 branch runs, so one new material serves
                    // the whole shape. Setting internalMatApply true would begin a new material
                    // for each face and restart trItCounter.
                    bool internalMatApply = false;
                    bool applyRandomMatPerFace = true;
                    // Counts vertices written to the current material; it also serves as the next
                    // index, because every vertex is referenced exactly once.
                    int trItCounter = 0;
                    for (int f = 0; f < numFaces; f++)
                    {
                        //applying random materials
                        if (internalMatApply)
                        {
                            _matIdCounter++;
                            _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                            _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                            _sceneHandlerDotNET.endMaterial();
                            trItCounter = 0;
                        }
                        else if (applyRandomMatPerFace)
                        {
                            if (f == 0)
                            {
                                _matIdCounter++;
                                _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                                _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                                _sceneHandlerDotNET.endMaterial();
                                trItCounter = 0;
                            }
                        }

                        int triangleCount = br.ReadInt32();
                        if (triangleCount != 0)
                        {                        	                            
                            // Normal Orientation - The orientation of the face
                            bool correctNormalOrientation = triangleCount > 0;                            
                            triangleCount = Math.Abs(triangleCount); // make abs

                            if (correctNormalOrientation)
                            {
                                XbimVector3D normal = br.ReadPackedNormal().Normal;
                                XbimVector3D tmpVecNorm = new XbimVector3D(normal.X, normal.Y, normal.Z);
                                // One normal for the face, computed once and written to every
                                // vertex of its triangles.
                                tmpVecNorm.Normalized();
                                for (int i = 0; i < triangleCount; i++)
                                {                                    
                                    for (int j = 0; j < 3; j++)
                                    {
                                        int p = ReadIndex(br, numVertices);
                                        XbimPoint3D xp = verts[p];

                                        // With applyRandomMatPerFace true every vertex gets object
                                        // id 0; otherwise it gets the face index.
                                        int objId = f;
                                        if (applyRandomMatPerFace)
                                        {
                                            objId = 0;
                                        }
                                        int matIdComb = _matIdCounter;
                                        _sceneHandlerDotNET.addVertex(matIdComb, (float)xp.X / _oneMetre, (float)xp.Y / _oneMetre, (float)xp.Z / _oneMetre, objId);
                                        _sceneHandlerDotNET.addNormal(matIdComb, (float)tmpVecNorm.X, (float)tmpVecNorm.Y, (float)tmpVecNorm.Z);
                                        // Indices simply count up. A shape with two triangles
                                        // emits vertices and indices 0 to 5.
                                        _sceneHandlerDotNET.addIndex(matIdComb, trItCounter);
                                        trItCounter++;
                                    }
                                }
                            }
                            else // incorrect normal orientation
                            {
                                for (int i = 0; i < triangleCount; i++)
                                {                                    
                                    for (int j = 0; j < 3; j++)
                                    {
                                        int p = ReadIndex(br, numVertices);
                                        // The per-index normal is read right after its index to
                                        // keep the stream aligned.
                                        XbimVector3D n = br.ReadPackedNormal().Normal;
                                        XbimVector3D tmpVecNorm = new XbimVector3D(n.X, n.Y, n.Z);
                                        tmpVecNorm.Normalized();

                                        XbimPoint3D xp = verts[p];
                                        int objId = f;
                                        if (applyRandomMatPerFace)
                                        {
                                            objId = 0;
                                        }
                                        int matIdComb = _matIdCounter;
                                        _sceneHandlerDotNET.addVertex(matIdComb, (float)xp.X / _oneMetre, (float)xp.Y / _oneMetre, (float)xp.Z / _oneMetre, objId);
                                        _sceneHandlerDotNET.addNormal(matIdComb, (float)tmpVecNorm.X, (float)tmpVecNorm.Y, (float)tmpVecNorm.Z);
                                        _sceneHandlerDotNET.addIndex(matIdComb, trItCounter);
                                        trItCounter++;
                                    }
                                }
                            }
                        }
                    }
                    // These lists are not filled by this method, so these totals do not change
                    // here.
                    _totalNumIndexedVertices += faceverts.Count;
                    _totalNumIndexedIndices += faceixs.Count;
                }
            }
        }
    }
}
