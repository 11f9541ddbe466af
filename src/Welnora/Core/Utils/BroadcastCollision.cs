/*
 * Forwards this GameObject's 2D trigger and collision callbacks as OnChildTrigger… and
 * OnChildCollision… messages to itself and its ancestors. Each message carries a CollisionInfo
 * with this GameObject, the other collider and, for collisions, the Collision2D. A parent can thus
 * handle contacts of child colliders, and receivers are optional.
 */
using UnityEngine;

namespace Welnora.Core.Utils
{
    public class BroadcastCollision : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D collider)
        {
            // SendMessageUpwards also calls matching methods on this GameObject's own components.
            SendMessageUpwards("OnChildTriggerEnter2D", new CollisionInfo(gameObject, collider), SendMessageOptions.DontRequireReceiver);
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            SendMessageUpwards("OnChildTriggerExit2D", new CollisionInfo(gameObject, collider), SendMessageOptions.DontRequireReceiver);
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
            SendMessageUpwards("OnChildTriggerStay2D", new CollisionInfo(gameObject, collider), SendMessageOptions.DontRequireReceiver);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // collision.collider is the other object's collider.
            SendMessageUpwards("OnChildCollisionEnter2D", new CollisionInfo(gameObject, collision.collider, collision), SendMessageOptions.DontRequireReceiver);
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            SendMessageUpwards("OnChildCollisionExit2D", new CollisionInfo(gameObject, collision.collider, collision), SendMessageOptions.DontRequireReceiver);
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            SendMessageUpwards("OnChildCollisionStay2D", new CollisionInfo(gameObject, collision.collider, collision), SendMessageOptions.DontRequireReceiver);
        }
    }
}
