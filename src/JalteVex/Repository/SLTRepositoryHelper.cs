using Newtonsoft.Json;
using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model;
using JalteVex.Utils.Json;

namespace JalteVex.Repository
{
    /// <summary>
    /// Where the app data and level contents are kept. Level contents are named by collection token
    /// and global index, both in the cache and among the shipped files (Resources/JalteVex/Levels).
    /// </summary>
    public class SLTRepositoryHelper
    {
        private const string AppDataFileName = "app_data.json";
        private const string CachedLevelContentFormat = "levels/{0}/{1}.json";
        private const string ShippedLevelContentFormat = "JalteVex/Levels/{0}/{1}";

        private ISLTRepository _repository;

        public SLTRepositoryHelper(ISLTRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Null when nothing, or nothing readable, is cached.
        /// </summary>
        public SLTAppData GetAppDataFromCache()
        {
            return SLTNestedDictionaryConverter.Deserialize<SLTAppData>(_repository.GetObjectFromCache(AppDataFileName));
        }

        public void CacheAppData(SLTAppData appData)
        {
            _repository.CacheObject(AppDataFileName, Serialize(appData));
        }

        /// <summary>
        /// The cached copy, else the shipped one, else null.
        /// </summary>
        public SLTInternalLevelContent LoadLevelContentLocally(string featureToken, SLTLevel level)
        {
            var cached = SLTInternalLevelContent.Deserialize(_repository.GetObjectFromCache(string.Format(CachedLevelContentFormat, featureToken, level.GlobalIndex)));
            return cached ?? SLTInternalLevelContent.Deserialize(_repository.GetObjectFromApplication(string.Format(ShippedLevelContentFormat, featureToken, level.GlobalIndex)));
        }

        public void CacheLevelContent(string featureToken, SLTLevel level)
        {
            CacheLevelContent(featureToken, level, level.InternalLevelContent);
        }

        public void CacheLevelContent(string featureToken, SLTLevel level, SLTInternalLevelContent content)
        {
            _repository.CacheObject(string.Format(CachedLevelContentFormat, featureToken, level.GlobalIndex), Serialize(content));
        }

        private static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
