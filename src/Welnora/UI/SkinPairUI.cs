/*
 * Renders one selectable skin pair tile: hero and enemy icons, a name label or a price area, state
 * markers and borders. Init must run first. It caches children found by path, fills the price and
 * like/follow labels, and sets the starting text color and whether names or price show.
 * ChangeState then moves between Locked, Unlocked and Selected by hiding the old state marker and
 * showing the new one, and it darkens the icons only for Locked. A click plays a tap sound at once
 * and raises ClickEvent with this tile after a short coroutine delay.
 */
using Welnora.Core.Utils;
using Welnora.Rush;
using Welnora.Rush.Skin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// Class that draw item in UI for skin pair control
    /// </summary>
    public class SkinPairUI : MonoBehaviour
    {
        private const float DelayAfterJumpAnim = 0.6f;
        private const float JumpPower = 46f;
        private const float JumpDuration = 0.2f;

        private Action _stateChangedCallback;
        public Text skinNamesText;
        private Button _btnSelect;
        private GameObject _borderGO;
        private GameObject _lockedGO;
        private GameObject _unlockedGO;
        private GameObject _selectedGO;
        private GameObject _price;
        private SkinItem _heroItem;
        private SkinItem _enemyItem;
        private Image _heroIcon;
        private Image _enemyIcon;
        public SkinPair _skinpair;
        private GameObject _gemIcon;
        private Text _likeTxt;
        private Text _followTxt;
        public List<Transform> textsToReparent;
        private SkinPairID _skinPairId;
        private GameObject _borderForSelected;

        public event Action<SkinPairUI> ClickEvent = delegate { };

        public SkinPairID SkinPairId
        {
            get { return _skinPairId; }
        }

        public SkinPairUIState State { get; private set; }
        /// <summary>
        /// 9/255, 131/255, 55/255 is roughly (0.035, 0.514, 0.216), a green. The unselected color,
        /// 34/255 on each channel, is about 0.133, a dark grey.
        /// </summary>
        private Color _selectedTextColor = new Color(9f / 255f, 131f / 255f, 55f / 255f, 1);
        private Color _unselectedTextColor = new Color(34f / 255f, 34f / 255f, 34f / 255f, 1);

        public List<Transform> Texts
        {
            get { return textsToReparent; }
        }

        public void Init(SkinPairID skinPairId, SkinItem heroItem, SkinItem enemyItem, bool isLocked, bool isSelected, bool isAvailableForPurchase, string skinNames, SkinPair SkinPairItem)
        {
            _selectedTextColor = new Color(9f / 255f, 131f / 255f, 55f / 255f, 1);
            _unselectedTextColor = new Color(34f / 255f, 34f / 255f, 34f / 255f, 1);
            _skinpair = SkinPairItem;
            _skinPairId = skinPairId;
            // Reference to the first element for the possibility of deactivation all UI
            Transform btnSelectTransform = Util.GetChild(gameObject, "Button").transform;

            // Init button
            _btnSelect = btnSelectTransform.GetComponent<Button>();
            _btnSelect.onClick.AddListener(OnBtnClick);


            _borderGO = Util.GetChild(btnSelectTransform.gameObject, "Border");
            _borderForSelected = Util.GetChild(btnSelectTransform.gameObject, "BorderSelected").gameObject;

            _borderGO.gameObject.SetActive(false);
            _borderForSelected.gameObject.SetActive(false);
            // Initial state
            State = SkinPairUIState.Locked;

            // Init sprites
            _heroItem = heroItem;
            _enemyItem = enemyItem;

            Transform skinPairTransform = btnSelectTransform.FindChild("SkinPair");
            _heroIcon = skinPairTransform.FindChild("HeroIcon").GetComponent<Image>();
            _enemyIcon = skinPairTransform.FindChild("EnemyIcon").GetComponent<Image>();

            // Init states
            Transform statesTransform = Util.GetChild(btnSelectTransform.gameObject, "States").transform;

            _lockedGO = Util.GetChild(statesTransform.gameObject, "Locked").gameObject;
            _unlockedGO = Util.GetChild(statesTransform.gameObject, "Unlocked").gameObject;
            _selectedGO = Util.GetChild(statesTransform.gameObject, "Selected").gameObject;


            _price = Util.GetChild(btnSelectTransform.gameObject, "Price");
            _gemIcon = Util.GetChild(_price, "GemIcon");
            _likeTxt = Util.GetChild<Text>(_price, "Like/Text");
            _followTxt = Util.GetChild<Text>(_price, "Follow/Text");
            // Called only after _price, _gemIcon and the like text are cached, since it reads
            // them. It runs before the PageToLike check below, so a non-empty PageToLike shows the
            // like label again even where SetItemPrice hid it.
            SetItemPrice(isAvailableForPurchase);
            // The exclamation icon is only ever turned on here; nothing in this class turns it
            // off.
            if (isAvailableForPurchase)
            {
                EnableExclamationIcon();
            }

            // isSelected only chooses the text color here. State is set to Locked whatever
            // isSelected or isLocked say, so the first ChangeState call turns off the Locked
            // marker before turning on the requested one.
            skinNamesText.color = isSelected ? _selectedTextColor : _unselectedTextColor;

            EnableEitherNamesOrPrice(isLocked);
            skinNamesText.text = skinNames;

            // Like and follow labels are activated only for a non-null, non-empty page value;
            // otherwise they keep their current active state.
            if (SkinPairItem.PageToLike != null && SkinPairItem.PageToLike != string.Empty)
            {
                _likeTxt.transform.parent.gameObject.SetActive(true);
                _likeTxt.text = "LIKE";
            }

            if (SkinPairItem.PageToFollow != null && SkinPairItem.PageToFollow != string.Empty)
            {
                _followTxt.transform.parent.gameObject.SetActive(true);
                _followTxt.text = "FOLLOW";
            }


        }

        // Activate exclamation icon
        private void EnableExclamationIcon()
        {
            Util.GetChild(gameObject, "ExclamationIcon").SetActive(true);
        }

        public Text GetPriceText()
        {
            return Util.GetChild<Text>(_price.gameObject, "TxtPrice");
        }

        public void SetItemPrice(bool isAvailableForPurchase)
        {
            // Returns without any change when the price area or the skin pair has not been
            // assigned yet, as before Init.
            if (this.gameObject == null || this == null || _price == null || this._skinpair == null) return;
            var txtPrice = Util.GetChild<Text>(_price.gameObject, "TxtPrice");
            // Non-likeable pairs show the numeric gem price and hide the like label. Likeable
            // pairs hide the price and the gem icon and leave the like and follow labels as they
            // are.
            if (!_skinpair.IsLikeable)
            {
                txtPrice.gameObject.SetActive(true);
                txtPrice.text = _skinpair.price.ToString();
                _gemIcon.SetActive(true);
                _likeTxt.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                txtPrice.gameObject.SetActive(false);
                _gemIcon.SetActive(false);
            }

            if (isAvailableForPurchase)
            {
                // Uses the same green as the selected text color; this method never resets the
                // price color.
                txtPrice.color = new Color(9f / 255f, 131f / 255f, 55f / 255f);
            }

        }

        // State changing
        public void ChangeState(SkinPairUIState stateToActivate)
        {
            _borderForSelected.SetActive(false);

            // Turns off the marker for the current State, then turns on the new one. Each call
            // also sets the icon tint and sprites, so the second call decides the final look.
            // Example: going from Locked to Unlocked first darkens the icons, then restores them
            // to white and sets the unlocked sprites.
            ChangeState(State, false);
            ChangeState(stateToActivate, true);
            if (stateToActivate == SkinPairUIState.Selected)
            {
                // Exception for selected: always show name, not price, and border click
                skinNamesText.color = _selectedTextColor;
                EnableEitherNamesOrPrice(false);
                _borderForSelected.SetActive(true);
            }
            else
            {
                // Activate name or price by condition: if pair is locked - activate price, else - name
                bool isLocked = stateToActivate == SkinPairUIState.Locked;
                EnableEitherNamesOrPrice(isLocked);
                skinNamesText.color = _unselectedTextColor;
            }

            // Updated last, so the private ChangeState calls above still saw the previous State.
            State = stateToActivate;
        }

        public void EnableEitherNamesOrPrice(bool isLocked)
        {
           // Price and names never show together: after this call exactly one of them is active.
           _price.SetActive(isLocked);
           skinNamesText.gameObject.SetActive(!isLocked);
        }

        private void ChangeState(SkinPairUIState state, bool isActive)
        {
            GameObject element = null;

            switch (state)
            {
                case SkinPairUIState.Locked:
                    element = _lockedGO;
                    break;
                case SkinPairUIState.Unlocked:
                    element = _unlockedGO;
                    break;
                case SkinPairUIState.Selected:
                    element = _selectedGO;
                    break;
            }
            // Image.color multiplies the sprite. At 42/255 (about 0.165) on each channel, locked
            // icons darken to a near-black silhouette while keeping full opacity.
            if (state == SkinPairUIState.Locked)
            {
                _heroIcon.sprite = _heroItem.faceRightSprite;
                _enemyIcon.sprite = _enemyItem.faceLeftSprite;
                float brightness = 42f / 255f;
                _heroIcon.color = new Color(brightness, brightness, brightness, 1);
                _enemyIcon.color = new Color(brightness, brightness, brightness, 1);
            }
            else
            {
                // restore color for buggy skins
                _heroIcon.color = new Color(1f, 1f, 1f, 1f);
                _enemyIcon.color = new Color(1f, 1f, 1f, 1f);
                SetPairsUnlockedSprites();
            }


            element.SetActive(isActive);
        }

        private void OnBtnClick()
        {
            // The sound plays right away, but the event waits 0.1 s inside the coroutine.
            // WaitForSeconds uses scaled time, so with timeScale at 0 the event waits until time
            // runs again. Deactivating the object during that window stops the coroutine, and
            // ClickEvent never fires.
            StartCoroutine(CoEventDispatcher());
            AudioPlayer.Instance.PlaySound(GameSound.ButtonTap);
        }

        private IEnumerator CoEventDispatcher()
        {
            yield return new WaitForSeconds(0.1f);
            ClickEvent(this);
        }

        public void UpdateSprites(SkinPair skinPair)
        {
            // Swaps in the items for another pair and sets their unlocked sprites whatever the
            // current State is. Tint, state markers and price are left unchanged.
            _heroItem = SkinItems.Instance.GetSkinItemById(skinPair.heroSkinId);
            _enemyItem = SkinItems.Instance.GetSkinItemById(skinPair.enemySkinId);
            skinNamesText.text = skinPair.SkinPairName(60);
            SetPairsUnlockedSprites();
        }

        private void SetPairsUnlockedSprites()
        {
            _heroIcon.sprite = _heroItem.faceRightSprite;
            _enemyIcon.sprite = _enemyItem.faceLeftSprite;
        }
    }
}
