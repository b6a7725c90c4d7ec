/*
 * Imports one IFC or .xBIM file into the scene handler through one long method, loadIFC. It opens
 * the model with xBIM, copies the import options into the model factors and tessellates the model,
 * except for .xBIM input. It then works out a world matrix and a recentring offset for models far
 * from the origin, caches property data, and walks the model's products. Each product is emitted
 * through _sceneHandlerDotNET calls that must stay paired: begin/end for imports, scene objects,
 * meshes, instances and property holders, and push/pop for groups. Fields of the partial class
 * carry state to the helper methods called here: counters, caches, offset values and the progress
 * bar. At the end the model is closed and the caches are emptied.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.XbimExtensions;
using Xbim.IO;
using Xbim.Ifc;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.GeometricConstraintResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.UtilityResource;
using Xbim.Ifc2x3.ActorResource;
using Xbim.Ifc4.Interfaces;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Runtime;
using System.Collections.Concurrent;
using Serilog;


namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        /// <summary>
        /// The route depends on theFileName alone, through a case-sensitive substring test for
        /// ".xBIM". The method returns without importing anything if the scene handler is null or
        /// IfcStore.Open returns null. An exception from IfcStore.Open or CreateContext is not
        /// caught here and leaves loadIFC. The progress bar is optional. When one is given it is
        /// shown at the start, driven by the product loops and hidden at the end.
        /// </summary>
        public void loadIFC(String theFileName, IfcImportOptions ifcImportOptions, ProgressBar theProgressBar = null)
        {
            // The test looks for the substring anywhere in the path, with case kept, so
            // "model.xbim" does not match but a folder named with ".xBIM" does. A match switches
            // xBIM's static model provider factory to its heuristic provider, forces the database
            // route below and skips geometry generation later. Nothing in this method switches the
            // factory back, so the choice stays in effect for later loads in the same process.
            if (theFileName.Contains(".xBIM"))
            {
                IfcStore.ModelProviderFactory.UseHeuristicModelProvider();
            }

            // Options used only inside this method are copied to locals. The three values assigned
            // to fields a few lines down, together with the progress string, stay on the instance
            // after the call returns.
            bool useDatabase = ifcImportOptions.useDatabase;
            bool appendFile = ifcImportOptions.appendFile;
            bool createLink = ifcImportOptions.createLink;
            bool extractPropertySets = ifcImportOptions.extractPropertySets;
            bool importIfcSpace = ifcImportOptions.importIfcSpace;
            bool rebuildBvhAndUploadToGpu = ifcImportOptions.rebuildBvhAndUploadToGpu;
            bool ignoreIfcSweptDiskSolidParams = ifcImportOptions.ignoreIfcSweptDiskSolidParams;

            // Only a non-null string replaces _progressAdditionalString, so a null option keeps
            // whatever text an earlier load left there.
            if (null != ifcImportOptions.additionalProgresString) {
                _progressAdditionalString = ifcImportOptions.additionalProgresString;
            }

            // These three fields are written from the options on every call.
            // _allowAdditionalOffset and _allowSuitablePrecisionToBeSet are read again further
            // down in this method.
            _processOpeningElements = ifcImportOptions.ProcessOpenings;
            _allowAdditionalOffset = ifcImportOptions.AllowAdditionalOffset;
            _allowSuitablePrecisionToBeSet = ifcImportOptions.AllowSuitablePrecisionToBeSet;

            // Set to true on every call. It selects beginModelImport/endModelImport with the extra
            // IfcSite group, rather than the beginImport/endImport and link calls of the other
            // route.
            _useNewModelImportInterface = true;

            // The fields above are assigned before this check, so they change even when the method
            // returns here without a scene handler.
            if (null == _sceneHandlerDotNET)
            {
                return;
            }

            // One stopwatch is reused for every timed phase. Each phase runs Start, Stop, a
            // ticks-to-milliseconds conversion and then Reset. The Reset keeps one phase's time
            // out of the next. Example: 2,500,000 ticks at a frequency of 10,000,000 per second
            // gives 250.00 ms with the "F2" format.
            Stopwatch sw1 = new Stopwatch();
            String timeInMs1 = "";
            String msg1 = "";

            _sceneHandlerDotNET.printConsoleStr("XbimInterface::loadIFC:");
            _sceneHandlerDotNET.printConsoleStr("DateTime.Now: " + DateTime.Now.ToString());
            _sceneHandlerDotNET.printConsoleStr(theFileName);
            // GetFileName strips the directory. The bare name is printed and passed to
            // ExtractBuildingStoreys. The full path in theFileName stays the key for prototypes,
            // property holders and endModelImport.
            String fileName = System.IO.Path.GetFileName(theFileName);
            if (fileName != null)
            {
                _sceneHandlerDotNET.printConsoleStr(fileName);
            }

            // The bar is kept in a field so it can be reached outside this method. Here it gets a
            // 0 to 100 range with value 1. Once CacheAllPropertiesFromFile has returned the
            // element count, the range is changed to that count.
            _theProgressBar = theProgressBar;
            if (null != _theProgressBar)
            {
                _theProgressBar.Visible = true;
                _theProgressBar.Show();
                _theProgressBar.Minimum = 0;
                _theProgressBar.Maximum = 100;
                _theProgressBar.Value = 1;
            }

            // The mesh statistics are reset on each load. No line of this method increments them.
            // They are printed after the product loop, so any growth comes from the helper calls
            // made in between.
            _totalNumIndicesCounter = 0;
            _totalNumVerticesCounter = 0;
            _totalNumFacesCounter = 0;

            _totalNumIndexedVertices = 0;
            _totalNumIndexedIndices = 0;

            // Material ids restart at zero for each file. A new, unseeded Random is created on
            // each load, so its values differ from run to run.
            _matIdCounter = 0;
            rand_gen = new Random();

            // A new queue is made for each load, so the xBIM log lines printed after CreateContext
            // start from an empty queue and not from the messages of an earlier import.
            _xBIM_log_messages = new ConcurrentQueue<String>();
            // A new sink is created and subscribed on every load. The Logged handler is attached
            // once per sink, so handlers do not pile up on one sink across loads.
            LogSink = new InMemoryLogSink() { Tag = "BIMX_xBIM_interface" };
            LogSink.Logged += new EventHandler<LogEventArgs>(LogEvent_Added);
            LogSink.EventsLimit = 5000;
            // AddSerilog with a null logger makes the Microsoft logging provider write to
            // Serilog's static Log.Logger, which the next statement replaces.
            // XbimLogging.LoggerFactory then routes the xBIM library's own logging through this
            // factory, so library messages reach LogSink.
            LoggerFactory = new Microsoft.Extensions.Logging.LoggerFactory();
            LoggerFactory.AddSerilog(null, false);

            // Log.Logger is process-wide, so reassigning it on every load affects every Serilog
            // user in the process. The minimum level follows loggingLevelSwitch and can be changed
            // at run time without rebuilding the logger. The sink itself accepts events from
            // Verbose upward.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(loggingLevelSwitch)
                .WriteTo.Sink(LogSink, Serilog.Events.LogEventLevel.Verbose)
                .Enrich.WithThreadId()
                .Enrich.FromLogContext()
                .CreateLogger();

            XbimLogging.LoggerFactory = LoggerFactory;
            IfcStore theModel = null;

            // Path.GetTempFileName creates an empty file on disk and returns its path. The file is
            // deleted near the end of the method.
            String tempXbimFileName = System.IO.Path.GetTempFileName();
            // The model is opened in memory unless the caller asked for a database or the path
            // contains ".xBIM". Both routes open with read access and pass
            // ReportProgressFromXbimDelegate as the progress callback.
            bool useInMemory = true;
            if (useDatabase || theFileName.Contains(".xBIM"))
            {
                useInMemory = false;
            }

            if (useInMemory)
            {
                _sceneHandlerDotNET.printConsoleStr("BEFORE - IfcStore.Open - in-memory");
                sw1.Start();

                // The in-memory open passes -1 as the third argument where the database open below
                // passes null. Only this route is timed.
                theModel = IfcStore.Open(theFileName, null, -1, ReportProgressFromXbimDelegate, Xbim.IO.XbimDBAccess.Read, -1);

                sw1.Stop();
                double tsms1 = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
                timeInMs1 = tsms1.ToString("F2") + " ms";
                msg1 = "Time for IfcStore.Open: " + timeInMs1;
                _sceneHandlerDotNET.printConsoleStr(msg1);
                sw1.Reset();

                _sceneHandlerDotNET.printConsoleStr("AFTER - IfcStore.Open - in-memory");
                
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("BEFORE - IfcStore.Open - database");
                // The database route is not timed. Apart from the third argument, it uses the same
                // arguments as the in-memory open.
                theModel = IfcStore.Open(theFileName, null, null, ReportProgressFromXbimDelegate, Xbim.IO.XbimDBAccess.Read, -1);
                _sceneHandlerDotNET.printConsoleStr("AFTER - IfcStore.Open - database");
            }

            // A null store ends the import before any begin call reaches the scene handler, so no
            // begin/end or push/pop pair is left open.
            if (null == theModel)
            {
                return;
            }           

            // Header and TimeStamp are each checked for null. A time stamp that is found goes into
            // _ifcTimeStamp, which endModelImport receives later, with "Unknown" used when the
            // field is null.
            if (null != theModel.Header)
            {
                if (null != theModel.Header.TimeStamp)
                {
                    _ifcTimeStamp = theModel.Header.TimeStamp;
                    _sceneHandlerDotNET.printConsoleStr("IFC Header time stamp: " + _ifcTimeStamp);
                }
            }

            // wcs starts as a default XbimMatrix3D. Only the diagnostic block below changes and
            // prints it. The matrix sent to the scene handler comes from modelContext.WCS_Matrix.
            XbimMatrix3D wcs = new XbimMatrix3D();

            bool useNewCoordApproach = true;
            bool outputNewCoordApproach = false;
            // The block runs only when both flags are true. The non-short-circuit & on two bools
            // evaluates both operands but gives the same result as &&.
            if (useNewCoordApproach & outputNewCoordApproach)
            {
                try
                {
                    _sceneHandlerDotNET.printConsoleStr("XbimInterface - BEGIN - testNewCoordApproach");
                    List<XbimPlacementNodeDummy> rootPlacementNodes = new List<XbimPlacementNodeDummy>();
                    // Builds a tree of local placements keyed by EntityLabel. First a node is made
                    // for each placement, then each node is linked to the node of its
                    // PlacementRelTo. A duplicate label in Add throws. So does a PlacementRelTo
                    // that is not a local placement, since it has no node. Both exceptions land in
                    // the catch below, which only prints the message.
                    List<IIfcLocalPlacement> localPlacements = theModel.Instances.OfType<IIfcLocalPlacement>(true).ToList();
                    var nodes = new Dictionary<int, XbimPlacementNodeDummy>();

                    //first create node list
                    foreach (var plm in localPlacements)
                        nodes.Add(plm.EntityLabel, new XbimPlacementNodeDummy(plm));

                    //then link children to parents
                    foreach (var plm in localPlacements)
                    {
                        // A placement with no PlacementRelTo is a root. Every other node is
                        // attached as a child of its parent's node.
                        if (null == plm.PlacementRelTo)
                        {
                            rootPlacementNodes.Add(nodes[plm.EntityLabel]);
                        }                            
                        else
                        {
                            var node = nodes[plm.EntityLabel];
                            var parent = nodes[plm.PlacementRelTo.EntityLabel];
                            node.Parent = parent;
                            parent.Children.Add(node);
                        }                            

                        
                    }

                    // Exactly one root is taken as the world coordinate system. With zero roots or
                    // several, wcs keeps its default value. Example: a site placement without a
                    // parent, with every other placement chained below it, gives one root.
                    if (1 == rootPlacementNodes.Count)
                    {
                        _sceneHandlerDotNET.printConsoleStr("XbimInterface - We have a WorldCoordinateSystem!");
                        wcs = rootPlacementNodes[0].Matrix;
                    }
                    else
                    {
                        _sceneHandlerDotNET.printConsoleStr("XbimInterface - We do NOT have a WorldCoordinateSystem!");
                    }
                    _sceneHandlerDotNET.printConsoleStr(wcs.ToString()        );


                }
                catch (Exception ex)
                {
                    // The exception is printed and the import carries on, because this block only
                    // affects the printed wcs.
                    _sceneHandlerDotNET.printConsoleStr("XbimInterface - Exception in testNewCoordApproach:");
                    _sceneHandlerDotNET.printConsoleStr(ex.Message);
                }
            }

            sw1.Start();
            // The context is built and timed before the geometry decision because both routes need
            // it. Later steps query shape instances and shape geometry from it whether or not it
            // is tessellated here.
            Xbim3DModelContext modelContext = new Xbim3DModelContext(theModel);
            sw1.Stop();
            double tsms1b = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
            timeInMs1 = tsms1b.ToString("F2") + " ms";
            msg1 = "Time for Xbim3DModelContext constructor: " + timeInMs1;
            _sceneHandlerDotNET.printConsoleStr(msg1);
            sw1.Reset();

            // A .xBIM store is not tessellated here. CreateContext and every model-factor setting
            // below run only for other files, and so do the debug and log dumps.
            if (theFileName.Contains(".xBIM"))
            {
                _sceneHandlerDotNET.printConsoleStr("NO NEED TO GENERATE GEOMETRY!");
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("NEED TO GENERATE GEOMETRY!");

                if (ignoreIfcSweptDiskSolidParams)
                {
                    _sceneHandlerDotNET.printConsoleStr("ignoreIfcSweptDiskSolidParams = true");
                }
                else
                {
                    _sceneHandlerDotNET.printConsoleStr("ignoreIfcSweptDiskSolidParams = false");
                }

                // The meshing behaviour callback is set on the context before CreateContext, so it
                // is in place when xBIM tessellates the products.
                modelContext.CustomMeshingBehaviour
            = new Xbim3DModelContext.MeshingBehaviourSetter(CustomMeshingBehaviour);

                IModelFactors imf;
                // Every precision and tessellation setting below is written into the model's own
                // IModelFactors object, which CreateContext then uses. If ModelFactors is null,
                // none of them are applied and the library defaults stay in place.
                if (null != theModel.ModelFactors)
                {
                    double requiredPrecisionIfcAprWay = 0.01;
                    _sceneHandlerDotNET.printConsoleStr("Suitable IFC precision (mm): " + requiredPrecisionIfcAprWay.ToString());
                    _sceneHandlerDotNET.printConsoleStr("Precision to set (if suitable precision is wanted): " + (theModel.ModelFactors.OneMilliMetre/100.0).ToString());

                    imf = theModel.ModelFactors;
                    // tolerance keeps the file's own precision as it was before any override. The
                    // feature-precision choice further down still compares against this original
                    // value.
                    double tolerance = imf.Precision;
                    double oneMilliMeter = imf.OneMilliMetre;
                    // The target precision is one hundredth of a millimetre, expressed in model
                    // units. Example: a millimetre model (OneMilliMetre 1) gets 0.01, and a metre
                    // model (OneMilliMetre 0.001) gets 0.00001.
                    double xbimPrecisionInMetres = oneMilliMeter / 100.0;                    
                    
                    _sceneHandlerDotNET.printConsoleStr("IFC file tolerance: " + tolerance.ToString());
                    
                    _sceneHandlerDotNET.printConsoleStr("IFC Units OneMilliMetre: " + oneMilliMeter.ToString());

                    
                    // Precision is only ever tightened by this step. The override applies when the
                    // target is smaller than the file value. Example: in a metre model with file
                    // precision 0.0001, the target 0.00001 is smaller, so Precision becomes
                    // 0.00001. With a file precision of 0.000001 nothing changes.
                    if (_allowSuitablePrecisionToBeSet)
                    {
                        if (xbimPrecisionInMetres < tolerance)
                        {
                            imf.Precision = xbimPrecisionInMetres;
                            _sceneHandlerDotNET.printConsoleStr("Overriding Precision in order to get suitable precision/tolerance!");
                            _sceneHandlerDotNET.printConsoleStr("New Precision: " + xbimPrecisionInMetres.ToString());
                            _sceneHandlerDotNET.printConsoleStr("(NOTE: This is unless custom precision/tolerance is used...)");
                        }
                    }
                    else
                    {
                        // With the option off, a file precision coarser than the target is only
                        // reported, and Precision keeps the file value.
                        if (xbimPrecisionInMetres < tolerance)
                        {
                            _sceneHandlerDotNET.printConsoleStr("AllowSuitablePrecisionToBeSet=0 (but we really need to override precision in order to get suitable precision/tolerance...)");
                        }
                    }

                    // Custom geometry precision is applied after the step above, so it wins over
                    // both the file value and the suitable-precision override.
                    if (ifcImportOptions.precisionModeGeometry == PrecisionMode.CustomPrecision)
                    {
                        imf.Precision = ifcImportOptions.CustomPrecisionGeometry;
                        _sceneHandlerDotNET.printConsoleStr("Custom Precision (geometry) set to: " + ifcImportOptions.CustomPrecisionGeometry.ToString());
                    }

                    // The linear deflection is multiplied by OneMilliMetre, so the option works as
                    // a value in millimetres. Example: 5 becomes 5 in a millimetre model and 0.005
                    // in a metre model. The two angle values are copied unchanged.
                    imf.DeflectionTolerance = oneMilliMeter * ifcImportOptions.LinearDeflection;
                    imf.DeflectionAngle = ifcImportOptions.AngularDeflection;
                    imf.RebarAndRailingDeflectionAngle = ifcImportOptions.RebarAndRailingAngularDeflection;

                    // One fuzzy factor from the options feeds both the individual and the multiple
                    // setting. The feature settings further down follow the same pattern.
                    imf.FuzzyFactorGeometryIndividual = ifcImportOptions.FuzzyFactorGeometry;
                    imf.FuzzyFactorGeometryMultiple = ifcImportOptions.FuzzyFactorGeometry;
                   
                    // Maps the viewer's BooleanOperationMode to xBIM's matching enum value. A mode
                    // that matches none of the three branches leaves the model factor as it was.
                    if (ifcImportOptions.BooleanOperationModeGeometry == ViewerXbimInterface.BooleanOperationMode.Multiple)
                    {
                        imf.BooleanOperationModeGeometry = Xbim.Common.Geometry.XbimBooleanOperationMode.Multiple;
                    }
                    else if (ifcImportOptions.BooleanOperationModeGeometry == ViewerXbimInterface.BooleanOperationMode.Individual)
                    {
                        imf.BooleanOperationModeGeometry = Xbim.Common.Geometry.XbimBooleanOperationMode.Individual;
                    }
                    else if (ifcImportOptions.BooleanOperationModeGeometry == ViewerXbimInterface.BooleanOperationMode.MultipleWithIndividualFallback)
                    {
                        imf.BooleanOperationModeGeometry = Xbim.Common.Geometry.XbimBooleanOperationMode.MultipleWithIndividualFallback;
                    }

                    // Topology checking and unification are copied through as plain booleans, here
                    // for geometry and further down for features.
                    if (ifcImportOptions.CheckTopologyGeometry)
                    {
                        imf.CheckTopoStateGeometry = true;
                    }
                    else
                    {
                        imf.CheckTopoStateGeometry = false;
                    }

                    if (ifcImportOptions.UnifyGeometry)
                    {
                        imf.UnifyStateGeometry = true;
                    }
                    else
                    {
                        imf.UnifyStateGeometry = false;
                    }

                    // Feature precision is chosen in priority order. First comes the custom value
                    // from the options. Next comes the suitable target, when the option allows it
                    // and the target is tighter than the file tolerance. Otherwise the file
                    // tolerance read above is used. This choice does not depend on what was
                    // assigned to imf.Precision earlier.
                    if (ifcImportOptions.precisionModeFeature == PrecisionMode.CustomPrecision)
                    {
                        imf.PrecisionFeature = ifcImportOptions.CustomPrecisionFeature;
                        _sceneHandlerDotNET.printConsoleStr("Custom Precision (feature) set to: " + ifcImportOptions.CustomPrecisionFeature.ToString());
                    }
                    else if ( (_allowSuitablePrecisionToBeSet) && (xbimPrecisionInMetres < tolerance) )
                    {
                        imf.PrecisionFeature = xbimPrecisionInMetres;
                    }
                    else
                    {
                        imf.PrecisionFeature = tolerance;
                    }

                    imf.FuzzyFactorFeatureIndividual = ifcImportOptions.FuzzyFactorFeature;
                    imf.FuzzyFactorFeatureMultiple = ifcImportOptions.FuzzyFactorFeature;
                    // As for geometry, a feature mode outside the three handled values leaves
                    // BooleanOperationModeFeature unchanged.
                    if (ifcImportOptions.BooleanOperationModeFeature == ViewerXbimInterface.BooleanOperationMode.Multiple)
                    {
                        imf.BooleanOperationModeFeature = Xbim.Common.Geometry.XbimBooleanOperationMode.Multiple;
                    }
                    else if (ifcImportOptions.BooleanOperationModeFeature == ViewerXbimInterface.BooleanOperationMode.Individual)
                    {
                        imf.BooleanOperationModeFeature = Xbim.Common.Geometry.XbimBooleanOperationMode.Individual;
                    }
                    else if (ifcImportOptions.BooleanOperationModeFeature == ViewerXbimInterface.BooleanOperationMode.MultipleWithIndividualFallback)
                    {
                        imf.BooleanOperationModeFeature = Xbim.Common.Geometry.XbimBooleanOperationMode.MultipleWithIndividualFallback;
                    }

                    if (ifcImportOptions.CheckTopologyFeature)
                    {
                        imf.CheckTopoStateFeature = true;
                    }
                    else
                    {
                        imf.CheckTopoStateFeature = false;
                    }

                    if (ifcImportOptions.UnifyFeature)
                    {
                        imf.UnifyStateFeature = true;
                    }
                    else
                    {
                        imf.UnifyStateFeature = false;
                    }
                }


                sw1.Start();

                // CreateContext always gets true as its second argument in this method. Every
                // attempt passes the same progress delegate.
                bool holesParam = true;
                // With the fallback option, CreateContext first runs with the context's default
                // thread limit. If it throws XbimException, it is retried once with MaxThreads set
                // to 1. Only XbimException is caught. Any other exception, or an exception from
                // the retry, leaves loadIFC.
                if (ifcImportOptions.TryToUseMultiThreadingButFallbackIfError)
                {
                    _sceneHandlerDotNET.printConsoleStr("TryToUseMultiThreadingButFallbackIfError = true");
                    bool fallbackToSingleThreaded = false;
                    try
                    {
                        modelContext.CreateContext(ReportProgressFromXbimDelegate, holesParam);
                    }
                    catch (Xbim.Common.Exceptions.XbimException)
                    {
                        _sceneHandlerDotNET.printConsoleStr("XbimException thrown! Will fallback to single-threaded...");
                        fallbackToSingleThreaded = true;
                    }

                    if (fallbackToSingleThreaded)
                    {
                        // MaxThreads stays at 1 on this context after the retry. The context is
                        // only queried from here on.
                        modelContext.MaxThreads = 1;
                        modelContext.CreateContext(ReportProgressFromXbimDelegate, holesParam);
                    }
                }
                else
                {
                    modelContext.CreateContext(ReportProgressFromXbimDelegate, holesParam);
                }

                // When the fallback runs, the measured time covers both the failed attempt and the
                // retry.
                sw1.Stop();
                double tsms1c = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
                timeInMs1 = tsms1c.ToString("F2") + " ms";
                msg1 = "Time for CreateContext: " + timeInMs1;
                _sceneHandlerDotNET.printConsoleStr(msg1);
                sw1.Reset();

                _sceneHandlerDotNET.printConsoleStr(" ");
                _sceneHandlerDotNET.printConsoleStr("----- xBIM DBG Info - BEGIN -----");

                // _dbgOutput is read from the model context and may be null. In that case only the
                // banner lines are printed.
                if (null != modelContext._dbgOutput)
                {
                    foreach (String dbgStr in modelContext._dbgOutput)
                    {
                        _sceneHandlerDotNET.printConsoleStr(dbgStr);
                    }
                }

                _sceneHandlerDotNET.printConsoleStr("----- xBIM DBG Info - END -----");
                _sceneHandlerDotNET.printConsoleStr(" ");
                _sceneHandlerDotNET.printConsoleStr("----- xBIM logging - BEGIN -----");

                // Enumerating a ConcurrentQueue walks a snapshot and removes nothing, so the
                // messages stay queued after printing. The queue holds whatever has arrived up to
                // this point in the load.
                foreach (String logMessageStr in _xBIM_log_messages)
                {
                    _sceneHandlerDotNET.printConsoleStr(logMessageStr);
                }

                _sceneHandlerDotNET.printConsoleStr("----- xBIM logging - END -----");
                _sceneHandlerDotNET.printConsoleStr(" ");
            }

            // Both routes continue from here. OneMetre is kept as a double and as a float. The
            // double divides the world-matrix offsets and the float divides per-object offsets,
            // turning model units into metres. Example: OneMetre 1000 and an offset of 2500 give
            // 2.5.
            _oneMetreD = theModel.ModelFactors.OneMetre;
            _oneMetre = (float)theModel.ModelFactors.OneMetre;
            // The threshold is scaled from its value in metres on each load. Example: a
            // threshold of 1000 in a millimetre model (OneMetre 1000) becomes 1,000,000.
            _additionalOffsetThreshold = _additionalOffsetThresholdMetres * _oneMetreD;

            _sceneHandlerDotNET.printConsoleStr("_oneMetreD:");
            _sceneHandlerDotNET.printConsoleStr(_oneMetreD.ToString());

            _sceneHandlerDotNET.printConsoleStr("ModelFactors.OneMeter: " + theModel.ModelFactors.OneMeter.ToString());
            _sceneHandlerDotNET.printConsoleStr("ModelFactors.OneMilliMeter: " + theModel.ModelFactors.OneMilliMeter.ToString());

            sw1.Start();
            // The offset vector is set back to zero before the regions are read. A model with no
            // context region therefore gets a zero offset and cannot inherit one from an earlier
            // load.
            XbimVector3D? translationVectorMeters = null;
            _additionalOffsetVec = new XbimVector3D();
            // The geometry store is read inside a using block, so the read is closed before the
            // method continues.
            using (var geomReadStore = theModel.GeometryStore.BeginRead())
            {
                // Regions from every geometry context are flattened into one list.
                List<XbimRegion> regions = geomReadStore.ContextRegions.SelectMany(r=> r).ToList();

                if (null != regions)
                {                    
                    _sceneHandlerDotNET.printConsoleStr("Context Regions List size: " + regions.Count.ToString());

                    // The region with the largest Population is chosen. On a tie, the stable
                    // OrderByDescending keeps the one that came first, and an empty list gives
                    // null, which skips the offset.
                    var biggest = regions
                      .OrderByDescending(r => r.Population)
                      .FirstOrDefault();

                    if (null != biggest)
                    {
                        XbimPoint3D xbpt = biggest.Centre;
                        _sceneHandlerDotNET.printConsoleStr("Context Region (biggest.Centre): " + "X=" + xbpt.X.ToString() + ", Y=" + xbpt.Y.ToString() + ", Z=" + xbpt.Z.ToString());
                        // The region centre is kept twice: divided by OneMetre for the log in
                        // metres, and unchanged in model units as the candidate offset. Example:
                        // centre (500000, 200000, 0) in a millimetre model gives (500, 200, 0)
                        // metres.
                        translationVectorMeters = new XbimVector3D(xbpt.X / _oneMetreD, xbpt.Y / _oneMetreD, xbpt.Z / _oneMetreD);

                        _additionalOffsetVec = new XbimVector3D(xbpt.X, xbpt.Y, xbpt.Z);
                        _sceneHandlerDotNET.printConsoleStr("_additionalOffsetVec: " + "X=" + _additionalOffsetVec.X.ToString() + ", Y=" + _additionalOffsetVec.Y.ToString() + ", Z=" + _additionalOffsetVec.Z.ToString());
                    }
                }
            }
            sw1.Stop();
            double tsms1d = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
            timeInMs1 = tsms1d.ToString("F2") + " ms";
            msg1 = "Time to extract Context Region: " + timeInMs1;
            _sceneHandlerDotNET.printConsoleStr(msg1);
            sw1.Reset();

            String xyzStr2;
            _sceneHandlerDotNET.printConsoleStr("Context region trans (meters):");
            if (null != translationVectorMeters)
            {
                xyzStr2 = "X=" + translationVectorMeters.Value.X.ToString() + ", Y=" + translationVectorMeters.Value.Y.ToString() + ", Z=" + translationVectorMeters.Value.Z.ToString();
                _sceneHandlerDotNET.printConsoleStr(xyzStr2);
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("translation is null!");
            }

            _performAdditionalOffset = false;
            if (_allowAdditionalOffset)
            {
                // Recentring starts when any single axis of the centre exceeds the scaled
                // threshold in absolute value. One far axis is enough. Example: with a threshold
                // of 1,000,000, a centre of (10, 1,500,000, 0) triggers it.
                if (Math.Abs(_additionalOffsetVec.X) > _additionalOffsetThreshold || Math.Abs(_additionalOffsetVec.Y) > _additionalOffsetThreshold || Math.Abs(_additionalOffsetVec.Z) > _additionalOffsetThreshold)
                {
                    // _performAdditionalOffset is cleared before this check on every load, so it
                    // is only set when this model is far from the origin.
                    _performAdditionalOffset = true;
                    _sceneHandlerDotNET.printConsoleStr("Performing additional offset!");
                    // The three components are also copied into separate fields, which keep their
                    // values after the method returns.
                    _additionalOffsetX = _additionalOffsetVec.X;
                    _additionalOffsetY = _additionalOffsetVec.Y;
                    _additionalOffsetZ = _additionalOffsetVec.Z;
                }
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("Not allowing additional offset (setting).");
            }
            
            // WCS_Matrix holds the world matrix found by the model context. Its Translation and
            // Offset parts are printed after division by OneMetre, so the log shows metres.
            XbimMatrix3D xbimWCS = modelContext.WCS_Matrix;
            _sceneHandlerDotNET.printConsoleStr("WorldCoordinateSystem (WCS matrix):");
            xyzStr2 = "[Translation (meters)] X=" + (xbimWCS.Translation.X / _oneMetreD).ToString() + ", Y=" + (xbimWCS.Translation.Y / _oneMetreD).ToString() + ", Z=" + (xbimWCS.Translation.Z / _oneMetreD).ToString();
            _sceneHandlerDotNET.printConsoleStr(xyzStr2);
            xyzStr2 = "[Offset (meters)] X=" + (xbimWCS.OffsetX / _oneMetreD).ToString() + ", Y=" + (xbimWCS.OffsetY / _oneMetreD).ToString() + ", Z=" + (xbimWCS.OffsetZ / _oneMetreD).ToString();
            _sceneHandlerDotNET.printConsoleStr(xyzStr2);
            // When recentring is on, the offset translation is multiplied in front of the world
            // matrix. That matrix, kept in doubles, then carries the large translation to
            // setCurrentGroupXbimWCS_D and to ExtractBuildingStoreys.
            if (_performAdditionalOffset)
            {
                xbimWCS = XbimMatrix3D.CreateTranslation(_additionalOffsetVec.X, _additionalOffsetVec.Y, _additionalOffsetVec.Z) * xbimWCS;
                xyzStr2 = "[Offset (meters) (including additional] X=" + (xbimWCS.OffsetX / _oneMetreD).ToString() + ", Y=" + (xbimWCS.OffsetY / _oneMetreD).ToString() + ", Z=" + (xbimWCS.OffsetZ / _oneMetreD).ToString();
                _sceneHandlerDotNET.printConsoleStr(xyzStr2);
            }


            // Only the first IfcApplication is examined. If its full name contains "SketchUp",
            // with case kept, the flag is passed to every extractFromShapeGeom, importIfcProduct
            // and importAggregationParent call below.
            bool productionIsSketchup = false;
            _sceneHandlerDotNET.printConsoleStr("Extracting IfcApplication...");
            IfcApplication app = null;
            // This lookup, and the IfcSite and IfcBuilding lookups below, use IFC2x3 classes. The
            // project lookup uses the IFC4 interface IIfcProject.
            foreach (IfcApplication app1 in theModel.Instances.OfType<IfcApplication>())
            {
                app = app1;
                break;
            }

            _sceneHandlerDotNET.printConsoleStr("Extracting IfcApplication......");
            
            if (null != app)
            {
                if (null != app.ApplicationFullName)
                {
                    String ifcPAstr = app.ApplicationFullName;
                    if (ifcPAstr.Contains("SketchUp"))
                    {
                        productionIsSketchup = true;
                    }
                    _sceneHandlerDotNET.printConsoleStr("IFC Application name: " + ifcPAstr);
                }
            }

            sw1.Start();
            // The first project's GlobalId becomes _ifcProjectGuid, which endModelImport receives
            // as the project id, with "Unknown" used when the field is null. Its lookup time is
            // printed.
            foreach (IIfcProject ifcProject in theModel.Instances.OfType<Xbim.Ifc4.Interfaces.IIfcProject>())
            {
                var ifcGuid = ifcProject.GlobalId;
                if (null != ifcGuid)
                {
                    _ifcProjectGuid = ifcGuid.ToString();
                }
                break;
            }
            sw1.Stop();
            double tsms1e = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
            timeInMs1 = tsms1e.ToString("F2") + " ms";
            msg1 = "Time to get IfcProject guid: " + timeInMs1;
            _sceneHandlerDotNET.printConsoleStr(msg1);

            if (null != _ifcProjectGuid)
            {
                _sceneHandlerDotNET.printConsoleStr("IfcProject Guid: " + _ifcProjectGuid);
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("Could NOT extract IfcProject Guid!");
            }
            sw1.Reset();

            // Keeps the EntityLabel of the first site's placement in _ifcSitePlacementId. A site
            // without a placement leaves the field unchanged, and the loop stops after the first
            // site either way.
            foreach (IfcSite ifcSite in theModel.Instances.OfType<IfcSite>())
            {
                var sitePlacement = ifcSite.ObjectPlacement;
                if (null != sitePlacement)
                {
                    _ifcSitePlacementId = sitePlacement.EntityLabel;
                }
                break;
            }


            // Filled only when useNewCoordApproach is false. On that route, the chain of the first
            // building's local placement drives the group placement set further down.
            List<PlacementTransformation> placementTransforms = new List<PlacementTransformation>();
            if (false == useNewCoordApproach)
            {
                foreach (IfcSite ifcSite in theModel.Instances.OfType<IfcSite>())
                {
                    var sitePlacement = ifcSite.ObjectPlacement;
                    if (null != sitePlacement)
                    {
                        var siteLocalPlacement = sitePlacement as IfcLocalPlacement;
                        if (null != siteLocalPlacement)
                        {
                            traversePlacementTransforms(placementTransforms, siteLocalPlacement);
                        }
                    }
                    break;
                }
            }
            

            List<PlacementTransformation> placementTransforms2 = new List<PlacementTransformation>();
            if (false == useNewCoordApproach)
            {
                foreach (IfcBuilding ifcBuilding in theModel.Instances.OfType<IfcBuilding>())
                {
                    var bdgPlacement = ifcBuilding.ObjectPlacement;
                    if (null != bdgPlacement)
                    {
                        var bdgLocalPlacement = bdgPlacement as IfcLocalPlacement;
                        if (null != bdgLocalPlacement)
                        {
                            traversePlacementTransforms(placementTransforms2, bdgLocalPlacement);
                        }
                    }
                    break;
                }
            }

            // With proxy prototype ids enabled, the counter and the name-to-id map restart for
            // each load, so the map starts empty.
            if (_useProxyPrototypeIds)
            {
                _proxyPrototypeIdCounter = 0;
                _proxyPrototypeIdDict = new Dictionary<String, int>();
            }

            bool brIterateEntitiesFirst = false;
            bool brCreateFragsFirst = false;
            int numEntities = 0;

            // With caching on, the later loops read a product's type object id from
            // _generalInfoDict instead of querying the model.
            _usePropSetCaching = true;

            if (extractPropertySets)
            {
                _sceneHandlerDotNET.printConsoleStr("extractPropertySets = true");
            }
            else
            {
                _sceneHandlerDotNET.printConsoleStr("extractPropertySets = false");
            }

            // CacheAllPropertiesFromFile returns its element count through the ref argument. That
            // count becomes the progress maximum and the divisor for the progress steps.
            sw1.Start();
            if ( (brCreateFragsFirst) || (brIterateEntitiesFirst) )
            {
                CacheAllPropertiesFromFile(theModel, extractPropertySets, importIfcSpace, ref numEntities);
            }
            else
            {
                CacheAllPropertiesFromFile(theModel, extractPropertySets, importIfcSpace, ref numEntities);
            }
            
            sw1.Stop();
            double tsms1f = (double)sw1.ElapsedTicks / Stopwatch.Frequency * 1000.0;
            timeInMs1 = tsms1f.ToString("F2") + " ms";
            msg1 = "Time to extract PropertySets: " + timeInMs1;
            _sceneHandlerDotNET.printConsoleStr(msg1);
            msg1 = "Number of IFC elements: " + numEntities.ToString();
            _sceneHandlerDotNET.printConsoleStr(msg1);
            sw1.Reset(); 
            
            _sceneHandlerDotNET.printConsoleStr("ExtractBuildingStoreys - BEGIN");
            // Storeys are extracted before any begin call reaches the scene handler. They receive
            // the bare file name and the world matrix with any recentring offset included.
            ExtractBuildingStoreys(theModel, fileName, xbimWCS);
            _sceneHandlerDotNET.printConsoleStr("ExtractBuildingStoreys - END");

            // The range changes from 0 to 100 to the cached element count, so the product loops
            // can set the value straight from their running counter.
            if (null != _theProgressBar)
            {
                _theProgressBar.Visible = true;
                _theProgressBar.Show();
                _theProgressBar.Minimum = 0;
                _theProgressBar.Maximum = numEntities;
                String xxxyyyzzz = "numberOfIfcElement=";
                xxxyyyzzz += numEntities.ToString();
                _sceneHandlerDotNET.printConsoleStr(xxxyyyzzz);
                _theProgressBar.Value = 0;
            }
            
            // beginModelImport is told whether this load adds to the existing scene, which is the
            // case when appending or linking. The IfcSite group pushed here and the IfcBuilding
            // group pushed below are both popped after the product loop, before endModelImport.
            if (_useNewModelImportInterface)
            {
                if (appendFile || createLink)
                {
                    _sceneHandlerDotNET.beginModelImport("IFC", true);
                }
                else
                {
                    _sceneHandlerDotNET.beginModelImport("IFC", false);
                }                
                _sceneHandlerDotNET.pushGroup("IfcSite");
            }
            else
            {
                // On this route the begin call depends on appendFile, and a link object with id 0
                // is opened when createLink is set. Only IfcBuilding is pushed, and one popGroup
                // closes it after the loop.
                if (appendFile)
                {
                    _sceneHandlerDotNET.beginAppendImport();
                }
                else
                {
                    _sceneHandlerDotNET.beginImport();
                }
                if (createLink)
                {
                    _sceneHandlerDotNET.beginLinkObject(0);
                }                
            }
            _sceneHandlerDotNET.pushGroup("IfcBuilding");

            // Rotation terms pass through unchanged. The three offsets are divided by OneMetre so
            // the group is placed in metres, and all values stay doubles on this call. Example: an
            // OffsetX of 500000 in a millimetre model is sent as 500.
            if (useNewCoordApproach)
            {
                _sceneHandlerDotNET.setCurrentGroupXbimWCS_D(
                        (xbimWCS.M11), (xbimWCS.M12), (xbimWCS.M13), (xbimWCS.M14),
                        (xbimWCS.M21), (xbimWCS.M22), (xbimWCS.M23), (xbimWCS.M24),
                        (xbimWCS.M31), (xbimWCS.M32), (xbimWCS.M33), (xbimWCS.M34),
                        (xbimWCS.OffsetX / _oneMetreD), (xbimWCS.OffsetY / _oneMetreD), (xbimWCS.OffsetZ / _oneMetreD), (xbimWCS.M44)
                        );
            }
            else
            {
                // The group placement is reset and then fed one step per placement: axis,
                // reference direction and location. Only the location is scaled to metres, and
                // every value is cast to float.
                _sceneHandlerDotNET.initCurrentGroupPlacement3D();
                foreach (PlacementTransformation ptr in placementTransforms2)
                {
                    _sceneHandlerDotNET.addCurrentGroupPlacement3D(
                            (float)ptr._axis.X, (float)ptr._axis.Y, (float)ptr._axis.Z,
                            (float)ptr._refDir.X, (float)ptr._refDir.Y, (float)ptr._refDir.Z,
                            ((float)ptr._location.X / _oneMetre), ((float)ptr._location.Y / _oneMetre), ((float)ptr._location.Z / _oneMetre)
                        );
                }
            }


            // With useMaterialsFromBean false, extractMaterials runs once here, before any product
            // is imported.
            bool useMaterialsFromBean = false;
            if (false == useMaterialsFromBean)
            {
                extractMaterials(theModel, modelContext);
            }

            _sceneHandlerDotNET.printConsoleStr("BEFORE - Iterate elements");
            // ifcPrCount keeps the cached element count for the progress steps. numEntities
            // restarts at zero as the running product counter.
            int ifcPrCount = numEntities;
            numEntities = 0;
            // One of the four product loops runs, chosen in order by brCreateFragsFirst,
            // brIterateEntitiesFirst, _handleAggregation, or the last else. Whichever runs must
            // leave the scene handler's begin/end and push/pop calls balanced.
            if ((brCreateFragsFirst))
            {
                foreach (IfcProduct ifcProduct in theModel.Instances.OfType<IfcProduct>())
                {
                    if (null != _theProgressBar)
                    {
                        _theProgressBar.Value = numEntities;
                        _theProgressBar.Refresh();
                    }

                    numEntities++;

                    // Opening elements are never emitted as products. Only sites, flagged through
                    // processAsIfcSite, and IfcElement subtypes get past this filter.
                    if (ifcProduct is IfcOpeningElement)
                    {
                        continue;
                    }

                    bool processAsIfcSite = false;
                    if (ifcProduct is IfcSite)
                    {
                        processAsIfcSite = true;
                    }
                    else // Filter
                    {
                        if (false == (ifcProduct is IfcElement))
                        {
                            continue;
                        }
                    }

                    IEnumerable<XbimShapeInstance> shapeInstances = modelContext.ShapeInstancesOf(ifcProduct);

                    // With merged prototypes, each qualifying shape instance becomes its own scene
                    // object. Its mesh is written out and its whole transformation is set on that
                    // object, so nothing is shared between instances.
                    if (useMergePrototype)
                    {
                        foreach (XbimShapeInstance shapeInstance in shapeInstances)
                        {
                            // Shapes with the OpeningsAndAdditionsExcluded representation type are
                            // skipped. The shape loops further down apply the same filter.
                            if (shapeInstance.RepresentationType != XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded)
                            {
                                _sceneHandlerDotNET.beginSceneObject(0, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType


                                _sceneHandlerDotNET.beginTriangleMesh();

                                XbimMatrix3D m;
                                m = new XbimMatrix3D();
                                m = shapeInstance.Transformation;

                                IXbimShapeGeometryData shapeGeom = modelContext.ShapeGeometry(shapeInstance.ShapeGeometryLabel);
                                

                                bool noAddOffset = false;
                                if (_performAdditionalOffset)
                                {
                                    // Half the recentring threshold decides whether this
                                    // instance's own matrix holds the far offset. Example: a
                                    // threshold of 1,000,000 gives 500,000. An instance at OffsetX
                                    // 600,000 has the offset subtracted from its matrix. One at
                                    // 200,000 keeps its matrix and passes noAddOffset true to
                                    // extractFromShapeGeom.
                                    double threshold = _additionalOffsetThreshold / 2.0;

                                    if ( (Math.Abs(m.OffsetX) > threshold) || (Math.Abs(m.OffsetY) > threshold) || (Math.Abs(m.OffsetZ) > threshold) )
                                    {
                                        XbimMatrix3D xbimNegTranslation = XbimMatrix3D.CreateTranslation(-_additionalOffsetVec.X, -_additionalOffsetVec.Y, -_additionalOffsetVec.Z);
                                        m = m * xbimNegTranslation;
                                    }
                                    else
                                    {
                                        noAddOffset = true;
                                    }

                                }

                                extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, useMaterialsFromBean, productionIsSketchup, false, false, noAddOffset);

                                _sceneHandlerDotNET.endTriangleMesh();

                                // Each offset is cast to float before the division by OneMetre, so
                                // a large raw offset loses digits in the cast. Subtracting the
                                // recentring offset above keeps the value small before it is cast.
                                _sceneHandlerDotNET.setMatrix(
                                    (float)(m.M11), (float)(m.M12), (float)(m.M13), (float)(m.M14),
                                    (float)(m.M21), (float)(m.M22), (float)(m.M23), (float)(m.M24),
                                    (float)(m.M31), (float)(m.M32), (float)(m.M33), (float)(m.M34),
                                    ((float)m.OffsetX / _oneMetre), ((float)m.OffsetY / _oneMetre), ((float)m.OffsetZ / _oneMetre), (float)(m.M44)
                                    );

                                _sceneHandlerDotNET.endSceneObject();
                            }
                        }

                        continue;
                    }

                    // Without merged prototypes, the qualifying shapes are counted and the first
                    // shape's geometry label and transform are noted. That label names the
                    // prototype and that transform places the one instance.
                    bool includeOpenings = false;
                    bool alwaysBeginSceneObject = false;
                    bool alwaysEndSceneObjectAsPrototype = false;
                    int shapeInstanceCounter = 0;
                    int firstShapeGeometryLabel = -1;
                    XbimMatrix3D firstInstTrans = new XbimMatrix3D();
                    foreach (XbimShapeInstance shapeInstance in shapeInstances)
                    {
                        if ( (includeOpenings) || (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded) )
                        {
                            if (-1 == firstShapeGeometryLabel)
                            {
                                firstShapeGeometryLabel = shapeInstance.ShapeGeometryLabel;
                                firstInstTrans = shapeInstance.Transformation;
                            }
                            shapeInstanceCounter++;
                        }
                    }
 

                    if (shapeInstanceCounter >= 1)
                    {
                        {
                            // A prototype is built only when none exists yet for this file and
                            // label. Its mesh combines the geometry of every qualifying shape of
                            // the product. A later product whose first shape has the same label
                            // reuses it as an instance.
                            if (false == _sceneHandlerDotNET.hasPrototypeById(theFileName, firstShapeGeometryLabel))
                            {
                                alwaysEndSceneObjectAsPrototype = true;
                            }

                            if ((alwaysEndSceneObjectAsPrototype) || (alwaysBeginSceneObject))
                            {                                
                                _sceneHandlerDotNET.beginSceneObject(0, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType

                                _sceneHandlerDotNET.beginTriangleMesh();

                                int shapeInstanceCounter2 = 0;

                                foreach (XbimShapeInstance shapeInstance in shapeInstances)
                                {
                                    if ((includeOpenings) || (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded))
                                    {
                                        shapeInstanceCounter2++;

                                        IXbimShapeGeometryData shapeGeom = modelContext.ShapeGeometry(shapeInstance.ShapeGeometryLabel);

                                        if (useMaterialsFromBean)
                                        {
                                            extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, true, productionIsSketchup, processAsIfcSite, false, false);
                                        }
                                        else
                                        {
                                            extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, false, productionIsSketchup, processAsIfcSite, false, false);
                                        }
                                    }
                                }
                                

                                _sceneHandlerDotNET.endTriangleMesh();
                            }

                            // alwaysBeginSceneObject is set to false above. So a freshly built
                            // object is ended as a prototype, and in both cases an instance
                            // referring to the first label follows.
                            if (alwaysBeginSceneObject)
                            {
                                _sceneHandlerDotNET.setMatrix(
                                (float)(firstInstTrans.M11), (float)(firstInstTrans.M12), (float)(firstInstTrans.M13), (float)(firstInstTrans.M14),
                                (float)(firstInstTrans.M21), (float)(firstInstTrans.M22), (float)(firstInstTrans.M23), (float)(firstInstTrans.M24),
                                (float)(firstInstTrans.M31), (float)(firstInstTrans.M32), (float)(firstInstTrans.M33), (float)(firstInstTrans.M34),
                                ((float)firstInstTrans.OffsetX / _oneMetre), ((float)firstInstTrans.OffsetY / _oneMetre), ((float)firstInstTrans.OffsetZ / _oneMetre), (float)(firstInstTrans.M44)
                                );

                                _sceneHandlerDotNET.endSceneObject();
                            }
                            else if (alwaysEndSceneObjectAsPrototype)
                            {
                                _sceneHandlerDotNET.endSceneObjectAsPrototype(theFileName, firstShapeGeometryLabel);
                            }

                            if (false == alwaysBeginSceneObject)
                            {
                                _sceneHandlerDotNET.beginInstance(0, theFileName, firstShapeGeometryLabel, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType

                                _sceneHandlerDotNET.setInstanceMatrix(
                                                                       ((float)firstInstTrans.M11), (float)(firstInstTrans.M12), (float)(firstInstTrans.M13), (float)(firstInstTrans.M14),
                                                                        (float)(firstInstTrans.M21), (float)(firstInstTrans.M22), (float)(firstInstTrans.M23), (float)(firstInstTrans.M24),
                                                                        (float)(firstInstTrans.M31), (float)(firstInstTrans.M32), (float)(firstInstTrans.M33), (float)(firstInstTrans.M34),
                                                                            ((float)firstInstTrans.OffsetX / _oneMetre), ((float)firstInstTrans.OffsetY / _oneMetre), ((float)firstInstTrans.OffsetZ / _oneMetre), (float)(firstInstTrans.M44)
                                    );
                                // Property data is written between beginInstance and endInstance,
                                // so it attaches to this instance.
                                if (extractPropertySets)
                                {
                                    addGeneralInfoFromElement(ifcProduct, false, false);
                                    addPropertySetsFromElement(ifcProduct, false);
                                    addPropertySetsFromType(ifcProduct, false, false);
                                    addQuantitiesFromElement(ifcProduct, false);
                                }

                                _sceneHandlerDotNET.endInstance();
                            }

                        }
                    }
                }
            }
            else if (brIterateEntitiesFirst)
            {
                // Like the loop above, this loop builds prototypes and instances, but it groups
                // products with several shapes and attaches type properties through property
                // holders.
                foreach (IfcProduct ifcProduct in theModel.Instances.OfType<IfcProduct>())
                {
                    if (null != _theProgressBar)
                    {
                        _theProgressBar.Value = numEntities;
                        _theProgressBar.Refresh();
                    }

                    numEntities++;

                    if (ifcProduct is IfcOpeningElement)
                    {
                        continue;
                    }

                    bool processAsIfcSite = false;
                    if (ifcProduct is IfcSite)
                    {
                        processAsIfcSite = true;
                    }
                    else // Filter
                    {
                        if (false == (ifcProduct is IfcElement))
                        {
                            continue;
                        }
                    }

                    IEnumerable<XbimShapeInstance> shapeInstances = modelContext.ShapeInstancesOf(ifcProduct);
                    
                    if (useMergePrototype)
                    {
                        foreach (XbimShapeInstance shapeInstance in shapeInstances)
                        {
                            if (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded)
                            {
                                _sceneHandlerDotNET.beginSceneObject(0, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType

                                _sceneHandlerDotNET.beginTriangleMesh();

                                XbimMatrix3D m;
                                m = new XbimMatrix3D();
                                m = shapeInstance.Transformation;

                                IXbimShapeGeometryData shapeGeom = modelContext.ShapeGeometry(shapeInstance.ShapeGeometryLabel);

                                extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, useMaterialsFromBean, productionIsSketchup, false, false, false);

                                _sceneHandlerDotNET.endTriangleMesh();

                                _sceneHandlerDotNET.setMatrix(
                                    (float)(m.M11), (float)(m.M12), (float)(m.M13), (float)(m.M14),
                                    (float)(m.M21), (float)(m.M22), (float)(m.M23), (float)(m.M24),
                                    (float)(m.M31), (float)(m.M32), (float)(m.M33), (float)(m.M34),
                                    ((float)m.OffsetX / _oneMetre), ((float)m.OffsetY / _oneMetre), ((float)m.OffsetZ / _oneMetre), (float)(m.M44));

                                _sceneHandlerDotNET.endSceneObject();
                            }
                        }

                        continue;
                    }

                    bool includeOpenings = false;
                    bool alwaysBeginSceneObject = false;
                    bool alwaysEndSceneObjectAsPrototype = false;
                    int shapeInstanceCounter = 0;
                    int firstShapeGeometryLabel = -1;
                    XbimMatrix3D firstInstTrans = new XbimMatrix3D();
                    foreach (XbimShapeInstance shapeInstance in shapeInstances)
                    {
                        if ((includeOpenings) || (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded))
                        {
                            if (-1 == firstShapeGeometryLabel)
                            {
                                firstShapeGeometryLabel = shapeInstance.ShapeGeometryLabel;
                                firstInstTrans = shapeInstance.Transformation;
                            }
                            shapeInstanceCounter++;
                        }
                    }

                    if (shapeInstanceCounter >= 1)
                    {
                        bool useSceneObjectGroup = false;
                        // A product with two or more qualifying shapes becomes a scene-object
                        // group with one instance per shape. With exactly one shape it takes the
                        // single-instance path below.
                        if (shapeInstanceCounter > 1)
                        {
                            useSceneObjectGroup = true;
                        }

                        bool defineObjType = false;
                        int typeObjectId = 0;
                        // A type object's property sets are stored once per file in a property
                        // holder keyed by the type's EntityLabel. They are then copied into each
                        // product of that type with transferPropsFromPropertyHolder. A label of 0
                        // or less means no type, and no holder is made or used.
                        if (extractPropertySets)
                        {
                            if (_usePropSetCaching)
                            {
                                IfcGeneralInfo genInfoP;
                                if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out genInfoP))
                                {
                                    if (null != genInfoP)
                                    {
                                        typeObjectId = genInfoP.TypeObjectEntityLabel;
                                    }
                                }
                            }
                            else
                            {
                                typeObjectId = getIfcTypeObjectId_2x3(ifcProduct);
                            }

                            if (typeObjectId > 0)
                            {
                                defineObjType = true;
                                if (false == _sceneHandlerDotNET.hasPropertyHolder(theFileName, typeObjectId))
                                {
                                    // addPropertySetsFromType_2x3 writes into the holder opened
                                    // here. endPropertyHolder then registers the holder under the
                                    // file and type label.
                                    _sceneHandlerDotNET.beginPropertyHolder(typeObjectId.ToString());
                                    addPropertySetsFromType_2x3(ifcProduct, false, true);
                                    _sceneHandlerDotNET.endPropertyHolder(theFileName, typeObjectId);
                                }
                            }
                        }

                        if (useSceneObjectGroup)
                        {
                            // The group is named after the product's class and marked as a
                            // scene-object group. It is popped after its properties are set.
                            _sceneHandlerDotNET.pushGroup(ifcProduct.GetType().Name);
                            _sceneHandlerDotNET.setCurrentGroupAsSceneObjectGroup(true);

                            foreach (XbimShapeInstance shapeInstance in shapeInstances)
                            {
                                // Inside a group, each shape gets a prototype keyed by its own
                                // geometry label, so a shape whose label was already built as a
                                // prototype is reused. This filter does not consult
                                // includeOpenings.
                                if (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded)
                                {
                                    int shapeGeometryLabel = shapeInstance.ShapeGeometryLabel;
                                    XbimMatrix3D instTrans;
                                    instTrans = new XbimMatrix3D();
                                    instTrans = shapeInstance.Transformation;

                                    bool createPrototype = false;
                                    if (false == _sceneHandlerDotNET.hasPrototypeById(theFileName, shapeGeometryLabel))
                                    {
                                        createPrototype = true;
                                    }

                                    if (createPrototype)
                                    {
                                        _sceneHandlerDotNET.beginSceneObject(0, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType
                                        _sceneHandlerDotNET.beginTriangleMesh();

                                        IXbimShapeGeometryData shapeGeom = modelContext.ShapeGeometry(shapeInstance.ShapeGeometryLabel);
                                        extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, false, productionIsSketchup, processAsIfcSite, false, false);

                                        _sceneHandlerDotNET.endTriangleMesh();
                                        _sceneHandlerDotNET.endSceneObjectAsPrototype(theFileName, shapeGeometryLabel);
                                    }

                                    _sceneHandlerDotNET.beginInstance(0, theFileName, shapeGeometryLabel, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType
                                    _sceneHandlerDotNET.setInstanceMatrix(
                                        (float)(instTrans.M11), (float)(instTrans.M12), (float)(instTrans.M13), (float)(instTrans.M14),
                                        (float)(instTrans.M21), (float)(instTrans.M22), (float)(instTrans.M23), (float)(instTrans.M24),
                                        (float)(instTrans.M31), (float)(instTrans.M32), (float)(instTrans.M33), (float)(instTrans.M34),
                                        ((float)instTrans.OffsetX / _oneMetre), ((float)instTrans.OffsetY / _oneMetre), ((float)instTrans.OffsetZ / _oneMetre), (float)(instTrans.M44));
                                    _sceneHandlerDotNET.endInstance();
                                }
                            }

                            // These properties are set after the instances and before popGroup, so
                            // they are attached to the group. The instances inside receive no
                            // property calls of their own.
                            _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsSceneObjectGroup", true, true, false);
                            _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Name", ifcProduct.Name.ToString(), true, false);
                            _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Category", ifcProduct.GetType().Name, true, false);
                            _sceneHandlerDotNET.setIntProperty("BIMXplorer INTERNAL", "Sequence", 0, true, false);

                            addGeneralInfoFromElement_2x3(ifcProduct, true);
                            if (extractPropertySets)
                            {
                                addPropertySetsFromElement_2x3(ifcProduct, true);
                                if (defineObjType)
                                {
                                    _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, typeObjectId, true);
                                }
                                if (false == _usePropSetCaching)
                                {
                                    addQuantitiesFromElement_2x3(ifcProduct, true);
                                }
                            }

                            _sceneHandlerDotNET.popGroup();
                        }
                        else
                        {
                            // A single-shape product follows the same prototype-then-instance
                            // pattern as the first loop. General info is always added, and
                            // property sets only when extraction is on.
                            if (false == _sceneHandlerDotNET.hasPrototypeById(theFileName, firstShapeGeometryLabel))
                            {
                                alwaysEndSceneObjectAsPrototype = true;
                            }

                            if ((alwaysEndSceneObjectAsPrototype) || (alwaysBeginSceneObject))
                            {
                                _sceneHandlerDotNET.beginSceneObject(0, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType

                                _sceneHandlerDotNET.beginTriangleMesh();

                                int shapeInstanceCounter2 = 0;

                                foreach (XbimShapeInstance shapeInstance in shapeInstances)
                                {
                                    if ((includeOpenings) || (shapeInstance.RepresentationType != Xbim.Common.Geometry.XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded))
                                    {
                                        shapeInstanceCounter2++;

                                        IXbimShapeGeometryData shapeGeom = modelContext.ShapeGeometry(shapeInstance.ShapeGeometryLabel);

                                        if (useMaterialsFromBean)
                                        {
                                            extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, true, productionIsSketchup, processAsIfcSite, false, false);
                                        }
                                        else
                                        {
                                            extractFromShapeGeom(shapeGeom, shapeInstance.StyleLabel, false, productionIsSketchup, processAsIfcSite, false, false);
                                        }
                                    }
                                }

                                _sceneHandlerDotNET.endTriangleMesh();
                            }

                            if (alwaysBeginSceneObject)
                            {
                                _sceneHandlerDotNET.setMatrix(
                                (float)(firstInstTrans.M11), (float)(firstInstTrans.M12), (float)(firstInstTrans.M13), (float)(firstInstTrans.M14),
                                (float)(firstInstTrans.M21), (float)(firstInstTrans.M22), (float)(firstInstTrans.M23), (float)(firstInstTrans.M24),
                                (float)(firstInstTrans.M31), (float)(firstInstTrans.M32), (float)(firstInstTrans.M33), (float)(firstInstTrans.M34),
                                ((float)firstInstTrans.OffsetX / _oneMetre), ((float)firstInstTrans.OffsetY / _oneMetre), ((float)firstInstTrans.OffsetZ / _oneMetre), (float)(firstInstTrans.M44)
                                );

                                _sceneHandlerDotNET.endSceneObject();
                            }
                            else if (alwaysEndSceneObjectAsPrototype)
                            {
                                _sceneHandlerDotNET.endSceneObjectAsPrototype(theFileName, firstShapeGeometryLabel);
                            }

                            if (false == alwaysBeginSceneObject)
                            {
                                _sceneHandlerDotNET.beginInstance(0, theFileName, firstShapeGeometryLabel, ifcProduct.Name.ToString(), ifcProduct.GetType().Name); // Name // ExpressType

                                _sceneHandlerDotNET.setInstanceMatrix(
                                                                       ((float)firstInstTrans.M11), (float)(firstInstTrans.M12), (float)(firstInstTrans.M13), (float)(firstInstTrans.M14),
                                                                        (float)(firstInstTrans.M21), (float)(firstInstTrans.M22), (float)(firstInstTrans.M23), (float)(firstInstTrans.M24),
                                                                        (float)(firstInstTrans.M31), (float)(firstInstTrans.M32), (float)(firstInstTrans.M33), (float)(firstInstTrans.M34),
                                                                            ((float)firstInstTrans.OffsetX / _oneMetre), ((float)firstInstTrans.OffsetY / _oneMetre), ((float)firstInstTrans.OffsetZ / _oneMetre), (float)(firstInstTrans.M44));

                                addGeneralInfoFromElement_2x3(ifcProduct, false);
                                if (extractPropertySets)
                                {
                                    addPropertySetsFromElement_2x3(ifcProduct, false);
                                    if (defineObjType)
                                    {
                                        _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, typeObjectId, false);
                                    }
                                    if (false == _usePropSetCaching)
                                    {
                                        addQuantitiesFromElement_2x3(ifcProduct, false);
                                    }
                                }

                                _sceneHandlerDotNET.endInstance();
                            }
                        }
                    }
                }
            }
            else if (_handleAggregation)
            {
                // Each of the last two loops starts _materialIdByProtoId empty for this load.
                _materialIdByProtoId = new Dictionary<int, int>();
                foreach (IIfcProduct ifcProduct in theModel.Instances.OfType<IIfcProduct>())
                {                   
                    if (null != _theProgressBar)
                    {
                        bool skipThis = true;

                        if (numEntities > 1)
                        {
                            int oldValueP = _theProgressBar.Value;
                            if (numEntities > oldValueP)
                            {
                                // The bar moves only after the second product, and only when the
                                // counter is ahead of the bar by less than 0.15 of the cached
                                // count. Each update brings the bar level with the counter, so the
                                // gap is usually 1. Example: count 1000, counter 5 and bar 4 give
                                // 0.001, so the bar moves to 5. A cached count of zero makes the
                                // float division infinite, so the bar is never moved.
                                if ((float)((float)(numEntities - oldValueP) / (float)ifcPrCount) < 0.15)
                                {
                                    skipThis = false;
                                }
                            }
                        }
                        

                        if (skipThis)
                        {
                            
                        }
                        else
                        {
                            _theProgressBar.Value = numEntities;
                            _theProgressBar.Refresh();
                        }
                        
                    }

                    numEntities++;

                    bool hasBeenAggregated;
                    // Products already imported as part of an aggregate are skipped when the loop
                    // reaches them. Only the key's presence is checked, and the stored flag is not
                    // read.
                    if (_aggregatedObjectsToSkipWhileIterating.TryGetValue(ifcProduct.EntityLabel, out hasBeenAggregated))
                    {
                        continue; // Skipping ifcProduct since it has been aggregated into another object...
                    }

                    bool hasAggregationInfo = false;
                    bool treatAsAggregationParent = false;
                    IfcAggregatesInfo aggrInfo;
                    // A product listed as an aggregate is imported as an aggregation parent only
                    // when it has no shape instances of its own. With any geometry of its own it
                    // is imported like an ordinary product. Shape instances are counted by
                    // enumerating them, and a null sequence counts as zero.
                    if (_aggregatesInfoDict.TryGetValue(ifcProduct.EntityLabel, out aggrInfo))
                    {
                        hasAggregationInfo = true;
                        treatAsAggregationParent = true;
                    }

                    if (hasAggregationInfo)
                    {
                        int numShapeInstances = 0;                        
                        IEnumerable<XbimShapeInstance> shapeInstances = modelContext.ShapeInstancesOf(ifcProduct);
                        if (null != shapeInstances)
                        {
                            foreach (XbimShapeInstance shapeInstance in shapeInstances)
                            {
                                numShapeInstances++;
                            }
                        }
                        if (numShapeInstances > 0)
                        {
                            treatAsAggregationParent = false;
                        }
                    }

                    if (treatAsAggregationParent)
                    {
                        // aggrInfo is passed along with the parent, together with the same file,
                        // space, property, SketchUp and material flags used for ordinary products.
                        importAggregationParent(ifcProduct, aggrInfo, modelContext, theFileName, importIfcSpace, extractPropertySets, productionIsSketchup, useMaterialsFromBean, 0);


                    }
                    else
                    {
                        importIfcProduct(ifcProduct, modelContext, theFileName, importIfcSpace, extractPropertySets, productionIsSketchup, useMaterialsFromBean, 0);
                    }

                    
                }
            }
            else
            {
                _materialIdByProtoId = new Dictionary<int, int>();
                // This loop uses the same progress stepping and product counter as the one above.
                foreach (IIfcProduct ifcProduct in theModel.Instances.OfType<IIfcProduct>())
                {
                    if (null != _theProgressBar)
                    {
                        bool skipThis = true;

                        if (numEntities > 1)
                        {
                            int oldValueP = _theProgressBar.Value;
                            if (numEntities > oldValueP)
                            {
                                if ((float)((float)(numEntities - oldValueP) / (float)ifcPrCount) < 0.15)
                                {
                                    skipThis = false;
                                }
                            }
                        }

                        if (skipThis)
                        {
                        }
                        else
                        {
                            _theProgressBar.Value = numEntities;
                            _theProgressBar.Refresh();
                        }
                    }

                    numEntities++;

                    if (_handleAggregation)
                    {
                        bool hasBeenAggregated;
                        if (_aggregatedObjectsToSkipWhileIterating.TryGetValue(ifcProduct.EntityLabel, out hasBeenAggregated))
                        {
                            continue; // Skipping ifcProduct since it has been aggregated into another object...
                        }

                        IfcAggregatesInfo aggrInfo;
                        if (_aggregatesInfoDict.TryGetValue(ifcProduct.EntityLabel, out aggrInfo))
                        {
                            int numShapeInstances = 0;
                            IEnumerable<XbimShapeInstance> shapeInstances = modelContext.ShapeInstancesOf(ifcProduct);
                            if (null != shapeInstances)
                            {
                                foreach (XbimShapeInstance shapeInstance in shapeInstances)
                                {
                                    numShapeInstances++;
                                }
                            }

                            // An aggregate without geometry of its own becomes an aggregation
                            // group. The parent's properties are set on the group, each related
                            // product is imported inside it, and popGroup closes the group before
                            // the loop moves on.
                            if (numShapeInstances <= 0)
                            {
                                _sceneHandlerDotNET.pushGroup(ifcProduct.GetType().Name);
                                _sceneHandlerDotNET.setCurrentGroupAsAggregationGroup(true);

                                bool defineObjType = false;
                                int typeObjectId = 0;
                                if (extractPropertySets)
                                {
                                    if (_usePropSetCaching)
                                    {
                                        IfcGeneralInfo genInfoP;
                                        if (_generalInfoDict.TryGetValue(ifcProduct.EntityLabel, out genInfoP))
                                        {
                                            if (null != genInfoP)
                                            {
                                                typeObjectId = genInfoP.TypeObjectEntityLabel;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        typeObjectId = getIfcTypeObjectId(ifcProduct);
                                    }                                    

                                    if (typeObjectId > 0)
                                    {
                                        defineObjType = true;
                                        if (false == _sceneHandlerDotNET.hasPropertyHolder(theFileName, typeObjectId))
                                        {
                                            _sceneHandlerDotNET.beginPropertyHolder(typeObjectId.ToString());
                                            addPropertySetsFromType(ifcProduct, false, true);
                                            _sceneHandlerDotNET.endPropertyHolder(theFileName, typeObjectId);
                                        }
                                    }
                                }

                                _sceneHandlerDotNET.setBoolProperty("BIMXplorer INTERNAL", "IsAggregationGroup", true, true, false);

                                _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Name", ifcProduct.Name.ToString(), true, false);
                                _sceneHandlerDotNET.setStringProperty("BIMXplorer INTERNAL", "Category", ifcProduct.GetType().Name, true, false);


                                addGeneralInfoFromElement(ifcProduct, true, false);
                                if (defineObjType)
                                {
                                    _sceneHandlerDotNET.setStringProperty("IfcElement Information", "TypeObjectId", typeObjectId.ToString(), true, false);
                                }

                                if (extractPropertySets)
                                {
                                    addPropertySetsFromElement(ifcProduct, true);
                                    if (defineObjType)
                                    {
                                        _sceneHandlerDotNET.transferPropsFromPropertyHolder(theFileName, typeObjectId, true);
                                    }
                                        
                                }

                                foreach (IIfcProduct ifcProductInAggr in aggrInfo._relatedObjectsList)
                                {
                                    if (useMaterialsFromBean)
                                    {
                                        importIfcProduct(ifcProductInAggr, modelContext, theFileName, importIfcSpace, extractPropertySets, productionIsSketchup, true, 0);
                                    }
                                    else
                                    {
                                        importIfcProduct(ifcProductInAggr, modelContext, theFileName, importIfcSpace, extractPropertySets, productionIsSketchup, false, 0);
                                    }
                                }
                                
                                _sceneHandlerDotNET.popGroup();
                                continue;
                            }
                        }
                    }

                    // Every product that was not handled as an aggregation group above is imported
                    // here with the same flags as in the other loop.
                    importIfcProduct(ifcProduct, modelContext, theFileName, importIfcSpace, extractPropertySets, productionIsSketchup, useMaterialsFromBean, 0);

                    
                }
            }



            _sceneHandlerDotNET.printConsoleStr("AFTER - Iterate elements");

            // These totals are printed once per load, after the product loop.
            _sceneHandlerDotNET.printConsoleStr("_totalNumIndicesCounter:");
            _sceneHandlerDotNET.printConsoleStr(_totalNumIndicesCounter.ToString());
            _sceneHandlerDotNET.printConsoleStr("_totalNumVerticesCounter:");
            _sceneHandlerDotNET.printConsoleStr(_totalNumVerticesCounter.ToString());
            _sceneHandlerDotNET.printConsoleStr("_totalNumFacesCounter:");
            _sceneHandlerDotNET.printConsoleStr(_totalNumFacesCounter.ToString());

            _sceneHandlerDotNET.printConsoleStr("_totalNumIndexedVertices:");
            _sceneHandlerDotNET.printConsoleStr(_totalNumIndexedVertices.ToString());
            _sceneHandlerDotNET.printConsoleStr("_totalNumIndexedIndices:");
            _sceneHandlerDotNET.printConsoleStr(_totalNumIndexedIndices.ToString());


            // The two pops close IfcBuilding and then IfcSite. endModelImport receives the full
            // path, the project GlobalId and the header time stamp, with "Unknown" for either one
            // that is missing, and passes rebuildBvhAndUploadToGpu through.
            if (_useNewModelImportInterface)
            {
                _sceneHandlerDotNET.popGroup();
                _sceneHandlerDotNET.popGroup();

                String lastProjectId = "Unknown";
                if (null != _ifcProjectGuid)
                {
                    lastProjectId = _ifcProjectGuid;
                }
                String lastTimeStamp = "Unknown";
                if (null != _ifcTimeStamp)
                {
                    lastTimeStamp = _ifcTimeStamp;
                }
                _sceneHandlerDotNET.endModelImport(theFileName, "IFC", lastProjectId, lastTimeStamp, rebuildBvhAndUploadToGpu);
               
            }
            else
            {
                if (createLink)
                {
                    // For a link, the first free prototype id for this file is found by probing
                    // upward from 0. Example: with ids 0, 1 and 2 taken, the link uses 3. The link
                    // object opened before the loop is ended as a prototype under that id, and one
                    // link instance of it is placed, with the file path as both key and name.
                    bool firsProtypeNotFoundFlag = true;
                    int linkPrototypeIndex = 0;
                    while (firsProtypeNotFoundFlag)
                    {
                        if (_sceneHandlerDotNET.hasPrototypeById(theFileName, linkPrototypeIndex))
                        {
                            linkPrototypeIndex++;
                        }
                        else
                        {
                            firsProtypeNotFoundFlag = false;
                        }
                    }

                    _sceneHandlerDotNET.popGroup();
                    _sceneHandlerDotNET.endLinkObjectAsPrototype(theFileName, linkPrototypeIndex, theFileName);
                    _sceneHandlerDotNET.beginLinkInstance(0, theFileName, linkPrototypeIndex, theFileName, "IfcLink");
                    _sceneHandlerDotNET.endLinkInstance();
                }
                else
                {
                    _sceneHandlerDotNET.popGroup();
                }

                // The end call matches the begin call made before the loop. The link flag is
                // passed along when appending.
                if (appendFile)
                {
                    _sceneHandlerDotNET.endAppendImport(createLink, rebuildBvhAndUploadToGpu);
                }
                else
                {
                    _sceneHandlerDotNET.endImport();
                }
            }

            // Close, Dispose and the temporary-file delete each have their own try block. A
            // failure in one is printed as a warning and the later steps still run.
            try
            {
                theModel.Close();
            }
            catch
            {
                _sceneHandlerDotNET.printConsoleStr("WARNING - Exception when calling theModel.Close()");
            }
            
            try
            {
                theModel.Dispose();
            }
            catch
            {
                _sceneHandlerDotNET.printConsoleStr("WARNING - Exception when calling theModel.Dispose()");
            }
            
            try
            {
                // File.Exists guards the delete in case the file created by GetTempFileName at the
                // start is already gone.
                if (File.Exists(tempXbimFileName))
                {
                    File.Delete(tempXbimFileName);
                }
            }
            catch
            {
                _sceneHandlerDotNET.printConsoleStr("WARNING - Exception when calling File.Delete(tempXbimFileName)");
            }

            // The property caches used during the import are emptied rather than set to null once
            // the scene has been built. Their entries are released, while the dictionaries stay in
            // place for the next load.
            if (null != _generalInfoDict)
            {
                _generalInfoDict.Clear();
            }
            if (null != _typeObjectInfoDict)
            {
                _typeObjectInfoDict.Clear();
            }
            if (null != _quantitiesPropSetInfoDict)
            {
                _quantitiesPropSetInfoDict.Clear();
            }
            if (null != _propInfoDict)
            {
                _propInfoDict.Clear();
            }
            if (null != _propSetInfoDict)
            {
                _propSetInfoDict.Clear();
            }

            // The bar shown at the start is hidden again. This point is reached only when the
            // import finished without returning early.
            if (null != _theProgressBar)
            {
                _theProgressBar.Visible = false;
                _theProgressBar.Hide();
            }

        }
    } // end class XbimInterface
} // end namespace ViewerXbimInterface
