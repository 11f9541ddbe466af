namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// The side a character faces.
    /// </summary>
    public enum SkinType
    {
        Left,
        Right
    }
}
