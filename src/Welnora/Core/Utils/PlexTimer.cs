/*
 * Counts down in scaled frame time and raises its event once when the count reaches Duration.
 * StartTimer can be called again to restart the count from zero.
 */
using System;
using UnityEngine;

namespace Welnora.Core.Utils
{
    /// <summary>
    /// One-shot countdown in scaled time: raises TimerElapsedEvent Duration seconds after StartTimer
    /// unless StopTimer comes first.
    /// </summary>
    public class PlexTimer : MonoBehaviour
    {
        private float _elapsed;
        private bool _isRunning;

        /// <summary>
        /// Starting with an empty delegate means the event can be raised with no null check, even
        /// when nobody has subscribed.
        /// </summary>
        public event Action TimerElapsedEvent = () => { };

        public float Duration { get; set; }

        public void StartTimer()
        {
            // Calling StartTimer while the timer is running resets the elapsed time, so the full
            // Duration is counted again.
            _elapsed = 0f;
            _isRunning = true;
        }

        public void StopTimer()
        {
            _isRunning = false;
        }

        private void Update()
        {
            if (!_isRunning)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            // With a Duration of 0 or less, the event fires on the first Update after StartTimer.
            if (_elapsed >= Duration)
            {
                // The timer stops before the event is raised, so a handler can call StartTimer
                // again to repeat it.
                _isRunning = false;
                TimerElapsedEvent();
            }
        }
    }
}
