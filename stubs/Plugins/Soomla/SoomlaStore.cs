// Replacement for Soomla.Store's SoomlaStore, StoreInfo and StoreInventory (a real local economy), with a stand-in for the device's billing.
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            SoomlaUtils.LogDebug("SoomlaStore", "initialized");
            StoreEvents.OnSoomlaStoreInitialized();
        }

        /// <summary>
        /// Restores purchases (the billing stand-in finds nothing bought) and refreshes market details.
        /// </summary>
        public static void RefreshInventory()
        {
            SoomlaUtils.LogDebug("SoomlaStore", "restore transactions: nothing to restore");
            StoreEvents.OnRestoreTransactionsFinished(true);
            RefreshMarketItemsDetails();
        }

        public static void RefreshMarketItemsDetails()
        {
            List<MarketItem> marketItems = StoreInfo.Items.Values
                .OfType<PurchasableVirtualItem>()
                .Select(item => item.PurchaseType)
                .OfType<PurchaseWithMarket>()
                .Select(purchase => purchase.MarketItem)
                .ToList();
            foreach (MarketItem marketItem in marketItems)
            {
                // Each market item gets USD here and keeps the price set in its
                // PurchaseWithMarket; Soomla fills in prices and currency codes from the device's
                // market.
                marketItem.MarketCurrencyCode = "USD";
            }
            StoreEvents.OnMarketItemsRefreshFinished(marketItems);
        }

        /// <summary>
        /// Billing stand-in: every purchase is answered unpaid, cancelled with nothing given.
        /// </summary>
        internal static void BuyWithBilling(PurchasableVirtualItem item, MarketItem marketItem)
        {
            SoomlaUtils.LogDebug("Billing", "purchase of " + marketItem.ProductId + " not paid: cancelled");
            StoreEvents.OnMarketPurchaseCancelled(item);
        }
    }

    public static class StoreInfo
    {
        public static List<VirtualCurrency> Currencies = new List<VirtualCurrency>();

        internal static readonly Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();

        public static void SetStoreAssets(IStoreAssets storeAssets)
        {
            Currencies = storeAssets.GetCurrencies().ToList();
            Items.Clear();
            foreach (VirtualItem item in Currencies.Concat<VirtualItem>(storeAssets.GetGoods()).Concat(storeAssets.GetCurrencyPacks()))
            {
                Items[item.ItemId] = item;
            }
        }

        internal static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (!Items.TryGetValue(itemId, out item))
            {
                throw new VirtualItemNotFoundException(itemId);
            }
            return item;
        }
    }

    public static class StoreInventory
    {
        /// <summary>
        /// Read from the balance storage, so it also answers before Initialize.
        /// </summary>
        public static int GetItemBalance(string itemId)
        {
            return VirtualItem.GetBalance(itemId);
        }

        public static void GiveItem(string itemId, int amount)
        {
            StoreInfo.GetItemByItemId(itemId).Give(amount);
        }

        public static void TakeItem(string itemId, int amount)
        {
            StoreInfo.GetItemByItemId(itemId).Take(amount);
        }

        public static void BuyItem(string itemId)
        {
            var item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
            item.PurchaseType.Buy(item, "");
        }
    }
}
