using System.Collections.Generic;
using UnityEngine;

namespace Welnora.Rush.Skin
{
	/// <summary>
	///     Skin Items.
	/// </summary>
	public class SkinItems : MonoBehaviour
	{
		/// <summary>
		///     Skin items.
		/// </summary>
		[SerializeField] private List<SkinItem> _skinItems;

		/// <summary>
		///     Skin items dictionary.
		/// </summary>
		private Dictionary<SkinId, SkinItem> _skinItemsDictionary;


		public static SkinItems Instance { get; private set; }

		/// <summary>
		///     Prepare script to work.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			Init();
		}

		public void Init()
		{
			// With no list, the dictionary stays unset and every lookup throws.
			if (_skinItems != null) SkinItemsToDictionary();
		}


		/// <summary>
		///     Return skin item by SkinId.
		/// </summary>
		/// <param name="skinId">Skin Id.</param>
		/// <returns>SkinItem by SkinId.</returns>
		public SkinItem GetSkinItemById(SkinId skinId)
		{
			if (_skinItemsDictionary != null && _skinItemsDictionary.ContainsKey(skinId)) return _skinItemsDictionary[skinId];
			if (_skinItemsDictionary == null) throw new System.Exception("GetSkinPairById: _skinItemsDictionary is null");

			throw new System.Exception("GetSkinItemById: Invalid Argument (skinId). No " + skinId +
			                           " id in [_skinItemsDictionary].");
		}

		/// <summary>
		///     Write skins to dictionary.
		/// </summary>
		private void SkinItemsToDictionary()
		{
			// A new dictionary per call lets Init run again without clashing with keys from an
			// earlier call.
			_skinItemsDictionary = new Dictionary<SkinId, SkinItem>();
			// Add throws on a repeated skinId, so two list entries sharing an id stop indexing
			// partway through Awake.
			foreach (var skinItem in _skinItems) _skinItemsDictionary.Add(skinItem.skinId, skinItem);
		}
	}
}
