/*
 * Base class that gives any wrapper which fills _propertyHolder indexed access to native property
 * sets. The value of Module1.sq serves as the count, and Module1.sr yields the set at a position.
 */
namespace daltaRio
{
    public unsafe class IPropertyHolderDotNET
    {
        /// <summary>
        /// Set by a derived class, for example by GroupDotNET.setNativeGroup; while it stays null,
        /// both methods return empty results.
        /// </summary>
        protected grxCore.IPropertyHolder* _propertyHolder = null;

        // Functions.
        public int getNumberOfPropertySets()
        {
            int count = 0;
            var native = this._propertyHolder;
            if (native != null)
            {
                count = (int)Module1.sq(native);
            }

            return count;
        }
        public PropertySetDotNET getPropertySetAt(int pos)
        {
            PropertySetDotNET result = null;
            var native = this._propertyHolder;
            // pos is cast to uint so that negative positions fail the bound check. Null is
            // returned for those, for an unbound holder, and when Module1.sr yields null. Each
            // success builds a new wrapper, so compare results with isSameAs.
            if (native != null && (uint)pos < Module1.sq(native))
            {
                grxCore.PropertySet* propertySet = Module1.sr(_propertyHolder, (uint)pos);
                if (propertySet != null)
                {
                    return new PropertySetDotNET(propertySet);
                }
            }

            return result;
        }
    }
}
