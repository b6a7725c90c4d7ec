/*
 * Hands out small sequential integer ids for string keys, giving a new key the next id and a
 * repeated key its existing one, and coarsens the meshing tolerances for one element type.
 */
using System.Collections.Generic;
using Xbim.ModelGeometry.Scene;

namespace ViewerXbimInterface
{
    public partial class XbimInterface
    {
        private int getOrCreateProxyPrototypeId(string idNumberStr)
        {
            // The dictionary and counter are created on first use, so the first new key gets id 1.
            if (_proxyPrototypeIdDict == null)
            {
                _proxyPrototypeIdCounter = 0;
                _proxyPrototypeIdDict = new Dictionary<string, int>();
            }
            int protoIdValue;
            // For example, the keys "a", "b", "a" yield 1, 2, 1.
            if (!_proxyPrototypeIdDict.TryGetValue(idNumberStr, out protoIdValue))
            {
                _proxyPrototypeIdCounter++;
                protoIdValue = _proxyPrototypeIdCounter;
                _proxyPrototypeIdDict.Add(idNumberStr, _proxyPrototypeIdCounter);
            }

            return protoIdValue;
        }

        private Xbim3DModelContext.MeshingBehaviourResult CustomMeshingBehaviour(int elementId, int typeId, ref double linearDeflection, ref double angularDeflection)
        {
            // Only type id 571 is changed: linear deflection grows tenfold and angular deflection
            // is set to 1.5, while other types keep their passed-in values.
            if (typeId == 571)
            {
                linearDeflection *= 10;
                angularDeflection = 1.5;
            }
            return Xbim3DModelContext.MeshingBehaviourResult.UseDefault;
        }
    }
}
