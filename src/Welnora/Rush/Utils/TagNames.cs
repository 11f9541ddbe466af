namespace Welnora.Rush.Utils
{
    /// <summary>
    /// Tags set on prefabs; they must exist in the project's tag list.
    /// </summary>
    public static class TagNames
    {
        public const string Tile = "Tile";
    }
}
