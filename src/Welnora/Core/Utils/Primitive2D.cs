/*
 * Wraps a GameObject's transform for 2-D use, with a size set in the inspector, horizontal scale,
 * world position and helpers to parent other objects under it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Welnora.Core.Utils
{
    /// <summary>
    /// A 2-D element: an unscaled size, x scale, position and parenting helpers over its transform.
    /// </summary>
    public class Primitive2D : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get { return _size; }
        }

        public float ScaleX
        {
            get { return transform.localScale.x; }
            // Only x changes: the y and z scale are copied from the current localScale.
            set { transform.localScale = new Vector3(value, transform.localScale.y, transform.localScale.z); }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void addChild(Component child, bool keepWorld)
        {
            // With keepWorld true the child keeps its world position and rotation; with false its
            // local values are kept under the new parent.
            child.transform.SetParent(transform, keepWorld);
        }

        public void addChildren(IEnumerable<GameObject> children, bool keepWorld)
        {
            foreach (GameObject child in children)
            {
                // Each child is parented in enumeration order, using the same keepWorld rule as
                // addChild.
                child.transform.SetParent(transform, keepWorld);
            }
        }
    }
}
