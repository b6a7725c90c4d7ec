/*
 * A wrapper over the native database in which each accessor copies the pointer and returns a
 * neutral value when it is null. Otherwise the pointer returned by a grxCore.Module1 call is
 * wrapped in a wrapper object created fresh on each call. Manager accessors go through native
 * getOrCreate functions, so the caller does not create managers. String arguments travel as ANSI
 * buffers that are freed once the call returns.
 */
using System;

namespace daltaRio
{
    /// <summary>
    /// Managed wrapper over the native scene database: the root group, the prototypes, the
    /// managers kept with the scene and the storeys of the imported IFC files. The pointer is
    /// borrowed.
    /// </summary>
    public unsafe class DatabaseDotNET : IDisposable
    {
        /// <summary>
        /// Stays null until setNativeDatabase is called. Every accessor checks for null before use.
        /// </summary>
        private grxCore.Database* _database = null;

        public void setNativeDatabase(grxCore.Database* database)
        {
            _database = database;
        }
        /// <summary>
        /// Returns the raw pointer, which may be null, for callers that pass it on to native code.
        /// </summary>
        public grxCore.Database* getNativeDatabase()
        {
            return _database;
        }

        /// <summary>
        /// Finds the objects whose "GlobalId" property equals guid and sets the property on them.
        /// </summary>
        public void addSasPropertyByGuid(string guid, string propSetName, string propName, string value)
        {
            var native = this._database;
            if (native == null)
            {
                return;
            }
            // Four unmanaged copies are made here and freed after the call in reverse order of
            // allocation.
            var guidBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(guid);
            var propSetNameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propSetName);
            var propNameBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(propName);
            var valueBuffer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);

            grxCore.Module1.addSasPropertyByGuid(native, (sbyte*)guidBuffer, (sbyte*)propSetNameBuffer, (sbyte*)propNameBuffer, (sbyte*)valueBuffer);

            System.Runtime.InteropServices.Marshal.FreeHGlobal(valueBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propNameBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(propSetNameBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(guidBuffer);
        }

        public GroupDotNET getOrCreateRootGroup()
        {
            var native = this._database;
            if (native == null)
            {
                return null;
            }
            // The returned native group is wrapped without a null check.
            GroupDotNET group = new GroupDotNET();
            group.setNativeGroup(grxCore.Module1.getOrCreateRootGroup(native));
            return group;
        }

        public int getNumSceneObjects()
        {
            var native = this._database;
            // The native count is already an int, so no cast is needed.
            return native == null ? 0 : grxCore.Module1.getNumberOfSceneObjects(native);
        }

        public int getNumberOfPrototypes()
        {
            var native = this._database;
            return native == null ? 0 : (int)grxCore.Module1.getNumberOfPrototypes(native);
        }

        public PrototypeDotNET getPrototypeAt(int pos)
        {
            // Unlike the other getters, this returns a wrapper even with no database, and its
            // native prototype is then never set.
            PrototypeDotNET prototype = new PrototypeDotNET();
            var native = this._database;
            if (native != null)
            {
                prototype.setNativePrototype(grxCore.Module1.getPrototypeAt(native, (uint)pos));
            }
            return prototype;
        }

        public ColorCodingManagerDotNET getOrCreateColorCodingManager()
        {
            var native = this._database;
            if (native == null)
            {
                return null;
            }
            // A new wrapper is created on each call, so callers must not compare wrappers to see
            // whether they hold the same manager.
            ColorCodingManagerDotNET manager = new ColorCodingManagerDotNET();
            manager.setNativeColorCodingManager(grxCore.Module1.getOrCreateColorCodingManager(native));
            return manager;
        }

        public PropertyManagerDotNET getOrCreatePropertyManager()
        {
            var native = this._database;
            if (native == null)
            {
                return null;
            }
            // This wrapper takes the native pointer through its constructor rather than a setter.
            return new PropertyManagerDotNET(grxCore.Module1.getOrCreatePropertyManager(native));
        }

        public int getNumberOfIfcFileStoreyInfo()
        {
            var native = this._database;
            return native == null ? 0 : (int)grxCore.Module1.getNumberOfIfcFileStoreyInfos(native);
        }

        public IfcFileStoreyInfoDotNET getIfcFileStoreyAt(int fileIndex)
        {
            var native = this._database;
            // The uint cast folds both range checks into one test. For example, -1 becomes
            // 4294967295, which is not below the count, so negative and too-large indexes both
            // return null.
            if (native == null || (uint)fileIndex >= grxCore.Module1.getNumberOfIfcFileStoreyInfos(native))
            {
                return null;
            }
            IfcFileStoreyInfoDotNET storeyInfo = new IfcFileStoreyInfoDotNET();
            storeyInfo.setNativeStoreyInfo(grxCore.Module1.getIfcFileStoreyInfoAt(native, (uint)fileIndex));
            return storeyInfo;
        }

        public void Dispose()
        {
            // Only suppresses finalization and does not free the borrowed database.
            System.GC.SuppressFinalize((object)this);
        }
    }
}
