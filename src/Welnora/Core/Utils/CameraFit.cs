using UnityEngine;


namespace Welnora.Core.Utils
{
    [RequireComponent(typeof(Primitive2D))]
    public class CameraFit : MonoBehaviour
    {

        private Primitive2D element;
        public float padding = 0f;
        public bool debug = false;

        private Vector2 _screenSize = Vector2.zero;

        // Use this for initialization
        void Start()
        {
            element = GetComponent<Primitive2D>();
            _screenSize = new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight);

            // We start by scaling based on x
            setScale();
        }

        // Update is called once per frame
        void Update()
        {

            // Only update if the screen res changes or if we are debugging
  
            if (_screenSize.x != Camera.main.pixelWidth || _screenSize.y != Camera.main.pixelHeight || debug) {
                // Recomputed only when the pixel size changes, or every frame while debug is on.
                _screenSize = new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight);
                setScale();
            }

        }

        private void setScale()
        {
            var camera = Camera.main;
            // Assumes an orthographic camera. Size 5 and aspect 1.6 give a width of 16; an element
            // of 20 with padding 2 gives 16 / 24 ≈ 0.67.
            float cameraHeight = camera.orthographicSize * 2;
            float cameraWidth = cameraHeight * camera.aspect;
            float elementSizeWithPadding = element.size.x + 2 * padding;

            // Clamped to 0..1 next, so the element is only ever shrunk, never enlarged.
            float targetScale = cameraWidth / elementSizeWithPadding;

            // Clamp
            targetScale = Mathf.Clamp(targetScale, 0, 1);

            // Apply new scale
            element.transform.localScale = new Vector3(targetScale, targetScale, element.transform.localScale.z);

        }
    }
}
