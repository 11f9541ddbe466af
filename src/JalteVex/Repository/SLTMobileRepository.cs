using System.IO;
using UnityEngine;

namespace JalteVex.Repository
{
    /// <summary>
    /// Cache files under Application.persistentDataPath/JalteVex; shipped files from Resources.
    /// The cache folder is taken when created, so the cache methods can run on worker threads.
    /// </summary>
    public class SLTMobileRepository : ISLTRepository
    {
        private const string CacheFolderName = "JalteVex";

        private readonly string _cachePath;

        public SLTMobileRepository()
        {
            _cachePath = Path.Combine(Application.persistentDataPath, CacheFolderName);
        }

        public string GetObjectFromCache(string fileName)
        {
            string path = Path.Combine(_cachePath, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public void CacheObject(string fileName, string text)
        {
            string path = Path.Combine(_cachePath, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Main thread only (Resources).
        /// </summary>
        public string GetObjectFromApplication(string resourcePath)
        {
            var textAsset = Resources.Load(resourcePath) as TextAsset;
            return textAsset != null ? textAsset.text : null;
        }
    }
}
