/*
 * Turns left mouse button presses and releases into swipe events, and held pointer movement into
 * drag events, all in the main camera's world coordinates. Update records the press time and
 * screen position. While the button is held, each frame recomputes the current world position and
 * the movement since the previous frame, and fires DRAG when either axis exceeds minDragOffset. On
 * a release within maxSwipeTime, the press-to-release offset decides which of ANY, RIGHT/LEFT and
 * UP/DOWN fire. Listeners read direction, dragOffset and the position properties from the sender,
 * which hold the values computed just before the event.
 */
using UnityEngine;

namespace Welnora.Core.InputControl
{
    // class that describes swipes in 4 directions
    //
    // swipes will be detected in this directions:
    //  up
    //  down
    //  left
    //  right
    //
    public class SwipeControl : MonoBehaviour
    {
        /// <summary>
        /// Handlers receive the component itself, so they read offsets and positions from its
        /// properties rather than from event arguments.
        /// </summary>
        public delegate void SwipeEvent(SwipeControl sender);

        // up swipe event
        public event SwipeEvent UP;

        // down swipe event
        public event SwipeEvent DOWN;

        // left swipe event
        public event SwipeEvent LEFT;

        // right swipe event
        public event SwipeEvent RIGHT;

        // drag event
        public event SwipeEvent DRAG;

        // any swipe ignoring direction
        public event SwipeEvent ANY;

        // max time of swipe
        public float maxSwipeTime = 0.5f;

        // min distance to detect swipe
        public float minSwipeDistance = 1.0f;

        // min distance to detect drag
        public float minDragOffset = 0.01f;

        // time of press
        private float _time;

        // press position
        private Vector2 _pressPos = Vector2.zero;

        // release position
        private Vector2 _releasePos = Vector2.zero;

        // swipe offset
        private Vector2 _swipeOffset = Vector2.zero;

        // drag offset
        private Vector2 _dragOffset = Vector2.zero;

        // is mouse button pressed
        private bool _pressed = false;

        // current Pointer position
        private Vector2 _currentPosition = Vector2.zero;


        /// <summary>
        /// Seeds _time; a real press overwrites it before any swipe is judged.
        /// </summary>
        void Start() {
            _time = Time.time;
        }


        // press position
        public Vector2 PressPosition
        {
            // The press is stored in screen pixels and converted on every read, so if the camera
            // moves while the button is held, this world position moves too.
            get {
                return Camera.main.ScreenToWorldPoint(_pressPos);
            }
        }

        // release position
        public Vector2 releasePos
        {
            get {
                return _releasePos;
            }
        }

        // current position
        public Vector2 currentPosition
        {
            get {
                return _currentPosition;
            }
        }

        // swipe direction
        public Vector2 direction {
            // World-space offset from the press to the release after a swipe, or from the press to
            // the current pointer while dragging; it is not normalized.
            get {
                return _swipeOffset;
            }
        }

        // drag offset
        public Vector2 dragOffset {
            // On a drag frame this is the movement since the previous frame; after a release it is
            // the movement from the last drag-frame position to the release point.
            get {
                return _dragOffset;
            }
        }

        void Update()
        {
            // A new press restarts the timing and the start point; _currentPosition is seeded so
            // the first drag frame measures from the press itself.
            if (Input.GetMouseButtonDown(0)) {
                _time = Time.time;
                _pressPos = Input.mousePosition;
                _currentPosition = PressPosition;
                _pressed = true;
            }

            // Unless the button is released in the same frame, the press frame also runs the held
            // branch below and produces a near-zero drag offset.
            if (_pressed) {
                if (Input.GetMouseButtonUp(0)) {

                    // Cleared before the time check, so a slow release ends the gesture without
                    // firing anything and leaves the offsets from the last drag frame.
                    _pressed = false;

                    // Example: with maxSwipeTime 0.5, a press at time 2.0 released at 2.6 gives
                    // 0.6, so no swipe event fires.
                    if (Time.time - _time > maxSwipeTime) {
                        return;
                    }

                    _releasePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    _swipeOffset = _releasePos - PressPosition;
                    _dragOffset = _releasePos - _currentPosition;


                    // Each axis is tested separately, so a diagonal swipe can fire one horizontal
                    // and one vertical event: with minimum 1.0, an offset of (1.5, 0.4) fires ANY
                    // then RIGHT, and (-2, 3) fires ANY, LEFT, UP.
                    bool horizontal = Mathf.Abs(_swipeOffset.x) > minSwipeDistance ? true : false;
                    bool vertical = Mathf.Abs(_swipeOffset.y) > minSwipeDistance ? true : false;

                    // any direction swipe
                    if (horizontal || vertical) {
                        // ANY fires before any direction event of the same swipe.
                        if (ANY != null) {
                            ANY(this);
                        }
                    }

                    if (horizontal) {
                        // detect right swipe
                        if (_swipeOffset.x > 0) {
                            if (RIGHT != null) {
                                RIGHT(this);
                            }
                        }
                        // detect left swipe
                        else {
                            if (LEFT != null) {
                                LEFT(this);
                            }
                        }
                    }

                    if (vertical) {
                        // detect swipe up
                        if (_swipeOffset.y > 0) {
                            if (UP != null) {
                                UP(this);
                            }
                        }
                        // detect swipe down
                        else {
                            if (DOWN != null) {
                                DOWN(this);
                            }
                        }
                    }
                }
                else {
                    // _dragOffset briefly holds the previous pointer position so the per-frame
                    // delta can be computed after _currentPosition is updated.
                    _dragOffset = _currentPosition;
                    _currentPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    _swipeOffset = _currentPosition - PressPosition;
                    _dragOffset = _currentPosition - _dragOffset;

                    // The threshold applies to movement per frame, not to total distance, so a
                    // slow drag that moves less than minDragOffset each frame fires no DRAG even
                    // over a long distance.
                    bool horizontal = Mathf.Abs(_dragOffset.x) > minDragOffset ? true : false;
                    bool vertical = Mathf.Abs(_dragOffset.y) > minDragOffset ? true : false;

                    if (horizontal || vertical) {
                        if (DRAG != null) {
                            DRAG(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disabling drops any gesture in progress, so a stale press can't complete after
        /// re-enabling.
        /// </summary>
        void OnDisable() {
            Reset();
        }

        /// <summary>
        /// Leaves _currentPosition and _time untouched; the next press re-seeds both.
        /// </summary>
        public void Reset() {
            _pressed = false;
            _pressPos = Vector2.zero;
            _releasePos = Vector2.zero;
            _swipeOffset = Vector2.zero;
            _dragOffset = Vector2.zero;
        }
    }
}
