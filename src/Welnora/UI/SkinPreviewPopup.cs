/*
 * Shows a paged popup of skin pairs where the player can buy, flip or play a pair. Show picks a
 * starting page, builds one empty holder per ordered pair under the scroll content, then scales
 * the panel in. When that tween ends it marks the popup open and runs the page-change handler.
 * That handler spawns pooled item views for the current page and its two neighbours and despawns
 * all others. Item views raise buy, play and reverse callbacks, which the popup handles and
 * re-raises as its own events. Init has to run before Show because it caches child references and
 * wires listeners; Hide and the play path both end in DestroyAll.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Soomla;
using DG.Tweening;
using static LanguageTexts;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using PathologicalGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Welnora.UI
{
    public class SkinPreviewPopup : Popup
    {
        #region public definitions

        /// <summary>
        /// Used both as the fade-out length in AnimateHide and as the delay before
        /// SkinPairUnlockedEvent is raised.
        /// </summary>
        private const float AnimationDuration = 0.1f;
        private const float DelayAfterJumpAnim = 0.6f;
        private const float JumpPower = 46;
        private const float FadeDuration = 0.4f;
        private const float JumpDuration = 0.2f;
        /// <summary>
        /// Its currentPage is used directly as an index into _pairs, so page order must match the
        /// order in which CreateHolders adds pairs.
        /// </summary>
        public ScrollSnapRect snapRect;

        /// <summary>
        /// The page the scroll opens on; Show sets it, and each page change overwrites it.
        /// </summary>
        public int startingPage;
        public int startingPageSkinPair;

        /// <summary>
        /// Holds the gem balance: Show writes it, and every store balance change rewrites it.
        /// </summary>
        public Text _txtGemCount;
        #endregion

        #region private definitions

        /// <summary>
        /// Maps each pair to its empty holder under the scroll content. CreateHolders rebuilds it
        /// on every Show, and item views are parented into these holders.
        /// </summary>
        private Dictionary<SkinPair, GameObject> pageSkinDictionary;
        private PathologicalGames.SpawnPool _pool;
        private Transform _content;
        /// <summary>
        /// Starts as the current pair on Show and changes when Play is pressed; freshly spawned
        /// views compare against it to draw their selected state.
        /// </summary>
        private SkinPairID _selectedSkinPairId;
        private CanvasGroup _animatablePartFader;
        private ScrollRect _scrollRect;
        private BubbleScript _heroBubble;
        private BubbleScript _enemyBubble;
        private Text _unlockedItemsCountText;
        private Text _pageCountText;
        private Button _btnClose;
        private Button _btnFreeSpace;
        private Button _btnPlusGems;

        /// <summary>
        /// Views currently spawned from the pool. After a page change only the current page's view
        /// and its neighbours' views remain.
        /// </summary>
        private List<SkinViewItem> _skinViewItems = new List<SkinViewItem>();
        /// <summary>
        /// Pairs in page order. CreateHolders appends to it and DestroyAll clears it, so a Show
        /// without a preceding clear would append the pairs a second time.
        /// </summary>
        private List<SkinPair> _pairs = new List<SkinPair>();

        private int _unlockedCount;
        /// <summary>
        /// Last page viewed; Show falls back to it when pageIndex is -1.
        /// </summary>
        private int _previousIndex;
        private int _skinCounts;
        /// <summary>
        /// False until the show tween finishes, so page events fired during snapRect setup spawn
        /// nothing.
        /// </summary>
        private bool _popupOpened;

        #endregion

        #region events

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action BtnCloseClickEvent = () => { };

        public event Action BtnPlusClickEvent = () => { };

        public event Action<SkinPairID> SkinPairReversedEvent = skinPairId => { };

        public event Action<SkinPairID> BtnPlayClickEvent = skinPairId => { };

        public event Action<SkinPair> SkinPairUnlockedEvent = skinPair => { };

        #endregion

        #region local definitions

        public bool AllowClosing { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Caches references by child path, so the names must match the prefab hierarchy; a missing
        /// child makes FindChild return null and the GetComponent call then throws.
        /// </summary>
        public void Init()
        {
            //Get references
            _animatablePartFader = Util.GetChild<CanvasGroup>(gameObject, "AnimatablePart");
            Transform buttonsParent = transform.FindChild("Buttons");

            _btnPlusGems = buttonsParent.FindChild("BtnPlusGems").GetComponent<Button>();
            _btnClose = _animatablePartFader.transform.FindChild("BtnClose").GetComponent<Button>();
            _btnFreeSpace = transform.FindChild("FreeSpace").GetComponent<Button>();
            _content = Util.GetChild<Transform>(_animatablePartFader.gameObject, "Panel/Content");
            _scrollRect = Util.GetChild<ScrollRect>(_animatablePartFader.gameObject, "Panel");
            _unlockedItemsCountText = Util.GetChild<Text>(_animatablePartFader.gameObject, "Panel/UnlockedText");
            _pageCountText = Util.GetChild<Text>(_animatablePartFader.gameObject, "Panel/PageCounterText");
            _pool = PoolManager.Pools["SkinViewItemPool"];

            Transform bubblesParent = transform.FindChild("Bubbles");
            _heroBubble = bubblesParent.FindChild("HeroBubble").GetComponent<BubbleScript>();
            _enemyBubble = bubblesParent.FindChild("EnemyBubble").GetComponent<BubbleScript>();

            //Init
            InitListeners();
        }

        /// <summary>
        /// Only the new balance is shown; the currency and the added amount are ignored.
        /// </summary>
        void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
        {
            UpdateGemCountText(balance);
        }

        void InitListeners()
        {
            // Removing the handler before adding it keeps exactly one store subscription however
            // often this runs. The page and button listeners below are added without removal.
            StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
            StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;

            //Page change event
            snapRect.PageChangedEvent += PageChangedEvent;

            //Btn close event
            _btnClose.onClick.AddListener(() => { DispatchBtnCloseClickedEvent(); });
            _btnFreeSpace.onClick.AddListener(() => { DispatchBtnCloseClickedEvent(); });
            _btnPlusGems.onClick.AddListener(() =>
            {
                // Interaction stays off until a later EnableInteractability(true), for example at
                // the end of the next show tween.
                EnableInteractability(false);
                BtnPlusClickEvent();
            });
        }

        /// <summary>
        /// Both the close button and the free-space backdrop lead here, locking the UI before
        /// raising the close event.
        /// </summary>
        void DispatchBtnCloseClickedEvent()
        {
            EnableInteractability(false);
            BtnCloseClickEvent();
        }

        /// <summary>
        /// Keeps at most three views alive. Example with 5 pairs: on page 0 the views for pairs 1
        /// and 0 are kept; on page 4 the views for pairs 4 and 3 are kept; every other view is
        /// despawned.
        /// </summary>
        private void PageChangedEvent()
        {
            if (!_popupOpened)
                return;

            // Shown 1-based: page index 2 of 5 reads "3/5".
            _pageCountText.text = (snapRect.currentPage + 1) + "/" + snapRect.pageCount;

            if (snapRect.currentPage < _pairs.Count && snapRect.currentPage >= 0)
            {
                List<SkinPair> currentSkinPairs = new List<SkinPair>();

                //Add next skin view item to the scroll
                if (snapRect.currentPage + 1 < _pairs.Count)
                {
                    currentSkinPairs.Add(_pairs[snapRect.currentPage + 1]);
                    // CreateOnePopupItem returns an existing view if the holder already has one,
                    // so moving between neighbouring pages reuses views.
                    var nextItem = CreateOnePopupItem(snapRect.currentPage + 1);
                    nextItem.SetInteractable(false);
                    nextItem.RemoveBubbleListeners();
                }

                //Add current skin view item to the scroll
                currentSkinPairs.Add(_pairs[snapRect.currentPage]);
                var currentItem = CreateOnePopupItem(snapRect.currentPage);
                currentItem.SetInteractable(true);
                // Only the centred view receives the hero and enemy bubbles; the neighbours drop
                // their bubble listeners.
                currentItem.InitBubbles(_heroBubble, _enemyBubble);
                

                //Add previous skin view item to the scroll
                if (snapRect.currentPage - 1 >= 0 && snapRect.currentPage - 1 < _pairs.Count)
                {
                    currentSkinPairs.Add(_pairs[snapRect.currentPage - 1]);
                    var previousItem = CreateOnePopupItem(snapRect.currentPage - 1);
                    previousItem.SetInteractable(false);
                    previousItem.RemoveBubbleListeners();
                }

                //Remove other skin view items from the scroll
                var removableItems =
                    _skinViewItems.Where(svi => (currentSkinPairs.Contains(svi.SkinPair) == false)).ToList();
                foreach (var svi in removableItems)
                {
                    RemoveOnePopupItem(svi.SkinPair);
                }

                // Remembering the page means a later Show without a pageIndex reopens on the page
                // the player last viewed.
                startingPage = snapRect.currentPage;
                _previousIndex = startingPage;
            }
            
            _animatablePartFader.interactable = !_animatablePartFader.interactable;
            _animatablePartFader.interactable = !_animatablePartFader.interactable;
        }

        public void FocusToItem(SkinViewItem item)
        {
            // The index comes from a fresh ordered list and matches the page index because holders
            // are built in that same order; a pair that is not found gives -1.
            snapRect.OnFocusToItem(SkinPairs.Instance.GetOrderedSkinPairs().IndexOf(item.SkinPair));
        }

        /// <summary>
        /// Locks or unlocks the whole panel together: the canvas group, scrolling, and all three
        /// buttons.
        /// </summary>
        public void EnableInteractability(bool enable)
        {
            _animatablePartFader.interactable = enable;
            EnableSliding(enable);
            ChangeButtonsInteractability(enable);
        }

        //Enables/disables sliding
        void EnableSliding(bool enable)
        {
            _scrollRect.enabled = enable;
            _scrollRect.enabled = enable;
        }

        /// <summary>
        /// Creates holders for skins
        /// </summary>
        private void CreateHolders()
        {
            // Scrolling is switched on while snapRect initialises and switched off again at the
            // end; the show tween turns it back on.
            EnableSliding(true);

            pageSkinDictionary = new Dictionary<SkinPair, GameObject>();
            _unlockedCount = 0;
            _skinCounts = 0;

            // Example: 10 ordered pairs, of which 3 are unlocked, give _skinCounts 10 and
            // _unlockedCount 3.
            foreach (SkinPair skinPair in SkinPairs.Instance.GetOrderedSkinPairs())
            {
                var holder = Util.Create("PopupViewItemHolder");
                holder.transform.SetParent(_content);
                holder.transform.localScale = Vector3.one;

                pageSkinDictionary.Add(skinPair, holder);
                _pairs.Add(skinPair);

                var isLocked = SkinManager.Instance.IsLocked(skinPair.Id);

                _skinCounts++;
                if (!isLocked)
                    _unlockedCount++;
            }

            // The starting page must be set before Init so the snap starts on it.
            snapRect.startingPage = startingPage;
            snapRect.Init();

            UpdateUnlockedText();
            EnableSliding(false);
        }

        /// <summary>
        /// Manages the interactability of BtnClose and BtnPlusGems
        /// </summary>
        /// <param name="isInteractable"></param>
        private void ChangeButtonsInteractability(bool isInteractable)
        {
            _btnClose.interactable = isInteractable;
            _btnPlusGems.interactable = isInteractable;
            _btnFreeSpace.interactable = isInteractable;
        }

        /// <summary>
        /// Removes a popup items from its holder in the scroll
        /// </summary>
        /// <param name="pair"></param>
        private void RemoveOnePopupItem(SkinPair pair)
        {
            // The indexer throws if the pair has no holder. A holder that has no view is skipped.
            GameObject holder = pageSkinDictionary[pair];
            SkinViewItem item = holder.GetChild<SkinViewItem>("PopupViewItem");
            if (item == null)
                return;

            // Only the reverse handler is detached here; the play and buy handlers are removed and
            // re-added on the next spawn, so they do not stack up.
            item.ReverseEvent -= OnSkinViewItemReverse;
            _skinViewItems.Remove(item);
            AddToPool(item.transform);
        }

        //Creates the current SkinPair,
        private SkinViewItem CreateOnePopupItem(int index)
        {
            var pair = _pairs[index];
            var holder = pageSkinDictionary[pair].transform;
            return CreateOnePreviewItem(holder, pair);
        }

        /// <summary>
        /// Crates SkinPairView items
        /// </summary>
        /// <param name="container"></param>
        /// <param name="skinPair"></param>
        /// <returns></returns>
        private SkinViewItem CreateOnePreviewItem(Transform container, SkinPair skinPair)
        {
            // Detects reuse by child name, which works because every spawned view is renamed to
            // "PopupViewItem" below.
            var skinView = container.gameObject.GetChild<SkinViewItem>("PopupViewItem");

            //Item already created
            if (skinView != null)
                return skinView;

            var item = _pool.Spawn("PopupViewItem").GetComponent<SkinViewItem>();
            item.transform.localScale = Vector3.one;
            item.SkinPair = skinPair;
            item.name = "PopupViewItem";

            // Passing false keeps the view's local layout values instead of its world position.
            item.transform.SetParent(container, false);
            // Pooled instances may still carry handlers from an earlier spawn, so each handler is
            // removed before it is added.
            item.PlayEvent -= OnSkinViewItemPlay;
            item.PlayEvent += OnSkinViewItemPlay;
            item.Popup = this;

            //Add event listeners
            item.BuyEvent -= OnSkinViewItemBuy;
            item.BuyEvent += OnSkinViewItemBuy;

            _skinViewItems.Add(item);

            var heroSkin = SkinItems.Instance.GetSkinItemById(item.SkinPair.heroSkinId);
            var enemySkin = SkinItems.Instance.GetSkinItemById(item.SkinPair.enemySkinId);
            var isLocked = SkinManager.Instance.IsLocked(item.SkinPair.Id);
            var isSelected = _selectedSkinPairId == item.SkinPair.Id;

            // Lock and selection state are read once, at spawn time.
            item.Init(skinPair.Id, heroSkin, enemySkin, isLocked, isSelected, skinPair.SkinPairName(), skinPair.price,
                skinPair);
            item.ReverseEvent -= OnSkinViewItemReverse;
            item.ReverseEvent += OnSkinViewItemReverse;


            return item;
        }

        /// <summary>
        /// Updates the unlocked text appears above skin previews
        /// </summary>
        private void UpdateUnlockedText()
        {
            var textFormat = PopupTexts.SkinPreviewUnlockedOutOf;
            // The size tags are rich text. With 3 of 10 unlocked, the format receives
            // "<size=120>3</size>" and "<size=120>10</size>".
            var unlockCount = "<size=120>" + _unlockedCount + "</size>";
            var totalCount = "<size=120>" + _skinCounts + "</size>";
            _unlockedItemsCountText.text = string.Format(textFormat, unlockCount, totalCount);
        }

        private void OnSkinViewItemBuy(SkinViewItem skinViewItem)
        {
            UIManager.Instance.SkinPopup.ChangeFocusedItem(skinViewItem.SkinPair);

            // The purchase is charged by the price of the view. If it fails, the view plays its
            // failure feedback and the plus-gems event fires. If it succeeds, the UI locks, the
            // count updates at once, and the unlock event follows after the icon animation plus
            // AnimationDuration.
            bool success = SoomlaScript.Instance.BuyCharacter(skinViewItem.Price);

            if (success == false)
            {
                skinViewItem.PerformPurchaseFailed();
                BtnPlusClickEvent();
            }
            else
            {
                EnableInteractability(false);
                _unlockedCount++;
                UpdateUnlockedText();

                skinViewItem.AnimateIcons(() =>
                {
                    skinViewItem.PerformPurchaseSuccess();

                    StartCoroutine(DispatchSkinPairUnlockedEvent(skinViewItem));
                    EnableInteractability(true);
                });
            }
        }

        SkinViewItem GetSkinViewItemByItemId(string itemId)
        {
            // Compares the string form of each Id and searches only the currently spawned views;
            // it returns null when nothing matches.
            foreach (var skinViewItem in _skinViewItems)
            {
                if (skinViewItem.SkinPair.Id.ToString() == itemId)
                {
                    return skinViewItem;
                }
            }

            return null;
        }

        /// <summary>
        /// The unlocked count goes up in both branches. Only the visible popup plays the icon
        /// animation, because the animation would not appear on an inactive object.
        /// </summary>
        public void ProcessSkinUnlockAfterLiking(SkinViewItem skinViewItem)
        {
            //post animation won't show up if the popup is deactivate
            if (gameObject.activeSelf)
            {
                EnableInteractability(false);

                skinViewItem.AnimateIcons(() =>
                {
                    skinViewItem.PerformPurchaseSuccess();
                    EnableInteractability(true);
                });
            }
            else
            {
                skinViewItem.PerformPurchaseSuccess();
                EnableInteractability(true);
            }

            _unlockedCount++;
            UpdateUnlockedText();
        }

        void OnSkinViewItemReverse(SkinViewItem skinViewItem)
        {
            AudioPlayer.Instance.PlaySound(GameSound.Reverse);
            SkinPairReversedEvent(skinViewItem.SkinPair.Id);
        }

        private void OnSkinViewItemPlay(SkinViewItem skinViewItem)
        {
            // The id is stored before the animation so the callback can still report it after
            // DestroyAll has cleared the views.
            _selectedSkinPairId = skinViewItem.SkinPair.Id;

            //Animate icons before hide popup
            skinViewItem.AnimateIcons(OnSkinViewItemPlayCallback);
        }

        private void OnSkinViewItemPlayCallback()
        {
            // Views and holders are torn down before the play event fires, so listeners see an
            // empty scroll.
            DestroyAll();
            BtnPlayClickEvent(_selectedSkinPairId);
        }

        /// <summary>
        /// Clears the items in the scroll
        /// </summary>
        void DestroyAll()
        {
            // Clearing _pairs here is what lets the next CreateHolders start from an empty list.
            _pairs.Clear();

            ChangeButtonsInteractability(false);
            List<Transform> children = new List<Transform>();


            // Children are collected first, because reparenting them inside the loop would shift
            // the content's child indices.
            for (var i = 0; i < _content.childCount; i++)
            {
                children.Add(_content.GetChild(i));
            }

            // Views go back under the pool's transform before their holders are destroyed, so
            // destroying a holder does not also destroy a pooled view.
            foreach (var skinViewItem in _skinViewItems)
            {
                AddToPool(skinViewItem.transform);
            }

            foreach (var child in children)
            {
                // Moving each holder out of the content and deactivating it removes it from the
                // layout at once, because Destroy only takes effect at the end of the frame.
                child.SetParent(transform);
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }

            _skinViewItems.Clear();
        }

        /// <summary>
        /// Adds items to the pool
        /// </summary>
        /// <param name="transform"></param>
        private void AddToPool(Transform transform)
        {
            _pool.Despawn(transform, _pool.transform);
        }

        #endregion

        #region public methods

        public void Show(int gemCount, PopupAnimationType animType = PopupAnimationType.None, int pageIndex = -1,
            Action showEndCallback = null)
        {
            _popupOpened = false;
            ChangeButtonsInteractability(false);
            // This store balance is overwritten right away by the gemCount argument.
            _txtGemCount.text = SoomlaScript.Instance.GetGemBalance().ToString();

            UpdateGemCountText(gemCount);

            // A pageIndex other than -1 is used directly as the starting page, so it must match
            // the pair's position in the ordered list.
            if (pageIndex != -1)
            {
                startingPage = pageIndex;
                _previousIndex = startingPage;
            }
            else
            {
                startingPage = _previousIndex;
            }

            _selectedSkinPairId = SkinManager.Instance.CurrentSkinPairId;

            // Holders and the snap must exist before the tween ends, because the completion step
            // runs PageChangedEvent against them.
            CreateHolders();
            snapRect.Init();
            AnimateShow(animType, showEndCallback);
        }

        public void Hide(PopupAnimationType animType = PopupAnimationType.None, Action hideEndCallback = null)
        {
            // Bubbles are hidden and views torn down before the hide animation, whichever
            // animation type is used.
            HideBubbles();
            DestroyAll();
            AnimateHide(animType, hideEndCallback);
        }

        private void HideBubbles()
        {
            _enemyBubble.Hide();
            _heroBubble.Hide();
        }

        /// <summary>
        /// animType is not consulted; the panel always grows from zero height to full over 0.18 s.
        /// After that the one-argument Show runs, items for the visible pages are spawned, and the
        /// UI unlocks.
        /// </summary>
        private void AnimateShow(PopupAnimationType animType, Action showEndCallback)
        {
            gameObject.SetActive(true);
            _animatablePartFader.alpha = 1;
            _animatablePartFader.transform.localScale = new Vector3(1, 0, 1);

            _animatablePartFader.transform.DOScaleY(1, 0.18f).OnComplete(() =>
            {
                Show(showEndCallback);
                _popupOpened = true;
                PageChangedEvent();
                EnableInteractability(true);
            });
        }

        //Animates the disappearance of the popup. Calls other Hide() in callback function for the logic
        private void AnimateHide(PopupAnimationType animType, Action hideEndCallback)
        {
            switch (animType)
            {
                case PopupAnimationType.None:
                    Hide(hideEndCallback);
                    break;
                case PopupAnimationType.Fade:
                    gameObject.SetActive(true);
                    DOTween.To(() => 1.0f, (newAlpha) => _animatablePartFader.alpha = newAlpha, 0.0f,
                            AnimationDuration)
                        .OnComplete(() => { Hide(hideEndCallback); });
                    break;
            }
        }

        private void UpdateGemCountText(int gemCount)
        {
            _txtGemCount.text = gemCount.ToString();
        }
        #endregion

        #region coroutines

        /// <summary>
        /// Waits 1.5 s, then hides without an animation.
        /// </summary>
        IEnumerator HidePopupCo(Action hideCallback)
        {
            yield return new WaitForSeconds(1.5f);
            Hide(hideCallback);
        }

        /// <summary>
        /// Delays the unlock event by AnimationDuration, 0.1 s, after the success animation has
        /// finished.
        /// </summary>
        IEnumerator DispatchSkinPairUnlockedEvent(SkinViewItem skinViewItem)
        {
            yield return new WaitForSeconds(AnimationDuration);
            SkinPairUnlockedEvent(skinViewItem.SkinPair);
        }

        #endregion
    }
}
