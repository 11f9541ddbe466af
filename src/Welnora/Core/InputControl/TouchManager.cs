/*
 * Detects single and double presses of the left mouse button. A press with no pending tap fires
 * SingleTouch and opens a window of doubleTouchDelay seconds; a second press inside that window
 * fires DoubleTouch and clears the state. A double tap therefore also raises SingleTouch for its
 * first press. While isEnabled is false, the state resets every frame.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welnora.Core.InputControl
{
    public class TouchManager : MonoBehaviour
    {

        public static TouchManager Instance { get; private set; }

        /// <summary>
        /// Initialized with empty delegates so both can be invoked without a null check.
        /// </summary>
        public event Action SingleTouch = () => { };
        public event Action DoubleTouch = () => { };

        public float doubleTouchDelay = 0.35f;
        public bool isEnabled;


        private TouchState _touchState;

        private float _doubleTouchTime;

        void Awake()
        {
            // The most recently awakened component becomes Instance; none is created on demand.
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {
            if (isEnabled) {
                // A pending first touch expires before this frame's press is handled.
                if (_touchState == TouchState.Single) {
                    // Example: first press at 1.00 with delay 0.35; a press at 1.30 fires
                    // DoubleTouch, while a press at 1.40 finds the state reset and fires
                    // SingleTouch again.
                    if (Time.time - _doubleTouchTime > doubleTouchDelay) {
                        _touchState = TouchState.None;
                    }
                }

                if (Input.GetMouseButtonDown(0)) {
                    if (_touchState == TouchState.None) {
                        _touchState = TouchState.Single;
                        _doubleTouchTime = Time.time;
                        SingleTouch();
                    }
                    else if (_touchState == TouchState.Single) {
                        // Returning to None means a third quick press starts a new single tap
                        // rather than another double.
                        _touchState = TouchState.None;
                        DoubleTouch();
                    }
                }
            }
            else {
                // Disabling discards any pending first tap.
                _touchState = TouchState.None;
            }

        }


    }

}
