/*
 * Collects every SkinPair under this object, including inactive ones, into a dictionary keyed by
 * its Id on Awake, then answers lookups and picks the selected pair. InitSkinPairProperties
 * overwrites each pair's order, visibility, price and social pages from the "Heroes" settings.
 * Until it has run, the ordered list uses the values set in the prefabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;

namespace Welnora.Rush.Skin
{
    /// <summary>
    /// Holds the SkinPair components of its children, keyed by id.
    /// </summary>
    public class SkinPairs : MonoBehaviour
    {
        private const string IndexKey = "Index";
        private const string StatusKey = "Status";
        private const string GemPriceKey = "GemPrice";
        private const string FBLikeRewardKey = "FBLikeReward";
        private const string TwitterFollowRewardKey = "TwitterFollowReward";

        private Dictionary<SkinPairID, SkinPair> _skinPairs;

        public static SkinPairs Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            Init();
        }

        public void Init()
        {
            _skinPairs = new Dictionary<SkinPairID, SkinPair>();
            foreach (SkinPair skinPair in GetComponentsInChildren<SkinPair>(true))
            {
                // If two children share an Id, the later one in hierarchy order replaces the
                // earlier one.
                _skinPairs[skinPair.Id] = skinPair;
            }
        }

        /// <summary>
        /// The pair saved under SkinManager.CurrentSkinKey, else the first ordered pair.
        /// </summary>
        public SkinPairID GetSelectedPair()
        {
            // A missing key reads as -1. Any saved value that matches no child's Id falls through
            // to the first ordered pair.
            SkinPairID saved = (SkinPairID)PlayerPrefs.GetInt(SkinManager.CurrentSkinKey, -1);
            if (_skinPairs.ContainsKey(saved))
            {
                return saved;
            }
            // This needs at least one enabled pair, since an empty ordered list has no index 0.
            return GetOrderedSkinPairs()[0].Id;
        }

        public SkinPair GetSkinPairById(SkinPairID id)
        {
            SkinPair skinPair;
            // An unknown id leaves skinPair null, so callers must check the result.
            _skinPairs.TryGetValue(id, out skinPair);
            return skinPair;
        }

        /// <summary>
        /// Enabled pairs sorted by order, as the skin lists show them.
        /// </summary>
        public List<SkinPair> GetOrderedSkinPairs()
        {
            return _skinPairs.Values.Where(pair => pair.isEnabled).OrderBy(pair => pair.order).ToList();
        }

        public IEnumerable<SkinPair> GetSkinPairs()
        {
            return _skinPairs.Values;
        }

        /// <summary>
        /// Applies the "Heroes" settings, one entry per pair id name. A "Disabled" pair stays
        /// listed for a player who owns or plays it; a "Removed" one is listed for nobody.
        /// </summary>
        public void InitSkinPairProperties(SkinPairID currentSkinPairId, List<string> unlockedSkinPairIds)
        {
            if (GameSettings.Heroes == null)
            {
                return;
            }

            foreach (SkinPair skinPair in _skinPairs.Values)
            {
                string id = skinPair.Id.ToString();
                if (!GameSettings.Heroes.ContainsKey(id))
                {
                    continue;
                }

                Dictionary<string, object> heroData = (Dictionary<string, object>)GameSettings.Heroes[id];

                // Index and Status are read with the indexer, so every listed entry must carry
                // both keys.
                skinPair.order = int.Parse(heroData[IndexKey].ToString());

                string status = heroData[StatusKey].ToString();
                bool isOwned = skinPair.Id == currentSkinPairId || unlockedSkinPairIds.Contains(id);
                // For example, "Disabled" with an unowned pair gives false, and with the current
                // or an unlocked pair gives true. "Removed" always gives false, and any other
                // status gives true.
                skinPair.isEnabled = status != "Removed" && (status != "Disabled" || isOwned);
                skinPair.IsReversed = status == "Reversed";

                if (heroData.ContainsKey(GemPriceKey))
                {
                    // Without GemPrice, the price set in the prefab is kept.
                    skinPair.price = int.Parse(heroData[GemPriceKey].ToString());
                }

                // A missing key clears the page to null. This is why IsLikeable is true only when
                // at least one page is given.
                skinPair.PageToLike = heroData.ContainsKey(FBLikeRewardKey) ? heroData[FBLikeRewardKey].ToString() : null;
                skinPair.PageToFollow = heroData.ContainsKey(TwitterFollowRewardKey) ? heroData[TwitterFollowRewardKey].ToString() : null;
                skinPair.IsLikeable = skinPair.PageToLike != null || skinPair.PageToFollow != null;
            }
        }
    }
}
