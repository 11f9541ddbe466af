/*
 * Tracks which skin pairs are unlocked, which pair is current and whether each unlocked pair is
 * reversed, saving the unlocked list as JSON and the current pair as an int in PlayerPrefs. Init
 * needs Instance set by Awake; it initializes SkinItems and SkinPairs, reads the selected pair,
 * loads or seeds the saved list, builds the unlocked id strings from it and copies saved reverse
 * flags onto the SkinPair objects. Unlocking and reversing rewrite the whole saved list, and
 * selecting a pair pushes its hero and enemy skins to the Hero and Enemy singletons.
 */
using System.Collections;

namespace Welnora.Rush.Managers
{
	using System;
	using System.Linq;
	using UnityEngine;
	using System.Collections.Generic;
	using Skin;
	using Gameplay;
	using Newtonsoft.Json;
	
	/// <summary>
	/// Saved entry for one unlocked pair; the id is kept as the enum name so InitReverseStates can
	/// parse it back.
	/// </summary>
	[Serializable]
	internal class SkinPairUserData
	{
		public string SkinPairId;
		public bool IsReversed;

		public SkinPairUserData(string skinPairId, bool isReversed)
		{
			SkinPairId = skinPairId;
			IsReversed = isReversed;
		}
	}

	public class SkinManager : MonoBehaviour
	{
		public const string CurrentSkinKey = "CurrentSkin";
        private const string SkinPairsDataKey = "SkinPairsData";

        /// <summary>
        /// Source of truth for persistence; UnlockedSkinPairIds is rebuilt from it after each
        /// unlock so the two stay in step.
        /// </summary>
        private List<SkinPairUserData> _skinPairsData;

		public List<string> UnlockedSkinPairIds { get; private set; }

		public SkinPairID CurrentSkinPairId { get; private set; }

		public SkinPair CurrentSkinPair 
		{ 
			get { return SkinPairs.Instance.GetSkinPairById(CurrentSkinPairId); } 
		}

		public static SkinManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		public void Init()
		{
			SkinPairs skinPairs = SkinPairs.Instance;
			SkinItems.Instance.Init();
			skinPairs.Init();

			CurrentSkinPairId = skinPairs.GetSelectedPair();

			// Must follow GetSelectedPair, because with no saved data the selected pair is the one
			// unlocked.
			InitSkinPairsUserData();

			InitUnlockedSkinPairIds();
			skinPairs.InitSkinPairProperties(CurrentSkinPairId, UnlockedSkinPairIds);
			InitReverseStates();
		}

		private void InitReverseStates()
		{
			SkinPairs skinPairs = SkinPairs.Instance;
			
			foreach (SkinPairUserData userData in _skinPairsData) 
			{
				// Names are parsed ignoring case; a stored name matching no enum value makes
				// Enum.Parse throw.
				SkinPairID skinPairId = (SkinPairID)Enum.Parse(typeof(SkinPairID), userData.SkinPairId, true);
				SkinPair skinPair = skinPairs.GetSkinPairById(skinPairId);

				if( skinPair != null )
					skinPair.IsReversed = userData.IsReversed;
			}
		}

		private void InitUnlockedSkinPairIds()
		{
			UnlockedSkinPairIds = _skinPairsData.Select(el => el.SkinPairId).ToList();
		}

		private void InitSkinPairsUserData()
		{
			string data = PlayerPrefs.GetString(SkinPairsDataKey, string.Empty);

			// No saved data means a first run: start empty and unlock the selected pair, which
			// also writes the list. Unparsable JSON is reported to Bugsnag and replaced by an
			// empty list in memory only.
			if (data != string.Empty)
			{
                try
                {
                    _skinPairsData = JsonConvert.DeserializeObject<List<SkinPairUserData>>(data);
                }
                catch (Exception ex)
                {
                    _skinPairsData = new List<SkinPairUserData>();
                    Bugsnag.Notify(ex, "Not Valid SkinPairUserDataString => " + data);
                }
			}
			else
			{
				_skinPairsData = new List<SkinPairUserData>();

				UnlockSkin(CurrentSkinPairId);
			}
		}

		private void UpdateSkinPairsUserData()
		{
			PlayerPrefs.SetString(SkinPairsDataKey, JsonConvert.SerializeObject(_skinPairsData));
		}

		/// <summary>
		/// Adds an entry without checking for an existing one, so unlocking the same pair twice
		/// stores it twice.
		/// </summary>
		public void UnlockSkin(SkinPairID skinPairId)
		{
			bool isReversed = SkinPairs.Instance.GetSkinPairById(skinPairId).IsReversed;

			_skinPairsData.Add(new SkinPairUserData(skinPairId.ToString(), isReversed));
			InitUnlockedSkinPairIds();			

			UpdateSkinPairsUserData();
		}

		public bool IsLocked(SkinPairID skinPairId)
		{
			return !UnlockedSkinPairIds.Contains(skinPairId.ToString());
		}
		
		public void ReverseSkin(SkinPairID skinPairId)
		{
			SkinPair skinPair = SkinPairs.Instance.GetSkinPairById(skinPairId);
			skinPair.Reverse();
			
			SkinPairUserData skinPairUserData = GetSkinPairUserData(skinPairId);

			// Only unlocked pairs have an entry, so reversing a locked pair changes the SkinPair
			// but saves nothing.
			if( skinPairUserData != null )
			{
				skinPairUserData.IsReversed = skinPair.IsReversed;
				UpdateSkinPairsUserData();
			}
		}

		private SkinPairUserData GetSkinPairUserData(SkinPairID skinPairId)
		{
			foreach( SkinPairUserData userData in _skinPairsData )
			{
				if(userData.SkinPairId.Equals(skinPairId.ToString()) )
				{
					return userData;
				}
			}
			return null;
		}

		private IEnumerator SelectSkinCo()
		{
			yield return new WaitForEndOfFrame();

			SelectSkin( CurrentSkinPairId );
		}

		public void SelectSkin(SkinPairID skinPairId)
		{
			CurrentSkinPairId = skinPairId;
			SkinPair skinPair = SkinPairs.Instance.GetSkinPairById(skinPairId);
			SkinItem heroSkinItem = SkinItems.Instance.GetSkinItemById(skinPair.heroSkinId);
			SkinItem enemySkinItem = SkinItems.Instance.GetSkinItemById(skinPair.enemySkinId);

			ChangeCharactersSkin(heroSkinItem, enemySkinItem);
            
			PlayerPrefs.SetInt(CurrentSkinKey, (int) CurrentSkinPairId);
		}

		public void ChangeCharactersSkin(SkinItem heroSkinItem, SkinItem enemySkinItem)
		{
			Hero.Instance.ChangeSkin(heroSkinItem);
			Enemy.Instance.ChangeSkin(enemySkinItem);
		}
	}
}
