/*
 * Keeps a list of ints that PushBack appends to and GetValueAt reads. GetValueAt returns 0 for a
 * missing list or for a position at or past the end.
 */
using System;
using System.Collections.Generic;

namespace daltaRio
{
    public class IntArrayDotNET : IDisposable
    {
        private List<int> _intArray;

        public IntArrayDotNET()
        {
            _intArray = null;
        }

        public void PushBack(int val)
        {
            // The list is created on the first push, so TheArray reads null until then, and
            // setting TheArray to null returns it to that state.
            if (_intArray == null) _intArray = new List<int>();

            _intArray.Add(val);
        }

        public int GetValueAt(int pos)
        {
            if (_intArray == null) return 0;

            if (pos < _intArray.Count)
                return _intArray[pos];

            return 0;
        }

        public List<int> TheArray
        {
            get { return _intArray; }
            set { _intArray = value; }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
