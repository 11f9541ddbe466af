namespace JalteVex.Repository
{
    /// <summary>
    /// Storage of text objects: a writable cache and the read-only files shipped with the app.
    /// </summary>
    public interface ISLTRepository
    {
        /// <summary>Null when nothing is cached under fileName.</summary>
        string GetObjectFromCache(string fileName);

        void CacheObject(string fileName, string text);

        /// <summary>Null when the app ships no such file.</summary>
        string GetObjectFromApplication(string resourcePath);
    }
}
