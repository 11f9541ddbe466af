namespace JalteVex.Domain
{
    /// <summary>
    /// Generic is the zero value, so a feature without a type is a plain one.
    /// </summary>
    public enum SLTFeatureType
    {
        Generic,
        LevelCollection
    }
}
