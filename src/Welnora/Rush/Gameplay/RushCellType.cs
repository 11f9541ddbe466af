/*
 * The kinds of content a gameplay board cell can hold.
 */
namespace Welnora.Rush.Gameplay
{
    public enum RushCellType
    {
        Free,
        Tile,
        Obstacle,
        MovingObstacle,
        MovingObstacleTransparent,
        Slider,
        Gem,
        Pipe
    }
}
