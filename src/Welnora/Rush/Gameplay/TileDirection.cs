namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// The value is the column step of a hop one row up.
    /// </summary>
    public enum TileDirection
    {
        Left = -1,
        Right = 1
    }
}
