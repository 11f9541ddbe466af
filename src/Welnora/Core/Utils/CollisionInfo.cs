/*
 * Immutable record passed by BroadcastCollision: the GameObject that detected the contact, the
 * other collider, and the Collision2D, which is null for triggers.
 */
using UnityEngine;

namespace Welnora.Core.Utils
{
    public class CollisionInfo
    {

        public CollisionInfo(GameObject self, Collider2D collider, Collision2D collision = null)
        {
            Self = self;
            Collider = collider;
            Collision = collision;
        }

        public GameObject Self { get; private set; }

        public Collider2D Collider { get; private set; }

        public Collision2D Collision { get; private set; }


    }
}
