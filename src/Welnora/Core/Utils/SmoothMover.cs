using UnityEngine;

namespace Welnora.Core.Utils
{
    /// <summary>
    /// Eases this object (the camera) towards the last target in x and y, keeping its own z.
    /// </summary>
    public class SmoothMover : MonoBehaviour
    {
        [SerializeField]
        private float _speed = 5f;

        private Vector3 _targetPosition;

        private void Awake()
        {
            _targetPosition = transform.position;
        }

        public void UpdatePosition(Vector3 targetPosition, bool isImmediate = false)
        {
            _targetPosition = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);

            if (isImmediate)
            {
                transform.position = _targetPosition;
            }
        }

        private void Update()
        {
            transform.position = Vector3.Lerp(transform.position, _targetPosition, _speed * Time.deltaTime);
        }
    }
}
