using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitGL
{
    /// <summary>
    /// A stack of nested instance transforms. Each pushed transform is combined with the one
    /// below it, so the top maps the innermost symbol's coordinates to the outermost symbol's.
    /// </summary>
    public class Transformations
    {
        private Stack<Transform> _transforms = new Stack<Transform>();

        public void PushTransform(Transform transform)
        {
            _transforms.Push(_transforms.Count > 0 ? _transforms.Peek().Multiply(transform) : transform);
        }

        public void PopTransform()
        {
            _transforms.Pop();
        }

        public int StackSize()
        {
            return _transforms.Count;
        }

        public Transform GetCurrentTransform()
        {
            return _transforms.Count > 0 ? _transforms.Peek() : Transform.Identity;
        }
    }
}
