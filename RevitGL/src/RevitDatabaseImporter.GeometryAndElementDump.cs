/*
 * Turns Revit element geometry into triangle streams for the scene handler, and builds a WinForms
 * tree that lists elements and selected properties for inspection. The extractors walk a
 * GeometryElement, triangulate each face of every Solid, look up the face material in
 * _materialByIdMap, register unseen materials with _sceneHandlerDotNET, and send scaled vertices
 * with one normal per triangle, recursing into GeometryInstance objects with their transforms. The
 * tree side collects wall-category elements of the active document, files them under category
 * folders, and uses reflection to add nodes for Location, Symbol, Geometry and Id, descending into
 * geometry objects and faces. Most tree steps swallow exceptions, so a failing property or object
 * is skipped rather than ending the pass.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;
using System.Collections;
using daltaRio;
using MATERIAL = Autodesk.Revit.DB.Material;

namespace RevitGL
{
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Walks the top level of geomElem and triangulates every face of each Solid, sending three
        /// vertices per triangle under material 1. Any other object kind is passed over, nested
        /// GeometryInstance objects included, and no normals or per-face materials are written by
        /// this method.
        /// </summary>
        private void extractSymbolGeometry_2009(
            GeometryElement geomElem, 
            bool            isTransformed, 
            Transform       trans
        ) {
            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();

            while (enumerator.MoveNext())
            {
                GeometryObject geomObj = enumerator.Current;

                if (geomObj is Solid)
                {
                    Solid geomSolid = geomObj as Solid;

                    foreach (Face geomFace in geomSolid.Faces)
                    {
                        Mesh mesh = geomFace.Triangulate();
                        // iTriMax reads NumTriangles once before the loop, so a face whose mesh
                        // has zero triangles adds nothing.
                        for (int iTri = 0, iTriMax = mesh.NumTriangles; iTri < iTriMax; iTri++)
                        {
                            MeshTriangle tri = mesh.get_Triangle(iTri);

                            for (int iCorner = 0; iCorner < 3; iCorner++)
                            {
                                XYZ testPt = tri.get_Vertex(iCorner);

                                if (isTransformed)
                                {
                                    int materialID = 1;
                                    // Each coordinate is cast to float and multiplied by 0.3048,
                                    // so a corner at (10, 0, 2.5) is sent as (3.048, 0, 0.762).
                                    _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                                }
                                else
                                {
                                    int materialID = 1;
                                    _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                                }
                            }

                        }
                    }

                }
                else
                {
                    continue;
                }
            }

        }

        /// <summary>
        /// Emits every Solid face as triangles with a per-triangle normal, tagged with the face's
        /// material id, and follows nested instances through their transforms. When isTransformed
        /// is true, trans must be non-null because every corner and normal is run through
        /// trans.OfPoint. Each addVertex is followed by an addNormal under the same material id, so
        /// the vertex and normal streams for a material grow in step.
        /// </summary>
        private void extractGeometry_2009(
            GeometryElement geomElem, 
            bool            isTransformed, 
            Transform       trans
        ) {
            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();

            while (enumerator.MoveNext())
            {
                GeometryObject geomObj = enumerator.Current;

                if (geomObj is Solid)
                {
                    Solid geomSolid = geomObj as Solid;

                    foreach (Face geomFace in geomSolid.Faces)
                    {
                        // The face's MaterialElementId integer is the key into _materialByIdMap;
                        // TryGetValue leaves material null when the key is absent, and the face
                        // then keeps materialID 0.
                        int materialElementId_int = geomFace.MaterialElementId.IntegerValue;
                        MATERIAL material = null;
                        _materialByIdMap.TryGetValue(materialElementId_int, out material);

                        int materialID = 0;
                        if (material != null)
                        {
                            materialID = (int)material.Id.IntegerValue;

                            // The material is imported only when the scene does not yet know its
                            // id, so many faces sharing one material register it once, and always
                            // before the first vertex tagged with that id is added.
                            if (_sceneHandlerDotNET.hasMaterialById(materialID) != true)
                            {
                                importMaterial(material);
                            }
                        }

                        Mesh mesh = geomFace.Triangulate();
                        for (int iTri = 0, iTriMax = mesh.NumTriangles; iTri < iTriMax; iTri++)
                        {
                            MeshTriangle tri = mesh.get_Triangle(iTri);

                            // The normal comes from two edges of the triangle: a runs from corner
                            // 0 to corner 1, b from corner 1 to corner 2, and their cross product
                            // is normalised. For corners (0,0,0), (1,0,0), (1,1,0), a is (1,0,0),
                            // b is (0,1,0) and the normal is (0,0,1).
                            XYZ normVect = null;
                            if (isTransformed)
                            {
                                XYZ vertex = tri.get_Vertex(0);
                                XYZ vertex3 = tri.get_Vertex(1);
                                XYZ vertex4 = tri.get_Vertex(2);
                                XYZ transVertex1 = trans.OfPoint(vertex);
                                XYZ transVertex2 = trans.OfPoint(vertex3);
                                XYZ transVertex3 = trans.OfPoint(vertex4);

                                // Edges are taken from the transformed corners, so a rotated or
                                // placed instance gets a normal in placed space rather than in
                                // symbol space.
                                XYZ aVector = transVertex2 - transVertex1;
                                XYZ bVector = transVertex3 - transVertex2;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }
                            else
                            {
                                XYZ vertex = tri.get_Vertex(0);
                                XYZ vertex3 = tri.get_Vertex(1);
                                XYZ vertex4 = tri.get_Vertex(2);
                                XYZ aVector = vertex3 - vertex;
                                XYZ bVector = vertex4 - vertex3;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }

                            //-----------
                            //export the mesh
                            //-----------
                            for (int iCorner = 0; iCorner < 3; iCorner++)
                            {
                                // All three corners carry the same face normal computed above, so
                                // the triangle is written flat shaded.
                                XYZ testPt = tri.get_Vertex(iCorner);

                                if (isTransformed)
                                {
                                    XYZ aPt = testPt;
                                    // OfPoint applies the full transform, translation included, to
                                    // move the symbol-space corner to its placed position before
                                    // scaling.
                                    XYZ transPt = trans.OfPoint(aPt);
                                    _sceneHandlerDotNET.addVertex(materialID, (float)transPt.X * 0.3048f, (float)transPt.Y * 0.3048f, (float)transPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                                else
                                {
                                    _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                            }

                        }
                    }

                }
                else if (geomObj is GeometryInstance)
                {
                    // With an outer translation of (5,0,0) and an instance translation of (0,2,0),
                    // trans.Multiply(geoInst.Transform) sends a symbol point at the origin to
                    // (5,2,0).
                    GeometryInstance geoInst = geomObj as GeometryInstance;
                    // Nested instance geometry is read from SymbolGeometry, with the instance's
                    // Transform, combined with any outer one, passed along for its points.
                    extractGeometry_2009(geoInst.SymbolGeometry, true, isTransformed ? trans.Multiply(geoInst.Transform) : geoInst.Transform);
                }
                else
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes the same per-face triangles, normals and material ids as extractGeometry_2009;
        /// only the recursion into nested instances differs. A caller passing a null trans must
        /// pass isTransformed false, since Solid corners go through trans.OfPoint whenever
        /// isTransformed is true.
        /// </summary>
        private void extractInstanceGeometry(
            GeometryElement geomElem, 
            bool            isTransformed, 
            Transform       trans
        ) {
            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();

            while (enumerator.MoveNext())
            {
                GeometryObject geomObj = enumerator.Current;

                if (geomObj is Solid)
                {
                    Solid geomSolid = geomObj as Solid;

                    foreach (Face geomFace in geomSolid.Faces)
                    {
                        int materialElementId_int = geomFace.MaterialElementId.IntegerValue;
                        MATERIAL material = null;
                        // Same lookup as above: an id missing from _materialByIdMap leaves
                        // material null and materialID at 0.
                        _materialByIdMap.TryGetValue(materialElementId_int, out material);

                        int materialID = 0;
                        if (material != null)
                        {
                            materialID = (int)material.Id.IntegerValue;

                            if (_sceneHandlerDotNET.hasMaterialById(materialID) != true)
                            {
                                importMaterial(material);
                            }
                        }

                        Mesh mesh = geomFace.Triangulate();
                        for (int iTri = 0, iTriMax = mesh.NumTriangles; iTri < iTriMax; iTri++)
                        {
                            MeshTriangle tri = mesh.get_Triangle(iTri);

                            XYZ normVect = null;
                            if (isTransformed)
                            {
                                XYZ vertex = tri.get_Vertex(0);
                                XYZ vertex3 = tri.get_Vertex(1);
                                XYZ vertex4 = tri.get_Vertex(2);
                                // Corners are placed by trans first, so the edge vectors and the
                                // normal reflect the instance's rotation and scale.
                                XYZ transVertex1 = trans.OfPoint(vertex);
                                XYZ transVertex2 = trans.OfPoint(vertex3);
                                XYZ transVertex3 = trans.OfPoint(vertex4);

                                XYZ aVector = transVertex2 - transVertex1;
                                XYZ bVector = transVertex3 - transVertex2;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }
                            else
                            {
                                XYZ vertex = tri.get_Vertex(0);
                                XYZ vertex3 = tri.get_Vertex(1);
                                XYZ vertex4 = tri.get_Vertex(2);
                                XYZ aVector = vertex3 - vertex;
                                XYZ bVector = vertex4 - vertex3;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }

                            //-----------
                            //export the mesh
                            //-----------
                            for (int iCorner = 0; iCorner < 3; iCorner++)
                            {
                                // The corners are read again in order 0, 1, 2, matching the order
                                // used for the normal.
                                XYZ testPt = tri.get_Vertex(iCorner);

                                if (isTransformed)
                                {
                                    XYZ aPt = testPt;
                                    XYZ transPt = trans.OfPoint(aPt);
                                    _sceneHandlerDotNET.addVertex(materialID, (float)transPt.X * 0.3048f, (float)transPt.Y * 0.3048f, (float)transPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                                else
                                {
                                    _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                            }

                        }
                    }
                }
                else if (geomObj is GeometryInstance)
                {
                    // For example, a top-level call with trans null recurses with Identity; an
                    // instance found at that level is then recursed with Identity.Multiply(its
                    // Transform), which places it by its own transform.
                    GeometryInstance geoInst = geomObj as GeometryInstance;
                    // The top-level instance (trans null) is placed by the caller's matrix, so its
                    // symbol geometry stays in symbol space. Instances nested in it are placed by
                    // their transforms, combined with those of the instances around them.
                    extractInstanceGeometry(geoInst.SymbolGeometry, null != trans, (null != trans) ? trans.Multiply(geoInst.Transform) : Transform.Identity);
                }
                else
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Emits Solid faces as triangles with normals and material ids like the other extractors,
        /// but keeps triangle winding consistent under mirrored transforms. A nested
        /// GeometryInstance is recursed with isTransformed true and its own Transform as trans.
        /// </summary>
        private void extractElementGeometry(
            GeometryElement geomElem, 
            bool            isTransformed, 
            Transform       trans
        ) {
            IEnumerator<GeometryObject> enumerator = geomElem.GetEnumerator();

            while (enumerator.MoveNext())
            {
                GeometryObject geomObj = enumerator.Current;

                if (geomObj is Solid)
                {
                    Solid geomSolid = geomObj as Solid;

                    foreach (Face geomFace in geomSolid.Faces)
                    {
                        // A transform with reflection mirrors the triangle and reverses its
                        // winding; the flag makes both the normal and the written corners use the
                        // reverse order 2, 1, 0. It is only set when isTransformed is true, so
                        // untransformed geometry is always written in stored order.
                        bool flipFaceVertex = false;
                        if (isTransformed)
                        {
                            flipFaceVertex = trans.HasReflection;
                        }

                        int materialElementId_int = geomFace.MaterialElementId.IntegerValue;
                        MATERIAL material = null;
                        _materialByIdMap.TryGetValue(materialElementId_int, out material);

                        int materialID = 0;
                        if (material != null)
                        {
                            materialID = (int)material.Id.IntegerValue;

                            if (_sceneHandlerDotNET.hasMaterialById(materialID) != true)
                            {
                                importMaterial(material);
                            }
                        }

                        Mesh mesh = geomFace.Triangulate();
                        for (int iTri = 0, iTriMax = mesh.NumTriangles; iTri < iTriMax; iTri++)
                        {
                            MeshTriangle tri = mesh.get_Triangle(iTri);

                            XYZ normVect = null;
                            if (isTransformed)
                            {
                                XYZ vertex = null;
                                XYZ vertex2 = null;
                                XYZ vertex3 = null;
                                // Example: corners (0,0,0), (1,0,0), (1,1,0) mirrored in X become
                                // (0,0,0), (-1,0,0), (-1,1,0), whose normal is (0,0,-1). Reading
                                // them as 2, 1, 0 gives edges (0,-1,0) and (1,0,0) and a normal of
                                // (0,0,1), the same side as before mirroring.
                                if (flipFaceVertex)
                                {
                                    vertex = tri.get_Vertex(2);
                                    vertex2 = tri.get_Vertex(1);
                                    vertex3 = tri.get_Vertex(0);
                                }
                                else
                                {
                                    vertex = tri.get_Vertex(0);
                                    vertex2 = tri.get_Vertex(1);
                                    vertex3 = tri.get_Vertex(2);
                                }

                                XYZ transVertex1 = trans.OfPoint(vertex);
                                XYZ transVertex2 = trans.OfPoint(vertex2);
                                XYZ transVertex3 = trans.OfPoint(vertex3);

                                XYZ aVector = transVertex2 - transVertex1;
                                XYZ bVector = transVertex3 - transVertex2;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }
                            else
                            {
                                XYZ vertex = tri.get_Vertex(0);
                                XYZ vertex2 = tri.get_Vertex(1);
                                XYZ vertex3 = tri.get_Vertex(2);
                                XYZ aVector = vertex2 - vertex;
                                XYZ bVector = vertex3 - vertex2;
                                XYZ normaVect = aVector.Normalize();
                                XYZ normbVect = bVector.Normalize();
                                normVect = normaVect.CrossProduct(normbVect).Normalize();
                            }

                            //-----------
                            //export the mesh
                            //-----------
                            for (int iCorner = 0; iCorner < 3; iCorner++)
                            {
                                // The corner order here must match the order used for the normal
                                // above, so flipped triangles are written as corners 2, 1, 0.
                                XYZ testPt = null;
                                if (flipFaceVertex)
                                {
                                    testPt = tri.get_Vertex(2 - iCorner);
                                }
                                else
                                {
                                    testPt = tri.get_Vertex(iCorner);
                                }

                                if (isTransformed)
                                {
                                    XYZ aPt = testPt;
                                    XYZ transPt = trans.OfPoint(aPt);
                                    _sceneHandlerDotNET.addVertex(materialID, (float)transPt.X * 0.3048f, (float)transPt.Y * 0.3048f, (float)transPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                                else
                                {
                                    _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                                    _sceneHandlerDotNET.addNormal(materialID, (float)normVect.X, (float)normVect.Y, (float)normVect.Z);
                                }
                            }

                        }
                    }

                }
                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geoInst = geomObj as GeometryInstance;
                    // The instance's own Transform is passed on, so a reflection in it is what
                    // turns on the reversed corner order for the faces of its symbol geometry.
                    extractElementGeometry(geoInst.SymbolGeometry, true, geoInst.Transform);
                }
                else
                {
                    continue;
                }
            }

        }
        private void fetchSelectedElements(TreeNode selectedNode)
        {
            

        }

        /// <summary>
        /// objPtr must be a Solid; any other type makes the cast throw InvalidCastException. A
        /// solid with no faces returns at once; otherwise each face is triangulated and its corners
        /// sent under material 1 with no transform and no normals.
        /// </summary>
        public void importWallFace(
            object objPtr 
        ) {
            FaceArray faceArray = ((Solid)objPtr).Faces;

            if (faceArray.IsEmpty)
            {
                return;
            }

            int num1 = 0;
            foreach (Autodesk.Revit.DB.Face face1 in faceArray)
            {
                num1++;
                // Only faces whose runtime type exposes at least one public property are
                // triangulated; num1 counts every face either way.
                if (face1.GetType().GetProperties().Length != 0)
                {
                    Mesh mesh = face1.Triangulate();
                    for (int iTri = 0, iTriMax = mesh.NumTriangles; iTri < iTriMax; iTri++)
                    {
                        MeshTriangle tri = mesh.get_Triangle(iTri);

                        for (int iCorner = 0; iCorner < 3; iCorner++)
                        {
                            XYZ testPt = tri.get_Vertex(iCorner);

                            int materialID = 1;
                            _sceneHandlerDotNET.addVertex(materialID, (float)testPt.X * 0.3048f, (float)testPt.Y * 0.3048f, (float)testPt.Z * 0.3048f);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Collects non-type elements of the Walls category from the active document and files each
        /// under a type node via handleElement. Elements that are types, have no category, or whose
        /// category is named "Viewports" or "Levels" are skipped; a false result from handleElement
        /// ends the loop, and any exception ends the whole pass with a message box.
        /// </summary>
        private void fetchInstances_OLD(TreeNode dataBaseNode)
        {
            try
            {
                Document doc = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;
                ElementCategoryFilter category_filter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
                FilteredElementIterator filter = new FilteredElementCollector(doc).WherePasses(category_filter).WhereElementIsNotElementType().GetElementIterator();

                // The first loop counts the elements and moves the iterator to its end; Reset
                // rewinds it so the second loop starts again at the first element.
                int totalDBSetElements = 0;
                while (filter.MoveNext())
                    totalDBSetElements++;
                filter.Reset();

                while (filter.MoveNext())
                {
                    Element elem = filter.Current;
                    // The null-category test must come before the name comparisons, which read
                    // elem.Category.Name and would otherwise throw.
                    if (isRevitElementType(elem))
                        continue;
                    else if (elem.Category == null)
                        continue;
                    else if (elem.Category.Name == "Viewports")
                        continue;
                    else if (elem.Category.Name == "Levels")
                        continue;

                    // handleElement only returns false when populateTree does, and populateTree
                    // always returns true, so in practice this loop stops only at the end or on an
                    // exception.
                    if (handleElement(elem, ref dataBaseNode) != true)
                        break;
                }
            }
            catch (Exception ex)
            {
                 MessageBox.Show( "fetchInstances - Main loop failure because - " + ex.Message);
            }

        }

        /// <summary>
        /// Collects non-type elements of the Walls category from the active document and hands each
        /// to dumpElement, which files it under a category folder. Types and uncategorised elements
        /// are skipped; any exception stops the pass and is shown in a message box.
        /// </summary>
        private void fetchInstances(TreeNode dataBaseNode)
        {
            try
            {
                Document doc = RevitGLApp.revitUIApplication.ActiveUIDocument.Document;
                ElementCategoryFilter category_filter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
                FilteredElementIterator filter = new FilteredElementCollector(doc).WherePasses(category_filter).WhereElementIsNotElementType().GetElementIterator();

                int totalDBSetElements = 0;
                // Counting walks the iterator to its end, so Reset is needed before the second
                // loop can visit the elements.
                while (filter.MoveNext())
                    totalDBSetElements++;
                filter.Reset();

                while (filter.MoveNext())
                {
                    Element elem = filter.Current;
                    // The null-category check guards dumpElement, which reads elem.Category.Name
                    // both when filtering and when naming the folder.
                    if (isRevitElementType(elem))
                        continue;
                    else if (elem.Category == null)
                        continue;

                    // Both return paths of dumpElement return true, so the loop runs until the
                    // iterator is exhausted or an exception leaves the try block.
                    if (dumpElement(elem, ref dataBaseNode) != true)
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("fetchInstances - Main loop failure because - " + ex.Message);
            }
        }
        /// <summary>
        /// Labels the element with extractBaseLevelCategory, reuses or creates a child node of that
        /// name under node, and adds the element's entry there; elements sharing a label end up
        /// under one type node.
        /// </summary>
        private bool handleElement(Element elem, ref TreeNode node)
        {
            string typeName = null;

            if (extractBaseLevelCategory(elem, ref typeName) == true)
            {
                TreeNode typeNode = findOrCreateRevitType(node, typeName);

                if (populateTree(typeNode.Nodes, elem) != true)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Elements rejected by okToDumpElement return true so the caller carries on to the next
        /// one. An accepted element always gets its category folder, created on first use, but a
        /// child entry is added only when the category name is exactly "Walls".
        /// </summary>
        private bool dumpElement(Element elem, ref TreeNode node)
        {
            if (okToDumpElement(elem) == false)
                return true;

            TreeNode revitFolder = findOrCreateFolder(elem, node);

            string category = elem.Category.Name.ToString();
            if (category == "Walls")
            {
                dumpWallElement(
                    revitFolder.Nodes, 
                    elem
                );
            }

            return true;
        }

        /// <summary>
        /// Accepts an element as soon as one test matches, checked in order: wall, floor, family
        /// instance, or a category named "Roofs". Reaching the last test requires a non-null
        /// Category, which the callers check first.
        /// </summary>
        private bool okToDumpElement(Element elem)
        {
            if (isRevitWall(elem) == true)
                return true;
            if (isRevitFloor(elem) == true)
                return true;
            if (isRevitFamilyInstance(elem) == true)
                return true;
            if (elem.Category.Name.ToString() == "Roofs")
                return true;

            return false;
        }

        /// <summary>
        /// Searches only the direct children of node, comparing Text with ordinal, case-sensitive
        /// equality, and returns the first match; otherwise a new child with that text is appended
        /// and returned, so each name gets a single node.
        /// </summary>
        private TreeNode findOrCreateRevitType(TreeNode node, string tagName)
        {
            for (int index = 0; index < node.Nodes.Count; index++)
            {
                if (node.Nodes[index].Text == tagName)
                    return node.Nodes[index];
            }

            return node.Nodes.Add(tagName);
        }

        /// <summary>
        /// Same find-or-append scheme as findOrCreateRevitType, keyed by the folder name from
        /// getCategoryName, so all elements of one category share a folder.
        /// </summary>
        private TreeNode findOrCreateFolder(Element elem, TreeNode node)
        {
            string butt = getCategoryName(elem);

            for (int index = 0; index < node.Nodes.Count; index++)
            {
                if (node.Nodes[index].Text == butt)
                    return node.Nodes[index];
            }

            return node.Nodes.Add(butt);
        }

        /// <summary>
        /// Only floors get the fixed name "Floors"; every other path returns the element's category
        /// name, which throws NullReferenceException when Category is null.
        /// </summary>
        private string getCategoryName(Element elem)
        {
            if (isRevitWall(elem))
                return elem.Category.Name.ToString();

            if (isRevitFloor(elem))
                return "Floors";

            if (isRevitFamilyInstance(elem))
            {
                FamilyInstance famInst = (FamilyInstance)elem;
                return elem.Category.Name.ToString();
            }

            return elem.Category.Name.ToString();
        }
        /// <summary>
        /// A categorised wall yields "Walls from Category". When Category is null, reading its Name
        /// throws, the catch uses the runtime type instead, and "Autodesk.Revit.DB.Wall from
        /// GetType()" is trimmed by the Replace below to "DB.Wall from GetType()". The method
        /// returns true on every path.
        /// </summary>
        private bool extractBaseLevelCategory(Element elem, ref string typeName)
        {
            try
            {
                typeName = elem.Category.Name.ToString();
                typeName += " from Category";
            }
            catch
            {
                typeName = elem.GetType().ToString();
                typeName += " from GetType()";
            }

            typeName = typeName.Replace("Autodesk.Revit.", "");

            return true;
        }

        /// <summary>
        /// Adds one leaf whose text is the stripped type name followed by the quoted element name.
        /// An element named "???" is shown by its symbol name from getElemSymbolName with "
        /// Skalman" appended. Always returns true.
        /// </summary>
        private bool populateTree(TreeNodeCollection nodes, Element elem)
        {
            string type = elem.GetType().ToString();
            string name = elem.Name;

            if (elem.Name.ToString() == "???")
            {
                name = getElemSymbolName(elem);
                name += " Skalman";
            }

            nodes.Add(
                stripOutStdNameSpaces(type) + " = \"" + name + "\""
            );

            return true;
        }

        /// <summary>
        /// Builds the same label as populateTree, but a "???" name gets " was ???" appended, and
        /// the new node is filled with property nodes through scanAPI. Always returns true.
        /// </summary>
        private bool addElement(TreeNodeCollection nodes, Element elem)
        {
            string type = elem.GetType().ToString();
            string name = elem.Name;

            TreeNode child = null;

            if (elem.Name.ToString() == "???")
            {
                name = getElemSymbolName(elem);
                name += " was ???";
            }

            child = nodes.Add(
                stripOutStdNameSpaces(type) + " = \"" + name + "\""
            );

            object objPtr = elem;
            scanAPI(child, objPtr);

            return true;
        }

        /// <summary>
        /// Same labelling as addElement, then fills the new node through fillWallProperties, which
        /// expands Geometry via fillGeometryProperties. Always returns true.
        /// </summary>
        private bool dumpWallElement(TreeNodeCollection nodes, Element elem)
        {
            string type = elem.GetType().ToString();
            string name = elem.Name;

            TreeNode child = null;

            if (elem.Name.ToString() == "???")
            {
                name = getElemSymbolName(elem);
                name += " was ???";
            }

            child = nodes.Add(
                stripOutStdNameSpaces(type) + " = \"" + name + "\""
            );

            object objPtr = elem;
            fillWallProperties(child, objPtr);

            return true;
        }
        /// <summary>
        /// Reflects over the public properties of objPtr's runtime type and adds nodes only for
        /// names Location, Symbol, SymbolGeometry, Geometry and Id; all others are ignored. Each
        /// property is handled in its own try, so an exception skips just that property and the
        /// loop continues.
        /// </summary>
        public void fillWallProperties(
            TreeNode rootNode,
            object objPtr
        ) {
            PropertyInfo[] properties = objPtr.GetType().GetProperties();
            foreach (PropertyInfo propInfo in properties)
            {
                try
                {
                    ParameterInfo[] pars = propInfo.GetIndexParameters();
                    if (pars == null)
                    {
                        continue;
                    }

                    string propName = propInfo.Name;

                    // Location and Symbol nodes carry only the property name; no value is read for
                    // them.
                    if (propName == "Location")
                    {
                        TreeNode child = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    if (propName == "Symbol")
                    {
                        TreeNode child = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    if (propName == "SymbolGeometry")
                    {
                        TreeNode child = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    else if (propName == "Geometry")
                    {
                        TreeNode child = rootNode.Nodes.Add(
                            propName
                        );
                        // The element itself is passed, not the property value;
                        // fillGeometryProperties fetches the geometry again with its own options.
                        fillGeometryProperties(
                            child,
                            objPtr
                        );
                    }
                    else if (propName == "Id")
                    {
                        // For an Element with id 1234 the node reads "Id = 1234"; if objPtr is not
                        // an Element the cast throws InvalidCastException and the node reads "Id =
                        // NO_ID".
                        try
                        {
                            propName += " = ";
                            propName += ((Autodesk.Revit.DB.Element)objPtr).Id.IntegerValue.ToString();
                        }
                        catch
                        {
                            propName += " = NO_ID";
                        }

                        TreeNode child = rootNode.Nodes.Add(
                            propName
                        );
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Tries Wall, Floor and FamilyInstance in that order; each wrong cast throws
        /// InvalidCastException and falls through to the next try. A floor, for example, fails the
        /// wall cast and returns its FloorType name. If all three fail, the result is the element
        /// name followed by " - Not known".
        /// </summary>
        private string getElemSymbolName(Element elem)
        {
            try
            {
                return ((Wall)elem).WallType.Name;
            }
            catch
            {
                try
                {
                    return ((Floor)elem).FloorType.Name;
                }
                catch
                {
                    try
                    {
                        return ((FamilyInstance)elem).Symbol.Name;
                    }
                    catch
                    {
                        return elem.Name + " - Not known";
                    }
                }
            }
        }

        /// <summary>
        /// Starts from a null childNode and lets fillProperties add the property nodes under
        /// rootNode; the last node it assigns is dropped here. Always returns true.
        /// </summary>
        private bool scanAPI(TreeNode rootNode, object objPtr)
        {
            TreeNode childNode = null;
            fillProperties(ref childNode, rootNode, objPtr);

            return true;
        }


        /// <summary>
        /// Adds the same property nodes as fillWallProperties, but Geometry is expanded by
        /// dealWithGeometryProperties, and childNode is left pointing at the last node added, which
        /// the caller sees through ref. Exceptions per property are swallowed so the loop
        /// continues.
        /// </summary>
        public void fillProperties(
            ref TreeNode childNode,
            TreeNode rootNode,
            object objPtr
        ) {
            PropertyInfo[] properties = objPtr.GetType().GetProperties();
            foreach (PropertyInfo propInfo in properties)
            {
                try
                {
                    ParameterInfo[] pars = propInfo.GetIndexParameters();
                    if (pars == null)
                    {
                        continue;
                    }

                    string propName = propInfo.Name;

                    if (propName == "Location")
                    {
                        childNode = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    if (propName == "Symbol")
                    {
                        childNode = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    if (propName == "SymbolGeometry")
                    {
                        childNode = rootNode.Nodes.Add(
                            propName
                        );
                    }
                    else if (propName == "Geometry")
                    {
                        childNode = rootNode.Nodes.Add(
                            propName
                        );

                        // propInfo here is always the Geometry property, so the name check inside
                        // dealWithGeometryProperties passes and it returns true.
                        dealWithGeometryProperties(
                            propInfo,
                            objPtr,
                            ref childNode,
                            propName
                        );
                    }
                    else if (propName == "Id")
                    {
                        try
                        {
                            propName += " = ";
                            propName += ((Autodesk.Revit.DB.Element)objPtr).Id.IntegerValue.ToString();
                        }
                        catch
                        {
                            propName += " = NO_ID";
                        }

                        childNode = rootNode.Nodes.Add(
                            propName
                        );
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Fetches the element's geometry at medium detail and adds one numbered node per geometry
        /// object. Objects whose type has a Faces property get a "Faces" node filled by
        /// fillFaceProperties. objPtr must be an Element; otherwise the cast throws and the outer
        /// catch ends the method with nothing added.
        /// </summary>
        public void fillGeometryProperties(
            TreeNode childNode,
            object objPtr
        ) {
            try
            {
                Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                // DetailLevel decides which representation get_Geometry returns, so the numbered
                // objects below reflect the medium-detail geometry.
                options.DetailLevel = ViewDetailLevel.Medium;

                IEnumerator<GeometryObject> geomObjItor = ((Element)objPtr).get_Geometry(options).GetEnumerator();
                // index counts every enumerated object, so labels run "Geom Obj 0", "Geom Obj 1"
                // in enumeration order.
                int index = 0;
                while (geomObjItor.MoveNext())
                {
                    GeometryObject geomObj = geomObjItor.Current;

                    string dumpStr = "Geom Obj ";
                    dumpStr += index;
                    TreeNode innerChild = childNode.Nodes.Add(
                        dumpStr
                    );
                    index++;

                    try
                    {
                        PropertyInfo[] subProperties = geomObj.GetType().GetProperties();
                        if (subProperties != null && subProperties.Length > 0)
                        {
                            foreach (PropertyInfo subPropInfo in subProperties)
                            {
                                ParameterInfo[] subPars = subPropInfo.GetIndexParameters();
                                if (subPars != null)
                                {
                                    string subPropName = subPropInfo.Name;

                                    if (subPropName == "Faces")
                                    {
                                        TreeNode anotherChild = innerChild.Nodes.Add(subPropName);

                                        // fillFaceProperties casts to Solid, so a non-Solid type
                                        // with a Faces property throws here; the catch below then
                                        // skips the rest of that object's properties and moves on
                                        // to the next object.
                                        fillFaceProperties(
                                            anotherChild,
                                            geomObj
                                        );
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// objPtr must be a Solid or the cast throws. For each face, numbered from 1, it adds a
        /// "Face n" node with an "Evaluate" branch of four sampled points and a "Triangulate"
        /// branch holding the triangle count and the first corner of the first triangle.
        /// </summary>
        public void fillFaceProperties(
            TreeNode childNode,
            object objPtr
        ) {
            FaceArray faceArray = ((Solid)objPtr).Faces;

            // An empty array adds "None"; the loop below then adds nothing, so no other node is
            // written.
            if (faceArray.IsEmpty)
            {
                childNode.Nodes.Add("None");
            }

            int num1 = 0;
            foreach (Autodesk.Revit.DB.Face face1 in faceArray)
            {
                num1++;
                if (face1.GetType().GetProperties().Length != 0)
                {
                    string dumpStr = "Face ";
                    dumpStr += num1.ToString();
                    TreeNode innerChild = childNode.Nodes.Add(
                        dumpStr
                    );

                    string nodeStr = "Evaluate";
                    TreeNode nodeChild = innerChild.Nodes.Add(
                        nodeStr
                    );

                    // iu is the outer loop, so samples appear in order UV[0,0], UV[0,1], UV[1,0],
                    // UV[1,1], each with the point Evaluate returns for that parameter pair.
                    for (int iu = 0; iu <= 1; iu++)
                    {
                        for (int iv = 0; iv <= 1; iv++)
                        {
                            UV uvPt = new UV((double)iu, (double)iv);
                            XYZ testPt = face1.Evaluate(uvPt);

                            string strA = string.Format(" = {0},{1},{2}", testPt.X.ToString(), testPt.Y.ToString(), testPt.Z.ToString());
                            string strB = "UV[" + iu.ToString() + "," + iv.ToString() + "]" + strA;
                            nodeChild.Nodes.Add(strB);
                        }
                    }

                    //Triangulate
                    string exportTriStr = "Triangulate";
                    TreeNode exportTriNode = innerChild.Nodes.Add(
                        exportTriStr
                    );

                    // The full mesh is built, but only its triangle count and the first corner of
                    // triangle 0, labelled T1 and V1, are recorded.
                    Mesh mesh = face1.Triangulate();
                    int numTris = mesh.NumTriangles;

                    string str1 = "Num Tris = ";
                    str1 += numTris.ToString();
                    exportTriNode.Nodes.Add(str1);
                    {
                        int tri_index = 0;
                        string str11 = "T1";
                        TreeNode exportTri1Node = exportTriNode.Nodes.Add(
                            str11
                        );
                        MeshTriangle tri = mesh.get_Triangle(tri_index);
                        int cornIndex1 = 0;
                        XYZ cornPt = tri.get_Vertex(cornIndex1);
                        string str1InfoS = string.Format("V1 = {0},{1},{2}", cornPt.X.ToString(), cornPt.Y.ToString(), cornPt.Z.ToString());
                        exportTri1Node.Nodes.Add(str1InfoS);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without touching the tree unless propInfo is named "Geometry". Otherwise
        /// it lists each geometry object of the element at medium detail as "Geom Obj n" under
        /// childNode, adds nodes for any Faces, Symbol, SymbolGeometry or Geometry property the
        /// object has, and expands SymbolGeometry further. Exceptions are swallowed, and the result
        /// is true once the name matched, even when nothing was added.
        /// </summary>
        private bool dealWithGeometryProperties(
            PropertyInfo propInfo,
            object objPtr,
            ref TreeNode childNode,
            string formatString
        ) {
            string propName = propInfo.Name;
            if (propName == "Geometry")
            {
                try
                {
                    Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                    options.DetailLevel = ViewDetailLevel.Medium;

                    IEnumerator<GeometryObject> geomObjItor = ((Element)objPtr).get_Geometry(options).GetEnumerator();
                    int index = 0;
                    while (geomObjItor.MoveNext())
                    {
                        GeometryObject geomObj = geomObjItor.Current;

                        string dumpStr = "Geom Obj ";
                        dumpStr += index;
                        TreeNode innerChild = childNode.Nodes.Add(
                            dumpStr
                        );
                        index++;

                        try
                        {
                            PropertyInfo[] subProperties = geomObj.GetType().GetProperties();
                            if (subProperties != null && subProperties.Length > 0)
                            {
                                foreach (PropertyInfo subPropInfo in subProperties)
                                {
                                    ParameterInfo[] subPars = subPropInfo.GetIndexParameters();
                                    if (subPars != null)
                                    {
                                        string subPropName = subPropInfo.Name;

                                        if (subPropName == "Faces")
                                        {
                                            TreeNode anotherChild = innerChild.Nodes.Add(subPropName);
                                        }
                                        else if (subPropName == "Symbol")
                                        {
                                            TreeNode anotherChild = innerChild.Nodes.Add(subPropName);
                                        }
                                        else if (subPropName == "SymbolGeometry")
                                        {
                                            TreeNode anotherChild = innerChild.Nodes.Add(subPropName);
                                            // Only a GeometryInstance is expected here;
                                            // dealWithSymbolGeometryProperties casts geomObj to
                                            // it, and a failed cast is caught inside that method.
                                            dealWithSymbolGeometryProperties(
                                                subPropInfo,
                                                geomObj,
                                                ref anotherChild,
                                                subPropName
                                            );
                                        }
                                        else if (subPropName == "Geometry")
                                        {
                                            TreeNode anotherChild = innerChild.Nodes.Add(subPropName);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false unless propInfo is named "SymbolGeometry". Otherwise it walks the
        /// instance's symbol geometry and, for each object whose type has a Faces property, adds a
        /// "SymbGeom Obj n" node with a "Faces" child under childNode. objPtr must be a
        /// GeometryInstance; any other type makes the cast throw, the catch leaves the tree
        /// unchanged, and true is still returned.
        /// </summary>
        private bool dealWithSymbolGeometryProperties(
            PropertyInfo propInfo,
            object objPtr,
            ref TreeNode childNode,
            string formatString
        ) {
            string propName = propInfo.Name;
            if (propName == "SymbolGeometry")
            {
                try
                {
                    Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                    options.DetailLevel = ViewDetailLevel.Medium;

                    IEnumerator<GeometryObject> geomObjItor = ((GeometryInstance)objPtr).SymbolGeometry.GetEnumerator();
                    int index = 0;
                    while (geomObjItor.MoveNext())
                    {
                        GeometryObject geomObj = geomObjItor.Current;

                        try
                        {
                            PropertyInfo[] subProperties = geomObj.GetType().GetProperties();
                            if (subProperties != null && subProperties.Length > 0)
                            {
                                foreach (PropertyInfo subPropInfo in subProperties)
                                {
                                    ParameterInfo[] subPars = subPropInfo.GetIndexParameters();
                                    if (subPars != null)
                                    {
                                        string subPropName = subPropInfo.Name;

                                        if (subPropName == "Faces")
                                        {
                                            string dumpStr = "SymbGeom Obj ";
                                            dumpStr += index;
                                            TreeNode innerChild = childNode.Nodes.Add(
                                                dumpStr
                                            );

                                            TreeNode anotherChild = innerChild.Nodes.Add(subPropName);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        // index advances for every object, with or without Faces, so labels keep
                        // enumeration positions: with a solid, a curve and a solid, the nodes are
                        // "SymbGeom Obj 0" and "SymbGeom Obj 2".
                        index++;
                    }
                }
                catch
                {
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a label suffix for a few property names: an element with Id 1234 gives " =
        /// \"1234\"_CH3", and Category and WallType give their quoted names the same way. Any other
        /// name returns "_CH3" alone.
        /// </summary>
        private string AddAnyExtraData(object objPtr, string propertyName)
        {
            if (propertyName == "Id")
            {
                try
                {
                    return " = \"" + ((Autodesk.Revit.DB.Element)objPtr).Id.IntegerValue + "\"_CH3";
                }
                catch
                {
                    // Reached when objPtr is not an Element, for example when it is an ElementId
                    // itself; if it is neither, this cast throws and the exception leaves the
                    // method.
                    return " = \"" + ((Autodesk.Revit.DB.ElementId)objPtr).IntegerValue + "\"_CH3";
                }
            }

            if (propertyName == "Category")
            {
                return " = \"" + ((Element)objPtr).Category.Name + "\"_CH3";
            }

            if (propertyName == "WallType")
            {
                return " = \"" + ((Wall)objPtr).WallType.Name + "\"_CH3";
            }

            return "_CH3";
        }
        private void dumpWall(Wall wall)
        {
            
        }
    }
}
