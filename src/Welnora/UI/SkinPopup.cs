using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;

namespace Welnora.UI
{
    /// <summary>
    /// The grid of every ordered skin pair, with the gem counter, "+" (gem shop) and back. A tap on
    /// a pair asks for its preview.
    /// </summary>
    public class SkinPopup : Popup
    {
        private const string SkinPairUIPrefab = "SkinPairUI";

        /// <summary>
        /// The popup the skins popup was opened from, shown again when it closes.
        /// </summary>
        public static Popup lastOpenedPopup { get; set; }

        private Text _txtGemCount;
        private ScrollRect _scrollRect;
        private Transform _content;
        private readonly List<SkinPairUI> _items = new List<SkinPairUI>();
        private SkinPair _focusedPair;
        private bool _isPairTapped;

        public event Action<SkinPair> LockedSkinPairSelectedEvent = delegate { };
        public event Action BtnBackClickEvent = delegate { };
        public event Action BtnPlusClickEvent = delegate { };

        public void Init()
        {
            _txtGemCount = transform.FindChild("TxtGemCount").GetComponent<Text>();
            _scrollRect = transform.FindChild("Panel").GetComponent<ScrollRect>();
            _content = transform.FindChild("Panel/Content");

            Util.GetChild<Button>(gameObject, "Buttons/BtnBack/Button").onClick.AddListener(() => { BtnBackClickEvent(); });
            Util.GetChild<Button>(gameObject, "Buttons/BtnPlus/Button").onClick.AddListener(() => { BtnPlusClickEvent(); });
        }

        /// <summary>
        /// Rebuilds the grid from the current skin state. Coming back from the preview keeps the
        /// pair last looked at in view; otherwise the selected pair is.
        /// </summary>
        public void Show(int gemCount, PopupAnimationType animType, Action onShown = null, bool isFromPreview = false)
        {
            _txtGemCount.text = gemCount.ToString();
            if (!isFromPreview || _focusedPair == null)
            {
                _focusedPair = SkinManager.Instance.CurrentSkinPair;
            }
            CreateItems(gemCount);
            _isPairTapped = false;
            ShowAnimated(animType, onShown);
        }

        public void Hide(PopupAnimationType animType, Action onHidden)
        {
            HideAnimated(animType, onHidden);
        }

        public void ChangeFocusedItem(SkinPair skinPair)
        {
            _focusedPair = skinPair;
        }

        private void CreateItems(int balance)
        {
            DestroyItems();

            List<SkinPair> pairs = SkinPairs.Instance.GetOrderedSkinPairs();

            foreach (SkinPair pair in pairs)
            {
                SkinPairUI item = Util.Create<SkinPairUI>(SkinPairUIPrefab);
                item.transform.SetParent(_content, false);
                item.transform.localScale = Vector3.one;

                SkinItem heroItem = SkinItems.Instance.GetSkinItemById(pair.heroSkinId);
                SkinItem enemyItem = SkinItems.Instance.GetSkinItemById(pair.enemySkinId);
                bool isLocked = SkinManager.Instance.IsLocked(pair.Id);
                bool isSelected = pair.Id == SkinManager.Instance.CurrentSkinPairId;
                bool isAvailable = GameManager.Instance.IsSkinAvailableForPurchase(pair, balance);

                item.Init(pair.Id, heroItem, enemyItem, isLocked, isSelected, isAvailable, pair.SkinPairName(), pair);
                item.ChangeState(isSelected ? SkinPairUIState.Selected : (isLocked ? SkinPairUIState.Locked : SkinPairUIState.Unlocked));
                item.ClickEvent += OnItemClick;
                _items.Add(item);
            }

            int index = pairs.IndexOf(_focusedPair);
            if (index >= 0 && pairs.Count > 1)
            {
                // The grid scrolls down from the top, so the first pair sits at position 1.
                _scrollRect.verticalNormalizedPosition = 1f - (float)index / (pairs.Count - 1);
            }
        }

        private void DestroyItems()
        {
            foreach (SkinPairUI item in _items)
            {
                item.ClickEvent -= OnItemClick;
                // Unparented first, since Destroy only takes effect at the end of the frame.
                item.transform.SetParent(transform, false);
                item.gameObject.SetActive(false);
                Destroy(item.gameObject);
            }
            _items.Clear();
        }

        private void OnItemClick(SkinPairUI item)
        {
            // One preview per opening; the click arrives a moment after the tap.
            if (_isPairTapped)
            {
                return;
            }
            _isPairTapped = true;
            _focusedPair = item._skinpair;
            LockedSkinPairSelectedEvent(item._skinpair);
        }
    }
}
