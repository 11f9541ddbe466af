namespace Welnora.Core.Network
{
    /// <summary>
    /// Which payload of the WWW a DownloadResult gets.
    /// </summary>
    public enum DownloadResultType
    {
        Text,
        Bytes,
        Texture,
        AudioClip,
        AssetBundle
    }
}
