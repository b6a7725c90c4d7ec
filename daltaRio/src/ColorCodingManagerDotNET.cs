/*
 * Forwards each call to a grxCore.Module1 function, passing the stored native manager pointer.
 * Every method first copies the pointer to a local and, when it is null, returns 0, null, -1 or
 * false, or does nothing. int positions are cast to uint without an upper-bound check, so a
 * negative position such as -1 reaches the native call as 4294967295, except in moveUp and
 * moveDown. Name arguments are copied to unmanaged ANSI buffers that are freed as soon as the
 * native call returns.
 */
using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over the native colour coding manager, an ordered list of colour coding
    /// sets that are saved as files in the roaming filtering folder. The pointer is borrowed.
    /// </summary>
    public unsafe class ColorCodingManagerDotNET : IDisposable
    {
        /// <summary>
        /// Stays null until setNativeColorCodingManager is called, and every method checks for
        /// that.
        /// </summary>
        private grxCore.ColorCodingManager* _colorCodingManager = null;

        /// <summary>
        /// Takes no ownership. The pointer may be replaced by calling this again, and nothing here
        /// releases it.
        /// </summary>
        public void setNativeColorCodingManager(grxCore.ColorCodingManager* colorCodingManager)
        {
            _colorCodingManager = colorCodingManager;
        }

        public int getNumberOfColorCodingSets()
        {
            var native = this._colorCodingManager;
            // The native count is cast to int.
            return native == null ? 0 : (int)grxCore.Module1.getNumberOfColorCodingSets(native);
        }

        public ColorCodingSetDotNET getColorCodingSetAt(int pos)
        {
            var native = this._colorCodingManager;
            if (native == null)
            {
                return null;
            }
            grxCore.ColorCodingSet* set = grxCore.Module1.getColorCodingSetAt(native, (uint)pos);
            // A new wrapper is created on every call, and a null native set becomes null.
            return set == null ? null : new ColorCodingSetDotNET(set);
        }

        /// <summary>
        /// Returns the new set's position, or -1 when the name is not usable as a file name.
        /// </summary>
        public int createAndAddNewColorCodingSet(string name)
        {
            var native = this._colorCodingManager;
            if (native == null)
            {
                return -1;
            }
            // StringToHGlobalAnsi copies the name as NUL-terminated ANSI characters. Characters
            // outside the ANSI code page may not survive the conversion.
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            int pos = grxCore.Module1.createAndAddNewColorCodingSet(native, (sbyte*)nameBuffer);
            // The buffer is freed right after the call, so the native side must not keep the
            // pointer.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameBuffer);
            return pos;
        }

        public void duplicateColorCodingSetAt(int pos, string newName)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(newName);
                // No result is returned, so a caller that needs to check the new name should call
                // isFileNameSuitable first.
                grxCore.Module1.duplicateColorCodingSetAt(native, (uint)pos, (sbyte*)nameBuffer);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(nameBuffer);
            }
        }

        public void deleteColorCodingSetAt(int pos)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                grxCore.Module1.deleteColorCodingSetAt(native, (uint)pos);
            }
        }

        public void renameColorCodingSetAt(int pos, string newName)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(newName);
                grxCore.Module1.renameColorCodingSetAt(native, (uint)pos, (sbyte*)nameBuffer);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(nameBuffer);
            }
        }

        public void enableColorCodingSetAt(int pos, bool enable)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                // enable and activate are separate native calls, and both forward the flag
                // unchanged.
                grxCore.Module1.enableColorCodingSetAt(native, (uint)pos, enable);
            }
        }

        public void activateColorCodingSetAt(int pos, bool activate)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                grxCore.Module1.activateColorCodingSetAt(native, (uint)pos, activate);
            }
        }

        public void moveUp(int pos)
        {
            var native = this._colorCodingManager;
            // Position 0 cannot move up. Position 3 asks the native side to move the set to
            // position 2.
            if (native != null && pos > 0)
            {
                grxCore.Module1.moveColorCodingSet(native, (uint)pos, (uint)(pos - 1));
            }
        }

        public void moveDown(int pos)
        {
            var native = this._colorCodingManager;
            // Only the lower bound is checked here. Position 2 asks for position 3 whatever the
            // set count is.
            if (native != null && pos >= 0)
            {
                grxCore.Module1.moveColorCodingSet(native, (uint)pos, (uint)(pos + 1));
            }
        }

        public void apply()
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                // Applies the current sets to the scene. No position is involved.
                grxCore.Module1.applyColorCoding(native);
            }
        }

        public void saveColorCodingSetFileAt(int pos)
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                // Saves a single set by position, while saveConfigFile saves the manager's own
                // configuration.
                grxCore.Module1.saveColorCodingSetFileAt(native, (uint)pos);
            }
        }

        public void saveConfigFile()
        {
            var native = this._colorCodingManager;
            if (native != null)
            {
                grxCore.Module1.saveColorCodingConfigFile(native);
            }
        }

        public bool isFileNameSuitable(string name)
        {
            var native = this._colorCodingManager;
            if (native == null)
            {
                // Without a manager every name is reported unsuitable.
                return false;
            }
            var nameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
            bool suitable = grxCore.Module1.isColorCodingFileNameSuitable(native, (sbyte*)nameBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nameBuffer);
            return suitable;
        }

        public void Dispose()
        {
            // Only suppresses finalization and releases no native memory.
            System.GC.SuppressFinalize((object)this);
        }
    }
}
