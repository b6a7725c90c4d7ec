/*
 * Turns xbim shape geometry into calls on the viewer's scene handler. The two shape methods decode
 * the same binary ShapeData layout: a tag byte, vertex and triangle counts, raw float vertices,
 * and then faces whose triangles carry either one shared packed normal or one normal per corner.
 * Each face gets its own copy of every vertex it uses, which keeps the vertex, normal and
 * face-index lists parallel. The results go to the handler either as indexed data or unrolled as
 * three vertices per triangle, with two-sided and site variants of each. extractFromMesh sends an
 * already decoded xbim mesh as its own scene object, and all three methods share the class's
 * material counter, random generator, statistic totals, offsets and _oneMetre scale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using daltaRio;
using Serilog;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Geometry;
using Xbim.Common.XbimExtensions;
using Xbim.Ifc;
using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.ModelGeometry.Scene;

    namespace ViewerXbimInterface
    {
        ///mark: This library reads an ifc file with the xbim framework and exports the geometry data into the viewer's scene handler.
        ///mark: This library uses the xbim framework: https://github.com/xBimTeam/XbimEssentials

        public partial class XbimInterface
        {
            /// <summary>
            /// Emits one shape as indexed geometry under a single material. Vertices and normals
            /// are appended to that material's arrays, and indices are shifted by startIndex. The
            /// flags choose the path: generateTwoSided is checked first and returns early, then
            /// isIfcSite, which also returns early; otherwise the default path runs. The material
            /// id must be settled before startIndex is read, because the vertex array size is
            /// queried for that id.
            /// </summary>
            private void extractFromShapeGeomIndexed(IXbimShapeGeometryData shapeGeom, int materialId, bool generateRandomMat = false, bool generateTwoSided = false, bool isIfcSite = false, bool isIfcSpace=false, bool performAdditionalOffset = false)
            {
                // The counter is incremented before beginMaterial, so the new material takes the
                // previous highest id plus one. For example, a counter of 7 gives material 8,
                // which then becomes matId below.
                if (generateRandomMat)
                {
                    _matIdCounter++;
                    _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                    // The random RGB components each lie in [0,1), and alpha is fixed at 1
                    // (opaque). The begin/set/end sequence must stay in this order to define the
                    // material.
                    _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                    _sceneHandlerDotNET.endMaterial();
                }  
                // Material precedence is: the passed id, then the fresh random one, and then, for
                // spaces only, a positive _ifcSpaceMaterialId, which overrides both. A
                // _ifcSpaceMaterialId of 0 or below leaves the earlier choice in place.
                int matId = materialId;
                if (generateRandomMat)
                {
                    matId = _matIdCounter;
                }
                if (isIfcSpace && (_ifcSpaceMaterialId > 0))
                {
                    matId = _ifcSpaceMaterialId;
                }
                // Indices built below are local to this shape, starting at 0 for its first indexed
                // vertex, and are added to startIndex when sent. For example, if the material
                // already holds 120 vertices, local index 3 is sent as 123.
                int startIndex = _sceneHandlerDotNET.getVertexArraySizeForMaterialId(matId);


                // The offset stays zero unless performAdditionalOffset is set. It is subtracted
                // from each point before the division by _oneMetre. For example, offset X 1000 and
                // point X 1500 give 500, which becomes 0.5 when _oneMetre is 1000.
                double xOffset = 0.0;
                double yOffset = 0.0;
                double zOffset = 0.0;
                if (performAdditionalOffset)
                {
                    xOffset = _additionalOffsetX;
                    yOffset = _additionalOffsetY;
                    zOffset = _additionalOffsetZ;
                }
                XbimVector3D additionalOffset = new XbimVector3D(xOffset, yOffset, zOffset);


                // startIdxOffset stays 0 in this method, so every stored index is simply a
                // position in xbimIndexedMeshVertices.
                byte[] m_Data = shapeGeom.ShapeData;
                int startIdxOffset = 0;
                using (MemoryStream stream = new MemoryStream(m_Data))
                {
                    #region Read Triangular Mesh

                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // Empty shape data ends the call before any vertex, normal or index is
                        // sent. A random material, if requested, has already been created by this
                        // point.
                        if (reader.PeekChar() == -1)
                        {
                            return;
                        }
                        // The leading tag byte is read only to advance past it; its value is not
                        // checked.
                        reader.ReadByte(); // tag

                        //read mesh
                        Int32 verticesCount = reader.ReadInt32();
                        Int32 trianglesCount = reader.ReadInt32();

                        // These totals accumulate across every processed shape. The raw counts
                        // come from the header, before per-face duplication; the indexed totals
                        // are added later from the lists built here.
                        _totalNumIndicesCounter += (trianglesCount * 3);
                        _totalNumVerticesCounter += verticesCount;

                        //store all raw vertices:
                        List<XbimPoint3D> xbimMeshVertices = new List<XbimPoint3D>(verticesCount);
                        //store the indexed vertices
                        List<XbimPoint3D> xbimIndexedMeshVertices = new List<XbimPoint3D>(trianglesCount * 3);
                        //store the indices, as translated from meshVertices into indexedMeshVertices:
                        List<int> xbimIndexedMeshIndices = new List<int>(trianglesCount * 3);
                        //store the normals of the indexedMeshVertices:
                        List<XbimVector3D> xbimIndexedMeshVerticesNormals = new List<XbimVector3D>(trianglesCount * 3);
                        //store the per-face indices, required for ifc arguments pset places:
                        List<int> xbimIndexedMeshFaceIndices = new List<int>(verticesCount*4);

                        // Vertices are stored as three single-precision floats each and widened to
                        // double. The vertex block must consume exactly verticesCount triples, or
                        // the face section read next falls out of alignment.
                        for (int i = 0; i < verticesCount; i++)
                        {
                            double x = reader.ReadSingle();
                            double y = reader.ReadSingle();
                            double z = reader.ReadSingle();
                            XbimPoint3D p = new XbimPoint3D(x, y, z);
                            xbimMeshVertices.Add(p);
                        }
                        // The face section follows the vertex block directly. The triangle indices
                        // read inside it refer to positions in xbimMeshVertices.
                        Int32 numFaces = reader.ReadInt32();
                        _totalNumFacesCounter += numFaces;

                        

                        // Each face begins with a signed triangle count. A positive count means
                        // one packed normal for the whole face, followed by plain indices. A
                        // negative count means each index is followed by its own packed normal. A
                        // count of 0 means nothing more is read for that face.
                        for (int i = 0; i < numFaces; i++)
                        {
                            Int32 count = reader.ReadInt32();
                            if (count != 0)
                            {
                                bool sameNormalsPerVertex = count > 0;
                                count = Math.Abs(count);
                                if (sameNormalsPerVertex)
                                {
                                    //These are the same for all normals in this face, so we read them first
                                    XbimVector3D xbimMeshVerticesNormal0 = reader.ReadPackedNormal().Normal;
                                    XbimVector3D vertexNormal = new XbimVector3D(xbimMeshVerticesNormal0.X, xbimMeshVerticesNormal0.Y, xbimMeshVerticesNormal0.Z);
                                    // The map is created per face, so a raw vertex used by two
                                    // faces gets two indexed copies, each with its own face index
                                    // and normal. Within one face a vertex is added only once. For
                                    // example, a quad stored as triangles (0,1,2) and (0,2,3)
                                    // yields 4 indexed vertices and 6 indices.
                                    Dictionary<int, int> vertMap = new Dictionary<int, int>();
                                    for (int iTri = 0; iTri < count; iTri++)
                                    {
                                        for (int j = 0; j < 3; j++)
                                        {
                                            int idx = ReadIndex(reader, verticesCount);
                                            int indexedIdx;
                                            if (!vertMap.TryGetValue(idx, out indexedIdx))
                                            {
                                                // A new indexed vertex takes the next free position.
                                                // The vertex, face-index and normal lists all grow
                                                // together, so position k in each list describes the
                                                // same vertex.
                                                indexedIdx = xbimIndexedMeshVertices.Count;
                                                xbimIndexedMeshVertices.Add(xbimMeshVertices[idx]);
                                                xbimIndexedMeshFaceIndices.Add(i);
                                                vertMap.Add(idx, indexedIdx);
                                                xbimIndexedMeshVerticesNormals.Add(vertexNormal);
                                            }
                                            
                                            xbimIndexedMeshIndices.Add(startIdxOffset + indexedIdx);
                                        }
                                    }
                                }
                                else
                                {
                                    // Same per-face deduplication as above, but here the normal
                                    // comes from the stream for every corner.
                                    Dictionary<int, int> vertMap = new Dictionary<int, int>();
                                    for (int iTri = 0; iTri < count; iTri++)
                                    {
                                        for (int j = 0; j < 3; j++)
                                        {
                                            int idx = ReadIndex(reader, verticesCount);

                                            // The normal is read for every corner to keep the
                                            // stream aligned. Only the first normal met for a raw
                                            // vertex within this face is stored; later corners
                                            // that reuse that vertex keep the earlier normal.
                                            XbimVector3D xbimMeshVerticesNormal0 = reader.ReadPackedNormal().Normal;
                                            int indexedIdx;
                                            if (!vertMap.TryGetValue(idx, out indexedIdx))
                                            {
                                                indexedIdx = xbimIndexedMeshVertices.Count;
                                                xbimIndexedMeshVertices.Add(xbimMeshVertices[idx]);
                                                xbimIndexedMeshFaceIndices.Add(i);
                                                vertMap.Add(idx, indexedIdx);
                                                XbimVector3D vertexNormal = new XbimVector3D(xbimMeshVerticesNormal0.X, xbimMeshVerticesNormal0.Y, xbimMeshVerticesNormal0.Z);
                                                xbimIndexedMeshVerticesNormals.Add(vertexNormal);
                                            }
                                            xbimIndexedMeshIndices.Add(startIdxOffset + indexedIdx);
                                        }
                                    }
                                }
                            }
                        }

                        // Indexed totals: vertices after per-face duplication, and three indices
                        // per triangle read.
                        _totalNumIndexedVertices += xbimIndexedMeshVertices.Count;
                        _totalNumIndexedIndices += xbimIndexedMeshIndices.Count;

                        // Both branches add a normal together with each indexed vertex, so the two
                        // counts match after parsing and the normal passes below run.
                        bool hasNormals = false;
                        if (xbimIndexedMeshVertices.Count == xbimIndexedMeshVerticesNormals.Count)
                        {
                            hasNormals = true;
                        }


                        //special case: two-sided geometry
                        if (generateTwoSided)
                        {
                            // Two-sided output appends the whole vertex set twice. The first copy
                            // carries the face index and the second carries the negated face
                            // index, so the two sides can be told apart; a face index of 0 is the
                            // same either way.
                            for (int i = 0; i < xbimIndexedMeshVertices.Count; i++)
                            {
                                // Each point is shifted by the offset and then divided by
                                // _oneMetre before being sent as float.
                                XbimPoint3D refPt = xbimIndexedMeshVertices[i] - additionalOffset;
                                int faceId = xbimIndexedMeshFaceIndices[i];
                                _sceneHandlerDotNET.addVertex(matId, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre, faceId);
                            }
                            for (int i = 0; i < xbimIndexedMeshVertices.Count; i++)
                            {
                                XbimPoint3D refPt = xbimIndexedMeshVertices[i] - additionalOffset;
                                int faceId = -xbimIndexedMeshFaceIndices[i];
                                _sceneHandlerDotNET.addVertex(matId, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre, faceId);
                            }

                            // Normals are written in the same two-copy order, with the second copy
                            // negated, so normal k lines up with vertex k in the material's
                            // arrays.
                            if (hasNormals)
                            {
                                for (int i = 0; i < xbimIndexedMeshVerticesNormals.Count; i++)
                                {
                                    XbimVector3D normal = new XbimVector3D(xbimIndexedMeshVerticesNormals[i].X, xbimIndexedMeshVerticesNormals[i].Y, xbimIndexedMeshVerticesNormals[i].Z);
                                    normal.Normalized();
                                    _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
                                }
                                for (int i = 0; i < xbimIndexedMeshVerticesNormals.Count; i++)
                                {
                                    XbimVector3D normal = new XbimVector3D(xbimIndexedMeshVerticesNormals[i].X, xbimIndexedMeshVerticesNormals[i].Y, xbimIndexedMeshVerticesNormals[i].Z);
                                    normal.Normalized();
                                    _sceneHandlerDotNET.addNormal(matId, (float)(-normal.X), (float)(-normal.Y), (float)(-normal.Z));
                                }
                            }
                            // Front triangles use the local indices as they are, shifted by
                            // startIndex.
                            int numTris = xbimIndexedMeshIndices.Count / 3;
                            for (int i = 0; i < numTris; i++)
                            {
                                int idx0 = xbimIndexedMeshIndices[i * 3 + 0];
                                int idx1 = xbimIndexedMeshIndices[i * 3 + 1];
                                int idx2 = xbimIndexedMeshIndices[i * 3 + 2];

                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx0);
                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx1);
                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx2);
                            }
                            // Back triangles point into the second vertex copy by adding the
                            // indexed vertex count, and they swap the last two corners to reverse
                            // the winding. For example, with 4 indexed vertices and startIndex 0,
                            // triangle (0,1,2) is sent as 0,1,2 for the front and 4,6,5 for the
                            // back.
                            int numTrianglesVertices = xbimIndexedMeshVertices.Count;
                            for (int i = 0; i < numTris; i++)
                            {
                                int idx0 = xbimIndexedMeshIndices[i * 3 + 0];
                                int idx1 = xbimIndexedMeshIndices[i * 3 + 1];
                                int idx2 = xbimIndexedMeshIndices[i * 3 + 2];

                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx0 + numTrianglesVertices);
                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx2 + numTrianglesVertices);
                                _sceneHandlerDotNET.addIndex(matId, startIndex + idx1 + numTrianglesVertices);
                            }


                            // Returning here skips the site and default paths, so generateTwoSided
                            // takes precedence over isIfcSite.
                            return;
                        }
                        //special case: ifc site, faces are turned upwards
                        if (isIfcSite)
                        {
                            // colFactor holds +1 or -1 for each indexed vertex. It starts at +1
                            // and is set to -1 for the corners of triangles that get flipped; it
                            // is then used to sign the face indices and normals written below.
                            List<double> colFactor = new List<double>(xbimIndexedMeshVertices.Count);
                            for (int i = 0; i < xbimIndexedMeshVertices.Count; i++)
                            {
                                colFactor.Add(1.0);
                            }

                            
                            // In this path, indices are sent before vertices because the flip
                            // decisions fill colFactor, which the vertex and normal passes depend
                            // on.
                            int numTris = xbimIndexedMeshIndices.Count / 3;
                            for (int i = 0; i < numTris; i++)
                            {
                                int idx0 = xbimIndexedMeshIndices[i * 3 + 0];
                                int idx1 = xbimIndexedMeshIndices[i * 3 + 1];
                                int idx2 = xbimIndexedMeshIndices[i * 3 + 2];
                                // A triangle whose third index is not below the indexed vertex
                                // count produces no indices.
                                if (idx2 < xbimIndexedMeshVertices.Count)
                                {
                                    if (hasNormals)
                                    {
                                        XbimPoint3D v0 = xbimIndexedMeshVertices[idx0] - additionalOffset;
                                        XbimPoint3D v1 = xbimIndexedMeshVertices[idx1] - additionalOffset;
                                        XbimPoint3D v2 = xbimIndexedMeshVertices[idx2] - additionalOffset;
                                        // The flip test uses only the first corner's normal. If
                                        // its dot product with +Z is negative, the triangle faces
                                        // down, so corners 1 and 2 are swapped and all three
                                        // vertices are marked -1. For example, normal (0,0,-1)
                                        // gives -1, which is less than 0, so (0,1,2) is sent as
                                        // (0,2,1).
                                        XbimVector3D normal = xbimIndexedMeshVerticesNormals[idx0];

                                        normal.Normalized();
                                        bool invertTri = false;
                                        XbimVector3D upVec = new XbimVector3D(0.0, 0.0, 1.0);
                                        if (upVec.DotProduct(normal) < 0.0)
                                        {
                                            invertTri = true;
                                        }

                                        if(!invertTri)
                                        {
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx0);
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx1);
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx2);
                                        }
                                        else
                                        {
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx0);
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx2);
                                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx1);
                                            // Because vertex maps are per face, a vertex marked
                                            // here is shared only with triangles of the same face.
                                            colFactor[idx0] = -1.0;
                                            colFactor[idx1] = -1.0;
                                            colFactor[idx2] = -1.0;
                                        }
                                    }
                                    else
                                    {
                                        // Without normals no orientation test is possible, so the
                                        // triangle is sent with its stored winding.
                                        _sceneHandlerDotNET.addIndex(matId, startIndex + idx0);
                                        _sceneHandlerDotNET.addIndex(matId, startIndex + idx1);
                                        _sceneHandlerDotNET.addIndex(matId, startIndex + idx2);
                                    }
                                }
                            }
                            // Vertices are written only after all flips are decided, so a vertex
                            // marked by any of its triangles gets a negated face index.
                            // Convert.ToInt32 turns ±1.0 into ±1.
                            for (int i = 0; i < xbimIndexedMeshVertices.Count; i++)
                            {
                                XbimPoint3D refPt = xbimIndexedMeshVertices[i] - additionalOffset;
                                int faceId = xbimIndexedMeshFaceIndices[i];
                                int multInt =  Convert.ToInt32(colFactor[i]);
                                faceId *= multInt;
                                _sceneHandlerDotNET.addVertex(matId, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre, faceId);
                            }

                            // Normals of marked vertices are multiplied by -1, so they point the
                            // same way as the reversed winding.
                            if (hasNormals)
                            {
                                for (int i = 0; i < xbimIndexedMeshVerticesNormals.Count; i++)
                                {
                                    XbimVector3D normal = new XbimVector3D(xbimIndexedMeshVerticesNormals[i].X, xbimIndexedMeshVerticesNormals[i].Y, xbimIndexedMeshVerticesNormals[i].Z);
                                    normal.Normalized();
                                    double colFac = colFactor[i];
                                    _sceneHandlerDotNET.addNormal(matId, (float)(normal.X*colFac), (float)(normal.Y*colFac), (float)(normal.Z*colFac));
                                }
                            }

                            // The site path ends here, so the default path below runs only when
                            // neither generateTwoSided nor isIfcSite is set.
                            return;
                        }



                        //default case
                        for (int i = 0; i < xbimIndexedMeshVertices.Count; i++)
                        {
                            // Default path: all vertices with their face indices, then all
                            // normals, then every index shifted by startIndex. No vertex is
                            // duplicated and no winding is changed.
                            XbimPoint3D refPt = xbimIndexedMeshVertices[i] - additionalOffset;
                            int faceId = xbimIndexedMeshFaceIndices[i];
                            _sceneHandlerDotNET.addVertex(matId, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre, faceId);
                        }

                        if (hasNormals)
                        {
                            for (int i = 0; i < xbimIndexedMeshVerticesNormals.Count; i++)
                            {
                                XbimVector3D normal = new XbimVector3D(xbimIndexedMeshVerticesNormals[i].X, xbimIndexedMeshVerticesNormals[i].Y, xbimIndexedMeshVerticesNormals[i].Z);
                                normal.Normalized();
                                _sceneHandlerDotNET.addNormal(matId, (float)normal.X, (float)normal.Y, (float)normal.Z);
                            }
                        }

                        // Every stored index is sent as it is. Each one was produced during
                        // parsing as a position in the indexed vertex list.
                        for (int i = 0; i < xbimIndexedMeshIndices.Count; i++)
                        {
                            int idx = xbimIndexedMeshIndices[i];
                            _sceneHandlerDotNET.addIndex(matId, startIndex + idx);
                        }
                    }
                    #endregion
                }
            }

            /// <summary>
            /// Decodes the same ShapeData layout as extractFromShapeGeomIndexed but sends unrolled
            /// geometry: each triangle corner becomes its own vertex, with no addIndex calls and no
            /// use of startIndex. The random material is created after parsing. Each branch then
            /// resolves its own material, and the _ifcSpaceMaterialId override applies only in the
            /// default path. As before, generateTwoSided is checked before isIfcSite, and both
            /// return early.
            /// </summary>
            private void extractFromShapeGeom(IXbimShapeGeometryData shapeGeom, int materialId, bool generateRandomMat = false, bool generateTwoSided = false, bool isIfcSite = false, bool isIfcSpace = false, bool performAdditionalOffset=false)
            {
                double xOffset = 0.0;
                double yOffset = 0.0;
                double zOffset = 0.0;
                if (performAdditionalOffset)
                {
                    xOffset = _additionalOffsetX;
                    yOffset = _additionalOffsetY;
                    zOffset = _additionalOffsetZ;
                }
                // The offset is zero unless performAdditionalOffset is set, and it is subtracted
                // from each point before scaling.
                XbimVector3D additionalOffset = new XbimVector3D(xOffset, yOffset, zOffset);
                bool printDebugMessages = false;

                byte[] m_Data = shapeGeom.ShapeData;
                int startIdxOffset = 0;
                bool useDifferentMaterialsForSubParts = false;
                Dictionary<int, int> facesCol = null;
                if(useDifferentMaterialsForSubParts)
                {
                    //material extension
                    facesCol = new Dictionary<int, int>();
                }

                //if we want to use subparts, generate the materials: 
                if(useDifferentMaterialsForSubParts && printDebugMessages)
                {
                    _matIdCounter++;
                    _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                    _sceneHandlerDotNET.setDiffuseColor(1.0f, 0.0f, 0.0f, 1.0f);
                    _sceneHandlerDotNET.endMaterial();

                    facesCol.Add(1, _matIdCounter);

                    _matIdCounter++;
                    _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                    _sceneHandlerDotNET.setDiffuseColor(0.0f, 1.0f, 0.0f, 1.0f);
                    _sceneHandlerDotNET.endMaterial();

                    facesCol.Add(2, _matIdCounter);
                }


                // Parsing mirrors the indexed method: per-face vertex maps, one shared or one
                // per-corner packed normal depending on the sign of the face count, and parallel
                // vertex, normal and face-index lists.
                using (MemoryStream stream = new MemoryStream(m_Data))
                {
                    #region Read Triangular Mesh

                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // Empty data returns before any random material is created, because in
                        // this method that happens only after parsing.
                        if (reader.PeekChar() == -1)
                        {
                            return;
                        }
                        // The tag byte is skipped without being checked.
                        reader.ReadByte(); // tag

                        //read mesh
                        Int32 verticesCount = reader.ReadInt32();
                        Int32 trianglesCount = reader.ReadInt32();

                        // The header counts feed the running statistics shared with the other
                        // extraction methods.
                        _totalNumIndicesCounter += (trianglesCount * 3);
                        _totalNumVerticesCounter += verticesCount;

                        //store all raw vertices:
                        List<XbimPoint3D> xbimMeshVertices = new List<XbimPoint3D>(verticesCount);
                        //store the indexed vertices
                        List<XbimPoint3D> xbimIndexedMeshVertices = new List<XbimPoint3D>(trianglesCount * 3);
                        //store the indices, as translated from meshVertices into indexedMeshVertices:
                        List<int> xbimIndexedMeshIndices = new List<int>(trianglesCount * 3);
                        //store the normals of the indexedMeshVertices:
                        List<XbimVector3D> xbimIndexedMeshVerticesNormals = new List<XbimVector3D>(trianglesCount * 3);
                        //store the per-face indices, required for ifc arguments pset places:
                        List<int> xbimIndexedMeshFaceIndices = new List<int>(verticesCount * 4);

                        // Each raw vertex is three floats, read in order X, Y, Z.
                        for (int i = 0; i < verticesCount; i++)
                        {
                            double x = reader.ReadSingle();
                            double y = reader.ReadSingle();
                            double z = reader.ReadSingle();
                            XbimPoint3D p = new XbimPoint3D(x, y, z);
                            xbimMeshVertices.Add(p);
                        }
                        // The face section starts right after the vertex block.
                        Int32 numFaces = reader.ReadInt32();
                        _totalNumFacesCounter += numFaces;

                        for (int i = 0; i < numFaces; i++)
                        {
                            //use a separate material for each face:
                            if(useDifferentMaterialsForSubParts && !printDebugMessages)
                            {
                                _matIdCounter++;
                                _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                                _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                                _sceneHandlerDotNET.endMaterial();
                                facesCol.Add(i, _matIdCounter);
                            }

                            // Positive count: one normal for the face, then indices. Negative
                            // count: a normal after every index. Zero: an empty face.
                            Int32 count = reader.ReadInt32();
                            if (count != 0)
                            {
                                bool sameNormalsPerVertex = count > 0;
                                count = Math.Abs(count);
                                if (sameNormalsPerVertex)
                                {
                                    //These are the same for all normals in this face, so we read them first
                                    XbimVector3D xbimMeshVerticesNormal0 = reader.ReadPackedNormal().Normal;
                                    XbimVector3D vertexNormal = new XbimVector3D(xbimMeshVerticesNormal0.X, xbimMeshVerticesNormal0.Y, xbimMeshVerticesNormal0.Z);
                                    // A fresh map per face means each face gets its own copies of
                                    // its vertices, carrying that face's normal and face index.
                                    Dictionary<int, int> vertMap = new Dictionary<int, int>();
                                    for (int iTri = 0; iTri < count; iTri++)
                                    {
                                        for (int j = 0; j < 3; j++)
                                        {
                                            int idx = ReadIndex(reader, verticesCount);
                                            int indexedIdx;
                                            if (!vertMap.TryGetValue(idx, out indexedIdx))
                                            {
                                                indexedIdx = xbimIndexedMeshVertices.Count;
                                                xbimIndexedMeshVertices.Add(xbimMeshVertices[idx]);
                                                if(useDifferentMaterialsForSubParts)
                                                {
                                                    if(printDebugMessages)
                                                        xbimIndexedMeshFaceIndices.Add(1);
                                                    else
                                                        xbimIndexedMeshFaceIndices.Add(i);
                                                }
                                                else
                                                {
                                                    xbimIndexedMeshFaceIndices.Add(i);
                                                }
                                                vertMap.Add(idx, indexedIdx);
                                                xbimIndexedMeshVerticesNormals.Add(vertexNormal);
                                            }
                                            xbimIndexedMeshIndices.Add(startIdxOffset + indexedIdx);
                                        }
                                    }
                                }
                                else
                                {
                                    // Per-corner normals: deduplication is still per face, and the
                                    // first normal seen for a vertex is the one kept.
                                    Dictionary<int, int> vertMap = new Dictionary<int, int>();
                                    for (int iTri = 0; iTri < count; iTri++)
                                    {
                                        for (int j = 0; j < 3; j++)
                                        {
                                            int idx = ReadIndex(reader, verticesCount);
                                            
                                            // This read must happen for every corner, including
                                            // reused vertices, or the following index would be
                                            // read from the wrong bytes.
                                            XbimVector3D xbimMeshVerticesNormal0 = reader.ReadPackedNormal().Normal;
                                            int indexedIdx;
                                            if (!vertMap.TryGetValue(idx, out indexedIdx))
                                            {
                                                indexedIdx = xbimIndexedMeshVertices.Count;
                                                xbimIndexedMeshVertices.Add(xbimMeshVertices[idx]);
                                                if (useDifferentMaterialsForSubParts)
                                                {
                                                    if (printDebugMessages)
                                                        xbimIndexedMeshFaceIndices.Add(2);
                                                    else
                                                        xbimIndexedMeshFaceIndices.Add(i);
                                                }
                                                else
                                                {
                                                    xbimIndexedMeshFaceIndices.Add(i);
                                                }
                                                vertMap.Add(idx, indexedIdx);
                                                XbimVector3D vertexNormal = new XbimVector3D(xbimMeshVerticesNormal0.X, xbimMeshVerticesNormal0.Y, xbimMeshVerticesNormal0.Z);
                                                xbimIndexedMeshVerticesNormals.Add(vertexNormal);
                                            }
                                            xbimIndexedMeshIndices.Add(startIdxOffset + indexedIdx);
                                        }
                                    }
                                }
                            }
                        }

                        // These indexed totals count the per-face vertex copies and all stored
                        // indices.
                        _totalNumIndexedVertices += xbimIndexedMeshVertices.Count;
                        _totalNumIndexedIndices += xbimIndexedMeshIndices.Count;

                        // Each indexed vertex is stored with a normal, so the counts match once
                        // parsing finishes.
                        bool hasNormals = false;
                        if (xbimIndexedMeshVertices.Count == xbimIndexedMeshVerticesNormals.Count)
                        {
                            hasNormals = true;
                        }

                        //handling materials and colors/materials for faces
                        //do we want to use a single, random material for this shape?
                        if (generateRandomMat)
                        {
                            // One random material per shape. Every branch below picks it up as
                            // _matIdCounter, because the counter is not changed again in this
                            // method.
                            _matIdCounter++;
                            _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                            _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                            _sceneHandlerDotNET.endMaterial();
                        }

                        //special case: two-sided geometry
                        if (generateTwoSided)
                        {
                            // In the two-sided path, the material is either the passed id or the
                            // random one; the space override does not apply here.
                            int matId = materialId;
                            if (generateRandomMat)
                            {
                                matId = _matIdCounter;
                            }

                            // Each triangle is emitted as six vertices. First come the front
                            // corners in order 0,1,2, and then the back corners in order 0,2,1, so
                            // the back copy has the opposite winding.
                            int numTris = xbimIndexedMeshIndices.Count / 3;
                            for (int i = 0; i < numTris; i++)
                            {
                                int idx0 = xbimIndexedMeshIndices[i * 3 + 0];
                                int idx1 = xbimIndexedMeshIndices[i * 3 + 1];
                                int idx2 = xbimIndexedMeshIndices[i * 3 + 2];
                                // A triangle whose third index is not below the indexed vertex
                                // count is skipped with no output.
                                if (idx2 < xbimIndexedMeshVertices.Count)
                                {
                                    if (hasNormals)
                                    {
                                        XbimPoint3D v0 = xbimIndexedMeshVertices[idx0] - additionalOffset;
                                        XbimPoint3D v1 = xbimIndexedMeshVertices[idx1] - additionalOffset;
                                        XbimPoint3D v2 = xbimIndexedMeshVertices[idx2] - additionalOffset;
                                        int faceId = xbimIndexedMeshFaceIndices[idx0];
                                        XbimVector3D normal0 = xbimIndexedMeshVerticesNormals[idx0];
                                        XbimVector3D normal1 = xbimIndexedMeshVerticesNormals[idx1];
                                        XbimVector3D normal2 = xbimIndexedMeshVerticesNormals[idx2];
                                        normal0.Normalized();
                                        normal1.Normalized();
                                        normal2.Normalized();
                                        // Each vertex is followed immediately by its normal, so
                                        // the handler receives them pairwise in the same order.
                                        _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)normal0.X, (float)normal0.Y, (float)normal0.Z);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)normal1.X, (float)normal1.Y, (float)normal1.Z);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)normal2.X, (float)normal2.Y, (float)normal2.Z);

                                        // The back copy repeats the positions with the last two
                                        // corners swapped and every normal negated. For example,
                                        // normal (0,0,1) is sent as (0,0,-1).
                                        _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)(-normal0.X), (float)(-normal0.Y), (float)(-normal0.Z));
                                        _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)(-normal2.X), (float)(-normal2.Y), (float)(-normal2.Z));
                                        _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre);
                                        _sceneHandlerDotNET.addNormal(matId, (float)(-normal1.X), (float)(-normal1.Y), (float)(-normal1.Z));
                                    }
                                    else
                                    {
                                        // Without normals, the same six positions are sent in the
                                        // same order.
                                        XbimPoint3D v0 = xbimIndexedMeshVertices[idx0] - additionalOffset;
                                        XbimPoint3D v1 = xbimIndexedMeshVertices[idx1] - additionalOffset;
                                        XbimPoint3D v2 = xbimIndexedMeshVertices[idx2] - additionalOffset;
                                        int faceId = xbimIndexedMeshFaceIndices[idx0];
                                        _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre);
                                    }

                                }
                            }
                            // This return skips the site and default paths.
                            return;
                        }


                        //special case: ifc site, faces are turned upwards
                        if (isIfcSite)
                        {
                            // In the site path, the material is again either the passed id or the
                            // random one.
                            int matId = materialId;
                            if (generateRandomMat)
                            {
                                matId = _matIdCounter;
                            }

                            // Site triangles are emitted as three vertices each, and all three
                            // carry the face index of the first corner.
                            int numTris = xbimIndexedMeshIndices.Count / 3;
                            for (int i = 0; i < numTris; i++)
                            {
                                int idx0 = xbimIndexedMeshIndices[i * 3 + 0];
                                int idx1 = xbimIndexedMeshIndices[i * 3 + 1];
                                int idx2 = xbimIndexedMeshIndices[i * 3 + 2];
                                if (idx2 < xbimIndexedMeshVertices.Count)
                                {
                                    if (hasNormals)
                                    {
                                        XbimPoint3D v0 = xbimIndexedMeshVertices[idx0] - additionalOffset;
                                        XbimPoint3D v1 = xbimIndexedMeshVertices[idx1] - additionalOffset;
                                        XbimPoint3D v2 = xbimIndexedMeshVertices[idx2] - additionalOffset;
                                        int faceId = xbimIndexedMeshFaceIndices[idx0];
                                        XbimVector3D normal0 = xbimIndexedMeshVerticesNormals[idx0];
                                        XbimVector3D normal1 = xbimIndexedMeshVerticesNormals[idx1];
                                        XbimVector3D normal2 = xbimIndexedMeshVerticesNormals[idx2];
                                        normal0.Normalized();
                                        normal1.Normalized();
                                        normal2.Normalized();
                                        // The triangle counts as facing down when the first
                                        // corner's normal has a negative dot product with +Z. For
                                        // example, (0,0,-0.5) gives -0.5 and flips, while (1,0,0)
                                        // gives 0 and does not.
                                        bool invertTri = false;
                                        XbimVector3D upVec = new XbimVector3D(0.0, 0.0, 1.0);
                                        if(upVec.DotProduct(normal0) < 0.0)
                                        {
                                            invertTri = true;
                                        }

                                        if (!invertTri)
                                        {
                                            // An upward or vertical triangle is sent unchanged, in
                                            // order 0,1,2, with its stored normals.
                                            _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)normal0.X, (float)normal0.Y, (float)normal0.Z);
                                            _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)normal1.X, (float)normal1.Y, (float)normal1.Z);
                                            _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)normal2.X, (float)normal2.Y, (float)normal2.Z);
                                        }
                                        else
                                        {
                                            // A downward triangle is written in order 0,2,1 with
                                            // all three normals negated, so it faces up and its
                                            // normals agree with the new winding. For example,
                                            // normal (0,0,-1) is sent as (0,0,1).
                                            _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)(-normal0.X), (float)(-normal0.Y), (float)(-normal0.Z));
                                            _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)(-normal2.X), (float)(-normal2.Y), (float)(-normal2.Z));
                                            _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre, faceId);
                                            _sceneHandlerDotNET.addNormal(matId, (float)(-normal1.X), (float)(-normal1.Y), (float)(-normal1.Z));
                                        }
                                    }
                                    else
                                    {
                                        // Without normals no flip test is made, and corners go out
                                        // in their stored order with the first corner's face
                                        // index.
                                        XbimPoint3D v0 = xbimIndexedMeshVertices[idx0] - additionalOffset;
                                        XbimPoint3D v1 = xbimIndexedMeshVertices[idx1] - additionalOffset;
                                        XbimPoint3D v2 = xbimIndexedMeshVertices[idx2] - additionalOffset;
                                        int faceId = xbimIndexedMeshFaceIndices[idx0];
                                        _sceneHandlerDotNET.addVertex(matId, (float)v0.X / _oneMetre, (float)v0.Y / _oneMetre, (float)v0.Z / _oneMetre, faceId);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v1.X / _oneMetre, (float)v1.Y / _oneMetre, (float)v1.Z / _oneMetre, faceId);
                                        _sceneHandlerDotNET.addVertex(matId, (float)v2.X / _oneMetre, (float)v2.Y / _oneMetre, (float)v2.Z / _oneMetre, faceId);
                                    }

                                }
                            }
                            // This return keeps the default path from running for sites.
                            return;
                        }

                        //default case
                        int defmatId = materialId;
                        // Default material precedence: the passed id, then the random one from
                        // this call, then a positive _ifcSpaceMaterialId for spaces.
                        if (generateRandomMat)
                        {
                            defmatId = _matIdCounter;
                        }
                        if (isIfcSpace && (_ifcSpaceMaterialId > 0))
                        {
                            defmatId = _ifcSpaceMaterialId;
                        }
                        // Each index becomes one emitted vertex with its own face index and
                        // normal. For example, a shape with 12 indices sends 12 vertices, because
                        // vertices are not shared in this output.
                        for (int i = 0; i < xbimIndexedMeshIndices.Count; i++)
                        {
                            int idx = xbimIndexedMeshIndices[i];
                            // An index outside the indexed vertex list is reported through the
                            // handler's console and skipped, so no vertex or normal is sent for
                            // it.
                            if (idx < xbimIndexedMeshVertices.Count)
                            {
                                XbimPoint3D refPt = xbimIndexedMeshVertices[idx] - additionalOffset;
                                int faceId = xbimIndexedMeshFaceIndices[idx];

                                //Set facesColor for current facet:
                                int curDefMatId;
                                if (useDifferentMaterialsForSubParts && facesCol.TryGetValue(faceId, out curDefMatId))
                                {
                                    defmatId = curDefMatId;
                                }

                                // The position is offset, then scaled by _oneMetre, and tagged
                                // with the face index stored for that indexed vertex.
                                _sceneHandlerDotNET.addVertex(defmatId, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre, faceId);
                                if (hasNormals)
                                {
                                    XbimVector3D normal = new XbimVector3D(xbimIndexedMeshVerticesNormals[idx].X, xbimIndexedMeshVerticesNormals[idx].Y, xbimIndexedMeshVerticesNormals[idx].Z);
                                    normal.Normalized();
                                    _sceneHandlerDotNET.addNormal(defmatId, (float)normal.X, (float)normal.Y, (float)normal.Z);

                                }
                            }
                            else
                            {
                                _sceneHandlerDotNET.printConsoleStr("idx out of range!");
                            }
                        }
                    }

                    #endregion

                }
            }

            /// <summary>
            /// Sends an already decoded xbim mesh as a standalone scene object with a new random
            /// material. Unlike the shape methods, it opens and closes the scene object and
            /// triangle mesh itself. It writes one vertex per triangle index, with no face index,
            /// offset or per-material index handling.
            /// </summary>
            private void extractFromMesh(IXbimMeshGeometry3D meshGeom )
            {
                // Fewer than three indices cannot form a triangle, so the method returns before
                // creating a material or a scene object.
                if (meshGeom.TriangleIndexCount < 3)
                    return;

                List<XbimPoint3D> vertices = new List<XbimPoint3D>();
                List<XbimVector3D> vertexNormals = new List<XbimVector3D>();

                // Positions are copied into a list so they can be looked up by triangle index
                // below.
                foreach (XbimPoint3D p in meshGeom.Positions)
                {
                    vertices.Add(p);
                }
                // A mesh with indices but no positions also returns before anything is sent.
                if (vertices.Count < 1)
                    return;
                foreach (XbimVector3D p in meshGeom.Normals)
                {
                    vertexNormals.Add(p);
                }
                // Normals are used only when there is exactly one per position; otherwise
                // positions alone are sent.
                bool hasNormals = false;
                if (vertices.Count == vertexNormals.Count)
                {
                    hasNormals = true;
                }

                // Each call registers its own material, one higher than the previous counter
                // value, and all vertices of this mesh use it.
                _matIdCounter++;
                _sceneHandlerDotNET.beginMaterial(_matIdCounter);
                _sceneHandlerDotNET.setDiffuseColor((float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), (float)rand_gen.NextDouble(), 1.0f);
                _sceneHandlerDotNET.endMaterial();

                // The scene object uses id 0 and fixed name and category strings. Each begin call
                // here is paired with an end call at the bottom of the method.
                _sceneHandlerDotNET.beginSceneObject(0, "instName", "instCategory");
                _sceneHandlerDotNET.beginTriangleMesh();

                // Triangle indices are unrolled, so three indices produce three vertices and the
                // handler receives no index list.
                for (int i = 0; i < meshGeom.TriangleIndices.Count; i++)
                {
                    int idx = meshGeom.TriangleIndices[i];
                    // An out-of-range index shows a modal message box for that corner and skips
                    // it, so every bad index produces its own dialog.
                    if (idx < vertices.Count)
                    {
                        XbimPoint3D refPt = vertices[idx];
                        _sceneHandlerDotNET.addVertex(_matIdCounter, (float)refPt.X / _oneMetre, (float)refPt.Y / _oneMetre, (float)refPt.Z / _oneMetre);
                        if (hasNormals)
                        {
                            XbimVector3D normal = vertexNormals[idx];
                            normal.Normalized();
                            _sceneHandlerDotNET.addNormal(_matIdCounter, (float)normal.X, (float)normal.Y, (float)normal.Z);
                        }
                    }
                    else
                    {
                        MessageBox.Show("idx out of range!");
                    }
                }
                // The mesh is closed before the scene object, the reverse of the order in which
                // they were opened.
                _sceneHandlerDotNET.endTriangleMesh();
                _sceneHandlerDotNET.endSceneObject();
            }



        }



    }
