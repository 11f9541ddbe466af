/*
 * Fills one page of the skin preview. Init fills the page from a pair and its two skin items, and
 * UpdateView picks which of Buy, Like/Follow and Play to show from the lock flag and the pair's
 * IsLikeable. Clicks go out through PlayEvent, BuyEvent and ReverseEvent with the item itself, or
 * through Popup after a like, so Popup must be set first. PerformPurchaseSuccess and
 * PerformPurchaseFailed report a buy's outcome back to the page. The speech bubbles are shared:
 * InitBubbles lends them to one item, RemoveBubbleListeners takes them back, and character taps do
 * nothing while an item holds none.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using Welnora.Rush.Utils;

namespace Welnora.UI
{
    /// <summary>
    /// One page of the skin preview (pooled as "PopupViewItem"): the two characters, the pair
    /// name, and Buy (gems), Like/Follow (a page), Play and Reverse.
    /// </summary>
    public class SkinViewItem : MonoBehaviour
    {
        /// <summary>
        /// Compared with PageToLike or PageToFollow to choose the offer text. Any other page name
        /// gets the Telbetor texts.
        /// </summary>
        private const string WelnoraPage = "Welnora";
        /// <summary>
        /// PageToFollow is appended to this to form the address opened for a follow.
        /// </summary>
        private const string TwitterUrl = "https://twitter.com/";

        private static readonly Color SelectedTextColor = new Color(9f / 255f, 131f / 255f, 55f / 255f, 1);
        private static readonly Color LockedIconColor = new Color(42f / 255f, 42f / 255f, 42f / 255f, 1);

        private bool _isWired;
        private Image _heroImage;
        private Image _enemyImage;
        private Button _btnHero;
        private Button _btnEnemy;
        private Text _txtName;
        private Text _txtOffer;
        private Button _btnBuy;
        private Text _txtPrice;
        private Button _btnPlay;
        private Text _txtPlay;
        private Button _btnReverse;
        private Button _btnLike;
        private Text _txtLike;
        /// <summary>
        /// The name and price colours the prefab starts with, captured once in Wire. Init and the
        /// failed-purchase flash return to them after changing them.
        /// </summary>
        private Color _nameColor;
        private Color _priceColor;

        private SkinItem _heroItem;
        private SkinItem _enemyItem;
        /// <summary>
        /// Kept separately from Init's argument so PerformPurchaseSuccess can unlock the view
        /// without a new Init.
        /// </summary>
        private bool _isLocked;
        /// <summary>
        /// Null unless InitBubbles gave this item the bubbles; ShowBubble and OnReverseClick check
        /// for that.
        /// </summary>
        private BubbleScript _heroBubble;
        private BubbleScript _enemyBubble;

        public event Action<SkinViewItem> PlayEvent = delegate { };
        public event Action<SkinViewItem> BuyEvent = delegate { };
        public event Action<SkinViewItem> ReverseEvent = delegate { };

        public SkinPair SkinPair { get; set; }

        public int Price { get; private set; }

        public SkinPreviewPopup Popup { get; set; }

        public void Init(SkinPairID id, SkinItem hero, SkinItem enemy, bool isLocked, bool isSelected, string pairName, int price, SkinPair pair)
        {
            // A pooled item is initialised again on every spawn; its children and listeners once.
            Wire();

            SkinPair = pair;
            _heroItem = hero;
            _enemyItem = enemy;
            _isLocked = isLocked;
            Price = price;

            _txtName.text = pairName;
            // A pooled item may have been the selected one on an earlier spawn, so the name colour
            // is set in both cases.
            _txtName.color = isSelected ? SelectedTextColor : _nameColor;
            _txtPrice.text = price.ToString();
            // Clears any red left over from PerformPurchaseFailed on an earlier use.
            _txtPrice.color = _priceColor;
            _txtPlay.text = LanguageTexts.PopupTexts.SkinPreviewPlay;

            UpdateView();
        }

        public void SetInteractable(bool isInteractable)
        {
            // The character taps are disabled as well, so no bubble opens while the page is not
            // interactable.
            _btnHero.interactable = isInteractable;
            _btnEnemy.interactable = isInteractable;
            _btnBuy.interactable = isInteractable;
            _btnPlay.interactable = isInteractable;
            _btnReverse.interactable = isInteractable;
            _btnLike.interactable = isInteractable;
        }

        /// <summary>
        /// Only the centred page talks through the bubbles.
        /// </summary>
        public void InitBubbles(BubbleScript hero, BubbleScript enemy)
        {
            _heroBubble = hero;
            _enemyBubble = enemy;
            // Hidden at hand-over so a bubble opened on the previous page does not carry over.
            _heroBubble.Hide();
            _enemyBubble.Hide();
        }

        public void RemoveBubbleListeners()
        {
            // Only the references are dropped; the bubbles keep whatever they show. With both
            // null, hero and enemy taps do nothing.
            _heroBubble = null;
            _enemyBubble = null;
        }

        /// <summary>
        /// Both characters hop once; done runs when they land.
        /// </summary>
        public void AnimateIcons(Action done)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(CharacterTapJumping.Hop(_heroImage.transform));
            // Join starts the enemy hop at the same moment as the hero hop, so done runs once,
            // after the longer of the two.
            sequence.Join(CharacterTapJumping.Hop(_enemyImage.transform));
            sequence.OnComplete(() => done());
        }

        /// <summary>
        /// Too few gems: the price flashes red.
        /// </summary>
        public void PerformPurchaseFailed()
        {
            _txtPrice.color = Color.red;
            // DOColor reads its start colour when it first runs, so the fade starts from the red
            // set just above and reaches the stored price colour after 0.5 seconds.
            _txtPrice.DOColor(_priceColor, 0.5f);
        }

        public void PerformPurchaseSuccess()
        {
            // Nothing is saved here. The page is only redrawn as unlocked, which hides Buy and
            // Like and shows Play.
            _isLocked = false;
            UpdateView();
        }

        private void Wire()
        {
            if (_isWired)
            {
                return;
            }
            _isWired = true;

            // Hero and Enemy each carry both an Image and a Button, so the picture is also the tap
            // target.
            _heroImage = Util.GetChild<Image>(gameObject, "Hero");
            _enemyImage = Util.GetChild<Image>(gameObject, "Enemy");
            _btnHero = Util.GetChild<Button>(gameObject, "Hero");
            _btnEnemy = Util.GetChild<Button>(gameObject, "Enemy");
            _txtName = Util.GetChild<Text>(gameObject, "TxtName");
            _txtOffer = Util.GetChild<Text>(gameObject, "TxtOffer");
            _btnBuy = Util.GetChild<Button>(gameObject, "Buttons/BtnBuy");
            _txtPrice = Util.GetChild<Text>(gameObject, "Buttons/BtnBuy/TxtPrice");
            _btnPlay = Util.GetChild<Button>(gameObject, "Buttons/BtnPlay");
            _txtPlay = Util.GetChild<Text>(gameObject, "Buttons/BtnPlay/Text");
            _btnReverse = Util.GetChild<Button>(gameObject, "Buttons/BtnReverse");
            _btnLike = Util.GetChild<Button>(gameObject, "Buttons/BtnLike");
            _txtLike = Util.GetChild<Text>(gameObject, "Buttons/BtnLike/Text");
            _nameColor = _txtName.color;
            _priceColor = _txtPrice.color;

            // These lambdas read the fields at click time, so later InitBubbles,
            // RemoveBubbleListeners and reverse calls take effect without rewiring.
            _btnHero.onClick.AddListener(() => ShowBubble(_heroBubble, _heroItem));
            _btnEnemy.onClick.AddListener(() => ShowBubble(_enemyBubble, _enemyItem));
            _btnBuy.onClick.AddListener(() => BuyEvent(this));
            _btnPlay.onClick.AddListener(() => PlayEvent(this));
            _btnReverse.onClick.AddListener(OnReverseClick);
            _btnLike.onClick.AddListener(OnLikeClick);
        }

        /// <summary>
        /// Shows the characters and the actions for the current state: a locked pair is bought
        /// with gems or, when the settings say so, by liking or following a page.
        /// </summary>
        private void UpdateView()
        {
            // The hero uses its right-facing sprite and the enemy its left-facing one, so the two
            // face each other.
            _heroImage.sprite = _heroItem.faceRightSprite;
            _enemyImage.sprite = _enemyItem.faceLeftSprite;
            _heroImage.color = _isLocked ? LockedIconColor : Color.white;
            _enemyImage.color = _isLocked ? LockedIconColor : Color.white;

            // Exactly one action is shown. A locked, likeable pair shows Like plus the offer text,
            // any other locked pair shows Buy, and an unlocked pair shows Play.
            bool isLikeable = _isLocked && SkinPair.IsLikeable;
            _btnBuy.gameObject.SetActive(_isLocked && !SkinPair.IsLikeable);
            _btnLike.gameObject.SetActive(isLikeable);
            _txtOffer.gameObject.SetActive(isLikeable);
            _btnPlay.gameObject.SetActive(!_isLocked);

            if (isLikeable)
            {
                // A non-empty PageToLike wins. Otherwise the pair is treated as a follow, even
                // when PageToFollow is empty too.
                if (!string.IsNullOrEmpty(SkinPair.PageToLike))
                {
                    _txtLike.text = LanguageTexts.PopupTexts.SkinPreviewLikeButton;
                    _txtOffer.text = SkinPair.PageToLike == WelnoraPage
                        ? LanguageTexts.PopupTexts.SkinPreviewLikeWelnora
                        : LanguageTexts.PopupTexts.SkinPreviewLikeTelbetor;
                }
                else
                {
                    _txtLike.text = LanguageTexts.PopupTexts.SkinPreviewFollowButton;
                    _txtOffer.text = SkinPair.PageToFollow == WelnoraPage
                        ? LanguageTexts.PopupTexts.SkinPreviewFollowWelnora
                        : LanguageTexts.PopupTexts.SkinPreviewFollowTelbetor;
                }
            }
        }

        private void ShowBubble(BubbleScript bubble, SkinItem item)
        {
            if (bubble != null)
            {
                // The bubble shows the skin's SkinAlterName, not the pair name.
                bubble.Show(item.SkinAlterName);
            }
        }

        private void OnReverseClick()
        {
            // The listener swaps the pair, so hero and enemy are read again afterwards.
            ReverseEvent(this);

            // The ids are read from the pair after the swap; the items passed to Init are not
            // reused.
            _heroItem = SkinItems.Instance.GetSkinItemById(SkinPair.heroSkinId);
            _enemyItem = SkinItems.Instance.GetSkinItemById(SkinPair.enemySkinId);
            _txtName.text = SkinPair.SkinPairName();
            // Only the hero bubble is checked, because InitBubbles and RemoveBubbleListeners
            // always set both together.
            if (_heroBubble != null)
            {
                _heroBubble.Hide();
                _enemyBubble.Hide();
            }
            UpdateView();
        }

        /// <summary>
        /// Opens the page to like or follow; the pair is then unlocked and saved.
        /// </summary>
        private void OnLikeClick()
        {
            // Uses the same like-before-follow choice as UpdateView, so the page opened matches
            // the button text.
            if (!string.IsNullOrEmpty(SkinPair.PageToLike))
            {
                FBPage.Open(SkinPair.PageToLike);
            }
            else
            {
                Application.OpenURL(TwitterUrl + SkinPair.PageToFollow);
            }

            // The pair is unlocked on the click itself, right after the page opens, and then this
            // item is handed to the popup.
            SkinManager.Instance.UnlockSkin(SkinPair.Id);
            Popup.ProcessSkinUnlockAfterLiking(this);
        }
    }
}
