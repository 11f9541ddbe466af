/*
 * A collider primitive stretched over a horizontal run of equally wide tiles. A part is accepted
 * if it lies no farther right than one part width plus _allowance past the last accepted part.
 * Each accepted part moves the collider to the first part's local position and sets ScaleX to the
 * part count.
 */
using System.Collections.Generic;
using System.Linq;
using Welnora.Core.Utils;
using UnityEngine;

namespace Welnora.Core.Platformer2D
{
    public class PlatformCollider : Primitive2D
    {
        private float _partWidth;

        [SerializeField]
        private float _allowance = 0.01f;

        public List<GameObject> Parts { get; private set; }

        private void Awake()
        {
            Parts = new List<GameObject>();
            // Captured once, before any scaling, as the width of a single part.
            _partWidth = size.x;
            UpdateGeometry();
        }

        public bool AddPart(GameObject part)
        {
            if (ValidPart(part)) {
                Parts.Add(part);
                UpdateGeometry();
                return true;
            }
            return false;
        }

        private void UpdateGeometry()
        {
            if (Parts.Any()) {
                transform.localPosition = Parts.First().transform.localPosition;
            }

            // With no parts, ScaleX becomes 0.
            ScaleX = Parts.Count;

        }

        private bool ValidPart(GameObject part)
        {
            if (!Parts.Any()) {
                return true;
            }

            // Example: last part at x 2.0, width 1.0, allowance 0.01; a part at 3.01 is accepted,
            // 3.5 is rejected, and any part to the left passes.
            float distance = Parts.Last().transform.localPosition.x + _partWidth + _allowance;
            return (distance >= part.transform.localPosition.x);
        }
    }
}
