/*
 * Keeps an app's remote features, experiments and level content in step with the SALTR service
 * from Unity. Init fills the active feature maps from cached app data, or from the defaults
 * registered through DefineDefaultFeature when nothing is cached. GetAppData posts a request whose
 * callback rebuilds those maps, caches the response, starts level synchronization and raises
 * GetAppDataSuccess or GetAppDataFail. Level content is read from the local repository; when the
 * cache is bypassed, a getAppData round trip runs first and the level is fetched again only if its
 * version changed. Heartbeats and property updates are separate posts, each handled by its own
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JalteVex.Repository;
using JalteVex.Network;
using JalteVex.Domain;
using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model;
using JalteVex.ApiCall;
using JalteVex.Utils;
using JalteVex.Utils.Json;
using Newtonsoft.Json;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalteVex
{
    public class SaltrConnector
    {
        private string _deviceId;

        private string _clientKey;
        
        /// <summary>
        /// Shared by StartHeartBeat and OnHeartBeat; the heartbeat loop runs only while this is
        /// true, and the callback clears it when the server does not acknowledge.
        /// </summary>
        private bool _isHeartBeatEnabled;

        /// <summary>
        /// Replaced wholesale by Init and OnAppDataGotten, so a list obtained earlier through
        /// Experiments may stop matching the current state.
        /// </summary>
        private List<SLTExperiment> _experiments;

        /// <summary>
        /// Non-level features currently in effect, keyed by token; filled by Init and rebuilt on
        /// every successful getAppData response.
        /// </summary>
        private Dictionary<string, SLTFeature> _activeFeatures;

        /// <summary>
        /// Fallback features registered with DefineDefaultFeature; copied into the active map by
        /// Init only when no cached app data exists.
        /// </summary>
        private Dictionary<string, SLTFeature> _defaultFeatures;

        /// <summary>
        /// Level-collection features currently in effect, keyed by token; these are the maps handed
        /// to the levels synchronizer.
        /// </summary>
        private Dictionary<string, SLTGameLevelsFeature> _activeGameLevelsFeatures;

        private Dictionary<string, SLTGameLevelsFeature> _defaultGameLevelsFeatures;

        private ISLTRepository _repository;

        private SLTRepositoryHelper _repositoryHelper;

        #region automatic level content updated

        /// <summary>
        /// Receives the active and default level-collection maps after each successful getAppData,
        /// and also fetches single levels from the server on request.
        /// </summary>
        private SLTLevelsSynchronizer _saltrLevelsSynchronizer;

        #endregion

        #region load app data with getAppData api call

        /// <summary>
        /// A single reusable call object, so its IsInProgress flag is what stops GetAppData and
        /// LoadLevelContent from starting overlapping requests.
        /// </summary>
        private SLTApiCallGetAppData _appDataCall = null;

        #endregion

        #region load level content from saltr, with getAppData api call

        /// <summary>
        /// Holds one pending uncached level request (feature token, level); a later uncached
        /// request made before the response arrives replaces it.
        /// </summary>
        private SLTTuple<string, SLTLevel> _levelInfoToDownloadFromSaltr = null;

        #endregion

        #region ping related

        /// <summary>
        /// The last properties sent with a non-ping GetAppData, reused when a later call passes
        /// ping as true.
        /// </summary>
        private SLTBasicProperties _pingBasicProperties = null;

        private Dictionary<string, object> _pingCustomProperties = null;

        #endregion

        #region Events

        /// <summary>
        /// Each event starts with an empty delegate, so raising it never needs a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<SLTAppData> GetAppDataSuccess = delegate {};

        public event Action<SLTErrorStatus> GetAppDataFail = delegate {};

        public event Action<SLTLevel> LoadLevelContentSuccess = delegate {};

        public event Action<SLTErrorStatus> LoadLevelConnectFail = delegate {};

        public event Action<List<SLTLevel>> LoadMultipleLevelContentsSuccess = delegate {};

        public event Action AddPropertiesSuccess = delegate {};

        public event Action<SLTErrorStatus> AddPropertiesFail = delegate {};

        #endregion

        /// <summary>
        /// Only stores settings and builds the helpers; no request is sent here. A null deviceId is
        /// accepted here but makes Init throw.
        /// </summary>
        public SaltrConnector(String clientKey, String deviceId)
        {
            _clientKey = clientKey;
            _deviceId = deviceId;
            _isHeartBeatEnabled = false;
            _experiments = new List<SLTExperiment>();
            _activeFeatures = new Dictionary<string, SLTFeature>();
            _defaultFeatures = new Dictionary<string, SLTFeature>();
            _activeGameLevelsFeatures = new Dictionary<string, SLTGameLevelsFeature>();
            _defaultGameLevelsFeatures = new Dictionary<string, SLTGameLevelsFeature>();

            _repository = new SLTMobileRepository();
            _repositoryHelper = new SLTRepositoryHelper(_repository);
            _saltrLevelsSynchronizer = new SLTLevelsSynchronizer(_repositoryHelper);
            // Created with null social id and properties; GetAppData overwrites these fields
            // before every execution.
            _appDataCall = new SLTApiCallGetAppData(_clientKey, _deviceId, null, null, null);
        }

        public SLTAppData AppData { get; private set; }

        /// <summary>
        /// Setting the key also updates the shared getAppData call. Heartbeat and add-properties
        /// calls read the key when they are created, so a running heartbeat keeps the key it
        /// started with.
        /// </summary>
        public String ClientKey
        {
            get
            {
                return _clientKey;
            }
            set
            {
                _clientKey = value;
                if(_appDataCall != null)
                {
                    _appDataCall.ClientKey = _clientKey;
                }
            }
        }

        /// <summary>
        /// Copied into every API call and into level synchronization when those start, so a change
        /// affects only later requests.
        /// </summary>
        public float Timeout { get; set; }

        public String SocialId { get; set; }

        public String SnapshotId { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, so Init's Clear also empties any list a caller is
        /// still holding from an earlier read.
        /// </summary>
        public List<SLTExperiment> Experiments
        {
            get
            {
                return _experiments;
            }
        }

        public Dictionary<String, SLTFeature> DefaultFeatures
        {
            get
            {
                return _defaultFeatures;
            }
        }

        public Dictionary<String, SLTFeature> ActiveFeatures
        {
            get
            {
                return _activeFeatures;
            }
        }

        public Dictionary<string, SLTGameLevelsFeature> DefaultGameLevelsFeatures
        {
            get
            {
                return _defaultGameLevelsFeatures;
            }
        }

        public Dictionary<string, SLTGameLevelsFeature> ActiveGameLevelsFeatures
        {
            get
            {
                return _activeGameLevelsFeatures;
            }
        }

        /// <summary>
        /// Converts the feature and files it under its token in the default map that matches its
        /// type; registering the same token again replaces the earlier entry.
        /// </summary>
        public void DefineDefaultFeature(SLTInternalFeature internalFeature)
        {
            // Accepts tokens made only of letters, digits, underscore, hyphen and dot;
            // "pack-1.easy" matches, "pack 1" does not. A rejected token is only logged and
            // nothing is stored.
            var regex = new Regex("^[\\w\\-\\.]+$");
            var match = regex.Match(internalFeature.Token);

            if (match.Success)
            {
                var feature = SLTFeatureGenerator.GenerateFeatureOutOfInternalFeature(internalFeature);
                if(feature.Type == SLTFeatureType.LevelCollection)
                {
                    _defaultGameLevelsFeatures[feature.Token] = feature as SLTGameLevelsFeature;
                }
                else
                {
                    _defaultFeatures[feature.Token] = feature;
                }
            }
            else
            {
                Debug.Log("Token should be a letter, number, - , _ or .");
            }
        }

        /// <summary>
        /// Active features take priority; a default is used only when its IsRequired flag is set.
        /// For a token in neither map, or an optional default, the result is null.
        /// </summary>
        public List<SLTLevel> GetGameFeatureLevels(String token)
        {
            if(ActiveGameLevelsFeatures.ContainsKey(token))
            {
                return ActiveGameLevelsFeatures[token].Levels;
            }
            else if(DefaultGameLevelsFeatures.ContainsKey(token) && DefaultGameLevelsFeatures[token].IsRequired)
            {
                return DefaultGameLevelsFeatures[token].Levels;
            }
            return null;
        }

        /// <summary>
        /// Must run before features are read, and should run after defaults are defined, because it
        /// copies the defaults at the moment it runs.
        /// </summary>
        public void Init()
        {
            if(_deviceId == null)
            {
                throw new Exception("Field 'deviceId' is required.");
            }

            SLTAppData sltAppData = _repositoryHelper.GetAppDataFromCache();

            // The active state is reset first so that nothing from an earlier Init or response
            // survives the reload.
            _experiments.Clear();
            _activeFeatures.Clear();
            _activeGameLevelsFeatures.Clear();

            // With no cache the defaults become active. With a cache whose feature list is empty,
            // the active maps stay empty and the defaults are not copied.
            if(sltAppData == null)
            {
                foreach(var pair in _defaultFeatures)
                {
                    _activeFeatures[pair.Key] = pair.Value;
                }

                foreach (var pair in _defaultGameLevelsFeatures)
                {
                    _activeGameLevelsFeatures[pair.Key] = pair.Value;
                }
            }
            else
            {
                if(!sltAppData.Features.IsNullOrEmpty())
                {
                    foreach(var internalFeature in sltAppData.Features)
                    {
                        var feature = SLTFeatureGenerator.GenerateFeatureOutOfInternalFeature(internalFeature);
                        if(feature.Type == SLTFeatureType.LevelCollection)
                        {
                            _activeGameLevelsFeatures[feature.Token] = feature as SLTGameLevelsFeature;
                        }
                        else
                        {
                            _activeFeatures[feature.Token] = feature;
                        }
                    }
                }

                // Empty or null cached experiments leave the list that was just cleared in place,
                // so Experiments is never null after Init.
                if(!sltAppData.Experiments.IsNullOrEmpty())
                {
                    _experiments = sltAppData.Experiments;
                }
            }
        }

        /// <summary>
        /// This method triggers a network request to SALTR REST API to fetch the application's experiments based on the given
        /// device or social identifier.
        /// </summary>
        /// <param name="basicProperties">Additional properties that can be passed to the API calls.</param>
        /// <param name="customProperties">Additional properties that can be passed to the API calls.</param>
        /// <param name="ping">Reuse the properties passed with the previous call, if any.</param>
        public void GetAppData(SLTBasicProperties basicProperties = null, Dictionary<String, object> customProperties = null, bool ping = false)
        {
            // Only one getAppData request may run at a time; a second call fails right away
            // through GetAppDataFail and sends nothing.
            if(_appDataCall.IsInProgress)
            {
                GetAppDataFail(new SLTErrorStatus() { Message = "[SALTR] AppData load refused. Previous load is not complete" });
                return;
            }

            // A ping with no stored properties falls through, so the first call always supplies or
            // creates basic properties and stores them for later pings.
            if(ping && _pingBasicProperties != null)
            {
                basicProperties = _pingBasicProperties;
            }
            else
            {
                basicProperties = basicProperties ?? new SLTBasicProperties();
                _pingBasicProperties = basicProperties;
            }

            // A non-ping call stores its custom properties even when they are null, so a later
            // ping then sends none.
            if(ping && _pingCustomProperties != null)
            {
                customProperties = _pingCustomProperties;
            }
            else
            {
                _pingCustomProperties = customProperties;
            }

            // Missing app version and device type are filled from SaltrUnity. The object is
            // changed in place, so the stored ping properties keep these values too.
            if(String.IsNullOrEmpty(basicProperties.AppVersion))
            {
                basicProperties.AppVersion = SaltrUnity.ApplicationVersion;
            }

            if(String.IsNullOrEmpty(basicProperties.DeviceType))
            {
                basicProperties.DeviceType = SaltrUnity.DeviceModel;
            }

            // Per-request fields are set on the shared call object just before it runs, so the
            // current SocialId, SnapshotId and Timeout are used.
            _appDataCall.SnapshotId = SnapshotId;
            _appDataCall.Ping = ping;
            _appDataCall.SocialId = SocialId;
            _appDataCall.BasicProperties = basicProperties;
            _appDataCall.CustomProperties = customProperties;
            _appDataCall.Timeout = Timeout;

            _appDataCall.Execute(OnAppDataGotten, ApiCallMethod.Post);
        }

        /// <summary>
        /// Nothing is sent and no event is raised when both property sets are null; otherwise a new
        /// call object is made for each request.
        /// </summary>
        public void AddProperties(SLTBasicProperties basicProperties, Dictionary<String, object> customProperties = null) 
        {
            if(basicProperties == null && customProperties == null)
            {
                return;
            }

            var apiCallAddProperties = new SLTApiCallAddProperties(_clientKey, _deviceId, SocialId, basicProperties, customProperties);
            apiCallAddProperties.Timeout = Timeout;

            apiCallAddProperties.Execute(OnAddProperties, ApiCallMethod.Post);
        }

        /// <summary>
        /// Once this method is invoked, the system periodically sends heartbeat requests to SALTR REST API
        /// until a heartbeat is not acknowledged.
        /// </summary>
        /// <param name="seconds">The SDK sends the heartbeat periodically. The default rate is two minutes (120 seconds). This value can be customized.</param>
        public IEnumerator StartHeartBeat(int seconds = 120)
        {
            // A coroutine that the caller must start. It waits before each send, so the first
            // heartbeat goes out after the interval, not at once; with the default that is after
            // 120 seconds.
            var call = new SLTApiCallHeartbeat(_clientKey, _deviceId, SocialId);

            _isHeartBeatEnabled = true;
            // The flag is tested once per cycle, after the previous send, so a stop set by
            // OnHeartBeat ends the loop before the next wait starts. Starting two heartbeats makes
            // two loops that share this one flag.
            while(_isHeartBeatEnabled)
            {
                yield return new WaitForSeconds(seconds);
                call.Execute(OnHeartBeat, ApiCallMethod.Post);
            }
        }

        /// <summary>
        /// Use this method to get the level bundle a.k.a. level content (including ordered list of boards within a level).
        /// With the cache the level content is loaded locally, otherwise it is fetched from SALTR and cached.
        /// </summary>
        /// <param name="gameLevelsFeatureToken">Token of GameLevelsFeature where the given level is.</param>
        /// <param name="level">Level which content should be given back</param>
        /// <param name="useCache">Use cache or download level content from SALTR.</param>
        public void LoadLevelContent(String gameLevelsFeatureToken, SLTLevel level, bool useCache = true)
        {
            // The cached path is synchronous: content is read from the repository and the success
            // event is raised in the same call.
            if(useCache)
            {
                level.InternalLevelContent = _repositoryHelper.LoadLevelContentLocally(gameLevelsFeatureToken, level);
                LoadLevelContentSuccess(level);
            }
            else
            {
                // Removing before adding keeps each handler subscribed at most once, even when
                // several uncached loads are requested in a row.
                GetAppDataSuccess -= SaltrConnector_GetAppDataSuccess;
                GetAppDataSuccess += SaltrConnector_GetAppDataSuccess;
                GetAppDataFail -= SaltrConnector_GetAppDataFail;
                GetAppDataFail += SaltrConnector_GetAppDataFail;

                _levelInfoToDownloadFromSaltr = new SLTTuple<string, SLTLevel>(gameLevelsFeatureToken, level);
                // If a getAppData request is already running, its response triggers the handlers
                // above and serves this level, so no second request is started.
                if(!_appDataCall.IsInProgress)
                {
                    GetAppData();
                }
            }
        }

        /// <summary>
        /// Loads every level from the local repository only and regenerates its boards, then raises
        /// one event with the same list; an empty list still raises the event.
        /// </summary>
        public void LoadMultipleLevelContents(String gameLevelsFeatureToken, List<SLTLevel> levels)
        {
            foreach (var level in levels) {
                level.InternalLevelContent = _repositoryHelper.LoadLevelContentLocally(gameLevelsFeatureToken, level);
                level.RegenerateBoards ();
            }
            LoadMultipleLevelContentsSuccess (levels);
        }

        private void OnAppDataGotten(SLTDownloadResult result)
        {
            // A transport error or an empty body fails with the error text when there is one,
            // otherwise with the body text.
            if (!String.IsNullOrEmpty(result.Error) || String.IsNullOrEmpty(result.Text))
            {
                GetAppDataFail(new SLTErrorStatus() { Message = result.Error ?? result.Text });
                return;
            }

            // The response holds a list of app data entries, and only the first one is used.
            var response = JsonConvert.DeserializeObject<SLTResponse<SLTAppData>>(result.Text, new SLTNestedDictionaryConverter());
            if (response != null && !response.Response.IsNullOrEmpty())
            {
                SLTAppData sltAppData = response.Response.FirstOrDefault();
                if (sltAppData != null && sltAppData.Success.HasValue && sltAppData.Success.Value)
                {
                    // A successful response without a features list leaves the active maps as they
                    // were.
                    if(sltAppData.Features != null)
                    {
                        // New dictionaries are built instead of clearing the old ones, so maps
                        // obtained earlier through ActiveFeatures keep their old contents. A
                        // feature whose token and version both match an old entry keeps the old
                        // object, and with it any level content already loaded into it; for
                        // example, an old version 3 against an incoming version 4 is rebuilt.
                        var oldFeatures = _activeFeatures;
                        var oldGameFeatures = _activeGameLevelsFeatures;
                        _activeFeatures = new Dictionary<String, SLTFeature>();
                        _activeGameLevelsFeatures = new Dictionary<String, SLTGameLevelsFeature>();

                        foreach(var sltInternalFeature in sltAppData.Features)
                        {
                            string token = sltInternalFeature.Token;
                            if(sltInternalFeature.Type == SLTFeatureType.LevelCollection)
                            {
                                if(oldGameFeatures.ContainsKey(token) && oldGameFeatures[token].Version == sltInternalFeature.Version)
                                {
                                    _activeGameLevelsFeatures[token] = oldGameFeatures[token];
                                }
                                else
                                {
                                    var feature = SLTFeatureGenerator.GenerateFeatureOutOfInternalFeature(sltInternalFeature);
                                    _activeGameLevelsFeatures[token] = feature as SLTGameLevelsFeature;
                                }
                            }
                            else
                            {
                                if(oldFeatures.ContainsKey(token) && oldFeatures[token].Version == sltInternalFeature.Version)
                                {
                                    _activeFeatures[token] = oldFeatures[token];
                                }
                                else
                                {
                                    var feature = SLTFeatureGenerator.GenerateFeatureOutOfInternalFeature(sltInternalFeature);
                                    _activeFeatures[token] = feature;
                                }
                            }
                        }
                    }

                    // Assigned even when the response has no experiments, which differs from Init
                    // where an empty list is kept.
                    _experiments = sltAppData.Experiments;

                    // Caching runs in the background so the callback does not wait on storage.
                    SLTAsyncManager.RunAsync(() => _repositoryHelper.CacheAppData(sltAppData));

                    // Started before the success event, so handlers such as the pending level load
                    // run with synchronization already under way.
                    _saltrLevelsSynchronizer.StartSynchronization(_activeGameLevelsFeatures, _defaultGameLevelsFeatures, Timeout);

                    GetAppDataSuccess(sltAppData);
                }
                else if (sltAppData.Error != null)
                {
                    GetAppDataFail(sltAppData.Error);
                }
                else
                {
                    GetAppDataFail(new SLTErrorStatus() { Message = result.Text });
                }
            }
            else
            {
                GetAppDataFail(new SLTErrorStatus() { Message = result.Text });
            }
        }

        /// <summary>
        /// Runs on a background thread and returns to the main thread through QueueOnMainThread
        /// before raising events or calling LoadLevelContent.
        /// </summary>
        private void OnLoadLevelContentFromSaltr(SLTDownloadResult result)
        {
            SLTAsyncManager.RunAsync(() =>
            {
                // The state object is expected to be the same (token, level) tuple that was passed
                // when the download was started.
                var tuple = result.StateObject as SLTTuple<string, SLTLevel>;
                var gameLevelsFeatureToken = tuple.First;
                var level = tuple.Second;
                if(String.IsNullOrEmpty(result.Error))
                {
                    // Content is cached only when it deserialized; success is reported in either
                    // case, with InternalLevelContent possibly null.
                    level.InternalLevelContent = SLTInternalLevelContent.Deserialize(result.Text);

                    if (level.InternalLevelContent != null)
                    {
                        _repositoryHelper.CacheLevelContent(gameLevelsFeatureToken, level);
                    }
                    SLTAsyncManager.QueueOnMainThread(() => {
                        LoadLevelContentSuccess(level);
                    });
                }
                else
                {
                    // A failed download falls back to LoadLevelContent with the cache enabled, so
                    // the caller still receives a success event with the locally stored content.
                    SLTAsyncManager.QueueOnMainThread(() => {
                        LoadLevelContent(gameLevelsFeatureToken, level);
                    });
                }
            });
        }

        private void OnHeartBeat(SLTDownloadResult result)
        {
            // A failed request leaves the flag unchanged, as an answer without entries does.
            if (!String.IsNullOrEmpty(result.Error) || String.IsNullOrEmpty(result.Text))
            {
                return;
            }

            var response = JsonConvert.DeserializeObject<SLTResponse<SLTBaseEntity>>(result.Text);

            if(response != null && !response.Response.IsNullOrEmpty())
            {
                var sltBaseEntity = response.Response.FirstOrDefault();
                // A missing Success value counts as not acknowledged and stops the heartbeat; only
                // an explicit true keeps it running.
                if(!sltBaseEntity.Success.HasValue || (sltBaseEntity.Success.HasValue && !sltBaseEntity.Success.Value))
                {
                    _isHeartBeatEnabled = false;
                }
                else
                {
                    _isHeartBeatEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same response handling pattern as getAppData, reporting through the AddProperties
        /// events.
        /// </summary>
        private void OnAddProperties(SLTDownloadResult result)
        {
            // A transport error or an empty body is reported as a failure, as for getAppData.
            if (!String.IsNullOrEmpty(result.Error) || String.IsNullOrEmpty(result.Text))
            {
                AddPropertiesFail(new SLTErrorStatus() { Message = result.Error ?? result.Text });
                return;
            }

            var response = JsonConvert.DeserializeObject<SLTResponse<SLTBaseEntity>>(result.Text, new SLTNestedDictionaryConverter());

            if (response != null && !response.Response.IsNullOrEmpty())
            {
                SLTBaseEntity sltBaseEntity = response.Response.FirstOrDefault();
                // Success needs an explicit true; otherwise the server's error is reported if it
                // sent one, else the raw body.
                if (sltBaseEntity.Success != null && sltBaseEntity.Success.Value)
                {
                    AddPropertiesSuccess();
                }
                else if (sltBaseEntity.Error != null)
                {
                    AddPropertiesFail(sltBaseEntity.Error);
                }
                else
                {
                    AddPropertiesFail(new SLTErrorStatus() { Message = result.Text });
                }
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself and its failure partner first, so later
        /// GetAppData calls do not trigger a level load.
        /// </summary>
        private void SaltrConnector_GetAppDataSuccess(SLTAppData sltAppData)
        {
            GetAppDataSuccess -= SaltrConnector_GetAppDataSuccess;
            GetAppDataFail -= SaltrConnector_GetAppDataFail;
            if(_levelInfoToDownloadFromSaltr != null)
            {
                var gameLevelsFeatureToken = _levelInfoToDownloadFromSaltr.First;
                var level = _levelInfoToDownloadFromSaltr.Second;
                SLTLevel loadedLevel = null;

                // The pending slot is cleared before any further loading, so a new uncached
                // request made from an event handler is not lost.
                _levelInfoToDownloadFromSaltr = null;

                // The matching level is located in the refreshed feature by GlobalIndex. For 5
                // levels, GlobalIndex 3 picks entry 3; GlobalIndex 5 is out of range and leaves
                // loadedLevel null.
                var gameLevelsFeatureLevels = GetGameFeatureLevels(gameLevelsFeatureToken);
                if (!gameLevelsFeatureLevels.IsNullOrEmpty() && gameLevelsFeatureLevels.Count > level.GlobalIndex)
                {
                    loadedLevel = gameLevelsFeatureLevels[level.GlobalIndex];
                }
                // Same version means the cached content is still valid, so it is loaded through
                // the cache path, as is a level that no longer exists. Otherwise the content is
                // fetched again.
                if (loadedLevel == null || level.Version == loadedLevel.Version)
                {
                    LoadLevelContent(gameLevelsFeatureToken, level);
                }
                else
                {
                    // The refreshed level object, not the caller's, is downloaded, so the success
                    // event carries the level with the new version.
                    _saltrLevelsSynchronizer.LoadLevelContentFromSaltr(gameLevelsFeatureToken, loadedLevel, OnLoadLevelContentFromSaltr, Timeout);
                }
            }
        }

        /// <summary>
        /// One-shot failure handler: it removes both handlers, then serves the pending level from
        /// the cache so the caller still gets a success event.
        /// </summary>
        private void SaltrConnector_GetAppDataFail(SLTErrorStatus error)
        {
            GetAppDataSuccess -= SaltrConnector_GetAppDataSuccess;
            GetAppDataFail -= SaltrConnector_GetAppDataFail;
            if(_levelInfoToDownloadFromSaltr != null)
            {
                var gameLevelsFeatureToken = _levelInfoToDownloadFromSaltr.First;
                var level = _levelInfoToDownloadFromSaltr.Second;
                _levelInfoToDownloadFromSaltr = null;

                LoadLevelContent(gameLevelsFeatureToken, level);
            }
        }
    }
}
