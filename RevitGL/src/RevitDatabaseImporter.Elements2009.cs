/*
 * Converts the geometry of Revit elements into triangle meshes in a scene database, working
 * through _sceneHandlerDotNET. Each import method opens a scene object, fills a mesh with vertices
 * (and, for walls, normals and texture coordinates), then closes the mesh and the object in
 * reverse order. extractGeometry_General walks a GeometryElement recursively, composing
 * GeometryInstance transforms and retrying at Fine detail when a branch yields nothing.
 * importRevitElement_2009 lets family instances with a top-level GeometryInstance share one mesh
 * keyed by FamilySymbol id, placed per instance by a matrix. importWallElement_2009 derives
 * texture coordinates from each face's UV parameters. Lengths go from Revit feet to metres by
 * 0.3048, and materials are imported into the handler on first use.
 */
namespace RevitGL
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using daltaRio;
    using Autodesk.Revit.DB;

    /**************/
	/* Import */
	/**************/

    /// <summary>
    /// Builds 3D geometric scene databases through the scene handler
    /// from Autodesk Revit geometry.
    /// </summary>
    public partial class RevitDatabaseImporter
    {
        /// <summary>
        /// Recursively emits triangle vertices for every Solid face, Mesh and nested
        /// GeometryInstance in geomElem into the currently open mesh, and returns the sum of the
        /// triangle counts visited, which is a third of the vertices sent. isTransformed and trans
        /// say whether points are mapped by trans before output; materialId is the fallback used
        /// when neither the element nor a face supplies a material.
        /// </summary>
        private int extractGeometry_General(
            GeometryElement geomElem,
            bool isTransformed,
            Autodesk.Revit.DB.Transform trans,
 		    /* Last argument is xcoded Material ID to use if don't find any */
			int materialId)
        {
			// Running triangle total; the GeometryInstance branch below tests a recursive result
			// against 1 to decide whether to retry at Fine detail.
			int nVertTotal = 0;
            if (null == (object)geomElem)
            {
                return nVertTotal;
            }

			// A transformed request without a transform is demoted to an untransformed one, so
			// trans.HasReflection and trans.OfPoint are only reached when trans exists.
			if (isTransformed && trans == null)
			{
				isTransformed = false;
			}

			// Material precedence: the element's own material replaces the fallback passed in, and
			// a face material found in _materialByIdMap replaces both for that face's vertices.
			int currentMaterialId = materialId;
            Material currentMaterial = geomElem.MaterialElement;
            if (null != currentMaterial)
			{
				currentMaterialId = currentMaterial.Id.IntegerValue;
                // A material is imported only when the scene handler does not already hold its id,
                // so each id is registered once however many elements or faces use it.
                if( !_sceneHandlerDotNET.hasMaterialById( currentMaterialId ) )
                {
                    importMaterial( currentMaterial );
                }
            }

            // Each top-level geometry object is dispatched by type; objects that are not Solid,
            // GeometryInstance or Mesh emit nothing and add nothing to the count.
            IEnumerator<GeometryObject> geomEnum = geomElem.GetEnumerator();
            while(geomEnum.MoveNext() == true)
            {
                GeometryObject geomObject = geomEnum.Current;
                if(geomObject is Solid)
                {
                    Solid geomInstSolid = geomObject as Solid;
					// Every face restarts from this element-level id, so one face's material
					// override does not carry over to the next face.
					int lastMaterialId = currentMaterialId;
                    foreach (Face face in geomInstSolid.Faces)
                    {
                        bool hasReflection = false;
                        // A reflecting transform mirrors the geometry and reverses its winding, so
                        // the corner order is reversed below to restore the original orientation.
                        if (isTransformed)
                        {
                            hasReflection = trans.HasReflection;
                        }

						int curMaterialId = lastMaterialId;
                        // The face's material id is used as a key into _materialByIdMap; when the
                        // key is absent, the face keeps the element-level material.
                        int faceMaterialIdXCode = face.MaterialElementId.IntegerValue;

                        Material materialOnFace = null;
                        _materialByIdMap.TryGetValue(faceMaterialIdXCode, out materialOnFace);
                        if( null != materialOnFace )
                        {
				            curMaterialId = materialOnFace.Id.IntegerValue;
                            if (!_sceneHandlerDotNET.hasMaterialById(curMaterialId))
                            {
                                importMaterial(materialOnFace);
                            }
                        }

                        // Each triangle is sent as three separate addVertex calls with no shared
                        // indices, so a corner shared by two triangles is emitted twice.
                        Mesh faceMesh = face.Triangulate();
                        int numFaceVert = faceMesh.NumTriangles;
						// Triangles are added, not vertices: a face of 4 triangles adds 4 here
						// while 12 vertices are sent.
						nVertTotal += numFaceVert;
						for ( int iTriangle = 0; iTriangle < numFaceVert; iTriangle++ )
                        {
                            MeshTriangle t = faceMesh.get_Triangle(iTriangle);
							for ( int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++ )
							{
								XYZ vertex = null;
								// Under reflection the corners go out as 2,1,0 instead of 0,1,2,
								// reversing the winding once more so that after the mirror it
								// matches the unmirrored order.
								if (hasReflection)
								{
									vertex = t.get_Vertex(2 - iCornerNumber);
								}
								else
								{
									vertex = t.get_Vertex(iCornerNumber);
								}
								if (isTransformed)
								{
									XYZ pointInit = vertex;
									XYZ point = trans.OfPoint(pointInit);
									// 0.3048 converts Revit's internal feet to metres; a point at
									// (10, 0, 3) feet becomes (3.048, 0, 0.9144).
									_sceneHandlerDotNET.addVertex( curMaterialId, (float)0.3048f * (float)point.X, (float)0.3048f * (float)point.Y, (float)0.3048f * (float)point.Z );
								}
								else
								{
									_sceneHandlerDotNET.addVertex( curMaterialId, (float)0.3048f * (float)vertex.X, (float)0.3048f * (float)vertex.Y, (float)0.3048f * (float)vertex.Z );
								}
							}
                        }
                    }
                }
                else if(geomObject is GeometryInstance)
                {
                    GeometryInstance geomInst = geomObject as GeometryInstance;
                    int lastMaterialId = currentMaterialId;
                    // Four cases build the transform for the nested symbol geometry. With an outer
                    // transform and none on the instance, the outer one is reused. With both, they
                    // are composed. With only the instance transform, it is used alone. With
                    // neither, the geometry goes out untransformed.
                    if (isTransformed)
                    {
					    Autodesk.Revit.DB.Transform t = geomInst.Transform;
						if ( t == null)
						{
							// lastMaterialId is passed down so nested geometry without a material
							// of its own falls back to this element's material.
							int numVert = extractGeometry_General(geomInst.SymbolGeometry, true, trans, lastMaterialId);
							// If the default SymbolGeometry yields no triangles, the symbol's
							// geometry is fetched again at Fine detail and extracted once more;
							// that second count is added even if it is still zero.
							if( numVert < 1 )
							{
                                /* For some reason we didn't get a result
                                 * so we try again with higher precision option */
								Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                                options.DetailLevel = ViewDetailLevel.Fine;
                                GeometryElement geomElemInsert = geomInst.Symbol.get_Geometry(options);
                                numVert = extractGeometry_General(geomElemInsert, true, trans, lastMaterialId);
							}
							nVertTotal += numVert;
						}
						else
						{
                            // trans.Multiply(t) applies the instance transform first and the outer
                            // transform second, so a symbol-space point is taken into the
                            // instance's host space and then into the outer space.
                            Autodesk.Revit.DB.Transform tPrime = trans.Multiply(t);
							int numVert = extractGeometry_General(geomInst.SymbolGeometry, true, tPrime, lastMaterialId);
							if( numVert < 1 )
							{
                                /* For some reason we didn't get a result
                                 * so we try again with higher precision option */
								Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                                options.DetailLevel = ViewDetailLevel.Fine;
                                GeometryElement geomElemInsert = geomInst.Symbol.get_Geometry(options);
                                numVert = extractGeometry_General(geomElemInsert, true, tPrime, lastMaterialId);
							}
							nVertTotal += numVert;
						}
                    }
                    else
                    {
					    // For an untransformed caller, the instance transform alone places the
					    // symbol geometry, and none is applied when the instance has none.
					    Autodesk.Revit.DB.Transform t = geomInst.Transform;
						if ( t == null)
						{
							int numVert = extractGeometry_General(geomInst.SymbolGeometry, false, null, lastMaterialId);
							if( numVert < 1 )
							{
								Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                                options.DetailLevel = ViewDetailLevel.Fine;
                                GeometryElement geomElemInsert = geomInst.Symbol.get_Geometry(options);
                                numVert = extractGeometry_General(geomElemInsert, false, null, lastMaterialId);
							}
							nVertTotal += numVert;
						}
						else
						{
							int numVert = extractGeometry_General(geomInst.SymbolGeometry, true, t, lastMaterialId);
							if( numVert < 1 )
							{
								Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                                options.DetailLevel = ViewDetailLevel.Fine;
                                GeometryElement geomElemInsert = geomInst.Symbol.get_Geometry(options);
                                numVert = extractGeometry_General(geomElemInsert, true, t, lastMaterialId);
							}
							nVertTotal += numVert;
						}
                   }
                }
                else if(geomObject is Mesh)
                {
                    // A standalone Mesh has no per-face material, so all of its vertices use the
                    // element-level material id.
                    Mesh mesh = geomObject as Mesh;
					bool hasReflection = false;
					if (isTransformed)
					{
						hasReflection = trans.HasReflection;
					}
					int curMaterialId = currentMaterialId;
                    int numFaceVert = mesh.NumTriangles;
					// As with solids, the total grows by the triangle count, not the vertex count.
					nVertTotal += numFaceVert;
					for ( int iTriangle = 0; iTriangle < numFaceVert; iTriangle++ )
                    {
                        MeshTriangle t = mesh.get_Triangle(iTriangle);
						for ( int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++ )
						{
                            XYZ vertex = null;
                            if (hasReflection)
                            {
                                vertex = t.get_Vertex(2 - iCornerNumber);
                            }
                            else
                            {
                                vertex = t.get_Vertex(iCornerNumber);
                            }
                            if (isTransformed)
                            {
                                XYZ pointInit = vertex;
                                XYZ point = trans.OfPoint(pointInit);
                                _sceneHandlerDotNET.addVertex(curMaterialId, 0.3048f * (float)point.X, 0.3048f * (float)point.Y, 0.3048f * (float)point.Z);
                            }
                            else
                            {
                                _sceneHandlerDotNET.addVertex(curMaterialId, 0.3048f * (float)vertex.X, 0.3048f * (float)vertex.Y, 0.3048f * (float)vertex.Z);
                            }
                        }
                    }
                }
            }
            // A result of zero means nothing was emitted, either because geomElem was null or
            // because it held no supported geometry.
            return nVertTotal;
        } //end extractGeometry_General()

        /// <summary>
        /// Imports any element as one unnamed scene object holding one triangle mesh. The geometry
        /// is fetched at Fine detail and passed to extractElementGeometry with no transform.
        /// Returns false only when the element has no geometry, and in that case no scene object is
        /// opened.
        /// </summary>
        private bool importGeneralRevitElement_2009(Element elem)
        {
            Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            options.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geomElem = elem.get_Geometry(options);

            if (null == (object)geomElem)
            {
                return false;
            }

            /* Begin the object */
            String objName = " ";
            // The scene-object and triangle-mesh calls nest: the mesh is begun after the object
            // and must end before endSceneObject.
            _sceneHandlerDotNET.beginSceneObject(0, objName, objName);

            _sceneHandlerDotNET.beginTriangleMesh();
            // The mesh here is anonymous, so unlike the per-symbol meshes below it is filled for
            // this element only.
            extractElementGeometry(geomElem, false, null);
            _sceneHandlerDotNET.endTriangleMesh();

            /* End the object */
            _sceneHandlerDotNET.endSceneObject();

            return true;
        } //end importGeneralRevitElement_2009()

        /// <summary>
        /// Imports an element. Family instances placed through a GeometryInstance share one mesh
        /// per FamilySymbol id and get their placement from a matrix; other elements get their own
        /// mesh.
        /// </summary>
        private bool importRevitElement_2009(Element elem)
        {
            // Elements that are not family instances follow the same path as
            // importGeneralRevitElement_2009 and get a mesh of their own.
            FamilyInstance famInst = elem as FamilyInstance;
            if (null == famInst )
            {
                Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                options.DetailLevel = ViewDetailLevel.Fine;
                GeometryElement geomElem = elem.get_Geometry(options);

                /* Begin the object */
                String objName = " ";
                _sceneHandlerDotNET.beginSceneObject(0, objName, objName);

                _sceneHandlerDotNET.beginTriangleMesh();
                extractElementGeometry(geomElem, false, null);
                _sceneHandlerDotNET.endTriangleMesh();

                /* End the object */
                _sceneHandlerDotNET.endSceneObject();
            }
            else /*It is a FamilyInstance*/
            {
               // A FamilyInstance without a symbol is reported in a message box and not imported,
               // and no scene object is opened for it.
               Autodesk.Revit.DB.FamilySymbol symbol = famInst.Symbol;
               if ( null == symbol )
               {
                    MessageBox.Show("importRevitElement_2009 - Could NOT find FamilySymbol for FamilyInstance");
                    return false;
               }
               // The symbol id keys the shared mesh, so all instances of one FamilySymbol reuse
               // the mesh built for the first one imported.
               int symbolId = symbol.Id.IntegerValue;
               Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
               options.DetailLevel = ViewDetailLevel.Fine;
               GeometryElement geomElem = famInst.get_Geometry(options);
               if (null == (object)geomElem)
               {
                   return false;
               }

               /* Begin the object */
               String objName = " ";
               _sceneHandlerDotNET.beginSceneObject(0, objName, objName);
               // Geometry without a top-level GeometryInstance is already in model space, so it
               // gets its own mesh instead of the one shared by the symbol.
               bool hasSymbolInstance = false;
               // All top-level objects are scanned, and one GeometryInstance anywhere among them
               // is enough to take the shared-mesh path.
               IEnumerator<GeometryObject> geomEnumCheck = geomElem.GetEnumerator();
               while (geomEnumCheck.MoveNext() == true)
               {
                   if (geomEnumCheck.Current is GeometryInstance)
                   {
                       hasSymbolInstance = true;
                   }
               }
               if (!hasSymbolInstance)
               {
                     _sceneHandlerDotNET.beginTriangleMesh();
                     extractInstanceGeometry(geomElem, false, null);
                     _sceneHandlerDotNET.endTriangleMesh();
               }
               else if (_sceneHandlerDotNET.hasMeshById(symbolId))
               {
                     // Later instances of the symbol attach the mesh already stored under symbolId
                     // instead of extracting the geometry again.
                     _sceneHandlerDotNET.attachTriangleMeshById(symbolId);
               }
               else
               {
                     // For the first instance of a symbol, the geometry is extracted into a mesh
                     // stored under symbolId. That mesh is then attached to this scene object the
                     // same way later instances attach it.
                     _sceneHandlerDotNET.beginTriangleMeshById(symbolId);
                     extractInstanceGeometry(geomElem, false, null);
                     _sceneHandlerDotNET.endTriangleMeshById();
               
                     _sceneHandlerDotNET.attachTriangleMeshById(symbolId);
               }
               // The top-level objects are counted to decide which GeometryInstance supplies the
               // placement matrix.
               IEnumerator<GeometryObject> geomEnum = geomElem.GetEnumerator();
               int numGeomObjects = 0;
               while(geomEnum.MoveNext() == true)
               {
                   ++numGeomObjects;
               }
               // When there is exactly one object and it is a GeometryInstance, its transform
               // becomes the object's matrix; a single object of any other type leaves no matrix
               // set.
               if (1 == numGeomObjects)
               {
                   IEnumerator<GeometryObject> geomEnum2 = geomElem.GetEnumerator();
                   geomEnum2.MoveNext();
                   GeometryObject geomObj = geomEnum2.Current;
                   if (geomObj is GeometryInstance)
                   {
                       GeometryInstance refInstance = geomObj as GeometryInstance;
                       Autodesk.Revit.DB.Transform t = refInstance.Transform;
                       // The basis vectors are unitless and pass through unscaled, while the
                       // origin is converted to metres to match the vertex positions.
                       XYZ BasisX = t.BasisX;
                       XYZ BasisY = t.BasisY;
                       XYZ BasisZ = t.BasisZ;
                       XYZ origOffset = t.Origin;
                       // Each basis vector fills one group of four values ending in 0, and the
                       // origin fills the last group ending in 1. A placement moved 10 feet along
                       // X with no rotation gives (1,0,0,0, 0,1,0,0, 0,0,1,0, 3.048,0,0,1).
                       _sceneHandlerDotNET.setMatrix((float)BasisX.X, (float)BasisX.Y, (float)BasisX.Z, 0.0f,
                                                     (float)BasisY.X, (float)BasisY.Y, (float)BasisY.Z, 0.0f,
                                                     (float)BasisZ.X, (float)BasisZ.Y, (float)BasisZ.Z, 0.0f,
                                                     (float)0.3048f * (float)origOffset.X, (float)0.3048f * (float)origOffset.Y, (float)0.3048f * (float)origOffset.Z, 1.0f);



                   }//end if (geomObj is GeometryInstance)
               }//end if (1 == numGeomObjects)
               else
               {
                   // With several top-level objects, only the first GeometryInstance found
                   // supplies the matrix, and a warning naming the category and the count is
                   // shown.
                   if (numGeomObjects > 0)
                   {
                       // Once set, foundGeomInstance stops any later GeometryInstance from
                       // overwriting the matrix, although the loop still runs to the end.
                       bool foundGeomInstance = false;
                       IEnumerator<GeometryObject> geomEnumer = geomElem.GetEnumerator();
                       while(geomEnumer.MoveNext() == true)
                       {
                           if (foundGeomInstance == false)
                           {
                               GeometryObject geomObj = geomEnumer.Current;
                               if (geomObj is GeometryInstance)
                               {
                                   GeometryInstance refInstance = geomObj as GeometryInstance;
                                   Autodesk.Revit.DB.Transform t = refInstance.Transform;
                                   XYZ BasisX = t.BasisX;
                                   XYZ BasisY = t.BasisY;
                                   XYZ BasisZ = t.BasisZ;
                                   XYZ origOffset = t.Origin;
                                   _sceneHandlerDotNET.setMatrix((float)BasisX.X, (float)BasisX.Y, (float)BasisX.Z, 0.0f,
                                                                 (float)BasisY.X, (float)BasisY.Y, (float)BasisY.Z, 0.0f,
                                                                 (float)BasisZ.X, (float)BasisZ.Y, (float)BasisZ.Z, 0.0f,
                                                                 (float)0.3048f * (float)origOffset.X, (float)0.3048f * (float)origOffset.Y, (float)0.3048f * (float)origOffset.Z, 1.0f);
                                    foundGeomInstance = true;
                               }
                           }
                       }
                       // This warning is shown after the matrix step whether or not a
                       // GeometryInstance was found among the objects.
                       MessageBox.Show(
                       ("WARNING: importRevitElement_2009 - More than one object in the top hierarchy!! \n"
                        + "The element category is: \n"
                        + elem.Category.Name.ToString() + "\n"
                        + "We have: " + numGeomObjects.ToString() + " number of objects"));
                   }
                   else
                   {
                       // Even with no top-level objects, the scene object opened above is still
                       // closed below.
                       MessageBox.Show("WARNING: importRevitElement_2009 - No object in the top hierarchy!!");
                   }
               }
               /* End the object */
               _sceneHandlerDotNET.endSceneObject();
            }
            return true;
        } //end importRevitElement_2009()

        /// <summary>
        /// Imports a FamilyInstance as one unnamed scene object with its own mesh. Returns false
        /// for any other element, or when there is no geometry, before any scene object is opened.
        /// </summary>
        private bool importWindowElement_2009(Element elem)
        {
            FamilyInstance famInst = elem as FamilyInstance;
            if(null == famInst)
            {
                return false;
            }
            Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            options.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geomElem = famInst.get_Geometry(options);
            if (null == (object)geomElem)
            {
                return false;
            }

            /* Begin the object */
            String objName = " ";
            _sceneHandlerDotNET.beginSceneObject(0, objName, objName);

            _sceneHandlerDotNET.beginTriangleMesh();
            // The mesh is filled through extractGeometry_2009 with no transform.
            extractGeometry_2009(geomElem, false, null);
            _sceneHandlerDotNET.endTriangleMesh();

            /* End the object */
            _sceneHandlerDotNET.endSceneObject();

            return true;
        } //end importWindowElement_2009()

        /// <summary>
        /// Returns true if theWallType is exterior
        /// </summary>
        /// <param name="theWallType"></param>
        /// <returns></returns>
        protected bool IsWallExterior(WallType theWallType)
        {
            // Reads the wall type's Function parameter as an integer and casts it to the
            // WallFunction enum. Only the Exterior value returns true; every other function counts
            // as not exterior.
            int wallFunctionValue =
                theWallType.get_Parameter(BuiltInParameter.FUNCTION_PARAM)
                .AsInteger();
            WallFunction wallFunction = (WallFunction)wallFunctionValue;
            return WallFunction.Exterior == wallFunction;
        }

        /// <summary>
        /// Imports a wall as one scene object tagged with string properties. Planar and cylindrical
        /// faces emit a position, a normal and a texture coordinate per vertex; other face types
        /// emit positions only. Texture coordinates come from projecting each vertex onto the
        /// face's UV parameters, shifting so the smallest U and V are 0, mirroring or swapping by
        /// how U and V point against world Z, and scaling by the material's texture world size.
        /// Returns false for non-walls or walls without geometry, before anything is opened.
        /// </summary>
        private bool importWallElement_2009(Element elem)
        {
            Wall wallElement = elem as Wall;
            if(null == wallElement)
            {
                return false;
            }
            // -1 marks the width as not yet known. It is set only when a cylindrical face is met,
            // and because it lives outside the face loop, later faces of the same wall keep that
            // value.
            double wallWidthLen = -1.0;
            Autodesk.Revit.DB.Options options = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            options.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geomElem = wallElement.get_Geometry(options);
            if ( null == (object)geomElem)
            {
                return false;
            }
            // Material id 0 is the fallback when the wall's geometry element carries no material.
            int materialId = 0;
            Material currentMaterial = geomElem.MaterialElement;
            if (null != currentMaterial)
			{
				materialId = currentMaterial.Id.IntegerValue;
                if( !_sceneHandlerDotNET.hasMaterialById( materialId ) )
                {
                    importMaterial( currentMaterial );
                }
            }

            // The wall material is imported above, before the object is opened, so its id is
            // registered before any vertex uses it.
            String objName = " ";
            _sceneHandlerDotNET.beginSceneObject(0, objName, objName);

            // These properties are set after beginSceneObject and before the mesh begins, so they
            // attach to this scene object.
            String category = wallElement.Category.Name.ToString();
            _sceneHandlerDotNET.setStringPropByName("RVT_CATEGORY", category);
            
            // The level property is always the fixed text "unknown_level".
            String level = "unknown_level";
            _sceneHandlerDotNET.setStringPropByName("RVT_LEVEL", level);
            
            // Only walls whose type is not exterior receive the RVT_GROUP property.
            if(IsWallExterior(wallElement.WallType))
            {
                _sceneHandlerDotNET.setStringPropByName("RVT_WALL_FUNCTION", "Exterior");
            }
            else
            {
                _sceneHandlerDotNET.setStringPropByName("RVT_WALL_FUNCTION", "Interior");
                
                Group group = null;
                if(null == group)
                {
                    String groupTxt = "NULL";
                    _sceneHandlerDotNET.setStringPropByName("RVT_GROUP", groupTxt);
                }
                else
                {
                    String group_str = group.Name.ToString();
                    _sceneHandlerDotNET.setStringPropByName("RVT_GROUP", group_str);
                }
            }

            // Unlike extractGeometry_General, this loop handles only top-level Solids: nested
            // GeometryInstances and Meshes are not visited, and no transform is applied.
            _sceneHandlerDotNET.beginTriangleMesh();

            IEnumerator<GeometryObject> geomEnum = geomElem.GetEnumerator();
            while(geomEnum.MoveNext() == true)
            {
                Solid geomInstSolid = geomEnum.Current as Solid;
                if(null != geomInstSolid)
                {
                    foreach (Face face in geomInstSolid.Faces)
                    {
                        if (null != face)
                        {
                            // faceMesh supplies the triangles that are finally emitted. The planar
                            // and cylindrical branches triangulate again only to gather UV bounds,
                            // a winding normal and derivatives.
                            Mesh faceMesh = face.Triangulate();
                            if (null != faceMesh)
                            {
                                int numFaceVert = faceMesh.NumTriangles;
                                XYZ normal = null;
                                // These sentinel bounds are replaced by any real parameter value
                                // inside them on the first vertex. After the scan they hold the UV
                                // extent of the face's tessellated vertices.
                                double maxU = -90000;
                                double minU = 100000;
                                double maxV = -90000;
                                double minV = 100000;
                                // maxUXYZ and minUXYZ are updated together with the V bounds, so
                                // they end up holding the vertices at the largest and smallest V.
                                XYZ maxUXYZ = new XYZ(10, 10, 10);
                                XYZ minUXYZ = new XYZ(0, 0, 0);
                                String triangleProperties = "Face is of type: \n";
                                // The derivatives and the winding normal are each taken once per
                                // face, from the first triangle and the first projected vertex,
                                // and stand for the whole face.
                                bool haveCalculatedDerivatives = false;
                                Autodesk.Revit.DB.Transform projectionTransform = null;
                                bool haveCalculatedNormal = false;
                                XYZ faceNormal = null;

                                if (face is PlanarFace)
                                {
                                    triangleProperties += "PlanarFace \n";
                                    PlanarFace planarFace = face as PlanarFace;
                                    // This is the face's own normal, used for every vertex of a
                                    // planar face. faceNormal below comes from triangle winding
                                    // instead.
                                    normal = planarFace.FaceNormal.Normalize();

                                    Mesh faceMeshMod = planarFace.Triangulate();
                                    int numFaceVertMod = faceMeshMod.NumTriangles;
                                    for (int iTriangleMod = 0; iTriangleMod < numFaceVertMod; iTriangleMod++)
                                    {
                                        MeshTriangle t = faceMeshMod.get_Triangle(iTriangleMod);
                                        if (!haveCalculatedNormal)
                                        {
                                            /* Calculate the normal for this FACE. */
                                            XYZ pt1 = t.get_Vertex(0);
                                            XYZ pt2 = t.get_Vertex(1);
                                            XYZ pt3 = t.get_Vertex(2);
                                            // The winding normal is the cross product of
                                            // consecutive edges: for corners (0,0,0), (1,0,0),
                                            // (1,1,0) the edges are (1,0,0) and (0,1,0), giving
                                            // (0,0,1).
                                            XYZ v_12 = pt2 - pt1;
                                            XYZ v_23 = pt3 - pt2;
                                            XYZ v_12n = v_12.Normalize();
                                            XYZ v_23n = v_23.Normalize();
                                            faceNormal = v_12n.CrossProduct(v_23n).Normalize();
                                            haveCalculatedNormal = true;
                                        }
                                        for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                        {
                                            XYZ vertex = t.get_Vertex(iCornerNumber);
                                            // Project yields the UV parameters of the vertex on
                                            // the face, and only those parameters feed the bounds.
                                            IntersectionResult currResult = planarFace.Project(vertex);

                                            /* Calculate the derivatives from this point on manifold */
                                            if (!haveCalculatedDerivatives)
                                            {
                                                // The derivative transform at this UV is read with
                                                // BasisX and BasisY as the U and V directions and
                                                // BasisZ as the surface normal for the orientation
                                                // tests below.
                                                projectionTransform = face.ComputeDerivatives(currResult.UVPoint);
                                                haveCalculatedDerivatives = true;
                                            }
                                            if (currResult.UVPoint.U > maxU)
                                            {
                                                maxU = currResult.UVPoint.U;
                                            }
                                            if (currResult.UVPoint.U < minU)
                                            {
                                                minU = currResult.UVPoint.U;
                                            }
                                            if (currResult.UVPoint.V > maxV)
                                            {
                                                maxV = currResult.UVPoint.V;
                                                maxUXYZ = vertex;
                                            }
                                            if (currResult.UVPoint.V < minV)
                                            {
                                                minV = currResult.UVPoint.V;
                                                minUXYZ = vertex;
                                            }
                                        } //end for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                    } //end for (int iTriangleMod = 0; iTriangleMod < numFaceVertMod; iTriangleMod++)
                                } //end if (face is PlanarFace)
                                else if (face is CylindricalFace)
                                {
                                    triangleProperties += "CylindricalFace \n";

                                    /* Calculate wall lenght */
                                    Location wallLocation = wallElement.Location;
                                    // For cylindrical faces, the wall's location-curve length in
                                    // metres is the real width that the U range is scaled to; a
                                    // 10-foot curve gives 3.048. Walls without a LocationCurve use
                                    // 2.0.
                                    if (wallLocation is LocationCurve)
                                    {
                                        Curve wallCurve = (wallLocation as LocationCurve).Curve;
                                        if (null != (object)wallCurve)
                                        {
                                            wallWidthLen = 0.3048f * wallCurve.Length;
                                        }
                                    }
                                    else
                                    {
                                        wallWidthLen = 2.0;
                                    }
                                    triangleProperties += "Wall curve length: \n";
                                    triangleProperties += wallWidthLen.ToString();
                                    triangleProperties += "\n";

                                    CylindricalFace cylindricalFace = face as CylindricalFace;
                                    // A null or empty second triangulation skips the whole face,
                                    // including the triangles of faceMesh, so nothing is emitted
                                    // for that face.
                                    Mesh faceMeshMod = cylindricalFace.Triangulate();
                                    if (null == (object)faceMeshMod)
                                    {
                                        continue;
                                    }
                                    int numFaceVertMod = faceMeshMod.NumTriangles;
                                    if (numFaceVertMod < 1)
                                    {
                                        continue;
                                    }
                                    for (int iTriangleMod = 0; iTriangleMod < numFaceVertMod; iTriangleMod++)
                                    {
                                        MeshTriangle t = faceMeshMod.get_Triangle(iTriangleMod);
                                        if (!haveCalculatedNormal)
                                        {
                                            /* Calculate the normal for this FACE. */
                                            XYZ pt1 = t.get_Vertex(0);
                                            XYZ pt2 = t.get_Vertex(1);
                                            XYZ pt3 = t.get_Vertex(2);
                                            XYZ v_12 = pt2 - pt1;
                                            XYZ v_23 = pt3 - pt2;
                                            XYZ v_12n = v_12.Normalize();
                                            XYZ v_23n = v_23.Normalize();
                                            faceNormal = v_12n.CrossProduct(v_23n).Normalize();
                                            haveCalculatedNormal = true;
                                        }
                                        for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                        {
                                            XYZ vertex = t.get_Vertex(iCornerNumber);
                                            IntersectionResult currResult = cylindricalFace.Project(vertex);
                                            // A vertex whose projection is null is left out of the
                                            // bounds and the derivatives.
                                            if (null != (object)currResult)
                                            {
                                                /* Calculate the derivatives from this point on manifold */
                                                if (!haveCalculatedDerivatives)
                                                {
                                                    projectionTransform = face.ComputeDerivatives(currResult.UVPoint);
                                                    haveCalculatedDerivatives = true;
                                                }
                                                if (currResult.UVPoint.U > maxU)
                                                {
                                                    maxU = currResult.UVPoint.U;
                                                }
                                                if (currResult.UVPoint.U < minU)
                                                {
                                                    minU = currResult.UVPoint.U;
                                                }
                                                if (currResult.UVPoint.V > maxV)
                                                {
                                                    maxV = currResult.UVPoint.V;
                                                    maxUXYZ = vertex;
                                                }
                                                if (currResult.UVPoint.V < minV)
                                                {
                                                    minV = currResult.UVPoint.V;
                                                    minUXYZ = vertex;
                                                }
                                            }
                                        } //end for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                    } //end for (int iTriangleMod = 0; iTriangleMod < numFaceVertMod; iTriangleMod++)
                                } //end if (face is CylindricalFace)

                                 

                                 // With no normal or no derivatives, testDotProduct stays 1.0, so
                                 // the face counts as not vertical.
                                 double testDotProduct = 1.0;
                                 if (haveCalculatedDerivatives && haveCalculatedNormal)
                                 {
                                     testDotProduct = faceNormal.DotProduct(projectionTransform.BasisZ.Normalize());
                                 }
                                 bool isVertical = false;
                                 // Written as !(x > 0.70) so that a NaN dot product from a
                                 // degenerate first triangle also sets isVertical. The flag is set
                                 // when the winding normal and the surface normal are about 45.6
                                 // degrees or more apart (opposite normals give -1), and it
                                 // negates the emitted normals.
                                 if (!(testDotProduct > 0.70))
                                 {
                                     isVertical = true;
                                 }
                                 XYZ ZDir = new XYZ(0, 0, 1);
                                 XYZ negZDir = ZDir.Negate();
                                 double testNormalCompareDotProduct = 0;
                                 if (haveCalculatedNormal)
                                 {
                                     testNormalCompareDotProduct = faceNormal.DotProduct(ZDir);
                                 }
                                 double testNormalMinusDotProduct = 0;
                                 if (haveCalculatedNormal)
                                 {
                                     testNormalMinusDotProduct = faceNormal.DotProduct(negZDir);
                                 }

                                 /* Question to flip U or V directions */
                                 bool isUVSwap = false;
                                 bool isMinUVSwap = false;
                                 // Four threshold tests classify the surface directions against
                                 // world Z: isUVSwap when V points mostly up, isMinUVSwap when V
                                 // points mostly down, and isUSwap and isUMinSwap likewise for U.
                                 // The 0.70 threshold is the cosine of about 45.6 degrees.
                                 double testProjectedZ = 1.0;
                                 /* Check if the Z is aligned with the V direction */
                                 if (haveCalculatedDerivatives)
                                 {
                                     testProjectedZ = ZDir.DotProduct(projectionTransform.BasisY.Normalize());
                                 }
                                 // Because testProjectedZ defaults to 1.0, a face without
                                 // derivatives is treated as having V pointing up, while the other
                                 // three tests stay false.
                                 if (testProjectedZ > 0.70)
                                 {
                                     isUVSwap = true;
                                 }
                                 double testProjectedMinZ = 0;
                                 if (haveCalculatedDerivatives)
                                 {
                                     testProjectedMinZ = negZDir.DotProduct(projectionTransform.BasisY.Normalize());
                                 }
                                 if (testProjectedMinZ > 0.70)
                                 {
                                     isMinUVSwap = true;
                                 }

                                 /* Do the flips for the wrong U and V based in Z Projection */
                                 double testProjectedU = 0;
                                 if (haveCalculatedDerivatives)
                                 {
                                     testProjectedU = ZDir.DotProduct(projectionTransform.BasisX.Normalize());
                                 }
                                 bool isUSwap = false;
                                 if (testProjectedU > 0.70)
                                 {
                                     isUSwap = true;
                                 }
                                 double testProjectedUMin = 0;
                                 if (haveCalculatedDerivatives)
                                 {
                                     testProjectedUMin = negZDir.DotProduct(projectionTransform.BasisX.Normalize());
                                 }
                                 bool isUMinSwap = false;
                                 if (testProjectedUMin > 0.70)
                                 {
                                     isUMinSwap = true;
                                 }

                                 /* Ask some questions */
                                 bool isTexCoordSwap = false;
                                 bool isUVCoordSwap = false;
                                 bool isUMinCoordSwap = false;
                                 // The first matching case wins, with the V tests ahead of the U
                                 // tests. isUMinCoordSwap mirrors U, isUVCoordSwap mirrors V, and
                                 // isTexCoordSwap exchanges U and V at output. A vertical face
                                 // with V pointing down only mirrors V; a non-vertical face with V
                                 // pointing up matches nothing and keeps its projected U and V.
                                 if (isVertical && isUVSwap)
                                 {
                                     isUMinCoordSwap = true;
                                 }
                                 else if (isVertical && isMinUVSwap)
                                 {
                                     isUVCoordSwap = true;
                                 }
                                 else if (!isVertical && isMinUVSwap)
                                 {
                                     isUVCoordSwap = true;
                                     isUMinCoordSwap = true;
                                 }
                                 else if (isVertical && isUSwap)
                                 {
                                     isTexCoordSwap = true;
                                 }
                                 else if (isVertical && isUMinSwap)
                                 {
                                     isTexCoordSwap = true;
                                     isUVCoordSwap = true;
                                     isUMinCoordSwap = true;
                                 }
                                 else if (!isVertical && isUSwap)
                                 {
                                     isUVCoordSwap = true;
                                     isTexCoordSwap = true;
                                 }
                                 else if (!isVertical && isUMinSwap)
                                 {
                                     isUMinCoordSwap = true;
                                     isTexCoordSwap = true;
                                 }

                                 /* What is vertical length */
                                 XYZ sVertZ = new XYZ(0, 0, 1);
                                 XYZ uvVLength = maxUXYZ - minUXYZ;
                                 XYZ uvVLengthN = uvVLength.Normalize();
                                 double uDotV = sVertZ.DotProduct(uvVLengthN);

                                 // These are the face's UV extents in parameter units, used for
                                 // mirroring: with minU 2 and maxU 10, uLength is 8.
                                 double uLength = maxU - minU;
                                 double vLength = maxV - minV;

                                 /* Now find the wall thickness */
                                 double wLength = maxU - minU;
                                 // For cylindrical faces, wLength becomes metres of wall curve per
                                 // parameter unit, dividing by the V range when isTexCoordSwap is
                                 // set and by the U range otherwise. A 3.048 m curve over a U
                                 // range of 1.5 gives about 2.03.
                                 if (face is CylindricalFace)
                                 {
                                     if (isTexCoordSwap)
                                     {
                                         wLength = wallWidthLen / vLength;
                                     }
                                     else
                                     {
                                         wLength = wallWidthLen / uLength;
                                     }
                                 }
                                 else if (face is PlanarFace)
                                 {
                                     wLength = 0.3048f * uLength;
                                 }

                                 // The face material lookup works as in extractGeometry_General:
                                 // the face's material id keys _materialByIdMap, and a miss keeps
                                 // the wall's material id.
                                 int materialIdOnFace = materialId;
                                 Material materialOnFace = null;
                                 ElementId faceMaterialIdRevit = face.MaterialElementId;
                                 if (faceMaterialIdRevit != null)
                                 {
                                     int faceMaterialRevitIntId = faceMaterialIdRevit.IntegerValue;
		                             _materialByIdMap.TryGetValue(faceMaterialRevitIntId, out materialOnFace);
                                 }
                                 if( null != materialOnFace )
                                 {
				                    materialIdOnFace = materialOnFace.Id.IntegerValue;
                                     if (!_sceneHandlerDotNET.hasMaterialById(materialIdOnFace))
                                     {
                                         importMaterial(materialOnFace);
                                     }
                                }

                                 /*
                                  * For each triangle in face mesh, furnish vertex attributes 
                                  */
                                 for (int iTriangle = 0; iTriangle < numFaceVert; iTriangle++)
                                 {
                                     // Triangles come from faceMesh in their own corner order,
                                     // with no transform or winding change applied.
                                     MeshTriangle t = faceMesh.get_Triangle(iTriangle);

                                     /* Begin a triangle vertex */
                                     for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                     {
                                         // For each corner the handler receives the vertex first,
                                         // then, for planar and cylindrical faces, its normal and
                                         // texture coordinate, all under the same material id.
                                         XYZ vertex = t.get_Vertex(iCornerNumber);
                                         _sceneHandlerDotNET.addVertex(materialIdOnFace, (float)0.3048f * (float)vertex.X, (float)0.3048f * (float)vertex.Y, (float)0.3048f * (float)vertex.Z);

                                         // Each emitted vertex is projected again to get its own
                                         // UV, which is then measured against the bounds gathered
                                         // above.
                                         IntersectionResult currResult = face.Project(vertex);
                                         if (face is PlanarFace)
                                         {
                                             XYZ rNormal = normal;
                                             // When isVertical is set, the planar normal is
                                             // negated for every vertex of the face.
                                             if (isVertical == true)
                                             {
                                                 rNormal = normal.Negate();
                                             }
                                             _sceneHandlerDotNET.addNormal(materialIdOnFace, (float)rNormal.X, (float)rNormal.Y, (float)rNormal.Z);

                                             // Offsets from the face minimum make the smallest U
                                             // and V map to 0. Mirroring replaces an offset d with
                                             // length minus d, so with uLength 8 an offset of 1
                                             // becomes 7.
                                             double revitDeriveU = (currResult.UVPoint.U - minU);
                                             double revitDeriveV = (currResult.UVPoint.V - minV);

                                             if (isUMinCoordSwap)
                                             {
                                                 revitDeriveU = (uLength - (currResult.UVPoint.U - minU));
                                             }
                                             if (isUVCoordSwap)
                                             {
                                                 revitDeriveV = (vLength - (currResult.UVPoint.V - minV));
                                             }

                                             // The offsets, treated as feet, become metres and are
                                             // then divided by the material's texture world size,
                                             // which is 0.5 when the material has no properties
                                             // entry. An offset of 5 ft gives 1.524 m and 3.048
                                             // texture units.
                                             double revitUCoord = 0.3048f * (revitDeriveU);
                                             double revitVCoord = 0.3048f * (revitDeriveV);

                                             double localTextureUWorldSize = 0.5;
                                             double localTextureVWorldSize = 0.5;
                                             if (_materialPropertiesByIdMap.ContainsKey(materialIdOnFace))
                                             {
                                                 MaterialProperties matProp = null;
                                                 if (_materialPropertiesByIdMap.TryGetValue(materialIdOnFace, out matProp))
                                                 {
                                                     localTextureUWorldSize = matProp._diffuseTextureWorldScaleX;
                                                     localTextureVWorldSize = matProp._diffuseTextureWorldScaleY;
                                                 }
                                             }

                                             double normalizeUSize = 1.0 / localTextureUWorldSize;
                                             double normalizeVSize = 1.0 / localTextureVWorldSize;
                                             revitUCoord *= normalizeUSize;
                                             revitVCoord *= normalizeVSize;

                                             /* Swap the UV coord if necessary */
                                             if (isTexCoordSwap == true)
                                             {
                                                 // With isTexCoordSwap set, the two coordinates are
                                                 // handed over in exchanged order.
                                                 _sceneHandlerDotNET.addTexCoord(materialIdOnFace, (float)revitVCoord, (float)revitUCoord);
                                             }
                                             else
                                             {
                                                 _sceneHandlerDotNET.addTexCoord(materialIdOnFace, (float)revitUCoord, (float)revitVCoord);
                                             }
                                         }
                                         else if (face is CylindricalFace)
                                         {
                                             // Cylindrical normals are per vertex, taken from the
                                             // surface's BasisZ at the vertex's own UV, so they
                                             // vary around the curve. (0,0,1) is used when
                                             // projection or derivatives are unavailable, and
                                             // isVertical negates either value.
                                             XYZ normalOne = new XYZ(0, 0, 1);
                                             XYZ normalBoth = new XYZ(0, 0, 1);
                                             if (currResult != null)
                                             {
                                                 Autodesk.Revit.DB.Transform trans1 = face.ComputeDerivatives(currResult.UVPoint);
                                                 if (trans1 != null)
                                                 {
                                                     normalOne = trans1.BasisZ.Normalize();
                                                     normalBoth = normalOne;
                                                 }
                                             }
                                             if (isVertical == true)
                                             {
                                                 normalBoth = normalOne.Negate();
                                             }
                                             _sceneHandlerDotNET.addNormal(materialIdOnFace, (float)normalBoth.X, (float)normalBoth.Y, (float)normalBoth.Z);

                                             // The offsets default to 0 when projection fails,
                                             // placing the vertex at the texture origin; otherwise
                                             // they are shifted and mirrored as in the planar
                                             // case.
                                             double newMinU = 0;
                                             double newMinV = 0;
                                             if (null != currResult)
                                             {
                                                 newMinU = currResult.UVPoint.U - minU;
                                                 newMinV = currResult.UVPoint.V - minV;
                                                 if (isUMinCoordSwap == true)
                                                 {
                                                     newMinU = uLength - (currResult.UVPoint.U - minU);
                                                 }
                                                 if (isUVCoordSwap == true)
                                                 {
                                                     newMinV = vLength - (currResult.UVPoint.V - minV);
                                                 }
                                             }

                                             // U is a curve parameter scaled by wLength into
                                             // metres along the wall, while V is treated as feet
                                             // and converted with 0.3048. With wLength 2.03, a U
                                             // offset of 0.75 gives about 1.52 m, or 3.05 texture
                                             // units at the default 0.5 size.
                                             double revitUCoord = newMinU * wLength;
                                             double revitVCoord = 0.3048f * newMinV;


                                             double localTextureUWorldSize = 0.5;
                                             double localTextureVWorldSize = 0.5;
                                             if (_materialPropertiesByIdMap.ContainsKey(materialIdOnFace))
                                             {
                                                 MaterialProperties matProp = null;
                                                 if (_materialPropertiesByIdMap.TryGetValue(materialIdOnFace, out matProp))
                                                 {
                                                     localTextureUWorldSize = matProp._diffuseTextureWorldScaleX;
                                                     localTextureVWorldSize = matProp._diffuseTextureWorldScaleY;
                                                 }
                                             }

                                             double normalizeUSize = 1.0 / localTextureUWorldSize;
                                             double normalizeVSize = 1.0 / localTextureVWorldSize;
                                             revitUCoord *= normalizeUSize;
                                             revitVCoord *= normalizeVSize;

                                             /* Swap the UV coord if necessary */
                                             if (isTexCoordSwap == true)
                                             {
                                                 _sceneHandlerDotNET.addTexCoord(materialIdOnFace, (float)revitVCoord, (float)revitUCoord);
                                             }
                                             else
                                             {
                                                 _sceneHandlerDotNET.addTexCoord(materialIdOnFace, (float)revitUCoord, (float)revitVCoord);
                                             }
                                         }
                                     } //end for (int iCornerNumber = 0; iCornerNumber < 3; iCornerNumber++)
                                 } //end for (int iTriangle = 0; iTriangle < numFaceVert; iTriangle++)
                            } //end if (null != faceMesh)
                        } //end if (null != face)
                    } //end foreach (Face face in geomInstSolid.Faces)
                } //end if(null != geomInstSolid)
            } //end while(geomEnum.MoveNext() == true)

            // The mesh and the scene object close in reverse order of opening, after every face of
            // every top-level solid has been emitted.
            _sceneHandlerDotNET.endTriangleMesh();
            _sceneHandlerDotNET.endSceneObject();
            return true;
        } //end importWallElement_2009()
		
    } //end class RevitDatabaseImporter
} //end namespace RevitGL
