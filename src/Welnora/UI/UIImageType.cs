namespace Welnora.UI
{
    /// <summary>
    /// Kinds of image that take a sprite per theme.
    /// </summary>
    public enum UIImageType
    {
        Button
    }
}
