using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// One point of a moving obstacle's path. Delay is in milliseconds, -1 while unset; SpeedMultiplier
    /// is a percentage, 0 for the default speed.
    /// </summary>
    public class MovingObstaclePoint
    {
        public MovingObstaclePoint(Vector3 position)
        {
            Position = position;
            Delay = -1;
        }

        public Vector3 Position { get; private set; }
        public float Delay { get; set; }
        public bool IsResetPoint { get; set; }
        public bool SettedDelayFromSaltr { get; set; }
        public float SpeedMultiplier { get; set; }
        public bool IsFromSaltr { get; set; }
        public string Type { get; set; }
    }
}
