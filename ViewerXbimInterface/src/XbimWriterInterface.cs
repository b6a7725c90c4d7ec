/*
 * Exports scene-graph content from the daltaRio scene handler into a new IFC model and saves it as
 * an IFC file. saveSelectionAsIFC picks its source by export mode: the current selection, the
 * prefab manager's root group, or the database's root group. It builds a project, site, building
 * and storey, then walks groups and instances recursively. Each exported scene object becomes a
 * proxy product whose triangulated geometry is reached through a representation map. Products are
 * collected in a list and attached to the storey only in a final transaction before SaveAs. The
 * style and prototype caches and the progress counters are fields reused by those calls, so their
 * contents only hold meaning during a single export.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using daltaRio;

using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.IO;

using System.Linq;
using Xbim.Common.Step21;

using Xbim.Ifc4.Interfaces;

using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Kernel;



namespace ViewerXbimInterface
{
    /// <summary>
    /// Writes scene content to an IFC4x1 file, one proxy element per exported scene object, all
    /// contained in a default storey. Style and representation-map caches are cleared at the start
    /// of each export, since each export writes a new model.
    /// </summary>
    public class XbimWriterInterface
    {
        /// <summary>
        /// Source of the selection, database, prefab manager, site WCS values and console output;
        /// set once in the constructor and used by every export.
        /// </summary>
        daltaRio.SceneHandlerDotNET _sceneHandlerDotNET;
        /// <summary>
        /// Options of the export in progress. saveSelectionAsIFC replaces a null argument with
        /// default options, so the recursive helpers read exportMode without a null check.
        /// </summary>
        IfcExportOptions _ifcExportOptions;
        int _matIdCounter;
        /// <summary>
        /// Used only by createRandomStyleMaterial, which takes each colour component from
        /// NextDouble in the range [0, 1).
        /// </summary>
        Random rand_gen;

        /// <summary>
        /// Maps a renderable's material id to the style assignment built for it, so renderables
        /// that share an id share one style entity. Entries belong to one model, which is why the
        /// dictionary is cleared for each export.
        /// </summary>
        Dictionary<int, Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment> _presentationStyleAssignmentDict;
        /// <summary>
        /// Maps a prototype's unique id to the representation map built from the first instance of
        /// that prototype, so later instances reuse its geometry instead of writing new face sets.
        /// </summary>
        Dictionary<int, Xbim.Ifc4.GeometryResource.IfcRepresentationMap> _prototypesDict;

        /// <summary>
        /// Static, so the bar set by the latest export is shared by every instance of this class.
        /// Null turns progress reporting off, and addProgress then returns at once.
        /// </summary>
        static ProgressBar _theProgressBar;
        /// <summary>
        /// Running count of progress units. It keeps growing past _progressMax, but the bar is
        /// never set beyond that maximum.
        /// </summary>
        int _currentProgressValue;
        /// <summary>
        /// Last value actually written to the bar. addProgress measures steps from it, so the
        /// control is updated about once per step rather than once per object.
        /// </summary>
        int _lastProgressValueSet;
        /// <summary>
        /// The bar moves in about this many steps, since _progressStepSize is _progressMax divided
        /// by this number.
        /// </summary>
        int _progressNumSteps = 5;
        int _progressStepSize = 1;
        int _progressMax = 1;


        /// <summary>
        /// Only stores the scene handler and creates the empty caches; nothing is exported until
        /// saveSelectionAsIFC is called.
        /// </summary>
        public XbimWriterInterface(daltaRio.SceneHandlerDotNET theSceneHandler)
        {
            _sceneHandlerDotNET = theSceneHandler;
            rand_gen = new Random();
            _presentationStyleAssignmentDict = new Dictionary<int, Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment>();
            _prototypesDict = new Dictionary<int, Xbim.Ifc4.GeometryResource.IfcRepresentationMap>();
        }

        /// <summary>
        /// Runs one complete export to theFileName. Every early return below happens before the
        /// model is created, so no file is written when the selection manager, selection, prefab
        /// manager, database or root group is missing, or when the root group has no children.
        /// </summary>
        public void saveSelectionAsIFC(string theFileName, IfcExportOptions ifcExportOptions = null, ProgressBar theProgressBar = null)
        {
            _sceneHandlerDotNET.printConsoleStr("saveSelectionAsIFC - BEGIN");
            _ifcExportOptions = ifcExportOptions;
            if (_ifcExportOptions == null)
            {
                _ifcExportOptions = new IfcExportOptions();
            }


            // Only Visible mode filters on visibility; the other whole-tree modes pass false to
            // the group walk.
            bool exportVisOnly = false;
            _theProgressBar = theProgressBar;

            // Only one of these is filled: the selection manager in Selected mode, or the root
            // group otherwise. The product pass below branches on the same mode, so it always
            // reads the one that was set.
            SelectManagerDotNET theSelectManagerDotNET = null;
            GroupDotNET theGroup = null;

            if (_ifcExportOptions.exportMode == IfcExportMode.Selected)
            {
                _sceneHandlerDotNET.printConsoleStr("_ifcExportOptions.exportMode == IfcExportMode.Selected");
                theSelectManagerDotNET = _sceneHandlerDotNET.getSelectManager();
                if (theSelectManagerDotNET == null)
                {
                    return;
                }

                if (theSelectManagerDotNET.getNumberOfSelections() < 1)
                {
                    return;
                }

                // Doubled because each exported object advances progress twice: once when its
                // product is created and once when it is added to the storey.
                _progressMax = theSelectManagerDotNET.getApproxNumberOfSceneObjectsSelected()*2;
            }

            else
            {
                _sceneHandlerDotNET.printConsoleStr("_ifcExportOptions.exportMode == IfcExportMode.Visible || _ifcExportOptions.exportMode == IfcExportMode.Everything");

                if (_ifcExportOptions.exportMode == IfcExportMode.Visible)
                {
                    exportVisOnly = true;
                }

                // Prefabs mode exports the prefab manager's root group and uses its instance count
                // as the progress estimate. The other modes use the scene database's root group,
                // which is created if absent.
                if (_ifcExportOptions.exportMode == IfcExportMode.Prefabs)
                {
                    PrefabManagerDotNET theDatabase = _sceneHandlerDotNET.getPrefabManager();
                    if (theDatabase == null)
                    {
                        return;
                    }

                    theGroup = theDatabase.getRootGroup();
                    _progressMax = theDatabase.getNumInstances();

                }
                else
                {
                    DatabaseDotNET theDatabase = _sceneHandlerDotNET.getDatabase();
                    if (theDatabase == null)
                    {
                        return;
                    }

                    // Unlike the Selected estimate this count is not doubled, so the running count
                    // can pass _progressMax during the add pass; addProgress then stops moving the
                    // bar.
                    _progressMax = theDatabase.getNumSceneObjects();
                    theGroup = theDatabase.getOrCreateRootGroup();
                }

                // A missing or childless root group ends the export before the progress bar is
                // shown.
                if (theGroup == null)
                {
                    return;
                }

                if (theGroup.getNumberOfChildren() < 1)
                {
                    return;
                }
            }


            // The step is derived before the maximum is clamped. Example: a maximum of 100 gives a
            // step of 20. A maximum of 2 gives a step of 0, and the maximum is then raised to 3.
            _currentProgressValue = 1;
            _progressStepSize = _progressMax / _progressNumSteps;

            // avoid setting the value to its max (unless we are finished!)
            if (_progressMax < 3)
            {
                _progressMax = 3;
            }

            // Caps the step at half the maximum so the bar can still move before completion.
            // Example: a maximum of 10 with a step of 10 would drop to a step of 5.
            if (_progressStepSize >= _progressMax)
            {
                _progressStepSize = _progressMax / 2;
            }


                // The bar starts at 1, not 0. _lastProgressValueSet is synced to it so that
                // addProgress measures its first step from here.
                if (_theProgressBar != null)
                {
                    _theProgressBar.Visible = true;
                    _theProgressBar.Show();

                    _theProgressBar.Minimum = 0;
                    _theProgressBar.Maximum = _progressMax;
                    _theProgressBar.Value = _currentProgressValue;
                    _lastProgressValueSet = _currentProgressValue;
                }


            // The model is disposed at the end of this block, after SaveAs. The caches are cleared
            // inside the block because entries left from a previous export point at that export's
            // model.
            using (var model = InitialiseIfcModel())
            {
                _presentationStyleAssignmentDict.Clear();
                _prototypesDict.Clear();
                if (model != null)
                {
                    // Despite the variable name, this is the storey returned by
                    // CreateStoreyHierarchy. Products take its ObjectPlacement as their parent
                    // placement and are contained in it.
                    Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement building = CreateStoreyHierarchy(model);


                    // Products are gathered first and related to the storey afterwards in one
                    // transaction, because each product is built in its own transaction.
                    List<IfcProduct> theProductsList = new List<IfcProduct>();

                    if (_ifcExportOptions.exportMode == IfcExportMode.Selected)
                    {
                        // Each selection is dispatched by its type string; a null selection or one
                        // of any other type adds nothing. Only a selected scene object passes its
                        // own name here, while instances and groups supply names further down the
                        // walk.
                        for (int i = 0; i < theSelectManagerDotNET.getNumberOfSelections(); i++)
                        {
                            SelectionDotNET theSelection = theSelectManagerDotNET.getSelectionAt(i);
                            if (theSelection != null)
                            {

                                if (theSelection.getSelectionType() == "SCENEOBJECT")
                                {
                                    createAndAddProducts(theProductsList, building, model, theSelection.getSelectionAsSceneObject(), theSelection.getSelectionAsSceneObject().getName());
                                    
                                }
                                else if (theSelection.getSelectionType() == "INSTANCE")
                                {
                                    // No visibility flag is passed, so a selected instance is
                                    // exported even when hidden.
                                    createAndAddProducts(theProductsList, building, model, theSelection.getSelectionAsInstance());
                                }
                                else if (theSelection.getSelectionType() == "GROUP")
                                {
                                    // A selected group likewise exports all its descendants,
                                    // visible or not.
                                    createAndAddProducts(theProductsList, building, model, theSelection.getSelectionAsGroup());
                                }
                            }
                        }
                    }

                    else
                    {
                        // Whole-tree export. The walk applies the visibility filter, and in
                        // EverythingButSelection mode the per-object check skips selected objects.
                        createAndAddProducts(theProductsList, building, model, theGroup, exportVisOnly);
                    }



                    // AddElement creates the spatial containment between each product and the
                    // storey; each addition advances progress a second time.
                    using (var txn = model.BeginTransaction("Add products"))
                    {
                        foreach (var prod in theProductsList)
                        {
                            building.AddElement(prod);
                            addProgress(1);
                        }
                        txn.Commit();
                    }

                    var outPath = theFileName;
                    // StorageType.Ifc writes the model to the given path as an IFC STEP text file.
                    model.SaveAs(outPath, StorageType.Ifc);


                }
                else
                {
                    _sceneHandlerDotNET.printConsoleStr("Failed to initialise the model");
                }
            } // using (var model = InitialiseIfcModel())

            // Hidden once the model is disposed. The early returns above happen before the bar is
            // shown, so they need no hiding.
            if (_theProgressBar != null)
            {
                _theProgressBar.Visible = false;
                _theProgressBar.Hide();
            }
        }

        /// <summary>
        /// Adds numProgress to the running count, but writes to the bar only when the count passes
        /// the last written value by more than one step and stays within the maximum. Example: with
        /// a step of 20 and 1 last written, counts 2 to 21 are only stored. 22 is written and
        /// becomes the new reference, so the next write happens at 43.
        /// </summary>
        void addProgress(int numProgress = 1)
        {
            if (_theProgressBar == null)
            {
                return;
            }

            if (_currentProgressValue + numProgress > _lastProgressValueSet + _progressStepSize)
            {
                _currentProgressValue += numProgress;
                // A count past _progressMax is stored but not shown, and _lastProgressValueSet
                // stays unchanged, so the bar holds its last value.
                if (_currentProgressValue <= _progressMax)
                {
                    _theProgressBar.Value = _currentProgressValue;
                    _lastProgressValueSet = _currentProgressValue;
                }

            }
            else
            {
                _currentProgressValue += numProgress;
            }
        }


        /// <summary>
        /// Progress is counted even when CreateProductMapped returns null, so skipped objects still
        /// advance the bar. Invisible objects are skipped when onlyVisible is set, and selected ones
        /// when everything but the selection is exported; those two skips do not advance the bar.
        /// </summary>
        void createAndAddProducts(List<IfcProduct> theProductsList, Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement theContainer ,IfcStore theModel, SceneObjectDotNET theSceneObject, string theName, bool onlyVisible = false, int protoId = -1)
        {
            // A null object is skipped without advancing progress.
            if (theSceneObject == null)
            {
                return;
            }
            if (onlyVisible)
            {
                if (!theSceneObject.isVisible())
                {
                    return;
                }
            }
            if (_ifcExportOptions.exportMode == IfcExportMode.EverythingButSelection && theSceneObject.isSelected())
            {
                return;
            }

            // The product is placed relative to the container's placement, which is the storey's
            // in saveSelectionAsIFC. A protoId of -1 means no prototype, so this object's geometry
            // is not shared.
            IfcProduct newProduct = CreateProductMapped(theModel, theSceneObject, theContainer.ObjectPlacement, theName, protoId);
            if (newProduct != null)
            {
                theProductsList.Add(newProduct);
            }
            addProgress();
        }

        // creates and adds to theProductsList
        void createAndAddProducts(List<IfcProduct> theProductsList, Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement theContainer, IfcStore theModel, InstanceDotNET theInstance, bool onlyVisible = false)
        {
            if (theInstance == null)
            {
                return;
            }

            // An instance is either a group, walked recursively with the same filter, or a scene
            // object; an instance of neither kind adds nothing.
            if (theInstance.isInstanceGroup())
            {
                GroupDotNET theGroup = null;
                theGroup = theInstance.getInstanceAsGroup();
                if (theGroup != null)
                {
                    createAndAddProducts(theProductsList, theContainer, theModel, theGroup, onlyVisible);
                }
            }
            else if (theInstance.isInstanceSceneObject())
            {
                SceneObjectDotNET theSceneObject = null;
                theSceneObject = theInstance.getInstanceAsSceneObject();
                if (theSceneObject != null)
                {
                    // The prototype's unique id becomes the key for sharing a representation map;
                    // without a prototype it stays -1 and the object gets its own map. The
                    // instance's name, not the scene object's, becomes the product name.
                    int protoId = -1;
                    PrototypeDotNET theProto = theInstance.getPrototype();
                    if (theProto != null)
                    {
                        protoId = theProto.getUniqueId();
                    }
                    createAndAddProducts(theProductsList, theContainer, theModel, theSceneObject, theInstance.getName(), onlyVisible, protoId);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over the group's children in index order. Each child is tested as a
        /// group, then an instance, then a scene object, and the list receives products in that
        /// order. Recursion depth follows the nesting depth of groups.
        /// </summary>
        void createAndAddProducts(List<IfcProduct> theProductsList, Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement theContainer, IfcStore theModel, GroupDotNET theGroup, bool onlyVisible = false)
        {
            if (theGroup == null)
            {
                return;
            }

            for (int i = 0; i < theGroup.getNumberOfChildren(); i++)
            {

                if (theGroup.isChildGroupAt(i))
                {
                    createAndAddProducts(theProductsList, theContainer,theModel, theGroup.getChildAsGroupAt(i), onlyVisible);
                }
                else if (theGroup.isChildInstanceAt(i))
                {
                    createAndAddProducts(theProductsList, theContainer, theModel, theGroup.getChildAsInstanceAt(i), onlyVisible);
                }
                else if (theGroup.isChildSceneObjectAt(i))
                {
                    createAndAddProducts(theProductsList, theContainer, theModel, theGroup.getChildAsSceneObjectAt(i), theGroup.getChildAsSceneObjectAt(i).getName(), onlyVisible);
                }
            }
        }


        /// <summary>
        /// Creates an IFC4x1 model backed by an Esent database store with fixed application and
        /// editor credentials, then adds the project in its own transaction.
        /// </summary>
        IfcStore InitialiseIfcModel()
        {
            var model = IfcStore.Create(new Xbim.Ifc.XbimEditorCredentials()
                {
                    ApplicationDevelopersName = "DORTEREL",
                    ApplicationFullName = "BIMXplorer",
                    ApplicationIdentifier = "BIMX",
                    ApplicationVersion = "1.8.0",
                    EditorsFamilyName = "BIMX",
                    EditorsGivenName = "BIMX",
                    EditorsOrganisationName = "DORTEREL"
                },
                XbimSchemaVersion.Ifc4x1,
                XbimStoreType.EsentDatabase);

            using (var txn = model.BeginTransaction("Initialise Model"))
            {
                var project = model.Instances.New<Xbim.Ifc4.Kernel.IfcProject>();
                // Initialize sets up the project's units, and the length unit is then set to metre
                // explicitly. Later code looks up a geometric representation context whose
                // ContextType is "Model" and expects the project to provide it. If none exists,
                // FirstOrDefault returns null and representations get no context.
                project.Initialize(ProjectUnits.SIUnitsUK);
                project.UnitsInContext.SetOrChangeSiUnit(IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE, null);
                project.Name = "Default Project";
                txn.Commit();
            }

            return model;
        }

        /// <summary>
        /// Builds a style assignment with a random RGB surface colour. Only the addStyles branch of
        /// CreateProductMapped calls it, and nothing caches the result, so each call adds new
        /// colour, rendering, style and assignment entities.
        /// </summary>
        Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment createRandomStyleMaterial(Xbim.Ifc.IfcStore model)
        {

            var color = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcColourRgb>();
            color.Red = (float)rand_gen.NextDouble();
            color.Green = (float)rand_gen.NextDouble();
            color.Blue = (float)rand_gen.NextDouble();

            var renderColor = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleRendering>();
            renderColor.SurfaceColour = color;

            var surfaceStyle = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyle>();
            surfaceStyle.Styles.Add(renderColor);

            Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment presentationStyleAssignment = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment>();
            presentationStyleAssignment.Styles.Add(surfaceStyle);

            return presentationStyleAssignment;
        }


        /// <summary>
        /// Returns the cached style assignment for the renderable's material id, or builds and
        /// caches a new one. The first renderable seen with an id decides the colour and
        /// transparency for every later renderable with that id in the same export.
        /// </summary>
        Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment getOrCreateStyleMaterial(Xbim.Ifc.IfcStore model, RenderableDotNET theRenderable)
        {
            int matId = theRenderable.getMaterialId();
            Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment presentationStyleAssignment = null;

            if (!_presentationStyleAssignmentDict.TryGetValue(matId,out presentationStyleAssignment))
            {
                // Mid grey is the fallback for renderables without a material.
                var color = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcColourRgb>();
                color.Red = 0.5;
                color.Green = 0.5;
                color.Blue = 0.5;

                var renderColor = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleRendering>();
              
                if (theRenderable.hasMaterial())
                {
                    // The material colour's X, Y and Z components are used as red, green and blue.
                    SimpleVec3DotNET theCol = theRenderable.getMaterialColor();
                    color.Red = theCol._X;
                    color.Green = theCol._Y;
                    color.Blue = theCol._Z;
                    if (theRenderable.isMaterialTransparent())
                    {
                        // Every transparent material gets the same fixed transparency of 0.7; no
                        // opacity value is read from the material here.
                        renderColor.Transparency = 0.7;
                    }
                }
                renderColor.SurfaceColour = color;

           

                var surfaceStyle = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyle>();
                surfaceStyle.Styles.Add(renderColor);

                presentationStyleAssignment = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment>();
                presentationStyleAssignment.Styles.Add(surfaceStyle);
                _presentationStyleAssignmentDict.Add(matId, presentationStyleAssignment);
            }

            return presentationStyleAssignment;
        }

        /// <summary>
        /// Builds a proxy whose body holds the face sets directly, with per-renderable styles. It
        /// is placed at the object's position and oriented by its Z and X directions, relative to
        /// thePlacementRelTo. Unlike CreateProductMapped, it applies no scale, shares no geometry
        /// and does no NaN checks.
        /// </summary>
        Xbim.Ifc4.Kernel.IfcProduct CreateProduct(Xbim.Ifc.IfcStore model, SceneObjectDotNET theSceneObject, Xbim.Ifc4.GeometricConstraintResource.IfcObjectPlacement thePlacementRelTo, string theName)
        {
            using (var txn = model.BeginTransaction("Create Product"))
            {
                Xbim.Ifc4.SharedBldgElements.IfcBuildingElementProxy buildingElement = model.Instances.New<Xbim.Ifc4.SharedBldgElements.IfcBuildingElementProxy>();


                // set name just to the scenegraph name
                if (theName != null)
                {
                    buildingElement.Name = theName;
                }
                else
                {
                    // Unnamed objects get a fixed default name.
                    buildingElement.Name = "BIMX Object";
                }


                var repType = "Tessellation";

                var bodyRepresentation = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
                // Finds the project's "Model" context; the result is null if the project has none.
                var genContext = model.Instances
                    .OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>()
                    .FirstOrDefault(c => c.ContextType == "Model");

                bodyRepresentation.ContextOfItems = genContext;
                bodyRepresentation.RepresentationType = repType;
                bodyRepresentation.RepresentationIdentifier = "Body";


                GeomObjectDotNET theGeomObject = theSceneObject.getGeomObject();
                // Renderables without a mesh contribute nothing. An object with no meshed
                // renderables still yields a product, with an empty body representation.
                for (int i = 0; i < theGeomObject.getNumberOfRenderables(); i++)
                {
                    RenderableDotNET theRenderable = theGeomObject.getRenderableAt(i);
                    if (theRenderable.hasMesh())
                    {
                        Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem ifcgeometr = CreateTriangulatedFaceSet(model, theRenderable.getMesh());
                        bodyRepresentation.Items.Add(ifcgeometr);
                        Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment presentationStyleAssignment = getOrCreateStyleMaterial(model, theRenderable);
                        // The styled item is not added to any collection, because in IFC the style
                        // points at the geometry item rather than the item holding its style.
                        Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem styledItem = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>();
                        styledItem.Item = ifcgeometr;
                        styledItem.Styles.Add(presentationStyleAssignment);
                    }
                }


                //now create the product shape
                var prodShape = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcProductDefinitionShape>();
                prodShape.Representations.Add(bodyRepresentation);
                buildingElement.Representation = prodShape;

                // create a Placement from the scene object and associate with the rep
                SimpleVec3DotNET position = theSceneObject.getPosition();
                SimpleVec3DotNET xDir = theSceneObject.getXDir();
                SimpleVec3DotNET zDir = theSceneObject.getZDir();

                var mcLocal = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();
                mcLocal.SetXYZ(position._X, position._Y, position._Z);

                var ax2Local = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                var ax2Placement3D = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                ax2Placement3D.Location = mcLocal;
                ax2Placement3D.Axis = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                // IFC reads Axis as the local Z and RefDirection as the local X, so the object's Y
                // direction follows from these two.
                ax2Placement3D.Axis.SetXYZ(zDir._X, zDir._Y, zDir._Z);
                ax2Placement3D.RefDirection = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                ax2Placement3D.RefDirection.SetXYZ(xDir._X, xDir._Y, xDir._Z);
                ax2Local.RelativePlacement = ax2Placement3D;
                if (thePlacementRelTo != null)
                {
                    ax2Local.PlacementRelTo = thePlacementRelTo;
                }
                buildingElement.ObjectPlacement = ax2Local;

                txn.Commit();

                return buildingElement;
            }
        }

        /// <summary>
        /// Builds a proxy whose body is a single mapped item. The geometry lives in a
        /// representation map at the origin. The object's position, axes and non-uniform scale are
        /// carried by the mapping's transformation operator, while the product placement itself is
        /// the identity relative to thePlacementRelTo. Returns null when any position or scale
        /// component is NaN, or any axis component while the transform is on.
        /// </summary>
        Xbim.Ifc4.Kernel.IfcProduct CreateProductMapped(Xbim.Ifc.IfcStore model, SceneObjectDotNET theSceneObject, Xbim.Ifc4.GeometricConstraintResource.IfcObjectPlacement thePlacementRelTo, string theName, int protoId = -1)
        {
            // Both flags are fixed locals. With addStyles false, styles go on each face set inside
            // the map and the random style on the mapped item is skipped. With addTransform true,
            // position and orientation go into the mapping operator rather than the placement.
            bool addStyles = false;

            bool addTransform = true;

            SimpleVec3DotNET position = theSceneObject.getPosition();
            // getScaleAlt supplies the three per-axis factors written to Scale, Scale2 and Scale3
            // below.
            SimpleVec3DotNET theScale = theSceneObject.getScaleAlt();

            // skip elements that have invalid position or scale values
            if (float.IsNaN(position._X) || float.IsNaN(position._Y) || float.IsNaN(position._Z))
            {
                return null;
            }

            if (float.IsNaN(theScale._X) || float.IsNaN(theScale._Y) || float.IsNaN(theScale._Z))
            {
                return null;
            }



            SimpleVec3DotNET xDir = theSceneObject.getXDir();
            SimpleVec3DotNET yDir = theSceneObject.getYDir();
            SimpleVec3DotNET zDir = theSceneObject.getZDir();

            // The axis checks only matter when the axes are written. All checks run before the
            // transaction opens, so a rejected object leaves no entities in the model.
            if (addTransform)
            {
                if (float.IsNaN(xDir._X) || float.IsNaN(xDir._Y) || float.IsNaN(xDir._Z))
                {
                    return null;
                }

                if (float.IsNaN(yDir._X) || float.IsNaN(yDir._Y) || float.IsNaN(yDir._Z))
                {
                    return null;
                }

                if (float.IsNaN(zDir._X) || float.IsNaN(zDir._Y) || float.IsNaN(zDir._Z))
                {
                    return null;
                }
            }

            using (var txn = model.BeginTransaction("Create Product"))
            {
                Xbim.Ifc4.SharedBldgElements.IfcBuildingElementProxy buildingElement = model.Instances.New<Xbim.Ifc4.SharedBldgElements.IfcBuildingElementProxy>();


                // set name just to the scenegraph name
                if (theName != null)
                {
                    buildingElement.Name = theName;
                }
                else
                {
                    buildingElement.Name = "BIMX Object";
                }


                Xbim.Ifc4.GeometryResource.IfcRepresentationMap newRepMap = null;

                // Looks up a map built for an earlier instance of the same prototype in this
                // export. On a hit, this object's own meshes and materials are never read.
                if (protoId > -1)
                {
                    _prototypesDict.TryGetValue(protoId, out newRepMap);
                }

                var genContext = model.Instances
                    .OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>()
                    .FirstOrDefault(c => c.ContextType == "Model");


                // For the first instance of a prototype, or an object without one, its meshes are
                // tessellated into a new body representation and wrapped in a new map.
                if (newRepMap == null)
                {
                    var bodyRepresentation = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
                    bodyRepresentation.ContextOfItems = genContext;
                    bodyRepresentation.RepresentationType = "Tessellation";
                    bodyRepresentation.RepresentationIdentifier = "Body";


                    GeomObjectDotNET theGeomObject = theSceneObject.getGeomObject();
                    for (int i = 0; i < theGeomObject.getNumberOfRenderables(); i++)
                    {
                        RenderableDotNET theRenderable = theGeomObject.getRenderableAt(i);
                        if (theRenderable.hasMesh())
                        {
                            Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem ifcgeometr = CreateTriangulatedFaceSet(model, theRenderable.getMesh());

                            bodyRepresentation.Items.Add(ifcgeometr);

                            // Because addStyles is false this branch always runs, so styles attach
                            // to the face sets and are shared by every product that uses the map.
                            if (!addStyles)
                            {
                                Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment presentationStyleAssignment = getOrCreateStyleMaterial(model, theRenderable);
                                Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem styledItem = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>();
                                styledItem.Item = ifcgeometr;
                                styledItem.Styles.Add(presentationStyleAssignment);
                            }
                        }
                    }

                    //RepMap Section

                    newRepMap = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcRepresentationMap>();
                    // The mapping origin is a placement at 0,0,0 with default axes. The mapped
                    // geometry therefore stays in the object's local coordinates, and all
                    // positioning comes from the operator below.
                    var ax2Placement3DRepMap = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                    var mcLocalRepMap = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();
                    mcLocalRepMap.SetXYZ(0.0f, 0.0f, 0.0f);
                    ax2Placement3DRepMap.Location = mcLocalRepMap;
                    newRepMap.MappingOrigin = ax2Placement3DRepMap;
                    newRepMap.MappedRepresentation = bodyRepresentation;

                    // Only maps with a real prototype id are cached; an object without one gets a
                    // fresh, unshared map each time.
                    if (protoId > -1)
                    {
                        _prototypesDict.Add(protoId, newRepMap);
                    }


                }

                // The operator's origin carries the object's position when the transform is on.
                // Otherwise it stays at 0,0,0 and the placement below holds the position.
                var mcOrigin = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();
                mcOrigin.SetXYZ(0.0f, 0.0f, 0.0f);

                if (addTransform)
                {
                    mcOrigin.SetXYZ(position._X, position._Y, position._Z);
                }

                float new_scale_x = theScale._X;
                float new_scale_y = theScale._Y;
                float new_scale_z = theScale._Z;

                // In the non-uniform operator, Scale, Scale2 and Scale3 act along Axis1, Axis2 and
                // Axis3. Example: a scale of (2, 1, 0.5) doubles the mapped geometry along the
                // object's X direction and halves it along its Z direction.
                var cto = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianTransformationOperator3DnonUniform>();
                cto.Scale = new_scale_x;
                cto.Scale2 = new_scale_y;
                cto.Scale3 = new_scale_z;
                cto.LocalOrigin = mcOrigin;

                if (addTransform)
                {
                    // Axis1, Axis2 and Axis3 get the object's X, Y and Z directions, so the
                    // operator carries the object's orientation as well as its position and scale.
                    cto.Axis1 = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                    cto.Axis1.SetXYZ(xDir._X, xDir._Y, xDir._Z);
                    cto.Axis2 = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                    cto.Axis2.SetXYZ(yDir._X, yDir._Y, yDir._Z);
                    cto.Axis3 = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                    cto.Axis3.SetXYZ(zDir._X, zDir._Y, zDir._Z);
                }

                // Create MappedItem

                var mappedItem = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcMappedItem>();
                // MappingTarget is the per-object transform and MappingSource the possibly shared
                // map, so the geometry of products made from one prototype differs only in this
                // operator.
                mappedItem.MappingTarget = cto;
                mappedItem.MappingSource = newRepMap;


                if (addStyles)
                {
                    Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleAssignment presentationStyleAssignment = createRandomStyleMaterial(model);
                    Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem styledItem = model.Instances.New<Xbim.Ifc4.PresentationAppearanceResource.IfcStyledItem>();
                    styledItem.Item = mappedItem;
                    styledItem.Styles.Add(presentationStyleAssignment);
                }


                // The product's body is a MappedRepresentation holding just the mapped item, in
                // the same Model context as the shared geometry.
                var mappedBodyRepresentation = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
                mappedBodyRepresentation.ContextOfItems = genContext;
                mappedBodyRepresentation.RepresentationType = "MappedRepresentation";
                mappedBodyRepresentation.RepresentationIdentifier = "Body";

                mappedBodyRepresentation.Items.Add(mappedItem);



                //now create the product shape
                var prodShape = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcProductDefinitionShape>();
                prodShape.Representations.Add(mappedBodyRepresentation);
                buildingElement.Representation = prodShape;

                // create a Placement and associate with the rep
                var mcLocal = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();

                //relative to world, or Site
                if (addTransform)
                {
                     mcLocal.SetXYZ(0.0f, 0.0f, 0.0f);
                }
                else
                {
                    mcLocal.SetXYZ(position._X, position._Y, position._Z);
                }

                var ax2Local = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                var ax2Placement3D = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                ax2Placement3D.Location = mcLocal;
                ax2Placement3D.Axis = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                ax2Placement3D.RefDirection = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();

                // With the transform in the operator, the placement is the identity: origin,
                // standard Z and X axes, relative to the parent placement. With the transform off,
                // the placement carries position and orientation instead, and scale stays in the
                // operator either way.
                if (addTransform)
                {
                    ax2Placement3D.Axis.SetXYZ(0, 0, 1);
                    ax2Placement3D.RefDirection.SetXYZ(1, 0, 0);
                }
                else
                {
                    ax2Placement3D.Axis.SetXYZ(zDir._X, zDir._Y, zDir._Z);
                    ax2Placement3D.RefDirection.SetXYZ(xDir._X, xDir._Y, xDir._Z);
                }

                ax2Local.RelativePlacement = ax2Placement3D;
                // A null parent leaves the placement absolute; saveSelectionAsIFC passes the
                // storey's placement here.
                if (thePlacementRelTo != null)
                {
                    ax2Local.PlacementRelTo = thePlacementRelTo;
                }
                buildingElement.ObjectPlacement = ax2Local;

                txn.Commit();

                return buildingElement;
            }
        }


        /// <summary>
        /// Builds one unstyled proxy with the object's meshes as face sets and returns it in a
        /// one-element array. Its placement is the identity with no parent, so the object's own
        /// position and orientation are not applied.
        /// </summary>
        IEnumerable<Xbim.Ifc4.Kernel.IfcProduct> CreateProducts(Xbim.Ifc.IfcStore model, SceneObjectDotNET theSceneObject, string theName)
        {
            using (var txn = model.BeginTransaction("Create Product"))
            {
                var buildingElement = model.Instances.New<Xbim.Ifc4.SharedBldgElements.IfcBuildingElementProxy>();

                // set name just to the scenegraph name
                if (theName != null)
                {
                    buildingElement.Name = theName;
                }
                else
                {
                    buildingElement.Name = "BIMX Object";
                }
 

                var repType = "Tessellation";

                var bodyRepresentation = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcShapeRepresentation>();
                var genContext = model.Instances
                    .OfType<Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext>()
                    .FirstOrDefault(c => c.ContextType == "Model");

                bodyRepresentation.ContextOfItems = genContext;
                bodyRepresentation.RepresentationType = repType;
                bodyRepresentation.RepresentationIdentifier = "Body";

                
                GeomObjectDotNET theGeomObject = theSceneObject.getGeomObject();
                for(int i=0; i < theGeomObject.getNumberOfRenderables(); i++)
                {
                    RenderableDotNET theRenderable = theGeomObject.getRenderableAt(i);
                    if (theRenderable.hasMesh())
                    {
                        Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem ifcgeometr = CreateTriangulatedFaceSet(model, theRenderable.getMesh());
                        bodyRepresentation.Items.Add(ifcgeometr);
                   }

                }
               
                //now create the product shape
                var prodShape = model.Instances.New<Xbim.Ifc4.RepresentationResource.IfcProductDefinitionShape>();
                prodShape.Representations.Add(bodyRepresentation);
                buildingElement.Representation = prodShape;

                // create a Placement and associate with the rep
                var mcLocal = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();

                //relative to world, or Site
                mcLocal.SetXYZ(0.0f, 0.0f, 0.0f);

                var ax2Local = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                var ax2Placement3D = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                ax2Placement3D.Location = mcLocal;
                ax2Placement3D.Axis = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                ax2Placement3D.Axis.SetXYZ(0, 0, 1);
                ax2Placement3D.RefDirection = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
                ax2Placement3D.RefDirection.SetXYZ(1, 0, 0);
                ax2Local.RelativePlacement = ax2Placement3D;
                buildingElement.ObjectPlacement = ax2Local;

                txn.Commit();

                return new IfcProduct[] {buildingElement};
            }
        }

        //creates the geometry for the product
        //Must be a valid mesh with triangles
        static Xbim.Ifc4.GeometricModelResource.IfcTriangulatedFaceSet CreateTriangulatedFaceSet(Xbim.Ifc.IfcStore model, TriangularMeshDotNET theMesh)
        {

            // The point list is created first and handed to the face set in its initialiser; rows
            // are appended to it in the loop below.
            var coords = model.Instances.New<Xbim.Ifc4.GeometricModelResource.IfcCartesianPointList3D>();
            Xbim.Ifc4.GeometricModelResource.IfcTriangulatedFaceSet fs = model.Instances
               .New<Xbim.Ifc4.GeometricModelResource.IfcTriangulatedFaceSet>(fs1 =>
               {

                   // Closed is false, so the face set is not declared a closed shell whatever the
                   // mesh's topology.
                   fs1.Closed = false;
                   fs1.Coordinates = coords;
               });



            int numVerts = theMesh.getNumberOfVertices();
            // Start of this mesh's slice in a shared vertex array; mesh indices are rebased from
            // it below.
            int vertIndexStart = theMesh.getVertexArrayViewStart();
            // count moves in step with i, so coordinate row k holds vertex k.
            int count = 0;
            for (int i = 0; i < numVerts; i++)
            {
                SimpleVec3DotNET currVertex = theMesh.getVertexAt(i);

                var pt = new Xbim.Ifc4.MeasureResource.IfcLengthMeasure[3]
                {
                    new Xbim.Ifc4.MeasureResource.IfcLengthMeasure(currVertex._X),
                    new Xbim.Ifc4.MeasureResource.IfcLengthMeasure(currVertex._Y),
                    new Xbim.Ifc4.MeasureResource.IfcLengthMeasure(currVertex._Z)
                };

                coords.CoordList.GetAt(count).AddRange(pt);

                count=count + 1;
            }

            // Every three indices form one triangle, and leftover indices are dropped. Example: 10
            // indices give 3 triangles, and the tenth index is ignored.
            int numTris = theMesh.getNumberOfIndices() / 3;
            count = 0;
            for (int i = 0; i < numTris; i++)
            {
                int indexOffset = i * 3;

                // IFC coordinate indices are 1-based rows of the point list. Example: with
                // vertIndexStart 100, mesh index 102 gives 1 + 102 - 100 = 3, the third row, which
                // holds vertex 2. An index below vertIndexStart would give a value under 1, which
                // IfcPositiveInteger does not allow.
                int indexOne = 1+ theMesh.getIndexAt(indexOffset) - vertIndexStart;
                int indexTwo = 1 + theMesh.getIndexAt(indexOffset + 1) - vertIndexStart;
                int indexThree = 1 + theMesh.getIndexAt(indexOffset + 2) - vertIndexStart;
                var tri = new Xbim.Ifc4.MeasureResource.IfcPositiveInteger[3]
                {
                    new Xbim.Ifc4.MeasureResource.IfcPositiveInteger(indexOne),
                    new Xbim.Ifc4.MeasureResource.IfcPositiveInteger(indexTwo),
                    new Xbim.Ifc4.MeasureResource.IfcPositiveInteger(indexThree),
                };

                fs.CoordIndex.GetAt(count).AddRange(tri);

                count = count + 1;
            }


            return fs;
        }

        /// <summary>
        /// Creates a very simple project structure using shared context
        /// </summary>
        Xbim.Ifc4.ProductExtension.IfcBuildingStorey CreateStoreyHierarchy(Xbim.Ifc.IfcStore model)
        {

            using (var txn = model.BeginTransaction("Create structure"))
            {
                // The site's placement carries the scene's site WCS. Every placement chained below
                // it, and so every product placed in the storey, is positioned in that frame.
                var site = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcSite>();
                site.Name = "Default Site";
                site.ObjectPlacement = MakeSiteWcsPlacement(model);


                var building = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcBuilding>();
                building.Name = "Default Building";
                building.CompositionType = Xbim.Ifc4.Interfaces.IfcElementCompositionEnum.ELEMENT;
                // Building and storey sit at offset 0,0,0 with default axes, so each coincides
                // with its parent's frame.
                building.ObjectPlacement = MakePlacement(model, 0, 0, 0);
                //site -> building
                if (building.ObjectPlacement is Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement)
                {
                    (building.ObjectPlacement as Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement).PlacementRelTo = site.ObjectPlacement;
                }

                var storey = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcBuildingStorey>();
                storey.Name = "Default Storey";
                storey.ObjectPlacement = MakePlacement(model, 0, 0, 0);
                //building -> storey
                if (storey.ObjectPlacement is Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement)
                {
                    (storey.ObjectPlacement as Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement).PlacementRelTo = building.ObjectPlacement;
                }

                // This is the project created in InitialiseIfcModel. If it is missing, the site is
                // not attached and the hierarchy has no project above it.
                var project = model.Instances.OfType<Xbim.Ifc4.Kernel.IfcProject>().FirstOrDefault();
                project?.AddSite(site);

                // These calls create the aggregation relations from project to site, site to
                // building and building to storey; the placement links above only position them
                // and do not express that structure.
                site.AddBuilding(building);
                building.AddToSpatialDecomposition(storey);
                txn.Commit();

                return storey;
            }
        }

        /// <summary>
        /// Builds an absolute placement, with no parent, from the scene handler's site WCS origin
        /// and its Z and X directions.
        /// </summary>
        private Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement MakeSiteWcsPlacement(Xbim.Ifc.IfcStore model)
        {
            SimpleVec3DotNET position = _sceneHandlerDotNET.getSiteWcsPosition();
            SimpleVec3DotNET xDir = _sceneHandlerDotNET.getSiteWcsXDir();
            SimpleVec3DotNET zDir = _sceneHandlerDotNET.getSiteWcsZDir();

            var mcSite = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>();
            mcSite.SetXYZ(position._X, position._Y, position._Z);

            var ax2Site = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
            var ax2Placement3D= model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
            ax2Site.RelativePlacement = ax2Placement3D;
            ax2Placement3D.Location = mcSite;
           
            ax2Placement3D.Axis = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
            ax2Placement3D.Axis.SetXYZ(zDir._X, zDir._Y, zDir._Z);
            
            ax2Placement3D.RefDirection = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcDirection>();
            ax2Placement3D.RefDirection.SetXYZ(xDir._X, xDir._Y, xDir._Z);

            return ax2Site;
        }



        /// <summary>
        /// Only Location is set; IFC reads the unset Axis and RefDirection as the standard Z and X
        /// axes. No parent is set here, so callers link PlacementRelTo themselves.
        /// </summary>
        private static Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement MakePlacement(Xbim.Ifc.IfcStore model, double x, double y, double z)
        {
            var cp = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
            var ax2 = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
            cp.RelativePlacement = ax2;

            //relative to the site
            ax2.Location = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(x, y, z));

            return cp;
        }


        /// <summary>
        /// Builds a building at the origin with no parent placement and adds it directly to the
        /// first project found, all in its own transaction. No site or storey is created, and a
        /// missing project leaves the building unattached.
        /// </summary>
        private Xbim.Ifc4.ProductExtension.IfcBuilding CreateBuilding(Xbim.Ifc.IfcStore model)
        {
            using (var txn = model.BeginTransaction("Create Building"))
            {
                var building = model.Instances.New<Xbim.Ifc4.ProductExtension.IfcBuilding>();
                building.Name = "Default Building";
                building.CompositionType = Xbim.Ifc4.Interfaces.IfcElementCompositionEnum.ELEMENT;

                var cp = model.Instances.New<Xbim.Ifc4.GeometricConstraintResource.IfcLocalPlacement>();
                building.ObjectPlacement = cp;
                var ax2 = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcAxis2Placement3D>();
                cp.RelativePlacement = ax2;

                ax2.Location = model.Instances.New<Xbim.Ifc4.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));

                var project = model.Instances.OfType<Xbim.Ifc4.Kernel.IfcProject>().FirstOrDefault();
                project?.AddBuilding(building);

                txn.Commit();
                return building;
            }
        }
    }
}
