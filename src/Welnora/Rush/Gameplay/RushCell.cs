/*
 * A plain record of row, column, type and name for one grid cell. Tag carries extra data, which
 * ObstacleMover reads as the parent cell.
 */
using System;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    [Serializable]
    public class RushCell
    {
        public RushCell(int row, int col, RushCellType type, string name = "")
        {
            Row = row;
            Col = col;
            Type = type;
            Name = name;
        }

        public string Name { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public RushCellType Type { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// True for both the opaque and the transparent moving-obstacle types.
        /// </summary>
        public bool IsMovingObstacle
        {
            get { return Type == RushCellType.MovingObstacle || Type == RushCellType.MovingObstacleTransparent; }
        }
    }
}
