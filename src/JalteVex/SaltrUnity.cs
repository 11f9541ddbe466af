using System;
using System.Collections.Generic;
using JalteVex.Domain;
using JalteVex.Domain.Model;
using JalteVex.Utils;
using JalteVex.Utils.Json;
using UnityEngine;

namespace JalteVex
{
    /// <summary>
    /// Scene component that owns the SaltrConnector, kept across scene loads. The first Awake sets
    /// Instance and calls InitInstance, which defines the default features from the shipped app
    /// data (Resources/JalteVex/AppData) and loads the cached or default state, so settings and
    /// experiments are readable at once.
    /// It also runs the SDK's downloads as coroutines and, in Update, the actions queued for the
    /// main thread.
    /// </summary>
    public class SaltrUnity : MonoBehaviour
    {
        private const string ClientKey = "RushClientKey";
        private const string DefaultAppDataPath = "JalteVex/AppData";
        private const float RequestTimeout = 10f;

        private SaltrConnector _connector;

        public static SaltrUnity Instance { get; private set; }

        public static string ApplicationVersion
        {
            get { return Application.version; }
        }

        public static string DeviceModel
        {
            get { return SystemInfo.deviceModel; }
        }

        public event Action<SLTAppData> GetAppDataSuccess
        {
            add { _connector.GetAppDataSuccess += value; }
            remove { _connector.GetAppDataSuccess -= value; }
        }

        public event Action<List<SLTLevel>> LoadMultipleLevelContentsSuccess
        {
            add { _connector.LoadMultipleLevelContentsSuccess += value; }
            remove { _connector.LoadMultipleLevelContentsSuccess -= value; }
        }

        public List<SLTExperiment> Experiments
        {
            get { return _connector.Experiments; }
        }

        private void Awake()
        {
            // The first instance lives for the whole app; a copy in a later scene destroys itself.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitInstance();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Update()
        {
            SLTAsyncManager.RunMainThreadQueue();
        }

        protected virtual void InitInstance()
        {
            _connector = new SaltrConnector(ClientKey, SystemInfo.deviceUniqueIdentifier);
            _connector.Timeout = RequestTimeout;

            var defaultAppData = SLTNestedDictionaryConverter.Deserialize<SLTAppData>(((TextAsset)Resources.Load(DefaultAppDataPath)).text);
            foreach (var feature in defaultAppData.Features)
            {
                _connector.DefineDefaultFeature(feature);
            }

            _connector.Init();
        }

        public List<SLTLevel> GetGameFeatureLevels(string token)
        {
            return _connector.GetGameFeatureLevels(token);
        }

        public void LoadMultipleLevelContents(string token, List<SLTLevel> levels)
        {
            _connector.LoadMultipleLevelContents(token, levels);
        }

        public void GetAppData(SLTBasicProperties basicProperties, Dictionary<string, object> customProperties)
        {
            _connector.GetAppData(basicProperties, customProperties);
        }

        /// <summary>
        /// The active feature's properties when the validator accepts them, else the default
        /// feature's, else null.
        /// </summary>
        protected Dictionary<string, object> GetFeatureProperties(string token, Func<Dictionary<string, object>, bool> validator)
        {
            SLTFeature feature;
            if (_connector.ActiveFeatures.TryGetValue(token, out feature) && validator(feature.Properties))
            {
                return feature.Properties;
            }

            return _connector.DefaultFeatures.TryGetValue(token, out feature) ? feature.Properties : null;
        }
    }
}
