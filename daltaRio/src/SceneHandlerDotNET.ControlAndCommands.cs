/*
 * Connects the WinForms viewer to the native scene handler: it creates the display control on
 * demand, passes engine events to the main form, forwards commands and settings to the engine, and
 * queues multi-user events. Strings bound for the engine become unmanaged copies that are freed as
 * soon as the native call returns, so no native call here may keep a pointer it was given. Every
 * addPhotonEventToQueue overload ends in the one that enqueues, and DoRenderScene empties that
 * queue on each render step before rendering through the control or, lacking one, handing events
 * on itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daltaRio
{
    /// <summary>
    /// The scene handler owns the engine and hands out one SceneHandlerControlDotNET for the form
    /// to show; the control reports back through SceneHandlerInterfaceDotNET.
    /// </summary>
    public unsafe partial class SceneHandlerDotNET : SceneHandlerInterfaceDotNET
    {
        /// <summary>
        /// Event codes of addPhotonEventToQueue; producer and consumer both use these names.
        /// </summary>
        public enum PhotonEvents
        {
            /// <summary>
            /// Codes are implicit and count from 0 in declaration order (CatchException = 0,
            /// PlayerJoined = 1, and so on), so inserting or reordering a member shifts every later
            /// code, and the int evtType given to addPhotonEventToQueue must match.
            /// </summary>
            CatchException,
            PlayerJoined,
            PlayerLeft,
            MiniModelModeChanged,
            UpdatePlayerPosition,
            UpdatePlayerDirection,
            UpdateControllerPosition,
            UpdateControllerDirection,
            UpdateRightRayLength,
            PlayerSetSectionPlane,
            PlayerResetSectionPlane,
            PlayerSetSectionPlaneRealtime,
            PlayerCalledGather,
            PlayerCreateDimension,
            PlayerDeleteDimension,
            PlayerCreateMarkup,
            PlayerDeleteMarkup,
            PlayerMoveMiniModel,
            ShowSubmodel,
            HideSubmodel,
            PlayerTmpHideObjects,
            PlayerUndoTmpHide,
            PlayerMoveObject,
            PlayerAddPrefab,
            PlayerMovePrefab,
            PlayerDeletePrefab,
            PlayerTmpHidePrefab,
            PlayerAddPrefab2,
            PlayerCreateMarkup2,
            PlayerAddSegmentsToMarkup2,
            PlayerDeleteMarkup2,
            PlayerEditMarkup2,
            /// <summary>
            /// PlayerChangeMiniModel is 32, the highest code; a new member added after it leaves
            /// all existing codes unchanged.
            /// </summary>
            PlayerChangeMiniModel
        }

        /// <summary>
        /// Created at most once, by getOrCreateControl; while it is null, DoRenderScene drains
        /// engine events itself instead of through the control.
        /// </summary>
        private SceneHandlerControlDotNET _sceneHandlerControlDotNET;
        private ProgressBar _progressBar;

        public Control getOrCreateControl()
        {
            // The first call builds the control and hands it the native handler, this object as
            // its callback interface, and the current form. Later calls return that same control,
            // so a new form reaches it only through setViewerGUIMainForm.
            if (_sceneHandlerControlDotNET == null)
            {
                _sceneHandlerControlDotNET = new SceneHandlerControlDotNET();
                _sceneHandlerControlDotNET.setSceneHandler(_sceneHandler);
                _sceneHandlerControlDotNET.setSceneHandlerInterface(this);
                _sceneHandlerControlDotNET.setViewerGUIMainForm(_viewerGUIMainFormDotNET);
            }
            return _sceneHandlerControlDotNET;
        }

        public void setViewerGUIMainForm(IViewerGUIMainFormDotNET viewerGUIMainFormDotNET)
        {
            _viewerGUIMainFormDotNET = viewerGUIMainFormDotNET;
            // Keeps an existing control on the same form as this object; a form set before the
            // control exists is handed over in getOrCreateControl instead.
            if (_sceneHandlerControlDotNET != null)
            {
                _sceneHandlerControlDotNET.setViewerGUIMainForm(viewerGUIMainFormDotNET);
            }
        }

        /// <summary>
        /// Nothing to keep: the form forwards engine events to the tree itself.
        /// </summary>
        public void setSceneTree(Form sceneTree)
        {
        }

        public void setProgressBar(ProgressBar progressBar)
        {
            _progressBar = progressBar;
        }

        /// <summary>
        /// Hands the engine's queued events to the form, oldest first. Without a form they are
        /// dropped.
        /// </summary>
        public void processEvents()
        {
            // getNextEngineEvent gives the next event as native text, and null ends the loop. Each
            // text is made into a managed string at once, and events are taken off the engine's
            // queue even when there is no form, which is how they get dropped.
            sbyte* engineEvent = grxCore.Module1.getNextEngineEvent(this._sceneHandler);
            while (engineEvent != null)
            {
                string eventTypeStr = new string(engineEvent);
                if (_viewerGUIMainFormDotNET != null)
                {
                    // The sender argument is always 0 here.
                    _viewerGUIMainFormDotNET.onEngineEvent(eventTypeStr, 0);
                }
                engineEvent = grxCore.Module1.getNextEngineEvent(this._sceneHandler);
            }
        }

        public void shutDownSceneHandler()
        {
            closeAndDelete();
        }

        /// <summary>
        /// One render step: the last queued size becomes the viewport, queued multi-user events
        /// are taken off the queue, and engine events go to the form. Drawing itself is the
        /// renderer's part.
        /// </summary>
        private void DoRenderScene()
        {
            if (!_doRendering || this._sceneHandler == null)
            {
                return;
            }
            // Resizes queued between frames collapse into one: after 800x600 and then 1024x768,
            // the viewport becomes 1024x768. The list is then cleared so that size is not applied
            // again on the next step.
            if (_resizeEvents.Count > 0)
            {
                Size lastSize = (Size)_resizeEvents[_resizeEvents.Count - 1];
                _resizeEvents.Clear();
                setViewport(lastSize.Width, lastSize.Height);
            }
            if (_hasPhotonEventQueue == true)
            {
                PhotonEventDotNET photonEvt = null;
                // The loop runs until TryDequeue reports no event, so events added while it runs
                // are also taken in this same step.
                while (_photonEventQueue.TryDequeue(out photonEvt))
                {
                }
            }
            // Without a control, processEvents is called here so engine events still reach the
            // form.
            if (_sceneHandlerControlDotNET != null)
            {
                _sceneHandlerControlDotNET.renderScene();
            }
            else
            {
                processEvents();
            }
        }

        public void setupForBatchMode()
        {
            grxCore.Module1.setupForBatchMode(this._sceneHandler);
        }

        /// <summary>
        /// Batch imports skip the per-file rebuild; it is done here once for all files.
        /// </summary>
        public void processAfterBatchImport()
        {
            rebuildBvhAndUploadToGpuAfterImport();
        }

        public string getRandomStr(string str)
        {
            return str;
        }

        public string getGpuOglRendererString()
        {
            return new string(grxCore.Module1.getRendererName(this._sceneHandler));
        }

        public string getInMemoryLog()
        {
            return new string(grxCore.Module1.getInMemoryLog(this._sceneHandler));
        }

        /// <summary>
        /// Passed as UTF-16 so text outside the ANSI code page survives the round trip.
        /// </summary>
        public void setUnicodeString(string str)
        {
            // StringToHGlobalUni makes a null-terminated UTF-16 copy in unmanaged memory, which
            // the GC does not move. It is freed right after the native call returns.
            IntPtr strPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(str);
            grxCore.Module1.setUnicodeString(this._sceneHandler, (char*)strPtr.ToPointer());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(strPtr);
        }

        public string getUnicodeString()
        {
            // Reads UTF-16 text up to its terminating null, the same encoding setUnicodeString
            // sends.
            return new string(grxCore.Module1.getUnicodeString(this._sceneHandler));
        }

        public void loadBcfAndViewpointsFromBinaryFile(string fileName, int mode)
        {
            IntPtr fileNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(fileName);
            grxCore.Module1.loadBcfAndViewpointsFromBinaryFile(this._sceneHandler, (sbyte*)fileNamePtr.ToPointer(), mode);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(fileNamePtr);
        }

        /// <summary>
        /// Returns false when the engine does not know the command.
        /// </summary>
        public bool runCommand(string command, string argument)
        {
            // The forms without a mode return the engine's answer and always pass mode 0. The
            // forms with a mode pass it along but discard the answer.
            return runEngineCommand(command, argument, 0);
        }

        public bool runCommand(string command)
        {
            return runCommand(command, (string)null);
        }

        public void runCommand(string command, int mode)
        {
            runCommand(command, null, mode);
        }

        public void runCommand(string command, string argument, int mode)
        {
            runEngineCommand(command, argument, mode);
        }

        private bool runEngineCommand(string command, string argument, int mode)
        {
            IntPtr commandPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(command);
            // A null argument is allowed: StringToHGlobalAnsi(null) gives IntPtr.Zero, so the
            // engine receives a null pointer, and FreeHGlobal(IntPtr.Zero) does nothing.
            IntPtr argumentPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(argument);
            bool result = grxCore.Module1.runCommand(this._sceneHandler, (sbyte*)commandPtr.ToPointer(), (sbyte*)argumentPtr.ToPointer(), mode);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(argumentPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(commandPtr);
            return result;
        }

        public void setCreateMarkupMode(bool createMarkupMode)
        {
            grxCore.Module1.setCreateMarkupMode(this._sceneHandler, createMarkupMode);
        }

        public void setCreateMarkupSettings(float penRadius, bool usePlaneMarkup, bool useIntersectionMarkup, float r, float g, float b)
        {
            grxCore.Module1.setCreateMarkupSettings(this._sceneHandler, penRadius, usePlaneMarkup, useIntersectionMarkup, r, g, b);
        }

        public void sendCreateMarkupCommand(int command)
        {
            grxCore.Module1.sendCreateMarkupCommand(this._sceneHandler, command);
        }

        public void setCreatePrefabMode(bool createPrefabMode, int pivotSelectionMode, int pivotOrientationMode, float azimuth, float elevation)
        {
            grxCore.Module1.setCreatePrefabMode(this._sceneHandler, createPrefabMode, pivotSelectionMode, pivotOrientationMode, azimuth, elevation);
        }

        public PrefabManagerDotNET getPrefabManager()
        {
            // Each call makes a new wrapper around the engine's prefab manager; nothing is cached
            // here.
            return new PrefabManagerDotNET(grxCore.Module1.getPrefabManager(this._sceneHandler));
        }

        /// <summary>
        /// Takes the first three floats of the native array as X, Y and Z, so the array must hold
        /// at least three values.
        /// </summary>
        private static SimpleVec3DotNET toSimpleVec3(float* values)
        {
            SimpleVec3DotNET vec = new SimpleVec3DotNET();
            vec._X = values[0];
            vec._Y = values[1];
            vec._Z = values[2];
            return vec;
        }

        public SimpleVec3DotNET getSiteWcsPosition()
        {
            // Row 3 of the site transform is read as the position, and rows 0 and 2 below as the X
            // and Z directions; only the first three floats of each row are used.
            return toSimpleVec3(grxCore.Module1.getSiteWcsRow(this._sceneHandler, 3));
        }

        public SimpleVec3DotNET getSiteWcsXDir()
        {
            return toSimpleVec3(grxCore.Module1.getSiteWcsRow(this._sceneHandler, 0));
        }

        public SimpleVec3DotNET getSiteWcsZDir()
        {
            return toSimpleVec3(grxCore.Module1.getSiteWcsRow(this._sceneHandler, 2));
        }

        public SimpleVec3DotNET getHorizonColor()
        {
            // The three color components land in _X, _Y and _Z in the engine's order.
            return toSimpleVec3(grxCore.Module1.getHorizonColor(this._sceneHandler));
        }

        public SimpleVec3DotNET getSkyColor()
        {
            return toSimpleVec3(grxCore.Module1.getSkyColor(this._sceneHandler));
        }

        public int getWhisperModel()
        {
            return grxCore.Module1.getWhisperModel(this._sceneHandler);
        }

        public void setWhisperModel(int whisperModel)
        {
            grxCore.Module1.setWhisperModel(this._sceneHandler, whisperModel);
        }

        public void setCurrentGroupAsAggregationGroup(bool isAggregationGroup)
        {
            grxCore.Module1.setCurrentGroupAsAggregationGroup(this._sceneHandler, isAggregationGroup);
        }

        public void setIntArrayProperty(string propSetName, string propName, IntArrayDotNET values, bool placeOnGroup)
        {
            IntPtr propSetNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            IntPtr propNamePtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            // ToArray gives an int[], which fixed pins so the GC cannot move it while the engine
            // reads array.Length values. The pin ends with the block.
            int[] array = values.TheArray.ToArray();
            fixed (int* arrayPtr = array)
            {
                grxCore.Module1.setIntArrayProperty(this._sceneHandler, (sbyte*)propSetNamePtr.ToPointer(), (sbyte*)propNamePtr.ToPointer(),
                    arrayPtr, array.Length, placeOnGroup);
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNamePtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNamePtr);
        }

        /// <summary>
        /// The four-argument forms place the property on the current object or group, never on a
        /// property holder.
        /// </summary>
        public void setStringProperty(string propSetName, string propName, string value, bool placeOnGroup)
        {
            setStringProperty(propSetName, propName, value, placeOnGroup, false);
        }

        public void setIntProperty(string propSetName, string propName, int value, bool placeOnGroup)
        {
            setIntProperty(propSetName, propName, value, placeOnGroup, false);
        }

        public void setFloatProperty(string propSetName, string propName, float value, bool placeOnGroup)
        {
            setFloatProperty(propSetName, propName, value, placeOnGroup, false);
        }

        /// <summary>
        /// The flag only concerns how the renderer shares meshes, so the engine call is the same.
        /// </summary>
        public void endTriangleMesh(bool keepOneInstanceOfMultiTriangleMesh)
        {
            grxCore.Module1.aap(this._sceneHandler);
        }

        public bool importSkpOr3dsOrFbxFile_New(
            int skpOr3dsOrFbx,
            String fileName,
            bool addModel,
            bool loadAsLink,
            bool scaleModel,
            bool duplicateTwoSided,
            float scaleFactor,
            float scaleFactorAdditional
        )
        {
            // The two scale factors are multiplied into one before the seven-argument form is
            // called; for example, 0.001 and 2 give 0.002.
            return importSkpOr3dsOrFbxFile_New(skpOr3dsOrFbx, fileName, addModel, loadAsLink,
                scaleModel, duplicateTwoSided, scaleFactor * scaleFactorAdditional);
        }

        public void addPhotonEventToQueue(PhotonEventDotNET photonEvt)
        {
            // While there is no queue, events are dropped, not kept for later.
            if (_hasPhotonEventQueue == true)
            {
                _photonEventQueue.Enqueue(photonEvt);
            }
        }

        public void addPhotonEventToQueue(int evtType, int id, string strValue)
        {
            // This form and the matrix-and-string form use the two-argument event constructor;
            // only the matrix-with-uniqueId form passes a third value.
            PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id);
            photonEvt.setStringValue(strValue);
            addPhotonEventToQueue(photonEvt);
        }

        public void addPhotonEventToQueue(int evtType, int id, MatrixDotNET matrix, int uniqueId)
        {
            PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id, uniqueId);
            photonEvt.setMatrix(matrix);
            addPhotonEventToQueue(photonEvt);
        }

        public void addPhotonEventToQueue(int evtType, int id, MatrixDotNET matrix, string strValue)
        {
            PhotonEventDotNET photonEvt = new PhotonEventDotNET(evtType, id);
            photonEvt.setMatrix(matrix);
            photonEvt.setStringValue(strValue);
            addPhotonEventToQueue(photonEvt);
        }

        /// <summary>
        /// The prefab overloads queue the file path and the matrix; the other texts only matter to
        /// the renderer's copy of the prefab.
        /// </summary>
        public void addPhotonEventToQueue(int evtType, int id, string filePath, MatrixDotNET matrix, string tmpHide)
        {
            // tmpHide is not passed on; the call goes to the matrix-and-string overload, with
            // filePath as the string value.
            addPhotonEventToQueue(evtType, id, matrix, filePath);
        }

        public void addPhotonEventToQueue(int evtType, int id, string filePath, string prefabName, MatrixDotNET matrix, string tmpHide)
        {
            // prefabName and tmpHide are not passed on, and the call is routed the same way as the
            // overload above.
            addPhotonEventToQueue(evtType, id, matrix, filePath);
        }
    }
}
