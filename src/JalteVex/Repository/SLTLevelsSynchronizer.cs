using System;
using System.Collections.Generic;
using JalteVex.ApiCall;
using JalteVex.Domain;
using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model;
using JalteVex.Network;
using JalteVex.Utils;

namespace JalteVex.Repository
{
    /// <summary>
    /// Downloads level contents and keeps the cache in step with the levels' versions.
    /// </summary>
    public class SLTLevelsSynchronizer
    {
        private SLTRepositoryHelper _repositoryHelper;

        public SLTLevelsSynchronizer(SLTRepositoryHelper repositoryHelper)
        {
            _repositoryHelper = repositoryHelper;
        }

        /// <summary>
        /// Every active level whose local content (cached, else shipped) is missing or has another
        /// version is downloaded and cached in the background. The levels themselves are left as
        /// they are; they pick up the new content on their next load.
        /// </summary>
        public void StartSynchronization(Dictionary<string, SLTGameLevelsFeature> activeGameLevelsFeatures, Dictionary<string, SLTGameLevelsFeature> defaultGameLevelsFeatures, float timeout)
        {
            foreach (var pair in activeGameLevelsFeatures)
            {
                if (pair.Value.Levels == null)
                {
                    continue;
                }

                foreach (var level in pair.Value.Levels)
                {
                    var localContent = _repositoryHelper.LoadLevelContentLocally(pair.Key, level);
                    if (localContent == null || localContent.Version != level.Version)
                    {
                        LoadLevelContentFromSaltr(pair.Key, level, OnLevelContentSynchronized, timeout);
                    }
                }
            }
        }

        /// <summary>
        /// The result's StateObject is the (featureToken, level) tuple; a null level gives an error
        /// result at once.
        /// </summary>
        public void LoadLevelContentFromSaltr(string featureToken, SLTLevel level, Action<SLTDownloadResult> callback, float timeout)
        {
            var stateObject = new SLTTuple<string, SLTLevel>(featureToken, level);
            if (level == null)
            {
                callback(new SLTDownloadResult("Level not found in " + featureToken) { StateObject = stateObject });
                return;
            }

            string url = new Uri(new Uri(SLTApiCall.ApiUrl), level.ContentUrl).ToString();
            SLTDownloader.Download(url, null, timeout, stateObject, callback);
        }

        private void OnLevelContentSynchronized(SLTDownloadResult result)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                return;
            }

            var tuple = (SLTTuple<string, SLTLevel>)result.StateObject;
            SLTAsyncManager.RunAsync(() =>
            {
                var content = SLTInternalLevelContent.Deserialize(result.Text);
                if (content != null)
                {
                    _repositoryHelper.CacheLevelContent(tuple.First, tuple.Second, content);
                }
            });
        }
    }
}
