/*
 * Turns Revit elements into triangle meshes and instance records for an external scene handler,
 * using fine-detail geometry and converting Revit's internal feet to meters with the factor
 * 0.3048. The element importers resolve an element material, open a scene object and a triangle
 * mesh, and run a geometry extractor inside that pair so its addVertex calls fall between the
 * begin and end calls. Family-instance geometry is cached by symbol id, either as a shared mesh or
 * as a named "Main" prototype, and each instance then only adds a transform.
 * extractInstanceGeometry_General walks nested GeometryInstances recursively, composing transforms
 * and reversing triangle winding under reflection. Materials are registered with the scene handler
 * lazily, through hasMaterialById and then importMaterial, before their id is written on vertices.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using System.Windows.Forms;
using daltaRio;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;


namespace RevitGL
{
    public partial class RevitDatabaseImporter

    {
        /// <summary>
        /// Imports one element. A non-family element becomes one scene object with one anonymous
        /// mesh. A family instance whose geometry is a single top-level GeometryInstance gets a
        /// mesh shared by symbol id plus a placement matrix. Any other family instance gets inline
        /// geometry. It returns false only when a family instance has no FamilySymbol and true
        /// otherwise, including when there is no geometry.
        /// </summary>
        private bool importRevitElement_Topography(Element elem)
        {
            FamilyInstance theFamilyInstance = elem as FamilyInstance;
            if (null == theFamilyInstance)
            {
                // Material id 0 is used when the element has no material parameter or its material
                // is not in _materialByIdMap.
                int MaterialId = 0;

                // The parameter yields a Revit ElementId, and its integer value is the key into
                // _materialByIdMap.
                Parameter p = elem.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);

                if (null != p)
                {
                    int theMaterialElementId = p.AsElementId().IntegerValue;

                    // Only materials already collected in _materialByIdMap are used, and the id
                    // passed on is the one taken from the map's Material object.
                    if (_materialByIdMap.ContainsKey(theMaterialElementId))
                    {
                        Material material = null;
                        if (_materialByIdMap.TryGetValue(theMaterialElementId, out material))
                        {
                            int materialId = material.Id.IntegerValue;
                            // Registers the material with the scene handler only the first time,
                            // so later elements that share it reuse the registered entry.
                            if (false == _sceneHandlerDotNET.hasMaterialById(materialId))
                            {
                                importMaterial(material);
                            }
                            MaterialId = materialId;
                        }

                    }

                }

                // Fine detail gives the densest tessellation, and every importer in this class
                // asks for it.
                Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                geomOptions.DetailLevel = ViewDetailLevel.Fine;

                GeometryElement theGeomElem = elem.get_Geometry(geomOptions);

                // An element with no geometry is skipped without error, so the caller carries on
                // with the next element.
                if (null == theGeomElem)
                {
                    return true;
                }

                string junk = "";

                // The scene object is opened with id 0 and empty name strings, and it must be
                // closed by the endSceneObject below.
                _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                _sceneHandlerDotNET.beginTriangleMesh();


                // The geometry is passed untransformed with no parent transform, and the element's
                // material id is the default for what it emits.
                extractGeometry_General(theGeomElem, false, null, MaterialId);

                _sceneHandlerDotNET.endTriangleMesh();

                _sceneHandlerDotNET.endSceneObject();
            }

            else
            {
                // The symbol id is the default mesh key, and it is replaced below when the
                // geometry is wrapped in a single GeometryInstance.
                FamilySymbol family = theFamilyInstance.Symbol;

                if (null == family)
                {
                    MessageBox.Show("importRevitElement_2009 - Could NOT find FamilySymbol for FamilyInstance");
                    // This is the only path that returns false, after a message box tells the user
                    // which lookup failed.
                    return false;
                }

                int fi_id = family.Id.IntegerValue;

                Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
                geomOptions.DetailLevel = ViewDetailLevel.Fine;

                GeometryElement geomElem = elem.get_Geometry(geomOptions);

                // Check if geomElem has any geometry!
                if (null == geomElem)
                {


                    return true;
                }

                bool isFirstInstance = false;

                IEnumerator<GeometryObject> iter1 = geomElem.GetEnumerator();


                //HERE: set the size of the collection - to properly handle the three cases/paths for processing
                int sizeOfCollection = 0;
                // The geometry must be counted up front because the choice of path depends on
                // whether there is exactly one top-level object.
                while (iter1.MoveNext())
                {
                    sizeOfCollection++;
                }

                // Only a lone top-level GeometryInstance selects the shared-mesh path. For
                // example, a count of 3, or a single Solid, goes to the inline branch below.
                if (sizeOfCollection == 1)
                {
                    IEnumerator<GeometryObject> iter2 = geomElem.GetEnumerator();
                    iter2.MoveNext();
                    if (iter2.Current is GeometryInstance)
                    {
                        // The key becomes the nested instance's symbol id, so every instance whose
                        // geometry resolves to that symbol reuses the same mesh.
                        fi_id = (iter2.Current as GeometryInstance).Symbol.Id.IntegerValue;
                        isFirstInstance = true;
                    }
                }

                if (isFirstInstance)
                {

                    string junk = "";
                    _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                    // The mesh is keyed by the symbol id of the top-level GeometryInstance, so
                    // instances sharing that symbol share one mesh. Only the first one extracts triangles.
                    if (_sceneHandlerDotNET.hasMeshById(fi_id))
                    {
                        // Attaches the cached mesh to the open scene object, so no triangles are
                        // extracted for this element.
                        _sceneHandlerDotNET.attachTriangleMeshById(fi_id);
                    }
                    else
                    {
                        // Need to define prototype mesh for family instance!
                        _sceneHandlerDotNET.beginTriangleMeshById(fi_id);

                        // With isFirstInstance true, the top-level GeometryInstance's
                        // SymbolGeometry is emitted in symbol coordinates without its transform,
                        // using material 0 as the default, and the placement is supplied by the
                        // matrix set below.
                        extractInstanceGeometry_General(geomElem, false, null, true, 0);

                        // The mesh must be closed before it can be attached by id, so this order
                        // is required.
                        _sceneHandlerDotNET.endTriangleMeshById();

                        // Attach mesh!
                        _sceneHandlerDotNET.attachTriangleMeshById(fi_id);
                    }

                    //HERE - test if we are in only one case
                    if (sizeOfCollection == 1)
                    {
                        // In that case, we assum that it's the top-level GeometryInstance package the transform info
                        IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
                        // A fresh enumerator is needed because the counting pass has used up the
                        // earlier ones.
                        iter.MoveNext();
                        GeometryObject geomObj = iter.Current;

                        if (geomObj is GeometryInstance)
                        {
                            GeometryInstance geomInst = geomObj as GeometryInstance;
                            // This transform is the one the shared mesh omitted, so setting it on
                            // the scene object places the symbol geometry in the model.
                            Autodesk.Revit.DB.Transform trans = geomInst.Transform;
                            Autodesk.Revit.DB.XYZ biX = trans.BasisX;
                            Autodesk.Revit.DB.XYZ biY = trans.BasisY;
                            Autodesk.Revit.DB.XYZ biZ = trans.BasisZ;
                            // The matrix is passed as four groups of four: BasisX, BasisY and
                            // BasisZ each followed by 0, then the origin followed by 1. Only the
                            // origin is scaled. For example, an origin of (10, 0, 0) feet becomes
                            // (3.048, 0, 0) meters, while the basis vectors stay unitless.
                            Autodesk.Revit.DB.XYZ orig = trans.Origin;
                            // Set family instance transform
                            _sceneHandlerDotNET.setMatrix((float)biX.X, (float)biX.Y, (float)biX.Z, 0,
                                (float)biY.X, (float)biY.Y, (float)biY.Z, 0,
                                (float)biZ.X, (float)biZ.Y, (float)biZ.Z, 0,
                                (float)0.3048 * (float)orig.X, (float)0.3048 * (float)orig.Y, (float)0.3048 * (float)orig.Z, 1.0f);
                        }
                    }
                    else if (sizeOfCollection > 0)
                    {
                        //**IDENTITY CASE
                        bool diggedOnce = false;
                        IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
                        while (iter.MoveNext())
                        {

                            if (!diggedOnce)
                            {

                                GeometryObject geomObj = iter.Current;
                                if (geomObj is GeometryInstance)
                                {
                                    GeometryInstance geomInst = geomObj as GeometryInstance;
                                    Autodesk.Revit.DB.Transform trans = geomInst.Transform;
                                    Autodesk.Revit.DB.XYZ biX = trans.BasisX;
                                    Autodesk.Revit.DB.XYZ biY = trans.BasisY;
                                    Autodesk.Revit.DB.XYZ biZ = trans.BasisZ;
                                    Autodesk.Revit.DB.XYZ orig = trans.Origin;
                                    // Set family instance transform
                                    _sceneHandlerDotNET.setMatrix((float)biX.X, (float)biX.Y, (float)biX.Z, 0,
                                        (float)biY.X, (float)biY.Y, (float)biY.Z, 0,
                                        (float)biZ.X, (float)biZ.Y, (float)biZ.Z, 0,
                                        (float)0.3048 * (float)orig.X, (float)0.3048 * (float)orig.Y, (float)0.3048 * (float)orig.Z, 1.0f);

                                    diggedOnce = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("WARNING: importRevitElement_2009 - No object in the top hierarchy!!");
                    }

                    // Closes the scene object opened before the mesh was attached, for every
                    // branch of the shared-mesh path.
                    _sceneHandlerDotNET.endSceneObject();

                }
                else
                {
                    // Else build geometry "inline" as part of scene object?

                    string junk = "";
                    // Geometry that is not a single GeometryInstance is baked in place as its own
                    // mesh, with no sharing and no matrix.
                    _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                    _sceneHandlerDotNET.beginTriangleMesh();


                    // Here the default material is 0, not the element's material parameter.
                    extractGeometry_General(geomElem, false, null, 0);


                    _sceneHandlerDotNET.endTriangleMesh();

                    _sceneHandlerDotNET.endSceneObject();
                }

            }

            // Every path that reaches here has imported the element or found nothing to import.
            return true;
        }


        /// <summary>
        /// Imports a family instance as a reference to a shared "Main" prototype keyed by its
        /// symbol id. It builds the prototype once from the symbol's own geometry and then emits an
        /// instance whose matrix comes from the instance's hand and facing orientations and its
        /// location point. elementMaterialId is the default material only while the prototype is
        /// being built.
        /// </summary>
        private bool handleFurnitureFamilyInstance(FamilyInstance theFamilyInstance, int elementMaterialId)
        {
            FamilySymbol family = theFamilyInstance.Symbol;

            if (null == family)
            {
                // A missing symbol is treated as nothing to import and returns true, with no
                // message.
                return true;
            }

            int fi_id = family.Id.IntegerValue;

            Autodesk.Revit.DB.Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();

            geomOptions.DetailLevel = ViewDetailLevel.Fine;

            // Geometry is read from the FamilySymbol rather than the instance, so it is in family
            // coordinates and can be shared by every placement of that type.
            GeometryElement geomElem = family.get_Geometry(geomOptions);

            if (null == geomElem)
            {
                return true;
            }

            // Later instances of the same symbol skip extraction entirely, so the material id used
            // by the first instance is the one baked into the prototype.
            if (false == _sceneHandlerDotNET.hasPrototypeById("Main", fi_id))
            {
                string junk = "";
                _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                _sceneHandlerDotNET.beginTriangleMesh();

                extractGeometry_General(geomElem, false, null, elementMaterialId);

                _sceneHandlerDotNET.endTriangleMesh();
                // Closing the scene object as a prototype registers it under ("Main", fi_id),
                // which the hasPrototypeById check above and beginInstance below rely on.
                _sceneHandlerDotNET.endSceneObjectAsPrototype("Main", fi_id);
            }

            Transform matrix;

            // Starting from identity leaves the origin at (0,0,0) if the instance has no point
            // location.
            matrix = Autodesk.Revit.DB.Transform.Identity;

            Autodesk.Revit.DB.XYZ handOrientation = theFamilyInstance.HandOrientation;
            Autodesk.Revit.DB.XYZ facingOrientation = theFamilyInstance.FacingOrientation;

            // Normalize the two vectors and calculate the third orientation direction
            handOrientation = handOrientation.Normalize();
            facingOrientation = facingOrientation.Normalize();

            // Make sure the matrix contains ortho-normal vectors
            matrix.BasisX = handOrientation;
            matrix.BasisY = facingOrientation;
            // BasisZ is hand × facing. For example, a hand of (1,0,0) and a facing of (0,1,0) give
            // (0,0,1).
            matrix.BasisZ = handOrientation.CrossProduct(facingOrientation);

            LocationPoint point = theFamilyInstance.Location as LocationPoint;

            // Line-based or other non-point locations leave the origin at zero, so such instances
            // are placed at the model origin.
            if (null != point)
            {
                matrix.Origin = point.Point;
            }

            Autodesk.Revit.DB.Transform trans = matrix;

            Autodesk.Revit.DB.XYZ biX = trans.BasisX;
            Autodesk.Revit.DB.XYZ biY = trans.BasisY;
            Autodesk.Revit.DB.XYZ biZ = trans.BasisZ;
            Autodesk.Revit.DB.XYZ orig = trans.Origin;

            string junk2 = " ";

            // Each call adds a new instance of the prototype, so importing the same element twice
            // gives two instances.
            _sceneHandlerDotNET.beginInstance(0, "Main", fi_id, junk2, junk2);

            // The matrix uses the same layout as the shared-mesh path: three basis rows with a
            // trailing 0, then the origin converted from feet to meters with a trailing 1.
            _sceneHandlerDotNET.setInstanceMatrix((float)biX.X, (float)biX.Y, (float)biX.Z, 0,
                (float)biY.X, (float)biY.Y, (float)biY.Z, 0,
                (float)biZ.X, (float)biZ.Y, (float)biZ.Z, 0,
                (float)0.3048 * (float)orig.X, (float)0.3048 * (float)orig.Y, (float)0.3048 * (float)orig.Z, 1.0f);


            _sceneHandlerDotNET.endInstance();

            return true;

        }

        /// <summary>
        /// Imports an element as one scene object holding one inline triangle mesh, colored by the
        /// material from its MATERIAL_ID_PARAM when that material is known. It returns true after
        /// importing or when there is no geometry.
        /// </summary>
        private bool importRevitElement_General(Element elem)
        {
            FamilyInstance theFamilyInstance = elem as FamilyInstance;

            theFamilyInstance = null;


            if (null == theFamilyInstance)
            {
                // The material resolution follows the same rules as the topography importer:
                // default 0, map lookup, and registration with the scene handler on first use.
                int MaterialId = 0;

                Parameter p = elem.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);

                if (null != p)
                {
                    int theMaterialElementId = p.AsElementId().IntegerValue;

                    if (_materialByIdMap.ContainsKey(theMaterialElementId))
                    {
                        Material material = null;
                        if (_materialByIdMap.TryGetValue(theMaterialElementId, out material))
                        {
                            int materialId = material.Id.IntegerValue;
                            if (false == _sceneHandlerDotNET.hasMaterialById(materialId))
                            {
                                importMaterial(material);
                            }
                            MaterialId = materialId;
                        }

                    }

                }

                //HERE: Set geometry options DetailLevel here!
                Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();

                // The geometry is read at fine detail, the same level as the other importers, so
                // tessellation density matches across element kinds.
                geomOptions.DetailLevel = ViewDetailLevel.Fine;

                GeometryElement theGeomElem = elem.get_Geometry(geomOptions);

                if (null == theGeomElem)
                {
                    return true;
                }


                String junk = " ";
                // This importer opens the scene object with single-space name strings instead of
                // the empty strings used elsewhere.
                _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                _sceneHandlerDotNET.beginTriangleMesh();


                // The element material is the default that the extractor starts from.
                extractGeometry_General(theGeomElem, false, null, MaterialId);

                _sceneHandlerDotNET.endTriangleMesh();

                _sceneHandlerDotNET.endSceneObject();
            }
            else
            {
                FamilySymbol family = theFamilyInstance.Symbol;

                if (null == family)
                {
                    MessageBox.Show("importRevitElement_2009 - Could NOT find FamilySymbol for FamilyInstance");
                    return false;
                }

                int fi_id = family.Id.IntegerValue;
                int MaterialId = 0;

                Parameter p = elem.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);

                if (null != p)
                {
                    int theMaterialElementId = p.AsElementId().IntegerValue;

                    if (_materialByIdMap.ContainsKey(theMaterialElementId))
                    {
                        Material material = null;
                        if (_materialByIdMap.TryGetValue(theMaterialElementId, out material))
                        {
                            int materialId = material.Id.IntegerValue;
                            if (false == _sceneHandlerDotNET.hasMaterialById(materialId))
                            {
                                importMaterial(material);
                            }
                            MaterialId = materialId;
                        }

                    }
                }

                //HERE: Set geomOptions.DetailLevel here!
                Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();

                geomOptions.DetailLevel = ViewDetailLevel.Fine;

                GeometryElement geomElem = elem.get_Geometry(geomOptions);

                // Check if geomElem has any geometry!
                if (null == geomElem)
                {
                    return true;
                }


                bool isFirstInstance = false;

                IEnumerator<GeometryObject> iter1 = geomElem.GetEnumerator();

                //HERE: set the size of the collection - to properly handle the three cases/paths for processing
                int sizeOfCollection = 0;
                while (iter1.MoveNext())
                {
                    sizeOfCollection++;
                }

                if (sizeOfCollection == 1)
                {
                    IEnumerator<GeometryObject> iter2 = geomElem.GetEnumerator();
                    iter2.MoveNext();
                    if (iter2.Current is GeometryInstance)
                    {
                        GeometryInstance geomInst = (iter2.Current as GeometryInstance);
                        fi_id = geomInst.Symbol.Id.IntegerValue;

                        isFirstInstance = true;
                    }
                }

                if (isFirstInstance)
                {
                    if (false == _sceneHandlerDotNET.hasPrototypeById("Main", fi_id))
                    {
                        String junk = " ";
                        _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                        //We need to add category!
                        string element_category_str = elem.Category.Name.ToString();
                        _sceneHandlerDotNET.setStringPropByName("RVT_CATEGORY", element_category_str);

                        _sceneHandlerDotNET.beginTriangleMesh();

                        extractInstanceGeometry_General(geomElem, false, null, true, MaterialId);

                        _sceneHandlerDotNET.endTriangleMesh();

                        _sceneHandlerDotNET.endSceneObjectAsPrototype("Main", fi_id);
                    }


                    if (sizeOfCollection == 1)
                    {
                        // In that case, we assum that it's the top-level GeometryInstance package the transform info
                        IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
                        iter.MoveNext();
                        GeometryObject geomObj = iter.Current;

                        if (geomObj is GeometryInstance)
                        {
                            GeometryInstance geomInst = geomObj as GeometryInstance;
                            Autodesk.Revit.DB.Transform trans = geomInst.Transform;
                            Autodesk.Revit.DB.XYZ biX = trans.BasisX;
                            Autodesk.Revit.DB.XYZ biY = trans.BasisY;
                            Autodesk.Revit.DB.XYZ biZ = trans.BasisZ;
                            Autodesk.Revit.DB.XYZ orig = trans.Origin;

                            // Set family instance transform
                            String junk = " ";
                            _sceneHandlerDotNET.beginInstance(0, "Main", fi_id, junk, junk);

                            _sceneHandlerDotNET.setInstanceMatrix((float)biX.X, (float)biX.Y, (float)biX.Z, 0,
                                (float)biY.X, (float)biY.Y, (float)biY.Z, 0,
                                (float)biZ.X, (float)biZ.Y, (float)biZ.Z, 0,
                                (float)0.3048 * (float)orig.X, (float)0.3048 * (float)orig.Y, (float)0.3048 * (float)orig.Z, 1.0f);

                            _sceneHandlerDotNET.endInstance();
                        }
                    }
                    else if (sizeOfCollection > 0)
                    {
                        //**IDENTITY CASE
                        bool diggedOnce = false;
                        IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
                        while (iter.MoveNext())
                        {

                            if (!diggedOnce)
                            {
                                GeometryObject geomObj = iter.Current;
                                if (geomObj is GeometryInstance)
                                {
                                    GeometryInstance geomInst = geomObj as GeometryInstance;
                                    Autodesk.Revit.DB.Transform trans = geomInst.Transform;
                                    Autodesk.Revit.DB.XYZ biX = trans.BasisX;
                                    Autodesk.Revit.DB.XYZ biY = trans.BasisY;
                                    Autodesk.Revit.DB.XYZ biZ = trans.BasisZ;
                                    Autodesk.Revit.DB.XYZ orig = trans.Origin;

                                    // Set family instance transform
                                    String junk2 = " ";
                                    _sceneHandlerDotNET.beginInstance(0, "Main", fi_id, junk2, junk2);

                                    _sceneHandlerDotNET.setMatrix((float)biX.X, (float)biX.Y, (float)biX.Z, 0,
                                        (float)biY.X, (float)biY.Y, (float)biY.Z, 0,
                                        (float)biZ.X, (float)biZ.Y, (float)biZ.Z, 0,
                                        (float)0.3048 * (float)orig.X, (float)0.3048 * (float)orig.Y, (float)0.3048 * (float)orig.Z, 1.0f);

                                    _sceneHandlerDotNET.endInstance();
                                    diggedOnce = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("WARNING: importRevitElement_2009 - No object in the top hierarchy!!");
                    }
                }
                else
                {
                    // Else build geometry "inline" as part of scene object?
                    String junk = " ";
                    _sceneHandlerDotNET.beginSceneObject(0, junk, junk);

                    _sceneHandlerDotNET.beginTriangleMesh();


                    extractGeometry_General(geomElem, false, null, MaterialId);


                    _sceneHandlerDotNET.endTriangleMesh();

                    _sceneHandlerDotNET.endSceneObject();
                }
            }
            return true;
        }


        /// <summary>
        /// Builds a text report of a family instance's geometry and shows it in a message box. The
        /// report holds the instance transform origin and, for each top-level geometry object, its
        /// kind. A GeometryInstance also lists its origin, symbol id and SymbolGeometry. The method
        /// changes no scene state.
        /// </summary>
        private void extractFamilyInstanceData(FamilyInstance theFamilyInstance)
        {
            FamilySymbol family = theFamilyInstance.Symbol;

            int elementTypeId = family.Id.IntegerValue;

            Autodesk.Revit.DB.Options geomOptions = RevitGLApp.revitUIApplication.Application.Create.NewGeometryOptions();
            geomOptions.DetailLevel = ViewDetailLevel.Fine; // Force to Fine - to avoid allowing crash entirely
            GeometryElement geomElem = theFamilyInstance.get_Geometry(geomOptions);

            if (null == geomElem)
            {
                return;
            }

            int numGeomElem = 999;
            string msg = "FamilyInstanceTransformOrigin:  \n";
            // The origin is shown in Revit's internal units, with no meter conversion.
            XYZ transOrigin = theFamilyInstance.GetTransform().Origin;
            msg += transOrigin.ToString();
            msg += "\n";
            msg += "numGeomElem = ";
            msg += numGeomElem.ToString();
            msg += " \n";
            IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
            // The branches test GeometryInstance, GeometryElement, Mesh and Solid in that order,
            // and any other kind is reported as UNKNOWN.
            while (iter.MoveNext())
            {
                GeometryObject geomObj = iter.Current;

                if (geomObj is GeometryInstance)
                {
                    msg += "GeometryInstance \n";
                    GeometryInstance geomInst = geomObj as GeometryInstance;

                    XYZ ptInst = geomInst.Transform.Origin;

                    msg += ptInst.ToString();
                    msg += "\n";

                    msg += geomInst.Symbol.Id.IntegerValue.ToString();
                    msg += "\n";

                    // Concatenating the GeometryElement uses its ToString, not its contents.
                    msg += geomInst.SymbolGeometry;
                    msg += "\n";
                }
                else if (geomObj is GeometryElement)
                {
                    msg += "GeometryElement \n";
                }
                else if (geomObj is Autodesk.Revit.DB.Mesh)
                {
                    msg += "Mesh \n";
                }
                else if (geomObj is Autodesk.Revit.DB.Solid)
                {
                    msg += "Solid \n";
                }
                else
                {
                    msg += "UNKNOWN \n";
                }
            }
            // The message box is modal, so the import waits until the user closes it.
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Emits triangles for every Solid face and Mesh in geomElem, recursing into nested
        /// GeometryInstances. Vertices go through trans when isTransformed is set, are scaled to
        /// meters, and carry a material id that is passed down and overridden by element or face
        /// materials. With isFirstInstance true, the top level's GeometryInstances are expanded
        /// without their own transform, which yields geometry in symbol coordinates for a shared
        /// mesh or prototype.
        /// </summary>
        private void extractInstanceGeometry_General(GeometryElement geomElem, bool isTransformed, Autodesk.Revit.DB.Transform trans, bool isFirstInstance, int materialId)
        {
            if (null == geomElem)
            {
                return;
            }

            // A request for a transform without a matrix degrades to untransformed output rather
            // than dereferencing null later.
            if (isTransformed && (null == trans))
            {
                isTransformed = false;
            }

            int newMaterialId = materialId;

            // A material on this geometry element replaces the inherited id for everything below
            // it, including recursive calls.
            Autodesk.Revit.DB.Material material = geomElem.MaterialElement;

            if (null != material)
            {
                newMaterialId = material.Id.IntegerValue;

                if (false == _sceneHandlerDotNET.hasMaterialById(newMaterialId))
                {
                    importMaterial(material);
                }
            }

            IEnumerator<GeometryObject> iter = geomElem.GetEnumerator();
            while (iter.MoveNext())
            {
                GeometryObject geomObj = iter.Current;

                // A Solid is an enclosed, contiguous volume of space. In the Autodesk Revit API a Solid is used to represent volume in 3D space.
                if (geomObj is Solid)
                {
                    Solid geomSolid = geomObj as Solid;

                    // Each face starts from the element-level id, so a face material never carries
                    // over to the next face.
                    int faceMaterialIdFirst = newMaterialId;

                    foreach (Face f in geomSolid.Faces)
                    {
                        //TRANSFORM: isTransformed
                        bool flip = false;
                        // A reflecting transform reverses orientation, so the vertex order is
                        // reversed below to keep triangles facing outward.
                        if (isTransformed)
                            flip = trans.HasReflection;

                        int faceMaterialId = faceMaterialIdFirst;

                        int faceMaterialElementId = f.MaterialElementId.IntegerValue;
                        Material theElementFaceMaterial = null;

                        // TryGetValue leaves the material null when the face material is not in
                        // the map, and the face then keeps the inherited id.
                        _materialByIdMap.TryGetValue(faceMaterialElementId, out theElementFaceMaterial);

                        if (null != theElementFaceMaterial)
                        {
                            int faceMaterialElementIdConverted = theElementFaceMaterial.Id.IntegerValue;
                            faceMaterialId = faceMaterialElementIdConverted;

                            if (false == _sceneHandlerDotNET.hasMaterialById(faceMaterialId))
                            {
                                importMaterial(theElementFaceMaterial);
                            }
                        }

                        // Each face is tessellated separately, so vertices on shared edges are
                        // emitted once per face.
                        Autodesk.Revit.DB.Mesh mesh = f.Triangulate();
                        int num = mesh.NumTriangles;

                        for (int i = 0; i < num; ++i)
                        {
                            Autodesk.Revit.DB.MeshTriangle meshTri = mesh.get_Triangle(i);

                            for (int j = 0; j < 3; ++j)
                            {
                                //TRANSFORM: 
                                XYZ vert = null;
                                if (flip)
                                {
                                    // Reversed order emits vertex 2, then 1, then 0. For example,
                                    // a triangle (A,B,C) becomes (C,B,A).
                                    vert = meshTri.get_Vertex(2 - j);
                                }
                                else
                                {
                                    vert = meshTri.get_Vertex(j);
                                }

                                if (isTransformed)
                                {
                                    XYZ localV = vert;

                                    // OfPoint applies both rotation and translation, so vertices
                                    // land in the parent coordinate system before scaling.
                                    XYZ worldV = trans.OfPoint(localV);

                                    // Every vertex is added on its own with its material id, so
                                    // every three consecutive addVertex calls form one triangle.
                                    _sceneHandlerDotNET.addVertex(faceMaterialId, (float)0.3048 * (float)worldV.X, (float)0.3048 * (float)worldV.Y, (float)0.3048 * (float)worldV.Z);
                                }
                                else
                                {
                                    _sceneHandlerDotNET.addVertex(faceMaterialId, (float)0.3048 * (float)vert.X, (float)0.3048 * (float)vert.Y, (float)0.3048 * (float)vert.Z);
                                }
                            }
                        }
                    }
                }

                else if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = geomObj as GeometryInstance;

                    int instanceMaterialId = newMaterialId;

                    // Only the outermost level drops instance transforms, and deeper levels are
                    // called with isFirstInstance false so their nested placements are applied.
                    if (isFirstInstance)
                    {
                        //We call RECUSIVE FUNCTION (NON TRANSFORMED CASE)
                        extractInstanceGeometry_General(geomInst.SymbolGeometry, false, null, false, instanceMaterialId);
                    }
                    else
                    {

                        //TRANSFORM: Case Transformed - in here!!
                        if (isTransformed)
                        {
                            Autodesk.Revit.DB.Transform t = geomInst.Transform;


                            // When the child has no transform, the parent transform is passed on
                            // unchanged.
                            if (null == t)
                            {
                                extractInstanceGeometry_General(geomInst.SymbolGeometry, true, trans, false, instanceMaterialId);
                            }
                            else
                            {
                                // trans.Multiply(t) applies the child transform first and then the
                                // parent. For example, a child offset of (1,0,0) under a parent
                                // offset of (5,0,0) puts the child's origin at (6,0,0).
                                Autodesk.Revit.DB.Transform newTransform = trans.Multiply(t);
                                extractInstanceGeometry_General(geomInst.SymbolGeometry, true, newTransform, false, instanceMaterialId);
                            }
                        }
                        else
                        {
                            //TRANSFORM: Case NON-Transformed
                            Autodesk.Revit.DB.Transform t = geomInst.Transform;
                            if (null == t)
                            {
                                extractInstanceGeometry_General(geomInst.SymbolGeometry, false, null, false, instanceMaterialId);
                            }
                            else
                            {
                                // At an untransformed level, the child's own transform becomes the
                                // starting transform for its subtree.
                                extractInstanceGeometry_General(geomInst.SymbolGeometry, true, t, false, instanceMaterialId);
                            }
                        }
                    }
                }
                else if (geomObj is Autodesk.Revit.DB.Mesh)
                {
                    Autodesk.Revit.DB.Mesh theMesh = geomObj as Autodesk.Revit.DB.Mesh;

                    //TRANSFORM
                    bool flip = false;
                    if (isTransformed)
                        flip = trans.HasReflection;

                    // A Mesh has no per-face materials, so it uses only the inherited or
                    // element-level id.
                    int meshMaterialId = newMaterialId;

                    int num = theMesh.NumTriangles;

                    for (int i = 0; i < num; ++i)
                    {
                        Autodesk.Revit.DB.MeshTriangle meshTri = theMesh.get_Triangle(i);

                        for (int j = 0; j < 3; ++j)
                        {
                            //TRANSFORM-------
                            XYZ vert = null;
                            // The winding reversal under reflection matches the Solid face branch,
                            // so both kinds of geometry keep the same orientation.
                            if (flip)
                            {
                                vert = meshTri.get_Vertex(2 - j);
                            }
                            else
                            {
                                vert = meshTri.get_Vertex(j);
                            }


                            if (isTransformed)
                            {


                                XYZ localV = vert;

                                // The point is mapped by the accumulated transform and then
                                // converted from feet to meters, just as for Solid faces.
                                XYZ worldV = trans.OfPoint(localV);

                                _sceneHandlerDotNET.addVertex(meshMaterialId, (float)0.3048 * (float)worldV.X, (float)0.3048 * (float)worldV.Y, (float)0.3048 * (float)worldV.Z);
                            }
                            else
                            {
                                _sceneHandlerDotNET.addVertex(meshMaterialId, (float)0.3048 * (float)vert.X, (float)0.3048 * (float)vert.Y, (float)0.3048 * (float)vert.Z);
                            }
                        }
                    }
                }

                else
                {
                    // ignore!
                }
            }
        }


    }
}
