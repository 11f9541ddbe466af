namespace Welnora.Rush.Utils
{
    /// <summary>
    /// The three gem packs of the shop (GameSettings.GemPack1-3).
    /// </summary>
    public enum GemPackTypes
    {
        Small,
        Medium,
        Large
    }
}
