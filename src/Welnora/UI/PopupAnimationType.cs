namespace Welnora.UI
{
    /// <summary>
    /// How a popup appears and disappears.
    /// </summary>
    public enum PopupAnimationType
    {
        None,
        Fade,
        Scale
    }
}
