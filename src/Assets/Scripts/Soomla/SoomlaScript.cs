/*
 * Wraps the Soomla store in one object that persists across scenes: Awake claims the static
 * Instance and hooks the store events, and Init builds a catalogue and initializes the store once.
 * The Buy, Give and Take methods then act on items by their IDs. Market purchases report back
 * through the event handlers, which switch ads off, record analytics and raise
 * PurchaseFinishedEvent with success or failure. Gem spending on characters is checked against the
 * current balance before gems are taken. MarketUpdated and a retry counter track whether market
 * item details were refreshed.
 */
using System;
using System.Collections.Generic;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using Soomla;
using Soomla.Store;
using UnityEngine;

namespace Assets.Scripts.Soomla
{
    public class SoomlaScript : MonoBehaviour
    {
        public static SoomlaScript Instance { get; set; }
        /// <summary>
        /// Counts refresh retries since the last successful refresh; the finished handler resets it
        /// to 0.
        /// </summary>
        int MarketItemsRefreshingTrysCount;
        public bool MarketUpdated;
        private bool IsInitialized;
        private string NoAdsId;
        /// <summary>
        /// The first instance becomes the singleton and survives scene loads, and later copies
        /// destroy themselves. Each handler is removed before it is added so the static store
        /// events never hold it twice.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(this.gameObject);
                StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
                StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
                StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
                StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;
                StoreEvents.OnUnexpectedStoreError -= OnUnexpectedErrorInStore;
                StoreEvents.OnUnexpectedStoreError += OnUnexpectedErrorInStore;
                StoreEvents.OnItemPurchased -= OnItemPurchasedHandler;
                StoreEvents.OnItemPurchased += OnItemPurchasedHandler;
                StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelledHandler;
                StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelledHandler;
                StoreEvents.OnMarketItemsRefreshFinished -= OnMarketItemsRefreshFinishedHandler;
                StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshFinishedHandler;
                StoreEvents.OnMarketItemsRefreshFailed -= OnMarketItemsRefreshFailedHandler;
                StoreEvents.OnMarketItemsRefreshFailed += OnMarketItemsRefreshFailedHandler;
                StoreEvents.OnRestoreTransactionsFinished -= RestoreTransactionsFinished;
                StoreEvents.OnRestoreTransactionsFinished += RestoreTransactionsFinished;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        private void DoNothing(string str)
        {
            
        }
        /// <summary>
        /// Only a successful restore does anything: it checks whether the no-ads item is owned,
        /// switches ads off if it is, and shows a message box whose callback does nothing.
        /// </summary>
        private void RestoreTransactionsFinished(bool isRestored)
        {
            if (isRestored)
            {
                int itemCount = StoreInventory.GetItemBalance("noAds");
                if (itemCount > 0)
                {
                    AdsManager.Instance.OnNoAdsPurchased();
                }

                string message = LanguageTexts.Common.CommonItemsAreRestored;
                string header = string.Empty;
                string ok = LanguageTexts.Common.CommonItemsRestoreClose;
                NativeDialogs.Instance.ShowMessageBox(header, message, new string[] { ok },true, DoNothing);
            }
        }
        private void StringDoNothing(string str)
        {
           
        }
        /// <summary>
        /// Retries while the counter is at most 2. Failures seen at counts 0, 1 and 2 each retry,
        /// so up to three retries follow the first failure, and then it stops. MarketUpdated is
        /// cleared on every failure, including the ones that retry.
        /// </summary>
        public void OnMarketItemsRefreshFailedHandler(string failMessage)
        {
            if(MarketItemsRefreshingTrysCount<=2)
            {
                MarketItemsRefreshingTrysCount++;
                SoomlaStore.RefreshMarketItemsDetails();
            }
            MarketUpdated = false;
        }
        public void OnMarketItemsRefreshFinishedHandler(List<MarketItem> marketItemList)
        {
            MarketItemsRefreshingTrysCount = 0;
            MarketUpdated = true;
        }
        void Start()
        {
        }
        /// <summary>
        /// Goods and packs are added before SoomlaStore.Initialize because the catalogue's getters
        /// read its lists. The flag makes every later call do nothing.
        /// </summary>
        public void Init()
        {
            if (!IsInitialized)
            {
                var assets = new SoomlaAssets();
                assets.AddGoods(CreatePremiumItemVirtualGoods());
                assets.AddPacks(CreatePacks());
                SoomlaStore.Initialize(assets);
                IsInitialized = true;
            }
   
        }
        /// <summary>
        /// Does nothing before Init. Afterwards it swaps in a catalogue that holds only the premium
        /// goods and no currency packs, then refreshes the inventory.
        /// </summary>
        void RefreshMarket()
        {
            if (!IsInitialized)
                return;

            var assets = new SoomlaAssets();
            assets.AddGoods(CreatePremiumItemVirtualGoods());
            StoreInfo.SetStoreAssets(assets);
            SoomlaStore.RefreshInventory();
        }
        /// <summary>
        /// Gem amounts come from GameSettings, while the item IDs match the SoomlaAssets constants
        /// that BuyGemPack buys.
        /// </summary>
        public List<VirtualCurrencyPack> CreatePacks()
        {
            VirtualCurrencyPack gems1 = new VirtualCurrencyPack("Gems Small Pack", "Gems Small Pack", SoomlaAssets.GEMS_SMALL_PACK_ITEM_ID, GameSettings.GemPack1Ammount, SoomlaAssets.GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack1Iap, 0.99));
            VirtualCurrencyPack gems2 = new VirtualCurrencyPack("Gems Medium Pack", "Gems Medium Pack", SoomlaAssets.GEMS_MEDIUM_PACK_ITEM_ID, GameSettings.GemPack2Ammount, SoomlaAssets.GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack2Iap, 1.99));
            VirtualCurrencyPack gems3 = new VirtualCurrencyPack("Gems Large Pack", "Gems Large Pack", SoomlaAssets.GEMS_LARGE_PACK_ITEM_ID, GameSettings.GemPack3Ammount, SoomlaAssets.GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack3Iap, 4.99));

            var packs = new List<VirtualCurrencyPack>() { gems1, gems2, gems3 };
            return packs;
        }
        /// <summary>
        /// Returns a single lifetime no-ads good, sold through the market under the item ID that
        /// BuyNoAds buys.
        /// </summary>
        public List<VirtualGood> CreatePremiumItemVirtualGoods()
        {
            var vgoods = new List<VirtualGood>();
            VirtualGood CharackterOne = new LifetimeVG("No Ads", "No More Ads!", SoomlaAssets.NO_ADS_ITEM_ID, new PurchaseWithMarket(GameSettings.NoAdsProductId, 0.99)) { };
            vgoods.Add(CharackterOne);
            return vgoods;
        }
        /// <summary>
        /// Raises PurchaseFinishedEvent with a null item, so subscribers must accept null before
        /// using the item.
        /// </summary>
        public void OnUnexpectedErrorInStore(int errorCode)
        {
            PurchaseFinishedEvent(null,false);
            SoomlaUtils.LogDebug("ExampleEventHandler", "error with code: " + errorCode);
        }

        /// <summary>
        /// Starts with an empty handler so raising it never meets a null delegate, even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<PurchasableVirtualItem, bool> PurchaseFinishedEvent = (a, b) => { };  
        /// <summary>
        /// Logs the balance of the first currency only when at least one currency exists. A missing
        /// item is logged as an error and not rethrown.
        /// </summary>
        public void OnSoomlaStoreInitialized()
        {
            if (StoreInfo.Currencies.Count > 0)
            {
                try
                {
                    SoomlaUtils.LogDebug("SoomlaScript.OnSoomlaStoreInitialized",
                        "Currency balance:" + StoreInventory.GetItemBalance(StoreInfo.Currencies[0].ItemId));
                }
                catch (VirtualItemNotFoundException e)
                {
                    SoomlaUtils.LogError("SoomlaScript.OnSoomlaStoreInitialized", e.Message);
                }

            }
        }

        public void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
        {
            
        }



        private void OnItemPurchasedStartedHandler(PurchasableVirtualItem obj)
        {

        }

        /// <summary>
        /// Runs for every purchased item, gem packs included: ads are switched off, subscribers are
        /// told of success, analytics record the transaction and the IsPaidUser preference is set
        /// to true.
        /// </summary>
        void OnItemPurchasedHandler(PurchasableVirtualItem item, string payload)
        {
            //turn off ads
            AdsManager.Instance.OnNoAdsPurchased();
            
            PurchaseFinishedEvent(item, true);
            RushAnalytics.Instance.TrackTransaction(item);
            PlayerPrefs.SetString("IsPaidUser","true");
        }

        /// <summary>
        /// Tells subscribers the purchase failed, passing the cancelled item.
        /// </summary>
        private void OnMarketPurchaseCancelledHandler(PurchasableVirtualItem item)
        {
            PurchaseFinishedEvent(item, false);
        }

        public void BuyNoAds()
        {
            StoreInventory.BuyItem(SoomlaAssets.NO_ADS_ITEM_ID);
        }

        /// <summary>
        /// Maps each pack size to its item ID; any other value buys nothing.
        /// </summary>
        public void BuyGemPack(GemPackTypes gemPackTypes)
        {
            switch (gemPackTypes)
            {
                case GemPackTypes.Small:
                    StoreInventory.BuyItem(SoomlaAssets.GEMS_SMALL_PACK_ITEM_ID);
                    break;
                case GemPackTypes.Medium:
                    StoreInventory.BuyItem(SoomlaAssets.GEMS_MEDIUM_PACK_ITEM_ID);
                    break;
                case GemPackTypes.Large:
                    StoreInventory.BuyItem(SoomlaAssets.GEMS_LARGE_PACK_ITEM_ID);
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Returns true as soon as BuyItem returns, whatever the outcome of the purchase.
        /// </summary>
        public bool BuyConsumableCharackter(string itemId)
        {
            StoreInventory.BuyItem(itemId);
            return true;
        }
        /// <summary>
        /// Spends gems only when the balance covers the price. With 150 gems, a price of 100 takes
        /// 100 and returns true, while a price of 200 takes nothing and returns false.
        /// </summary>
        public bool BuyCharacter(int price)
        {
            if (price <= GetGemBalance())
            {
                StoreInventory.TakeItem(SoomlaAssets.GEMS_CURRENCY_ITEM_ID, price);
                return true;
            }
            return false;
        }

        public void GiveGems(int amount)
        {
            StoreInventory.GiveItem(SoomlaAssets.GEMS_CURRENCY_ITEM_ID, amount);
        }

        public void TakeGems(int amount)
        {
            StoreInventory.TakeItem(SoomlaAssets.GEMS_CURRENCY_ITEM_ID, amount);
        }

        public void RefreshInventory()
        {
            SoomlaStore.RefreshInventory();

        }

        /// <summary>
        /// Reads the gem balance that BuyCharacter checks before spending.
        /// </summary>
        public int GetGemBalance()
        {
            return StoreInventory.GetItemBalance(SoomlaAssets.GEMS_CURRENCY_ITEM_ID);
        }
    }

}
