/*
 * Wraps a native scene engine in a Windows Forms control. The constructor allocates a 0x1510-byte
 * native block, builds the engine in it through wg and keeps the result in _sceneHandler, and most
 * public methods then pass that pointer, plus their arguments, to one grxCore.Module1 entry point.
 * Managed strings cross the boundary as ANSI copies in unmanaged memory, freed right after the
 * call returns. Three ConcurrentQueues, each paired with a flag that the adders test, hold share,
 * multi-user and VPP events, and processSasQueue and processVppQueue drain two of them into
 * database or engine calls. Mouse and key overrides turn control input into engine calls with y
 * flipped to a bottom-left origin, while Dispose, the finalizer and closeAndDelete release the
 * engine through one shared sequence and then null the field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Concurrent;

namespace daltaRio
{
    public unsafe partial class SceneHandlerDotNET : System.Windows.Forms.Control
    {
        bool _isTouching;

        /// <summary>
        /// Gates OnMouseMove: only while this is true are _mouseX and _mouseY overwritten with the
        /// latest pointer position.
        /// </summary>
        bool _useEventBasedMousePosTracking;
        /// <summary>
        /// Last pointer x seen by OnMouseMove while tracking is on, in client pixels with 0 at the
        /// left edge.
        /// </summary>
        int _mouseX;
        /// <summary>
        /// Last pointer y, already flipped so 0 is the bottom edge of the control rather than the
        /// top.
        /// </summary>
        int _mouseY;

        /// <summary>
        /// Chooses what OnMouseUp reports on a right-button release: true sends 0,0 and resets the
        /// raw origin, false sends the flipped absolute release point.
        /// </summary>
        bool _usingRawMouseInput;
        /// <summary>
        /// Raw-input origin, set to 0 in the constructor and again on each right-button release
        /// while raw input is on.
        /// </summary>
        int _rawMouseX;
        int _rawMouseY;

        /// <summary>
        /// The engine pointer that nearly every method passes as its first argument. It is set once
        /// in the constructor and cleared to null by whichever release path runs first, so a later
        /// release sees null and skips the native calls.
        /// </summary>
        private grxCore.SceneHandler* _sceneHandler;

        /// <summary>
        /// Starts true and is written only by setDoRendering among the methods shown here.
        /// </summary>
        private bool _doRendering;
        /// <summary>
        /// True between a left-button press and its release on this control.
        /// </summary>
        private bool _leftIsDown;
        /// <summary>
        /// True between a right-button press and its release. The navigation toggle itself is
        /// driven by _middleIsDown, not by this flag.
        /// </summary>
        private bool _rightIsDown;
        /// <summary>
        /// True while the right-button navigation mode is on. In that mode, left presses and
        /// releases are not sent to the engine and the cursor is hidden until the next right
        /// release or a focus loss.
        /// </summary>
        private bool _middleIsDown;
        /// <summary>
        /// Set true in the constructor. OnMouseMove in this file does not read it.
        /// </summary>
        private bool _sendMouseMoveEvent;
        private bool _shiftIsDown;
        /// <summary>
        /// Client coordinates of the last right-button release, kept unflipped. OnLostFocus flips y
        /// itself when it reports this point to the engine.
        /// </summary>
        private int _mouseXDown;
        private int _mouseYDown;

        /// <summary>
        /// Holds one boxed Size per size change, in arrival order. OnSizeChanged only appends to
        /// it, so the list grows by one entry each time the control is resized.
        /// </summary>
        private ArrayList _resizeEvents;

        /// <summary>
        /// The hosting form's interface. OnSizeChanged and OnLostFocus test it for null before
        /// calling into it.
        /// </summary>
        private IViewerGUIMainFormDotNET _viewerGUIMainFormDotNET;

        /*
         * Multi-user colab events queue
         */
        private ConcurrentQueue<SasEventDotNET> _sasEventQueue;
        /// <summary>
        /// The flag is set only together with the queue, in startShareAspaceMode, and cleared
        /// together with it in endShareAspaceMode.
        /// </summary>
        private bool _hasSasEventQueue;

        /*
         * Photon events Multi-user mode over the internet 
         */
        private ConcurrentQueue<PhotonEventDotNET> _photonEventQueue;
        /// <summary>
        /// Set true together with the queue in initMultiUserMode and cleared before the queue is
        /// dropped in endMultiUserMode. Every addPhotonEventToQueue overload tests only this flag
        /// before enqueueing.
        /// </summary>
        private bool _hasPhotonEventQueue;

        /*
         * VPP event queue
         */
        private ConcurrentQueue<VppEventDotNET> _vppEventQueue;
        /// <summary>
        /// Set true by both VPP start methods on every call and cleared by stopVppMode.
        /// addToVppQueue and processVppQueue test this flag, not the queue reference.
        /// </summary>
        private bool _hasVppEventQueue;

        /// <summary>
        /// Builds the engine from three paths, passed to wg as ANSI copies in the order assembly
        /// path, roaming path, documents folder, then puts every input, rendering and queue field
        /// into its starting state.
        /// </summary>
        public SceneHandlerDotNET(
            String executingAssemblyFilePath,
            String userRoamingBimxPath,
            String documentsBimxFolderPath
        )
        {
            // Stays false until the last statement of the try block, so the finally block can tell
            // a completed construction from a partial one.
            bool bDispose = false;
            try
            {
                // Created before any native work, so OnSizeChanged has a list to append to.
                _resizeEvents = new ArrayList();

                // StringToHGlobalAnsi copies the text into unmanaged memory using the system ANSI
                // code page. Characters outside that page may not survive, and a null string gives
                // IntPtr.Zero, so the native side receives a null pointer.
                IntPtr assFilePathPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(executingAssemblyFilePath);
                // The buffer address is reinterpreted as sbyte*, the char pointer form that the
                // native entry points take.
                sbyte* asseFilSbyte = (sbyte*)assFilePathPtr.ToPointer();

                System.IntPtr bPathPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(userRoamingBimxPath);
                sbyte* bPathSbyte = (sbyte*)bPathPtr.ToPointer();

                System.IntPtr cPathPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(documentsBimxFolderPath);
                sbyte* cPathSbyte = (sbyte*)cPathPtr.ToPointer();

                // global holds the raw allocation and local holds what wg returns. Only local is
                // kept in _sceneHandler.
                grxCore.SceneHandler* global;
                grxCore.SceneHandler* local;
                // The size passed here must match the 0x1510 passed to delete in the constructor's
                // catch, in both release methods and in Perform_Dispose. Change all of them
                // together or none.
                global = (grxCore.SceneHandler*)grxCore.Module1.@new(0x1510UL);
                // If the native constructor throws, the raw block is handed back and the exception
                // rethrown, so no half-built native object is left behind.
                try
                {
                    if (global != null)
                    {
                        // The value wg returns, not the raw block, becomes _sceneHandler, and
                        // every release path later deletes whatever the field holds.
                        local = grxCore.Module1.wg(global, asseFilSbyte, bPathSbyte, cPathSbyte);
                    }
                    else
                    {
                        // A failed allocation leaves _sceneHandler null. No method below checks
                        // for that before passing it to the engine.
                        local = null;
                    }
                }
                catch
                {
                    grxCore.Module1.delete((void*)global, 0x1510UL);
                    throw;
                }

                // This is reached only after wg returned without throwing. On a throw the field
                // keeps its default null and the catch has already returned the block.
                _sceneHandler = local;

                // The three ANSI buffers are freed only after the native constructor has returned,
                // so they stay valid for the whole call. The order in which they are freed does
                // not matter.
                IntPtr c = new IntPtr((void*)cPathSbyte);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(c);

                IntPtr b = new IntPtr((void*)bPathSbyte);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(b);

                IntPtr a = new IntPtr((void*)asseFilSbyte);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(a);

                // Starts with no main form, so OnSizeChanged and OnLostFocus skip their form calls
                // until the field is set.
                _viewerGUIMainFormDotNET = null;

                _doRendering = true;
                // Every button flag starts released. Because _middleIsDown is false, the first
                // right-button release switches navigation mode on.
                _leftIsDown = false;
                _rightIsDown = false;
                _middleIsDown = false;
                _shiftIsDown = false;

                _isTouching = false;

                _useEventBasedMousePosTracking = false;

                _usingRawMouseInput = false;
                // The raw origin starts at 0,0, the same value that each right-button release
                // under raw input resets it to.
                _rawMouseX = 0;
                _rawMouseY = 0;

                /*
                 * Multi-user colab events queue
                 */
                _sasEventQueue = null;
                // Until startShareAspaceMode runs, addToSasQueue drops its events and
                // processSasQueue does nothing.
                _hasSasEventQueue = false;

                /*
                 * Photon events Multi-user mode over the internet 
                 */
                _photonEventQueue = null;
                // Until initMultiUserMode runs, every addPhotonEventToQueue overload drops its
                // event.
                _hasPhotonEventQueue = false;

                /*
                 * VPP event queue
                 */
                _vppEventQueue = null;
                // Until one of the VPP start methods runs, addToVppQueue drops its events and
                // processVppQueue returns at once.
                _hasVppEventQueue = false;

                // Mouse-move events are sent by default. Event-based position tracking and raw
                // input both start off.
                _sendMouseMoveEvent = true;

                // Reaching this line marks construction as complete. If any earlier step throws,
                // the finally block disposes the base control before the exception leaves the
                // constructor.
                bDispose = true;
            }
            finally
            {
                // This runs only when construction failed part way, so the window handle and other
                // base resources are released even though the caller never gets the object.
                if (!bDispose)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Finalizer path, reached from Dispose(false). It must stay in step with
        /// releaseSceneHandlerOnDispose and Perform_Dispose, which run the same sequence: first
        /// call, re-read the field, second call plus delete, then null.
        /// </summary>
        private void releaseSceneHandlerOnFinalize()
        {
            // The field is read into a local so the null test and the first call both use the same
            // pointer.
            grxCore.SceneHandler* sceneHandlerToRelease = this._sceneHandler;
            if (sceneHandlerToRelease != null)
            {
                // yz runs while the field still holds the pointer and before any memory is
                // returned.
                grxCore.Module1.yz(sceneHandlerToRelease);

                // The field is read again after the first call. If it is null by then, the second
                // call and the delete are skipped.
                grxCore.SceneHandler* sceneHandlerToDelete = this._sceneHandler;
                if (sceneHandlerToDelete != null)
                {
                    // wh runs on the same pointer just before its block is handed back with the
                    // size used at allocation.
                    grxCore.Module1.wh(sceneHandlerToDelete);
                    grxCore.Module1.delete((void*)sceneHandlerToDelete, 0x1510UL);
                }

                // Clearing the field makes a second release a no-op, so Dispose after
                // closeAndDelete, or a finalizer after Dispose, does not delete the block twice.
                this._sceneHandler = null;
            }
        }

        /// <summary>
        /// Managed-dispose path, reached from Dispose(true). It runs the same steps as the
        /// finalizer path.
        /// </summary>
        private void releaseSceneHandlerOnDispose()
        {
            grxCore.SceneHandler* sceneHandlerToRelease = this._sceneHandler;
            if (sceneHandlerToRelease != null)
            {
                // Same first step as the finalizer path. The field is re-read after it, so if
                // something clears the field during yz, the second call and the delete are
                // skipped.
                grxCore.Module1.yz(sceneHandlerToRelease);

                grxCore.SceneHandler* sceneHandlerToDelete = this._sceneHandler;
                if (sceneHandlerToDelete != null)
                {
                    grxCore.Module1.wh(sceneHandlerToDelete);
                    grxCore.Module1.delete((void*)sceneHandlerToDelete, 0x1510UL);
                }

                // After this line the dispose and finalize paths, and Perform_Dispose, all find
                // null and do nothing.
                this._sceneHandler = null;
            }
        }

        /// <summary>
        /// This releases the native handler but leaves the control itself alive. Every later engine
        /// call from this object then passes a null handler.
        /// </summary>
        public void closeAndDelete()
        {
            // Perform_Dispose ignores its argument. The base control is not disposed here, so a
            // later Dispose still runs the base cleanup but finds a null handler and makes no
            // native calls.
            Perform_Dispose(true);
        }

        /// <summary>
        /// A direct pass-through to wj. Nothing is cached here, so each call asks the engine again.
        /// </summary>
        public bool isOculusConnected()
        {
            return grxCore.Module1.wj(this._sceneHandler);
        }


        /// <summary>
        /// A null protoDotNET throws NullReferenceException. A wrapper without a native prototype
        /// is skipped without any error.
        /// </summary>
        public void randomizeMaterialOnPrototype(PrototypeDotNET protoDotNET)
        {
            // The native pointer is read once, and that same value is used for both the null test
            // and the call.
            grxCore.Prototype* nativeProto = protoDotNET.getNativePrototype();
            if (nativeProto != null)
            {
                grxCore.Module1.abo(this._sceneHandler, nativeProto);
            }
        }


        /// <summary>
        /// No range check is made here. The int goes to aea unchanged.
        /// </summary>
        public void setCurrentSelectionMode(int selMode)
        {
            grxCore.Module1.aea(this._sceneHandler, selMode);
        }


        /// <summary>
        /// The bool is forwarded to ady unchanged. No managed state records the mode.
        /// </summary>
        public void setMeasureDistanceMode(bool measureDistanceMode)
        {
            grxCore.Module1.ady(this._sceneHandler, measureDistanceMode);
        }


        /// <summary>
        /// The seven arguments go to adz in declaration order. snapRadius is not checked here, so
        /// zero or negative values reach the engine as given.
        /// </summary>
        public void setMeasureDistanceSnapSettings(
            float snapRadius,
            bool useVertexSnap,
            bool useEdgeSnap,
            bool usePlaneSnap,
            bool useSectionSnap,
            bool useCenterSnap,
            bool useForceCenterSnap
        )
        {
            grxCore.Module1.adz(this._sceneHandler, snapRadius, useVertexSnap, useEdgeSnap, usePlaneSnap, useSectionSnap, useCenterSnap, useForceCenterSnap);
        }

        /// <summary>
        /// Forwarded to adu unchanged. The class keeps no copy of the mode.
        /// </summary>
        public void setDefineSectionPlaneMode(bool defineSectionPlaneMode)
        {
            grxCore.Module1.adu(this._sceneHandler, defineSectionPlaneMode);
        }


        public void resetSectionPlane(int planeId)
        {
            // The cast reinterprets negative ids, so -1 becomes 4294967295.
            grxCore.Module1.adv(this._sceneHandler, (uint)planeId);
        }


        /// <summary>
        /// Uses the same unsigned reinterpretation as resetSectionPlane, so for example -2 reaches
        /// adw as 4294967294.
        /// </summary>
        public void activateSectionPlane(int planeId, bool active)
        {
            grxCore.Module1.adw(this._sceneHandler, (uint)planeId, active);
        }


        /// <summary>
        /// fileIndex and storeyIndex stay signed here, unlike the plane ids above, and offset is
        /// passed without any check.
        /// </summary>
        public void setSectionByStorey(int fileIndex, int storeyIndex, float offset)
        {
            grxCore.Module1.adx(this._sceneHandler, fileIndex, storeyIndex, offset);
        }

        /// <summary>
        /// The colour components are forwarded without clamping, so values outside 0 to 1 reach abp
        /// as given. A wrapper without a native prototype is skipped silently.
        /// </summary>
        public void setOverrideColorOnPrototype(PrototypeDotNET protoDotNET, float R, float G, float B, float A)
        {
            grxCore.Prototype* nativeProto = protoDotNET.getNativePrototype();
            if (nativeProto != null)
            {
                grxCore.Module1.abp(this._sceneHandler, nativeProto, R, G, B, A);
            }
        }

        /// <summary>
        /// Follows the same pattern as setOverrideColorOnPrototype: the native pointer is fetched
        /// once, and a null one makes the call a no-op.
        /// </summary>
        public void removeOverrideColorOnPrototype(PrototypeDotNET protoDotNET)
        {
            grxCore.Prototype* nativeProto = protoDotNET.getNativePrototype();
            if (nativeProto != null)
            {
                grxCore.Module1.abq(this._sceneHandler, nativeProto);
            }
        }

        /// <summary>
        /// A null protoDotNET throws NullReferenceException on the first line, while a wrapper
        /// whose native prototype is null makes no engine call.
        /// </summary>
        public void deletePrototypeAndInstances(PrototypeDotNET protoDotNET)
        {
            grxCore.Prototype* nativeProto = protoDotNET.getNativePrototype();
            if (nativeProto != null)
            {
                grxCore.Module1.abr(this._sceneHandler, nativeProto);
            }
        }

        /// <summary>
        /// A wrapper without a native instance is skipped without any error.
        /// </summary>
        public void deleteInstance(InstanceDotNET instDotNET)
        {
            grxCore.Instance* nativeInst = instDotNET.getNativeInstance();
            if(nativeInst != null)
            {
                grxCore.Module1.abs(this._sceneHandler, nativeInst);
            }
        }

        /// <summary>
        /// The native instance is tested for null just as in deleteInstance, so an empty wrapper
        /// changes nothing.
        /// </summary>
        public void setInstanceVisibleState(InstanceDotNET instDotNET, bool visible)
        {
            grxCore.Instance* nativeInst = instDotNET.getNativeInstance();
            if(nativeInst != null)
            {
                grxCore.Module1.acb(this._sceneHandler, nativeInst, visible);
            }
        }

        /// <summary>
        /// style is passed to abt unchecked. An empty prototype wrapper skips the call.
        /// </summary>
        public void generateCollisionMeshForPrototypeAndLinkInstances(PrototypeDotNET protoDotNET, int style)
        {
            grxCore.Prototype* nativeProto = protoDotNET.getNativePrototype();
            if(nativeProto != null)
            {
                grxCore.Module1.abt(this._sceneHandler, nativeProto, style);
            }
        }

        /// <summary>
        /// The instance form of the prototype method above, with the same null rule and the same
        /// unchecked style value.
        /// </summary>
        public void generateCollisionMeshForLinkInstance(InstanceDotNET instDotNET, int style)
        {
            grxCore.Instance* nativeInst = instDotNET.getNativeInstance();
            if(nativeInst != null)
            {
                grxCore.Module1.abu(this._sceneHandler, nativeInst, style);
            }
        }


        /// <summary>
        /// Each call builds a fresh ImageDotNET around whatever aeb returns. The wrapper is created
        /// and returned even when that pointer is null.
        /// </summary>
        public ImageDotNET getOrCreateTestImage()
        {
            ImageDotNET imageDotNET = new ImageDotNET();
            imageDotNET.setNativeImage(grxCore.Module1.aeb(this._sceneHandler));
            return imageDotNET;
        }

        /// <summary>
        /// Each call returns a new wrapper around the engine's object. Wrappers from different
        /// calls are separate objects.
        /// </summary>
        public DatabaseDotNET getDatabase()
        {
            DatabaseDotNET databaseDotNet = new DatabaseDotNET();
            databaseDotNet.setNativeDatabase(grxCore.Module1.xi(this._sceneHandler));
            return databaseDotNet;
        }

        public FileIOInfoManagerDotNET getFileIOInfoManager()
        {
            // Same pattern as getDatabase: each call returns a new wrapper around the pointer from
            // xg.
            FileIOInfoManagerDotNET pimpl = new FileIOInfoManagerDotNET();
            pimpl.setNativeFileIOInfoManager(grxCore.Module1.xg(this._sceneHandler));
            return pimpl;
        }

        public BcfManagerDotNET getBcfManager()
        {
            // A new wrapper is created on each call around the pointer from xh. Two calls give two
            // distinct wrappers.
            BcfManagerDotNET bcfManagerDotNet = new BcfManagerDotNET();
            bcfManagerDotNet.setNativeBcfManager(grxCore.Module1.xh(this._sceneHandler));
            return bcfManagerDotNet;
        }

        public SelectManagerDotNET getSelectManager()
        {
            // Each call wraps the pointer from xk in a new SelectManagerDotNET. No wrapper is kept
            // on this control.
            SelectManagerDotNET selectManagerDotNet = new SelectManagerDotNET();
            selectManagerDotNet.setNativeSelectManager(grxCore.Module1.xk(this._sceneHandler));
            return selectManagerDotNet;
        }

        public EventManagerDotNET getEventManager()
        {
            // Each call wraps the pointer from xj in a new EventManagerDotNET.
            EventManagerDotNET eventManagerDotNet = new EventManagerDotNET();
            eventManagerDotNet.setNativeEventManager(grxCore.Module1.xj(this._sceneHandler));
            return eventManagerDotNet;
        }

        /// <summary>
        /// This only stores the flag. It makes no engine call.
        /// </summary>
        public void setDoRendering(
            bool doRendering
        )
        {
            _doRendering = doRendering;
        }

        /// <summary>
        /// Takes no value, unlike enableSSAO. The resulting state is decided by acn and can be read
        /// back through getSSAOEnabled.
        /// </summary>
        public void toggleSSAO()
        {
            grxCore.Module1.acn(this._sceneHandler);
        }

        /// <summary>
        /// Takes no value, unlike enableSky. getSkyEnabled reports the state that results.
        /// </summary>
        public void toggleSky()
        {
            grxCore.Module1.wn(this._sceneHandler);
        }


        /// <summary>
        /// The queue is created once. Calling this again keeps any events already queued, but the
        /// engine call still runs each time.
        /// </summary>
        public void initMultiUserMode()
        {
            if (_photonEventQueue == null)
            {
                // A ConcurrentQueue lets threads other than the draining one enqueue without a
                // lock.
                _photonEventQueue = new ConcurrentQueue<PhotonEventDotNET>();
                _hasPhotonEventQueue = true;
            }

            grxCore.Module1.aed(this._sceneHandler);
        }

        /// <summary>
        /// The name buffer lives only for the duration of the aee call. Anything the engine keeps
        /// from it must be copied before the call returns, because the buffer is freed right after.
        /// </summary>
        public void setOurIdAndName(int id, string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.aee(this._sceneHandler, id, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// All these overloads silently drop the event when multi-user mode is not active. Each
        /// overload builds the event with a different PhotonEventDotNET constructor that matches
        /// its payload.
        /// </summary>
        public void addPhotonEventToQueue(int evtType, int id, float x, float y, float z, float x2, float y2, float z2)
        {
            if (_hasPhotonEventQueue == true)
            {
                // This form carries two xyz triples, forwarded in argument order to the
                // eight-argument event constructor.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, x, y, z, x2, y2, z2);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, float x, float y, float z)
        {
            if (_hasPhotonEventQueue == true)
            {
                // This form carries a single xyz triple after the type and id.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, x, y, z);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, bool bValue)
        {
            if (_hasPhotonEventQueue == true)
            {
                // The bool form. Calling with a bool argument selects this overload.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, bValue);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, float x)
        {
            if (_hasPhotonEventQueue == true)
            {
                // The single-float form. A float argument picks this overload and an int argument
                // picks the uniqueId overload below, so for example passing 3 queues an int and
                // passing 3f queues a float.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, x);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, int uniqueId)
        {
            if (_hasPhotonEventQueue == true)
            {
                // The int form. C# overload resolution sends an int third argument here rather
                // than to the float form.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, uniqueId);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id)
        {
            if (_hasPhotonEventQueue == true)
            {
                // Carries only the event type and id, with no payload.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id,
                Markup3DDotNET markup3D, int uniqueId
        )
        {
            if (_hasPhotonEventQueue == true)
            {
                // The markup object is handed to the event constructor as given.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, 
                    markup3D, uniqueId);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id,
                DistLabelInfoDotNET distLabelInfo, int uniqueId
        )
        {
            if (_hasPhotonEventQueue == true)
            {
                // The distance-label object is handed to the event constructor along with
                // uniqueId.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id,
                    distLabelInfo, uniqueId);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, IdListDotNET idlist)
        {
            if (_hasPhotonEventQueue == true)
            {
                // The id list is handed to the event constructor unchanged.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, idlist);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id,  
            MiniModelInfoDotNET miniModelInfo
        )
        {
            if (_hasPhotonEventQueue == true)
            {
                // The mini-model info is passed to the event constructor as given.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id,
                    miniModelInfo);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, SectionInfoDotNET sectionInfo)
        {
            if (_hasPhotonEventQueue == true)
            {
                // The section info is passed to the event constructor as given.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, sectionInfo);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, string strValue)
        {
            if (_hasPhotonEventQueue == true)
            {
                // This is the only overload with no id argument. It carries just the type and a
                // string.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, strValue);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, string strValue, bool bValue, int iValue)
        {
            if (_hasPhotonEventQueue == true)
            {
                // Carries a string, a bool and an int together in one event.
                PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, 
                    strValue, bValue, iValue);
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        /// <summary>
        /// The engine is told to end the mode first. The flag is then cleared before the queue is
        /// dropped, so adders stop enqueueing, and any events still pending are discarded.
        /// </summary>
        public void endMultiUserMode()
        {
            // aef is called even when multi-user mode was never started, because nothing here
            // checks the flag first.
            grxCore.Module1.aef(this._sceneHandler);

            _hasPhotonEventQueue = false;
            _photonEventQueue = null;
        }

        /// <summary>
        /// The name buffer is freed right after aeg returns. The VR flag and version number are
        /// passed unchanged.
        /// </summary>
        public void addRemoteUser(int id, string name, bool isInVRMode, int bimxVersion)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.aeg(this._sceneHandler, id, nameSbyte, isInVRMode, bimxVersion);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The id is passed to aeh unchanged. No managed list of remote users is kept.
        /// </summary>
        public void removeRemoteUser(int id)
        {
            grxCore.Module1.aeh(this._sceneHandler, id);
        }

        /// <summary>
        /// Position updates go straight to aei with no queueing, unlike the photon events above.
        /// </summary>
        public void updateRemoteUserPos(int id, float posX, float posY, float posZ)
        {
            grxCore.Module1.aei(this._sceneHandler, id, posX, posY, posZ);
        }

        /// <summary>
        /// Direction components are passed as given. No normalisation happens here.
        /// </summary>
        public void updateRemoteUserDir(int id, float dirX, float dirY, float dirZ)
        {
            grxCore.Module1.aej(this._sceneHandler, id, dirX, dirY, dirZ);
        }

        /// <summary>
        /// The first three floats form one triple and the last three the second, forwarded in that
        /// order to aek.
        /// </summary>
        public void updateRemoteUserLeftRightPos(int id, float x, float y, float z, float x2, float y2, float z2)
        {
            grxCore.Module1.aek(this._sceneHandler, id, x, y, z, x2, y2, z2);
        }

        /// <summary>
        /// Same layout as updateRemoteUserLeftRightPos: two triples in argument order, here sent to
        /// ael.
        /// </summary>
        public void updateRemoteUserLeftRightDir(int id, float x, float y, float z, float x2, float y2, float z2)
        {
            grxCore.Module1.ael(this._sceneHandler, id, x, y, z, x2, y2, z2);
        }

        /// <summary>
        /// length is forwarded to aem without any range check.
        /// </summary>
        public void updateRemoteUserRightControllerRayLength(int id, float length)
        {
            grxCore.Module1.aem(this._sceneHandler, id, length);
        }

        /// <summary>
        /// Forwarded to aen unchanged for the given remote id.
        /// </summary>
        public void updateRemoteUserMiniModelMode(int id, bool isInMiniModelMode)
        {
            grxCore.Module1.aen(this._sceneHandler, id, isInMiniModelMode);
        }

        /// <summary>
        /// A pass-through to afd. The result is not cached.
        /// </summary>
        public bool isInVRMode()
        {
            return grxCore.Module1.afd(this._sceneHandler);
        }

        /// <summary>
        /// Unlike startVppMode, this does not set the flag again when a queue already exists.
        /// </summary>
        public void startShareAspaceMode()
        {
            if (_sasEventQueue == null)
            {
                _sasEventQueue = new ConcurrentQueue<SasEventDotNET>();
                _hasSasEventQueue = true;
            }
        }

        /// <summary>
        /// The four strings are queued as managed strings, so nothing is marshalled until
        /// processSasQueue hands them on.
        /// </summary>
        public void addToSasQueue(string guid, string propSetName, string propName, string value)
        {
            if (_hasSasEventQueue == true)
            {
                // The event keeps the arguments in the order guid, property set, property name,
                // value, and processSasQueue reads them back in that order.
                SasEventDotNET sasEvent = new SasEventDotNET(guid, propSetName, propName, value);
                _sasEventQueue.Enqueue(sasEvent);
            }
        }

        /// <summary>
        /// This handles at most one event per call, unlike processVppQueue, which drains the whole
        /// queue. A backlog therefore takes one call per event to clear.
        /// </summary>
        public void processSasQueue()
        {
            if (_hasSasEventQueue == true)
            {
                SasEventDotNET sasEvent = null;

                if (_sasEventQueue.TryDequeue(out sasEvent))
                {
                    // A new database wrapper is created for every event, because getDatabase
                    // builds a fresh one on each call.
                    getDatabase().addSasPropertyByGuid(
                        sasEvent.getGuid(), sasEvent.getPropSetName(),
                        sasEvent.getPropName(), sasEvent.getValue()
                    );
                }
            }
        }

        /// <summary>
        /// The flag is cleared before the queue is nulled, because adders check only the flag.
        /// Pending property updates are lost.
        /// </summary>
        public void endShareAspaceMode()
        {
            _hasSasEventQueue = false;
            _sasEventQueue = null;
        }


        /// <summary>
        /// An existing queue and its pending events are kept. The flag is set again every time,
        /// even when the queue already existed.
        /// </summary>
        public void startVppMode()
        {
            // An existing queue is reused, so events queued before a second start are still
            // processed.
            if (_vppEventQueue == null)
            {
                _vppEventQueue = new ConcurrentQueue<VppEventDotNET>();
            }

            _hasVppEventQueue = true;

            // aca runs on every call, even when VPP mode was already on.
            grxCore.Module1.aca(this._sceneHandler);
        }

        /// <summary>
        /// This is the same as startVppMode except for the engine entry point it calls. That entry
        /// point is also what event type 6 runs.
        /// </summary>
        public void startVppMode_VPP_Platinan()
        {
            if (_vppEventQueue == null)
            {
                _vppEventQueue = new ConcurrentQueue<VppEventDotNET>();
            }

            _hasVppEventQueue = true;

            // afe runs on every call, regardless of whether the queue already existed.
            grxCore.Module1.afe(this._sceneHandler);
        }

        /// <summary>
        /// This does not notify the engine. It only stops queueing and drops pending events.
        /// </summary>
        public void stopVppMode()
        {
            _hasVppEventQueue = false;
            _vppEventQueue = null;
        }

        /// <summary>
        /// processVppQueue reads no payload for types 0, 1, 5 and 6, so this overload carries
        /// everything those types need.
        /// </summary>
        public void addToVppQueue(int evtType)
        {
            if (_hasVppEventQueue == true)
            {
                VppEventDotNET vppEvent = new VppEventDotNET(evtType);
                _vppEventQueue.Enqueue(vppEvent);
            }
        }

        /// <summary>
        /// Only event type 4 reads iValue. For types 2 and 3 it is carried but ignored.
        /// </summary>
        public void addToVppQueue(int evtType, string bimId, int iValue)
        {
            if (_hasVppEventQueue == true)
            {
                VppEventDotNET vppEvent = new VppEventDotNET(evtType, bimId, iValue);
                _vppEventQueue.Enqueue(vppEvent);
            }
        }

        /// <summary>
        /// Types 2 and 3 read only the string, so this overload carries all they use.
        /// </summary>
        public void addToVppQueue(int evtType, string bimId)
        {
            if (_hasVppEventQueue == true)
            {
                VppEventDotNET vppEvent = new VppEventDotNET(evtType, bimId);
                _vppEventQueue.Enqueue(vppEvent);
            }
        }

        /// <summary>
        /// This drains every event queued so far, in FIFO order, within one call.
        /// </summary>
        public void processVppQueue()
        {
            if (_hasVppEventQueue == true)
            {
                VppEventDotNET vppEvent = null;

                // The first event comes from this TryDequeue and the rest from the loop condition,
                // so the body runs only for events that were actually dequeued.
                if (_vppEventQueue.TryDequeue(out vppEvent))
                {
                    // As an example, a queue holding type 2 with "abc", then type 7, then type 0
                    // gives acd with "abc", then nothing for 7, then aca, after which the loop
                    // ends. Events that other threads enqueue while the loop runs are also handled
                    // in this same call, because the loop continues until TryDequeue finds the
                    // queue empty.
                    do
                    {
                        // Event types 0 to 6 map to engine calls. Any other type is dequeued and
                        // ignored. Type 0 matches startVppMode, type 1 matches unhideAllObjects,
                        // and type 6 matches startVppMode_VPP_Platinan.
                        if (vppEvent.getEventType() == 0)
                        {
                            grxCore.Module1.aca(this._sceneHandler);
                        }
                        else if (vppEvent.getEventType() == 1)
                        {
                            grxCore.Module1.abz(this._sceneHandler);
                        }
                        else if (vppEvent.getEventType() == 2)
                        {
                            // Types 2, 3 and 4 pass the event's string. Each buffer is freed right
                            // after its call, within the same iteration.
                            System.IntPtr str2Ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(vppEvent.getStringValue());
                            sbyte* str2Sbyte = (sbyte*)str2Ptr.ToPointer();

                            // The pointer is valid only until the FreeHGlobal just below, so it
                            // must not be kept past this call.
                            grxCore.Module1.acd(this._sceneHandler, str2Sbyte);

                            System.IntPtr str2ToFreePtr = new IntPtr((void*)str2Sbyte);
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(str2ToFreePtr);
                        }
                        else if (vppEvent.getEventType() == 3)
                        {
                            System.IntPtr str1Ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(vppEvent.getStringValue());
                            sbyte* str1Sbyte = (sbyte*)str1Ptr.ToPointer();

                            // Same buffer lifetime as type 2: it is copied before acc and freed
                            // right after.
                            grxCore.Module1.acc(this._sceneHandler, str1Sbyte);

                            System.IntPtr str1ToFreePtr = new IntPtr((void*)str1Sbyte);
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(str1ToFreePtr);
                        }
                        else if (vppEvent.getEventType() == 4)
                        {
                            System.IntPtr str0Ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(vppEvent.getStringValue());
                            sbyte* str0Sbyte = (sbyte*)str0Ptr.ToPointer();

                            // Type 4 is the only one that also passes the event's integer value.
                            grxCore.Module1.ace(this._sceneHandler, str0Sbyte, vppEvent.getIntValue());

                            System.IntPtr str0ToFreePtr = new IntPtr((void*)str0Sbyte);
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(str0ToFreePtr);
                        }
                        else if (vppEvent.getEventType() == 5)
                        {
                            // Type 5 passes only the handler.
                            grxCore.Module1.acf(this._sceneHandler);
                        }
                        else if (vppEvent.getEventType() == 6)
                        {
                            grxCore.Module1.afe(this._sceneHandler);
                        }
                    } while (_vppEventQueue.TryDequeue(out vppEvent));
                }
            }
        }

        /// <summary>
        /// A plain pass-through to ads with no managed state involved.
        /// </summary>
        public void clearAllLabelsInScene()
        {
            grxCore.Module1.ads(this._sceneHandler);
        }

        /// <summary>
        /// A plain pass-through to adt.
        /// </summary>
        public void clearAllMarkupsInScene()
        {
            grxCore.Module1.adt(this._sceneHandler);
        }

        /// <summary>
        /// fileName is converted and passed even when saveRevitScene is false.
        /// </summary>
        public void setSaveRevitSceneAfterImport(bool saveRevitScene, string fileName)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.zf(this._sceneHandler, saveRevitScene, fileNameSbyte);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// useOverrideMaterials is forwarded to wp unchanged, and the file name buffer is freed
        /// once the call returns.
        /// </summary>
        public void saveBinaryFile(string fileName, bool useOverrideMaterials)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.wp(this._sceneHandler, fileNameSbyte, useOverrideMaterials);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// The bool that wq returns is handed back unchanged.
        /// </summary>
        public bool saveGrzFileChanges()
        {
            return grxCore.Module1.wq(this._sceneHandler);
        }

        /// <summary>
        /// The bool that wr returns is handed back unchanged.
        /// </summary>
        public bool saveLabelFile()
        {
            return grxCore.Module1.wr(this._sceneHandler);
        }

        /// <summary>
        /// The single-argument load goes through wx. The _New form below uses wy and adds three
        /// flags.
        /// </summary>
        public void loadBinaryFile(String fileName)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.wx(this._sceneHandler, fileNameSbyte);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// The three flags are passed to wy in declaration order after the file name.
        /// </summary>
        public void loadBinaryFile_New(
            String fileName, 
            bool addModel,
            bool loadAsLink,
            bool mergeMarkupsAndLabels
        )
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.wy(
                this._sceneHandler, 
                fileNameSbyte, 
                addModel,
                loadAsLink,
                mergeMarkupsAndLabels
            );

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// A pass-through to wz with no arguments besides the handler.
        /// </summary>
        public void setCameraToHomePosition()
        {
            grxCore.Module1.wz(this._sceneHandler);
        }

        public void goToBcfViewpointAt(int pos)
        {
            // The same reinterpretation applies here: a negative index becomes a large unsigned
            // value.
            grxCore.Module1.afh(this._sceneHandler, (uint)pos);
        }

        public void goToBcfMarkupViewpointAt(int sessionIdx, int markupIdx)
        {
            // Both indices are reinterpreted as unsigned in the same way.
            grxCore.Module1.afi(this._sceneHandler, (uint)sessionIdx, (uint)markupIdx);
        }

        /// <summary>
        /// sessionIdx stays signed here, unlike the unsigned casts in goToBcfMarkupViewpointAt.
        /// </summary>
        public void takeBcfSnapshot(int sessionIdx)
        {
            grxCore.Module1.afj(this._sceneHandler, sessionIdx);
        }

        /// <summary>
        /// A pass-through to afk.
        /// </summary>
        public void takeVpSnapshot()
        {
            grxCore.Module1.afk(this._sceneHandler);
        }

        /// <summary>
        /// The coordinates are passed to aff as given.
        /// </summary>
        public void setCameraPosition(float X, float Y, float Z)
        {
            grxCore.Module1.aff(this._sceneHandler, X, Y, Z);
        }

        public void setCameraPositionTo(InstanceDotNET instDotNET)
        {
            grxCore.Instance* nativeInst = instDotNET.getNativeInstance();
            if(nativeInst != null)
            {
                // The native instance is passed through its spatial interface pointer.
                grxCore.Module1.afg(this._sceneHandler, (grxCore.ISpatial*)nativeInst);
            }
        }

        /// <summary>
        /// createLink is forwarded to xa, and the name buffer is freed afterwards.
        /// </summary>
        public void appendBinaryFile(String fileName, bool createLink)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.xa(this._sceneHandler, fileNameSbyte, createLink);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// Follows the usual pattern: convert the name, call ws, then free the buffer.
        /// </summary>
        public void saveSelectionAsPlyFile(String fileName)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.ws(this._sceneHandler, fileNameSbyte);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// Both flags are forwarded to wu in argument order after the name.
        /// </summary>
        public void import3dsFile(String fileName, bool append, bool createLink)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            grxCore.Module1.wu(this._sceneHandler, fileNameSbyte, append, createLink);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        public bool importSkpFile(String fileName, bool append, bool createLink, bool createTwoSidedGeometry)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            // The result is held in a local so the buffer can be freed before the method returns
            // it.
            bool result = grxCore.Module1.wv(this._sceneHandler, fileNameSbyte, append, createLink, createTwoSidedGeometry);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);

            return result;
        }

        /// <summary>
        /// The skpOr3dsOrFbx selector and scaleFactor are forwarded unchecked, so any int or float
        /// reaches ww as given.
        /// </summary>
        public bool importSkpOr3dsOrFbxFile_New(
            int skpOr3dsOrFbx, 
            String fileName, 
            bool addModel, 
            bool rebuildBvhAndUploadToGpu, 
            bool createTwoSidedGeometry,
            bool duplicateTwoSided,
            float scaleFactor
        )
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            bool result = grxCore.Module1.ww(
                this._sceneHandler,
                skpOr3dsOrFbx,
                fileNameSbyte,
                addModel,
                rebuildBvhAndUploadToGpu,
                createTwoSidedGeometry,
                duplicateTwoSided,
                scaleFactor
            );

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);

            return result;
        }

        /// <summary>
        /// style and includeLinks go straight to wt.
        /// </summary>
        public void generateCollisionMeshes(int style, bool includeLinks)
        {
            grxCore.Module1.wt(this._sceneHandler, style, includeLinks);
        }

        /// <summary>
        /// Pass-throughs such as this one carry no arguments beyond the handler, so any selection
        /// they act on is held by the engine, not by this class.
        /// </summary>
        public void calculateNormalsOnSelectedObject()
        {
            grxCore.Module1.ack(this._sceneHandler);
        }

        public void calculateNormalsOnAllObjects()
        {
            grxCore.Module1.acl(this._sceneHandler);
        }

        public void flipNormalsOnSelection()
        {
            grxCore.Module1.acm(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to aby.
        /// </summary>
        public void hideSelectedObject()
        {
            grxCore.Module1.aby(this._sceneHandler);
        }

        public void unhideAllObjects()
        {
            grxCore.Module1.abz(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to acg.
        /// </summary>
        public void clearAllCollisionMeshesInScene()
        {
            grxCore.Module1.acg(this._sceneHandler);
        }

        /// <summary>
        /// meshStyle is forwarded to ach unchanged.
        /// </summary>
        public void generateCollisionMeshForSelection(int meshStyle)
        {
            grxCore.Module1.ach(this._sceneHandler, meshStyle);
        }

        public void clearCollisionMeshForSelection()
        {
            grxCore.Module1.acj(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to aci. No managed flag mirrors its state.
        /// </summary>
        public void toggleCollision()
        {
            grxCore.Module1.aci(this._sceneHandler);
        }

        public void setupSimpleScene()
        {
            grxCore.Module1.wk(this._sceneHandler);
        }

        /// <summary>
        /// The four values go to wl unchecked, so zero or negative counts reach the engine as
        /// given.
        /// </summary>
        public void setupTestScene(int numObjects, int numObjectTypes, float objectSize, float sceneSize)
        {
            grxCore.Module1.wl(this._sceneHandler, numObjects, numObjectTypes, objectSize, sceneSize);
        }

        /// <summary>
        /// This method and moveLightNegative and dummyCommand have empty bodies.
        /// </summary>
        public void moveLightPositive()
        {
        }

        public void moveLightNegative()
        {
        }

        /// <summary>
        /// Forwards to DoRenderScene. _doRendering is not read in this method.
        /// </summary>
        public void renderScene()
        {
            DoRenderScene();
        }

        public void dummyCommand()
        {
        }

        /// <summary>
        /// width and height go to wo as given. OnSizeChanged does not call this method; it only
        /// records sizes in _resizeEvents.
        /// </summary>
        public void setViewport(int width, int height)
        {
            grxCore.Module1.wo(this._sceneHandler, width, height);
        }

        /// <summary>
        /// modelType is converted to ANSI for the zc call and freed right after it.
        /// </summary>
        public void beginModelImport(string modelType, bool addModel)
        {
            IntPtr modelTypeStrPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(modelType);
            sbyte* modelTypeStrSbyte = (sbyte*)modelTypeStrPtr.ToPointer();

            grxCore.Module1.zc(this._sceneHandler, modelTypeStrSbyte, addModel);

            IntPtr modelTypeStrToFreePtr = new IntPtr((void*)modelTypeStrSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(modelTypeStrToFreePtr);
        }

        /// <summary>
        /// The name is copied for zk and freed once zk returns.
        /// </summary>
        public void createSubGroup(string name)
        {
            IntPtr nameStrPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameStrSbyte = (sbyte*)nameStrPtr.ToPointer();

            grxCore.Module1.zk(this._sceneHandler, nameStrSbyte);

            IntPtr nameStrToFreePtr = new IntPtr((void*)nameStrSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameStrToFreePtr);
        }

        /// <summary>
        /// Four ANSI copies are made and all are freed after the call. The order in which they are
        /// freed does not matter.
        /// </summary>
        public void endModelImport(string fileName, string category, string guid, string timeStamp, bool rebuildBvhAndUploadToGpu)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            sbyte* fileNameSbyte = (sbyte*)fileNamePtr.ToPointer();

            IntPtr categoryPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(category);
            sbyte* categorySbyte = (sbyte*)categoryPtr.ToPointer();

            IntPtr guidPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(guid);
            sbyte* guidSbyte = (sbyte*)guidPtr.ToPointer();

            IntPtr timeStampPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(timeStamp);
            sbyte* timeStampSbyte = (sbyte*)timeStampPtr.ToPointer();

            grxCore.Module1.zd(this._sceneHandler, fileNameSbyte, categorySbyte, guidSbyte, timeStampSbyte,
                    rebuildBvhAndUploadToGpu);

            IntPtr timeStampToFreePtr = new IntPtr((void*)timeStampSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(timeStampToFreePtr);

            IntPtr guidToFreePtr = new IntPtr((void*)guidSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(guidToFreePtr);

            IntPtr categoryToFreePtr = new IntPtr((void*)categorySbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(categoryToFreePtr);

            IntPtr fileNameToFreePtr = new IntPtr((void*)fileNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNameToFreePtr);
        }

        /// <summary>
        /// elevation is forwarded with the storey name. No managed list of storeys is kept.
        /// </summary>
        public void addStoreyInfo(string storeyName, float elevation)
        {
            IntPtr storeyNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(storeyName);
            sbyte* storeyNameSbyte = (sbyte*)storeyNamePtr.ToPointer();

            grxCore.Module1.ze(this._sceneHandler, storeyNameSbyte, elevation);

            IntPtr storeyNameToFreePtr = new IntPtr((void*)storeyNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(storeyNameToFreePtr);
        }


        /// <summary>
        /// This class tracks no begin or end state, so any pairing among these import calls is kept
        /// by the caller and the engine, not here.
        /// </summary>
        public void beginImport()
        {
            grxCore.Module1.za(this._sceneHandler);
        }

        public void beginAppendImport()
        {
            grxCore.Module1.zg(this._sceneHandler);
        }

        public void endImport()
        {
            grxCore.Module1.zb(this._sceneHandler);
        }

        /// <summary>
        /// Both flags go to zh in argument order.
        /// </summary>
        public void endAppendImport(
            bool createLink, 
            bool rebuildBvhAndUploadToGpu
        )
        {
            grxCore.Module1.zh(this._sceneHandler, createLink, rebuildBvhAndUploadToGpu);
        }

        /// <summary>
        /// A pass-through to zi.
        /// </summary>
        public void rebuildBvhAndUploadToGpuAfterImport()
        {
            grxCore.Module1.zi(this._sceneHandler);
        }

        /// <summary>
        /// Setters and getters here use separate entry points, and nothing is cached on the managed
        /// side, so a get returns whatever the engine currently holds.
        /// </summary>
        public void setSunDirection(float azimuth, float altitude)
        {
            grxCore.Module1.zq(this._sceneHandler, azimuth, altitude);
        }

        /// <summary>
        /// Reads back through zr, separate from the setter.
        /// </summary>
        public float getSunAzimuth()
        {
            return grxCore.Module1.zr(this._sceneHandler);
        }

        public float getSunAltitude()
        {
            return grxCore.Module1.zs(this._sceneHandler);
        }

        /// <summary>
        /// Forwards to acs. getUseShadows reads the value back through act.
        /// </summary>
        public void setUseShadows(bool useShadows)
        {
            grxCore.Module1.acs(this._sceneHandler, useShadows);
        }

        public bool getUseShadows()
        {
            return grxCore.Module1.act(this._sceneHandler);
        }

        /// <summary>
        /// Forwards to acu. getUseEVSM reads the value back through acv.
        /// </summary>
        public void setUseEVSM(bool useEVSM)
        {
            grxCore.Module1.acu(this._sceneHandler, useEVSM);
        }

        public bool getUseEVSM()
        {
            return grxCore.Module1.acv(this._sceneHandler);
        }

        /// <summary>
        /// shadowMapSize is not checked here, so any int reaches acw.
        /// </summary>
        public void setShadowMapSize(int shadowMapSize)
        {
            grxCore.Module1.acw(this._sceneHandler, shadowMapSize);
        }

        public int getShadowMapSize()
        {
            return grxCore.Module1.acx(this._sceneHandler);
        }

        /// <summary>
        /// numCSM is forwarded to acy unchecked.
        /// </summary>
        public void setNumCSM(int numCSM)
        {
            grxCore.Module1.acy(this._sceneHandler, numCSM);
        }

        public int getNumCSM()
        {
            return grxCore.Module1.acz(this._sceneHandler);
        }

        /// <summary>
        /// All three values are set in one call, but each has its own getter (adb, adc, ade).
        /// </summary>
        public void setShadowNearFarAndDistribution(float shadowNear, float shadowFar, float shadowDistribution)
        {
            grxCore.Module1.ada(this._sceneHandler, shadowNear, shadowFar, shadowDistribution);
        }

        public float getShadowNearRange()
        {
            return grxCore.Module1.adb(this._sceneHandler);
        }

        public float getShadowFarRange()
        {
            return grxCore.Module1.adc(this._sceneHandler);
        }

        public float getShadowDistribution()
        {
            return grxCore.Module1.ade(this._sceneHandler);
        }

        /// <summary>
        /// Three flags are set in one call and read back by three separate getters.
        /// </summary>
        public void setUseEvsmBlurMsaaAndAniso(bool useEvsmBlur, bool useEvsmMsaa, bool useEvsmAniso)
        {
            grxCore.Module1.adf(this._sceneHandler, useEvsmBlur, useEvsmMsaa, useEvsmAniso);
        }

        public bool getUseEvsmBlur()
        {
            return grxCore.Module1.adg(this._sceneHandler);
        }

        public bool getUseEvsmMsaa()
        {
            return grxCore.Module1.adh(this._sceneHandler);
        }

        public bool getUseAniso()
        {
            return grxCore.Module1.adi(this._sceneHandler);
        }

        /// <summary>
        /// Both exponents and the minimum variance go in together, while the getters below read
        /// them one at a time.
        /// </summary>
        public void setEvsmExponentAndMinVariance(float positiveExponent, float negativeExponent, float minVariance)
        {
            grxCore.Module1.adj(this._sceneHandler, positiveExponent, negativeExponent, minVariance);
        }

        public float getEvsmPositiveExponent()
        {
            return grxCore.Module1.adk(this._sceneHandler);
        }

        public float getEvsmNegativeExponent()
        {
            return grxCore.Module1.adl(this._sceneHandler);
        }

        public float getEvsmMinimumVariance()
        {
            return grxCore.Module1.adm(this._sceneHandler);
        }

        /// <summary>
        /// Factor and units are set together and read back separately through ado and adp.
        /// </summary>
        public void setPolygonOffsetFactorAndUnits(float offsetFactor, float offsetUnits)
        {
            grxCore.Module1.adn(this._sceneHandler, offsetFactor, offsetUnits);
        }

        public float getPolygonOffsetFactor()
        {
            return grxCore.Module1.ado(this._sceneHandler);
        }

        public float getPolygonOffsetUnits()
        {
            return grxCore.Module1.adp(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to adq. It is separate from the setters above, which take effect through
        /// their own calls.
        /// </summary>
        public void writeShadowSettings()
        {
            grxCore.Module1.adq(this._sceneHandler);
        }

        /// <summary>
        /// The getters below read single settings, while writeRendererSettings writes all four in
        /// one call.
        /// </summary>
        public bool getTryToUseGpuRenderer()
        {
            return grxCore.Module1.vy(this._sceneHandler);
        }

        public bool getTryToUseNvSinglePassStereo()
        {
            return grxCore.Module1.vz(this._sceneHandler);
        }

        public bool getTryToUseStereoInstancing()
        {
            return grxCore.Module1.wa(this._sceneHandler);
        }

        public int getMaxNumDrawCallsPerSSBO()
        {
            return grxCore.Module1.wb(this._sceneHandler);
        }

        /// <summary>
        /// The four values go to adr in declaration order. maxNumDrawCallsPerSSBO is not checked
        /// here.
        /// </summary>
        public void writeRendererSettings(
            bool useGpuRenderer, 
            bool useSinglePassStereo,
            bool useStereoInstancing,
            int maxNumDrawCallsPerSSBO
        )
        {
            grxCore.Module1.adr(
                this._sceneHandler, 
                useGpuRenderer, 
                useSinglePassStereo,
                useStereoInstancing,
                maxNumDrawCallsPerSSBO
            );
        }

        public void setBoolVariableByName(string name, bool value)
        {
            // The name is copied to ANSI for the call and freed afterwards. The same pattern is
            // used by every by-name getter and setter below.
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.yl(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        public bool getBoolVariableByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            // The result is saved before the buffer is freed and then returned.
            bool result = grxCore.Module1.ym(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// An int setter that follows the same name-buffer pattern as setBoolVariableByName.
        /// </summary>
        public void setIntVariableByName(string name, int value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.yn(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The result is held until the buffer is freed, then returned.
        /// </summary>
        public int getIntVariableByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            int result = grxCore.Module1.yo(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// Float value, same name handling.
        /// </summary>
        public void setFloatVariableByName(string name, float value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.yp(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// Returns yq's float after the name buffer is released.
        /// </summary>
        public float getFloatVariableByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            float result = grxCore.Module1.yq(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// A pass-through to yg. The EnvVar setters below go through ya, yb and yc on their own.
        /// </summary>
        public void saveEnvVarsFile()
        {
            grxCore.Module1.yg(this._sceneHandler);
        }

        /// <summary>
        /// Uses the same name-buffer lifetime as the Variable setters, but goes to ya.
        /// </summary>
        public void setIntEnvVarByName(string name, int value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.ya(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// Reads through yd and returns the int after the buffer is freed.
        /// </summary>
        public int getIntEnvVarByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            int result = grxCore.Module1.yd(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// The bool form, through yb.
        /// </summary>
        public void setBoolEnvVarByName(string name, bool value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.yb(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The bool getter, through ye.
        /// </summary>
        public bool getBoolEnvVarByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            bool result = grxCore.Module1.ye(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// The float form, through yc.
        /// </summary>
        public void setFloatEnvVarByName(string name, float value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.yc(this._sceneHandler, nameSbyte, value);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The float getter, through yf.
        /// </summary>
        public float getFloatEnvVarByName(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            float result = grxCore.Module1.yf(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            return result;
        }

        /// <summary>
        /// Takes an explicit value, unlike toggleSSAO.
        /// </summary>
        public void enableSSAO(bool useSSAO)
        {
            grxCore.Module1.aco(this._sceneHandler, useSSAO);
        }

        public bool getSSAOEnabled()
        {
            return grxCore.Module1.acp(this._sceneHandler);
        }

        /// <summary>
        /// Takes an explicit value, unlike toggleSky.
        /// </summary>
        public void enableSky(bool useSky)
        {
            grxCore.Module1.acq(this._sceneHandler, useSky);
        }

        public bool getSkyEnabled()
        {
            return grxCore.Module1.acr(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to abx.
        /// </summary>
        public void writeGraphicsSettingsFile()
        {
            grxCore.Module1.abx(this._sceneHandler);
        }

        public void writeCameraSettingsFile()
        {
            grxCore.Module1.abv(this._sceneHandler);
        }

        /// <summary>
        /// The bool is forwarded to abw unchanged.
        /// </summary>
        public void writeVRSettingsFile(bool useOptimalResolution)
        {
            grxCore.Module1.abw(this._sceneHandler, useOptimalResolution);
        }

        /// <summary>
        /// The components are passed to yj without clamping.
        /// </summary>
        public void setHorizonColor(float r, float g, float b)
        {
            grxCore.Module1.yj(this._sceneHandler, r, g, b);
        }

        /// <summary>
        /// The components are passed to yk without clamping.
        /// </summary>
        public void setSkyColor(float r, float g, float b)
        {
            grxCore.Module1.yk(this._sceneHandler, r, g, b);
        }

        /// <summary>
        /// No depth is counted here, so balancing pushGroup with popGroup is up to the caller.
        /// </summary>
        public void pushGroup(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.zj(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// A pass-through to zl with no arguments besides the handler.
        /// </summary>
        public void initCurrentGroupPlacement3D()
        {
            grxCore.Module1.zl(this._sceneHandler);
        }


        /// <summary>
        /// The axis, the reference direction and the location together form one placement, given as
        /// three vectors in that order.
        /// </summary>
        public void addCurrentGroupPlacement3D(
            float axisX,
            float axisY,
            float axisZ,
            float refDirX,
            float refDirY,
            float refDirZ,
            float locX,
            float locY,
            float locZ
        )
        {
            grxCore.Module1.zm(this._sceneHandler,
                axisX, axisY, axisZ,
                refDirX, refDirY, refDirZ,
                locX, locY, locZ
            );
        }

        /// <summary>
        /// A pass-through to zp. No managed stack is popped.
        /// </summary>
        public void popGroup()
        {
            grxCore.Module1.zp(this._sceneHandler);
        }

        //linked objects
        public void beginLinkObject(int id)
        {
            // The engine receives 0 here rather than id.
            grxCore.Module1.zt(this._sceneHandler, 0);
        }

        /// <summary>
        /// Two buffers are made and both are freed after zu. The order in which they are freed does
        /// not matter.
        /// </summary>
        public void endLinkObjectAsPrototype(
            string fileTitle, 
            int prototypeId,
            string name
        )
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.zu(this._sceneHandler, fileTitleSbyte, prototypeId,
                    nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }

        /// <summary>
        /// Three strings are copied for zv and freed in reverse order once the call returns.
        /// </summary>
        public void beginLinkInstance(int id, string fileTitle, int prototypeId, string name, string category)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            IntPtr categoryPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(category);
            sbyte* categorySbyte = (sbyte*)categoryPtr.ToPointer();

            grxCore.Module1.zv(this._sceneHandler, 0, fileTitleSbyte,
                prototypeId, nameSbyte, categorySbyte);

            IntPtr categoryToFreePtr = new IntPtr((void*)categorySbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(categoryToFreePtr);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }

        /// <summary>
        /// Uses the same aRC element naming and row-major order as setCurrentGroupXbimWCS, sent to
        /// zw.
        /// </summary>
        public void setLinkInstanceMatrix(
            float a00, float a01, float a02, float a03,
            float a10, float a11, float a12, float a13,
            float a20, float a21, float a22, float a23,
            float a30, float a31, float a32, float a33
        )
        {
            grxCore.Module1.zw(this._sceneHandler,
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33);
        }

        /// <summary>
        /// The three vectors follow the axis, reference direction, location layout used by
        /// addCurrentGroupPlacement3D.
        /// </summary>
        public void setLinkInstancePlacement3D(
            float axisX,
            float axisY,
            float axisZ,
            float refDirX,
            float refDirY,
            float refDirZ,
            float locX,
            float locY,
            float locZ
        )
        {
            grxCore.Module1.zx(this._sceneHandler, 
                axisX, axisY, axisZ,
                refDirX, refDirY, refDirZ,
                locX, locY, locZ
            );
        }

        /// <summary>
        /// A pass-through to zy.
        /// </summary>
        public void endLinkInstance()
        {
            grxCore.Module1.zy(this._sceneHandler);
        }

        /// <summary>
        /// Three strings are copied for zz and all are freed after it returns.
        /// </summary>
        public void beginInstance(int id, string fileTitle, int protoId, string name, string category)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            IntPtr categoryPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(category);
            sbyte* categorySbyte = (sbyte*)categoryPtr.ToPointer();

            grxCore.Module1.zz(this._sceneHandler, 0, fileTitleSbyte, protoId, nameSbyte,
                    categorySbyte);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            IntPtr categoryToFreePtr = new IntPtr((void*)categorySbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(categoryToFreePtr);
        }

        /// <summary>
        /// The sixteen floats go to aaa in aRC order.
        /// </summary>
        public void setInstanceMatrix(
            float a00, float a01, float a02, float a03,
            float a10, float a11, float a12, float a13,
            float a20, float a21, float a22, float a23,
            float a30, float a31, float a32, float a33
        )
        {
            grxCore.Module1.aaa(this._sceneHandler,
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33);
        }

        /// <summary>
        /// Same axis, reference direction, location layout, sent to aac.
        /// </summary>
        public void setInstancePlacement3D(
            float axisX,
            float axisY,
            float axisZ,
            float refDirX,
            float refDirY,
            float refDirZ,
            float locX,
            float locY,
            float locZ
        )
        {
            grxCore.Module1.aac(this._sceneHandler, 
                axisX, axisY, axisZ, 
                refDirX, refDirY, refDirZ, 
                locX, locY, locZ
            );
        }

        /// <summary>
        /// Takes the same sixteen floats in the same order as setInstanceMatrix but calls aab
        /// instead.
        /// </summary>
        public void setInstanceMatrixRandomRot
        (
            float a00, float a01, float a02, float a03,
            float a10, float a11, float a12, float a13,
            float a20, float a21, float a22, float a23,
            float a30, float a31, float a32, float a33
        )
        {
            grxCore.Module1.aab(this._sceneHandler,
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33);
        }

        /// <summary>
        /// A pass-through to aad.
        /// </summary>
        public void endInstance()
        {
            grxCore.Module1.aad(this._sceneHandler);
        }

        /// <summary>
        /// name and category are copied for aae and both buffers are freed afterwards.
        /// </summary>
        public void beginSceneObject(
            int id, 
            string name, 
            string category
        )
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            IntPtr categoryPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(category);
            sbyte* categorySbyte = (sbyte*)categoryPtr.ToPointer();

            grxCore.Module1.aae(this._sceneHandler, 0, nameSbyte,
                    categorySbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);

            IntPtr categoryToFreePtr = new IntPtr((void*)categorySbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(categoryToFreePtr);
        }

        /// <summary>
        /// The text is copied to ANSI for xb, so characters outside the code page may not arrive
        /// intact.
        /// </summary>
        public void printConsoleStr(string txt)
        {
            IntPtr txtPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(txt);
            sbyte* txtSbyte = (sbyte*)txtPtr.ToPointer();

            grxCore.Module1.xb(this._sceneHandler, txtSbyte);

            IntPtr txtToFreePtr = new IntPtr((void*)txtSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(txtToFreePtr);
        }

        /// <summary>
        /// Both strings are converted and passed to yr, then freed with the value first and the
        /// name second.
        /// </summary>
        public void setStringPropByName(string name, string value)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            IntPtr valuePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            sbyte* valueSbyte = (sbyte*)valuePtr.ToPointer();

            grxCore.Module1.yr(this._sceneHandler, nameSbyte, valueSbyte);

            IntPtr valueToFreePtr = new IntPtr((void*)valueSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(valueToFreePtr);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The name is converted, and the three floats go to ys with it.
        /// </summary>
        public void setVec3PropByName(string name, float x, float y, float z)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.ys(this._sceneHandler, nameSbyte, x, y, z);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The overloads without placement flags pass false for both placeOnGroup and
        /// placeOnPropertyHolder.
        /// </summary>
        public void setBoolProperty(string propSetName, string propName, bool value)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yt(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                    value, false, false);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The placement flags are forwarded to yt unchanged.
        /// </summary>
        public void setBoolProperty(
            string propSetName, 
            string propName, 
            bool value,
            bool placeOnGroup,
            bool placeOnPropertyHolder
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yt(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                    value, placeOnGroup, placeOnPropertyHolder);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The plain int form passes false for both placement flags, like the bool form.
        /// </summary>
        public void setIntProperty(string propSetName, string propName, int value)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yu(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                value, false, false);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The int form that takes explicit placement flags.
        /// </summary>
        public void setIntProperty(
            string propSetName, 
            string propName, 
            int value,
            bool placeOnGroup,
            bool placeOnPropertyHolder
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yu(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                value, placeOnGroup, placeOnPropertyHolder);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }


        /// <summary>
        /// The plain float form, with false for both flags.
        /// </summary>
        public void setFloatProperty(string propSetName, string propName, float value)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yv(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                value, false, false);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The float form with explicit flags.
        /// </summary>
        public void setFloatProperty(
            string propSetName, 
            string propName, 
            float value,
            bool placeOnGroup,
            bool placeOnPropertyHolder
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yv(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                value, placeOnGroup, placeOnPropertyHolder);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// Three buffers are used here, one for the value as well, and all are freed after yw.
        /// </summary>
        public void setStringProperty(
            string propSetName, 
            string propName, 
            string value,
            bool placeOnGroup,
            bool placeOnPropertyHolder
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            IntPtr valuePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            sbyte* valueSbyte = (sbyte*)valuePtr.ToPointer();

            grxCore.Module1.yw(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                    valueSbyte, placeOnGroup, placeOnPropertyHolder);

            IntPtr valueToFreePtr = new IntPtr((void*)valueSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(valueToFreePtr);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The plain string form, with false for both flags.
        /// </summary>
        public void setStringProperty(string propSetName, string propName, string value)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            IntPtr valuePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
            sbyte* valueSbyte = (sbyte*)valuePtr.ToPointer();

            grxCore.Module1.yw(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                valueSbyte, false, false);

            IntPtr valueToFreePtr = new IntPtr((void*)valueSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(valueToFreePtr);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The plain vec3 form, with false for both flags.
        /// </summary>
        public void setVec3Property(string propSetName, string propName, float x, float y, float z)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yx(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                x, y, z, false, false);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The vec3 form with explicit flags.
        /// </summary>
        public void setVec3Property(
            string propSetName, 
            string propName,
            float x,
            float y,
            float z,
            bool placeOnGroup,
            bool placeOnPropertyHolder
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yx(this._sceneHandler, propSetNameSbyte, propNameSbyte,
                    x, y, z, placeOnGroup, placeOnPropertyHolder);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// There is no overload that takes placement flags here, so both are always false.
        /// </summary>
        public void setVec4Property(
            string propSetName, 
            string propName,
            float x,
            float y,
            float z,
            float w
        )
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            sbyte* propSetNameSbyte = (sbyte*)propSetNamePtr.ToPointer();

            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            sbyte* propNameSbyte = (sbyte*)propNamePtr.ToPointer();

            grxCore.Module1.yy(this._sceneHandler, propSetNameSbyte, propNameSbyte, x, y, z, w, 
                false, false);

            IntPtr propNameToFreePtr = new IntPtr((void*)propNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameToFreePtr);

            IntPtr propSetNameToFreePtr = new IntPtr((void*)propSetNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameToFreePtr);
        }

        /// <summary>
        /// The name buffer is freed right after aaj returns.
        /// </summary>
        public void beginPropertyHolder(string name)
        {
            IntPtr namePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            sbyte* nameSbyte = (sbyte*)namePtr.ToPointer();

            grxCore.Module1.aaj(this._sceneHandler, nameSbyte);

            IntPtr nameToFreePtr = new IntPtr((void*)nameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameToFreePtr);
        }

        /// <summary>
        /// The holder is identified by the file title together with the id, and both are passed to
        /// aak.
        /// </summary>
        public void endPropertyHolder(string fileTitle, int propHolderId)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            grxCore.Module1.aak(this._sceneHandler, fileTitleSbyte, propHolderId);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }

        /// <summary>
        /// The result is kept until the title buffer is freed, then returned.
        /// </summary>
        public bool hasPropertyHolder(string fileTitle, int propHolderId)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            bool result = grxCore.Module1.aal(this._sceneHandler, fileTitleSbyte, propHolderId);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);

            return result;
        }

        /// <summary>
        /// placeOnGroup is forwarded to aam unchanged.
        /// </summary>
        public void transferPropsFromPropertyHolder(
            string fileTitle,
            int propHolderId, 
            bool placeOnGroup
        )
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            grxCore.Module1.aam(this._sceneHandler, fileTitleSbyte, propHolderId, placeOnGroup);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }

        /// <summary>
        /// A pass-through to aan.
        /// </summary>
        public void setCurrentGroupAsSceneObjectGroup(bool isSceneObjectGroup)
        {
            grxCore.Module1.aan(this._sceneHandler, isSceneObjectGroup);
        }

        /// <summary>
        /// Elements are named aRC, row R and column C, and are passed in that row-major order.
        /// </summary>
        public void setCurrentGroupXbimWCS(
            float a00,
            float a01,
            float a02,
            float a03,
            float a10,
            float a11,
            float a12,
            float a13,
            float a20,
            float a21,
            float a22,
            float a23,
            float a30,
            float a31,
            float a32,
            float a33
        )
        {
            grxCore.Module1.zn(this._sceneHandler, 
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33);
        }

        /// <summary>
        /// This is the double-precision form of setCurrentGroupXbimWCS. It keeps precision for
        /// large world coordinates, which floats lose well before doubles do.
        /// </summary>
        public void setCurrentGroupXbimWCS_D(
            double a00,
            double a01,
            double a02,
            double a03,
            double a10,
            double a11,
            double a12,
            double a13,
            double a20,
            double a21,
            double a22,
            double a23,
            double a30,
            double a31,
            double a32,
            double a33
        )
        {
            grxCore.Module1.zo(this._sceneHandler, 
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33);
        }

        /// <summary>
        /// The sixteen floats go to aaf in aRC order.
        /// </summary>
        public void setMatrix(
            float a00, float a01, float a02, float a03,
            float a10, float a11, float a12, float a13,
            float a20, float a21, float a22, float a23,
            float a30, float a31, float a32, float a33
        )
        {
            grxCore.Module1.aaf(this._sceneHandler, 
                a00, a01, a02, a03,
                a10, a11, a12, a13,
                a20, a21, a22, a23,
                a30, a31, a32, a33
            );
        }

        /// <summary>
        /// The axis, reference direction, location layout, sent to aag.
        /// </summary>
        public void setPlacement3D(
            float axisX,
            float axisY,
            float axisZ,
            float refDirX,
            float refDirY,
            float refDirZ,
            float locX,
            float locY,
            float locZ
        )
        {
            grxCore.Module1.aag(this._sceneHandler, 
                axisX, axisY, axisZ,
                refDirX, refDirY, refDirZ,
                locX, locY, locZ
            );
        }

        /// <summary>
        /// A pass-through to aah.
        /// </summary>
        public void endSceneObject()
        {
            grxCore.Module1.aah(this._sceneHandler);
        }

        /// <summary>
        /// The title is copied for aai, and protoId is passed as given.
        /// </summary>
        public void endSceneObjectAsPrototype(string fileTitle, int protoId)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            grxCore.Module1.aai(this._sceneHandler, fileTitleSbyte, protoId);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }


        /// <summary>
        /// This always returns false and makes no engine call. The three ById mesh methods below do
        /// nothing.
        /// </summary>
        public bool hasMeshById(int id)
        {
            return false;
        }

        public void beginTriangleMeshById(int id)
        {
        }

        public void endTriangleMeshById()
        {
        }

        public void attachTriangleMeshById(int id)
        {
        }

        /// <summary>
        /// A pass-through to aao. No managed mesh state is kept between this call and
        /// endTriangleMesh.
        /// </summary>
        public void beginTriangleMesh()
        {
            grxCore.Module1.aao(this._sceneHandler);
        }

        /// <summary>
        /// A pass-through to aap.
        /// </summary>
        public void endTriangleMesh()
        {
            grxCore.Module1.aap(this._sceneHandler);
        }

        /// <summary>
        /// The count comes from aaq on each call and is not cached here.
        /// </summary>
        public int getVertexArraySizeForMaterialId(int materialId)
        {
            return grxCore.Module1.aaq(this._sceneHandler, materialId);
        }

        public void addVertex(int materialId, float x, float y, float z, int faceId)
        {
            // faceId is forwarded as given. The shorter overload below fixes it at 0.
            grxCore.Module1.aar(this._sceneHandler, materialId, x, y, z, faceId);
        }

        /// <summary>
        /// This overload tags the vertex with face id 0.
        /// </summary>
        public void addVertex(int materialId, float x, float y, float z)
        {
            grxCore.Module1.aar(this._sceneHandler, materialId, x, y, z, 0);
        }

        /// <summary>
        /// index is passed unchecked, so its range is not verified on this side.
        /// </summary>
        public void addIndex(int materialId, int index)
        {
            grxCore.Module1.aas(this._sceneHandler, materialId, index);
        }

        /// <summary>
        /// pos and faceId go to aav unchecked.
        /// </summary>
        public void updateFaceIdAtPos(int materialId, int pos, int faceId)
        {
            grxCore.Module1.aav(this._sceneHandler, materialId, pos, faceId);
        }

        /// <summary>
        /// The position is unchecked, and the normal is passed without normalisation.
        /// </summary>
        public void updateNormalAtPos(int materialId, int pos, float x, float y, float z)
        {
            grxCore.Module1.aau(this._sceneHandler, materialId, pos, x, y, z);
        }

        /// <summary>
        /// The normal components go to aat as given.
        /// </summary>
        public void addNormal(int materialId, float x, float y, float z)
        {
            grxCore.Module1.aat(this._sceneHandler, materialId, x, y, z);
        }

        /// <summary>
        /// u and v go to aaw without any wrapping or clamping.
        /// </summary>
        public void addTexCoord(int materialId, float u, float v)
        {
            grxCore.Module1.aaw(this._sceneHandler, materialId, u, v);
        }

        /// <summary>
        /// The eye position comes first and the look point second, as six floats sent to abn.
        /// </summary>
        public void addCameraPosition_DotNET(
            float eye_x,
            float eye_y,
            float eye_z,
            float look_x,
            float look_y,
            float look_z
        )
        {
            grxCore.Module1.abn(this._sceneHandler, 
                eye_x, eye_y, eye_z,
                look_x, look_y, look_z);
        }

        /// <summary>
        /// The path is copied to ANSI for xz and freed after the call.
        /// </summary>
        public void setRevitJournalsPath(String journalsPath)
        {
            IntPtr journalsPathPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(journalsPath);
            sbyte* journalsPathSbyte = (sbyte*)journalsPathPtr.ToPointer();

            grxCore.Module1.xz(this._sceneHandler, journalsPathSbyte);

            IntPtr journalsPathToFreePtr = new IntPtr((void*)journalsPathSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(journalsPathToFreePtr);
        }

        /// <summary>
        /// The file title and id together identify the prototype. The result is returned after the
        /// buffer is freed.
        /// </summary>
        public bool hasPrototypeById(string fileTitle, int protoId)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            bool result = grxCore.Module1.aax(this._sceneHandler, fileTitleSbyte, protoId);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);

            return result;
        }

        /// <summary>
        /// A pass-through to aay.
        /// </summary>
        public bool hasMaterialById(int materialId)
        {
            return grxCore.Module1.aay(this._sceneHandler, materialId);
        }

        /// <summary>
        /// Each material kind has its own begin call, and all of them share endMaterial.
        /// </summary>
        public void beginMaterial(int materialId)
        {
            grxCore.Module1.aaz(this._sceneHandler, materialId);
        }

        public void beginColorMaterial(int materialId)
        {
            grxCore.Module1.aba(this._sceneHandler, materialId);
        }

        public void beginTextureMaterial(int materialId)
        {
            grxCore.Module1.abc(this._sceneHandler, materialId);
        }

        public void beginCubeMapMaterial(int materialId)
        {
            grxCore.Module1.abb(this._sceneHandler, materialId);
        }

        /// <summary>
        /// The four components are forwarded to abd unchanged.
        /// </summary>
        public void setDiffuseColor(float r, float g, float b, float a)
        {
            grxCore.Module1.abd(this._sceneHandler, r, g, b, a);
        }

        /// <summary>
        /// Alpha is fixed at 1.0, so the colour is fully opaque.
        /// </summary>
        public void setDiffuseColor(float r, float g, float b)
        {
            grxCore.Module1.abd(this._sceneHandler, r, g, b, 1.0f);
        }

        /// <summary>
        /// The components are forwarded to abe without clamping.
        /// </summary>
        public void setCubeMapDiffuseColor(float r, float g, float b, float a)
        {
            grxCore.Module1.abe(this._sceneHandler, r, g, b, a);
        }

        public void setTransparent(bool transparent)
        {
            grxCore.Module1.abf(this._sceneHandler, transparent);
        }

        /// <summary>
        /// Both scales go to abh as given.
        /// </summary>
        public void setDiffuseTextureWorldScale(float scaleX, float scaleY)
        {
            grxCore.Module1.abh(this._sceneHandler, scaleX, scaleY);
        }

        /// <summary>
        /// Both factors go to abi as given.
        /// </summary>
        public void setDiffuseTextureScaleFactor(float scaleX, float scaleY)
        {
            grxCore.Module1.abi(this._sceneHandler, scaleX, scaleY);
        }

        /// <summary>
        /// The tint components are forwarded to abj without clamping.
        /// </summary>
        public void setTintColor(float r, float g, float b, float a)
        {
            grxCore.Module1.abj(this._sceneHandler, r, g, b, a);
        }

        /// <summary>
        /// abg's bool is held until the name buffer is freed, then returned.
        /// </summary>
        public bool setDiffuseTexture(string diffuseTextureName)
        {
            IntPtr diffuseTextureNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(diffuseTextureName);
            sbyte* diffuseTextureNameSbyte = (sbyte*)diffuseTextureNamePtr.ToPointer();

            bool result = grxCore.Module1.abg(this._sceneHandler, diffuseTextureNameSbyte);

            IntPtr diffuseTextureNameToFreePtr = new IntPtr((void*)diffuseTextureNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(diffuseTextureNameToFreePtr);

            return result;
        }

        /// <summary>
        /// A pass-through to abk.
        /// </summary>
        public void endMaterial()
        {
            grxCore.Module1.abk(this._sceneHandler);
        }

        /// <summary>
        /// The returned id is whatever the engine assigned. It is meant to be passed on as
        /// rpcTreeMaterialId in createRPCTreePrototype.
        /// </summary>
        public int createRPCTreeMaterial(string rpcTextureName)
        {
            IntPtr rpcTextureNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(rpcTextureName);
            sbyte* rpcTextureNameSbyte = (sbyte*)rpcTextureNamePtr.ToPointer();

            int rpcMaterialId = grxCore.Module1.abl(this._sceneHandler, rpcTextureNameSbyte);

            IntPtr rpcTextureNameToFreePtr = new IntPtr((void*)rpcTextureNameSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(rpcTextureNameToFreePtr);

            return rpcMaterialId;
        }

        /// <summary>
        /// rpcTreeMaterialId is passed on as given, whether or not it came from
        /// createRPCTreeMaterial.
        /// </summary>
        public void createRPCTreePrototype(string fileTitle, int prototypeId, float width, float height, int rpcTreeMaterialId)
        {
            IntPtr fileTitlePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileTitle);
            sbyte* fileTitleSbyte = (sbyte*)fileTitlePtr.ToPointer();

            grxCore.Module1.abm(this._sceneHandler, fileTitleSbyte, prototypeId, width, height, rpcTreeMaterialId);

            IntPtr fileTitleToFreePtr = new IntPtr((void*)fileTitleSbyte);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileTitleToFreePtr);
        }

        /// <summary>
        /// The parameter is not used. The body repeats the release sequence, so calling this and
        /// then Dispose releases only once, because the field has been cleared.
        /// </summary>
        protected void Perform_Dispose(
            bool b
        )
        {
            grxCore.SceneHandler* _sceneHandlerOriginalValue = this._sceneHandler;
            if (_sceneHandlerOriginalValue != null)
            {
                // This follows the same steps as the two private release methods, so any change to
                // the sequence has to be made in all three.
                grxCore.Module1.yz(_sceneHandlerOriginalValue);

                grxCore.SceneHandler* _sceneHandlerObjectToCheck = this._sceneHandler;

                if (_sceneHandlerObjectToCheck != null)
                {
                    grxCore.Module1.wh(_sceneHandlerObjectToCheck);
                    grxCore.Module1.delete((void*)_sceneHandlerObjectToCheck, 0x1510UL);
                }

                this._sceneHandler = null;
            }
        }

        /// <summary>
        /// This keeps the low 16 bits. For example, 0x12345678 gives 0x5678, which is 22136, and -1
        /// gives 65535.
        /// </summary>
        protected int LoWord(int number)
        {
            return number & 65535;
        }

        /// <summary>
        /// Every size change appends a new Size to _resizeEvents in the order it arrived. The
        /// status bar update is skipped when no main form is attached.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The base handler runs first, then the status bar is updated, then the size is
            // recorded.
            base.OnSizeChanged(e);

            if(_viewerGUIMainFormDotNET != null)
            {
                _viewerGUIMainFormDotNET.setScreenResolutionStatusBarPanel(Size.Width, Size.Height);
            }

            // A copy of the current size is boxed into the list. For example, resizing to 800x600
            // and then to 1024x768 leaves two entries in that order.
            Size newSize = new Size(Size.Width, Size.Height);
            _resizeEvents.Add(newSize);
        }

        /// <summary>
        /// Only the base handler runs. All size work is done in OnSizeChanged.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        /// <summary>
        /// The empty override suppresses Windows Forms painting, so GDI never draws over the frame
        /// the engine renders into this control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// The background is not erased either, which avoids a flash of the back colour between
        /// engine frames.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Positions are stored only when event-based tracking is on.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if(_useEventBasedMousePosTracking)
            {
                _mouseX = e.X;
                // The engine uses a bottom-left origin. For example, with Height 600 a click at
                // e.Y 100 becomes 500.
                _mouseY = Height - e.Y;
            }

            // The base handler runs whether or not tracking is on, so MouseMove subscribers still
            // get every event.
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus here makes key events and OnLostFocus reach this control after a click.
            Focus();

            // Only left and right are handled. Middle and extra buttons reach only the base
            // handler.
            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        // The left flag is set even in navigation mode, although the click is not
                        // sent to the engine then.
                        _leftIsDown = true;

                        // While right-drag navigation is active (_middleIsDown), left clicks are
                        // not sent to the engine.
                        if (_middleIsDown == false)
                        {
                            bool ctrlClick = false;
                            // This is an exact comparison, so Ctrl+Shift sets neither ctrlClick
                            // nor shiftClick.
                            if (ModifierKeys == Keys.Control)
                            {
                                ctrlClick = true;
                            }

                            bool shiftClick = false;
                            if (ModifierKeys == Keys.Shift)
                            {
                                shiftClick = true;
                            }

                            // The y coordinate is flipped to the engine's bottom-left origin, the
                            // same way as in OnMouseMove.
                            int mouseYFlipped = this.Height - e.Y;
                            // The press goes to xq with the flipped y and the two modifier flags.
                            grxCore.Module1.xq(this._sceneHandler, e.X, mouseYFlipped, ctrlClick, shiftClick);
                        }
                        break;
                    }
                case MouseButtons.Right:
                    {
                        // A right press only sets the flag. The mode toggle happens on release.
                        _rightIsDown = true;
                        break;
                    }
            }

            // The base handler runs after the engine call, so MouseDown subscribers see the event
            // last.
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        // The flag is cleared even when the release is not forwarded.
                        _leftIsDown = false;

                        if (_middleIsDown == false)
                        {
                            bool ctrlClick = false;
                            if (ModifierKeys == Keys.Control)
                            {
                                ctrlClick = true;
                            }

                            bool shiftClick = false;
                            if (ModifierKeys == Keys.Shift)
                            {
                                shiftClick = true;
                            }

                            int mouseYFlipped = this.Height - e.Y;
                            // The release goes to xp using the same exact-modifier rules as the
                            // press.
                            grxCore.Module1.xp(this._sceneHandler, e.X, mouseYFlipped, ctrlClick, shiftClick);
                        }
                        break;
                    }
                // Each right-button release toggles navigation mode. The first release hides the
                // cursor, the next shows it again.
                case MouseButtons.Right:
                    {
                        _rightIsDown = false;

                        // The mode flips on each release, so for example three releases in a row
                        // leave the mode on with the cursor hidden once.
                        if (_middleIsDown == false)
                        {
                            _middleIsDown = true;

                            // Cursor.Hide and Cursor.Show are counted calls, so every hide must be
                            // matched by exactly one show. OnLostFocus also shows the cursor when
                            // it ends the mode.
                            Cursor.Hide();
                        }
                        else
                        {
                            _middleIsDown = false;
                            
                            Cursor.Show();
                        }

                        if (_usingRawMouseInput)
                        {
                            // The release point is stored so OnLostFocus can report it again if
                            // focus is lost during navigation.
                            _mouseXDown = e.X;
                            _mouseYDown = e.Y;

                            // With raw input the engine receives relative motion, so the origin is
                            // reset to 0,0 instead of the screen position.
                            _rawMouseX = 0;
                            _rawMouseY = 0;

                            // Under raw input xr receives 0,0 rather than the release point.
                            grxCore.Module1.xr(this._sceneHandler, 0, 0);
                        }
                        else
                        {
                            _mouseXDown = e.X;
                            _mouseYDown = e.Y;

                            int mouseYFlipped = this.Height - e.Y;
                            // With normal input the engine receives the flipped absolute position
                            // of the release.
                            grxCore.Module1.xr(this._sceneHandler, e.X, mouseYFlipped);
                        }


                        break;
                    }
            }

            // Base runs after the engine call, as in OnMouseDown.
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyValue is the virtual key code, not a translated character, so for example letters
            // arrive as upper-case codes regardless of Shift.
            int charCode = e.KeyValue;
            // Every key press is forwarded to xu, with no filtering.
            grxCore.Module1.xu(this._sceneHandler, charCode);
            
            // The base handler runs after the engine call, so KeyDown subscribers see the event
            // afterwards.
            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Without a main form there is no full-screen state to restore, so only the base
            // handling runs.
            if(_viewerGUIMainFormDotNET == null)
            {
                base.OnLostFocus(e);
                return;
            }

            // The full-screen states are read before anything changes, so each mode is toggled off
            // at most once.
            bool fullScreen = _viewerGUIMainFormDotNET.isFullScreen();
            bool fullScreenDual = _viewerGUIMainFormDotNET.isOculusDualFullScreen();
            
            // This ends navigation mode so the cursor is not left hidden, and sends the last
            // right-release point so the engine stops navigating from a known position.
            if(_middleIsDown)
            {
                _middleIsDown = false;
                // For example, with Height 600 and a stored release y of 150, the engine receives
                // 450.
                int mouseYFlipped = this.Height - _mouseYDown;
                grxCore.Module1.xr(this._sceneHandler, _mouseXDown, mouseYFlipped);

                Cursor.Show();
            }

            // Only the modes that were on when focus was lost are toggled, so a mode that was off
            // stays off.
            if(fullScreen)
            {
                _viewerGUIMainFormDotNET.toggleFullScreen();
            }

            if(fullScreenDual)
            {
				_viewerGUIMainFormDotNET.toggleOculusDualFullScreen();
			}

            // The state is re-read after the toggles above, so the engine gets the state that
            // actually resulted.
            if(_viewerGUIMainFormDotNET.isFullScreen())
            {
                // xc receives true only when the form still reports full screen after the toggles.
                grxCore.Module1.xc(this._sceneHandler, true);
            }
            else
            {
                grxCore.Module1.xc(this._sceneHandler, false);
            }

            // The base handler runs last, after all the engine and form updates.
            base.OnLostFocus(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // F8 toggles full screen and is not passed to the engine or to base.OnKeyUp.
            if(e.KeyCode == Keys.F8)
            {
                // The form is toggled first, then the engine is told the state read back
                // afterwards.
                _viewerGUIMainFormDotNET.toggleFullScreen();

                if(_viewerGUIMainFormDotNET.isFullScreen())
                {
                    grxCore.Module1.xc(this._sceneHandler, true);
                }
                else
                {
                    grxCore.Module1.xc(this._sceneHandler, false);
                }
            }
            else
            {
                // Non-F8 keys pass their virtual key code, as in OnKeyDown.
                int charCode = e.KeyValue;
                // Shift must be the only modifier held. Ctrl+Shift goes to the plain key-up call.
                if (e.Modifiers == Keys.Shift)
                {
                    // The Shift-only release goes to xw, and every other modifier combination goes
                    // to xv.
                    grxCore.Module1.xw(this._sceneHandler, charCode);
                }
                else
                {
                    grxCore.Module1.xv(this._sceneHandler, charCode);
                }

                // Base runs only for non-F8 keys, so KeyUp subscribers never see F8.
                base.OnKeyUp(e);
            }
        }

        private void SceneHandlerDotNET_Resize(object sender, System.EventArgs e)
        {
        }

        private void sceneHandler_Resize(object sender, System.EventArgs e)
        {
        }

        private void sceneHandler_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The attribute lets this method take part when the native release raises a
        /// corrupted-state exception such as an access violation, so the finally blocks can still
        /// dispose the base control.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(
            bool disposing
        )
        {
            // disposing is true when called through Dispose() and false from the finalizer. Both
            // branches release the native handler, but only through their own method.
            if (disposing)
            {
                try
                {
                    // The managed-dispose release runs before the base control is torn down.
                    releaseSceneHandlerOnDispose();
                }
                finally
                {
                    // This is in a finally block so the base control is disposed even if the
                    // native release throws.
                    base.Dispose(true);
                }
                // The early return keeps base.Dispose from running a second time with false.
                return;
            }
            try
            {
                // This branch is reached from the finalizer, so the native release runs on the
                // finalizer thread.
                releaseSceneHandlerOnFinalize();
            }
            finally
            {
                // The base finalize cleanup runs even if the native release throws.
                base.Dispose(false);
            }
        }
    }
}
