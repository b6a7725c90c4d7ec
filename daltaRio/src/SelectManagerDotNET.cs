/*
 * Gives managed access to the native selection list set through setNativeSelectManager. While that
 * pointer is null, the counts read as zero and getSelectionAt gives null. Each getSelectionAt call
 * builds a new SelectionDotNET around the native selection, so wrappers are never shared between
 * calls.
 */
using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over the native selection manager; it only borrows the pointer.
    /// </summary>
    public unsafe class SelectManagerDotNET : IDisposable
    {
        private grxCore.SelectManager* _selectManager = null;

        public void setNativeSelectManager(grxCore.SelectManager* selectManager)
        {
            _selectManager = selectManager;
        }

        public int getNumberOfSelections()
        {
            var native = this._selectManager;
            return native == null ? 0 : (int)grxCore.Module1.getNumberOfSelections(native);
        }
        /// <summary>
        /// Positions count from the last getNumberOfSelections; null when out of range.
        /// </summary>
        public SelectionDotNET getSelectionAt(int pos)
        {
            var native = this._selectManager;
            if (native == null)
            {
                return null;
            }
            // A negative pos reaches the engine as a large unsigned index; for example, -1 becomes
            // 4294967295.
            grxCore.Selection* selection = grxCore.Module1.getSelectionAt(native, (uint)pos);
            if (selection == null)
            {
                return null;
            }
            SelectionDotNET selectionDotNET = new SelectionDotNET();
            selectionDotNET.setNativeSelection(selection);
            return selectionDotNET;
        }
        public int getApproxNumberOfSceneObjectsSelected()
        {
            var native = this._selectManager;
            return native == null ? 0 : grxCore.Module1.getApproxNumberOfSceneObjectsSelected(native);
        }

        public void Dispose()
        {
            System.GC.SuppressFinalize((object)this);
        }
    }
}
