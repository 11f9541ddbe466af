/*
 * Turns screen touches into left or right input events, and key presses of A, P and U into
 * separate custom key events. The first access to Instance creates a GameObject carrying the
 * component and keeps it across scene loads. Every frame, Update reports the first touch that
 * began, picks its side by comparing x with half the camera's pixel width, and can drop taps
 * inside a small centred area near the bottom.
 */
using System;
using PathologicalGames;
using SmartLocalization;
using UnityEngine;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using UnityEngine.UI;

namespace Welnora.Rush.Managers
{
    public class InputManager : MonoBehaviour
    {
        private static InputManager _instance;

        public event Action<InputType> InputEvent = inputType => { };
        public event Action<KeyCode> CustomInputEvent = keyCode => { };

        /// <summary>
        /// Input is switched by activating or deactivating the GameObject. While it is inactive,
        /// Update does not run and no events are raised.
        /// </summary>
        public bool IsInputAllowed
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                _instance.gameObject.SetActive(value);
            }
        }

        public bool IsRectAreaNeed { get; set; }
		
        public static InputManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("InputManager").AddComponent<InputManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A)) CustomInputEvent(KeyCode.A);
            if (Input.GetKeyDown(KeyCode.P)) CustomInputEvent(KeyCode.P);
            if (Input.GetKeyDown(KeyCode.U)) CustomInputEvent(KeyCode.U);
            bool isTouchDown = Input.touchCount > 0;

            if (isTouchDown)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.touches[i].phase == TouchPhase.Began)
                    {
                        // A touch exactly at the centre counts as Right.
                        InputType inputType = Input.touches[i].position.x - Camera.main.pixelWidth / 2 < 0 ? InputType.Left : InputType.Right;

                    // While this flag is set, a tap inside a band 200 pixels wide, centred
                    // horizontally and between two fixed fractions of the screen height, is
                    // swallowed. The return also ends this frame's scan of touches.
                    if (IsRectAreaNeed)
                    {
                            if (Input.touches[i].position.y <= Camera.main.pixelHeight * 0.23958333f)
                            {
                                if (Input.touches[i].position.y >= Camera.main.pixelHeight * 0.13541667f)
                                {
                                    if (Input.touches[i].position.x > Camera.main.pixelWidth / 2 - 100)
                                    {
                                        if (Input.touches[i].position.x < Camera.main.pixelWidth / 2 + 100)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }

                        // At most one input event is raised per frame, for the first touch that
                        // began.
                        InputEvent(inputType);
                        return;
                    }
                }
            }
        }
    }
}
