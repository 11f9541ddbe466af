// Replacement for Soomla.Store's catalogue types: virtual items, currencies, goods, packs, categories and how each is paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
    }

    /// <summary>
    /// An item whose balance is kept in PlayerPrefs.
    /// </summary>
    public abstract class VirtualItem
    {
        private const string BalanceKeyPrefix = "soomla.balance.";

        public string ItemId;

        /// <summary>
        /// The name and description are dropped in this stub; Soomla's VirtualItem keeps them as
        /// Name and Description.
        /// </summary>
        protected VirtualItem(string name, string description, string itemId)
        {
            ItemId = itemId;
        }

        internal int Balance
        {
            get { return GetBalance(ItemId); }
            set { PlayerPrefs.SetInt(BalanceKeyPrefix + ItemId, value); }
        }

        internal static int GetBalance(string itemId)
        {
            return PlayerPrefs.GetInt(BalanceKeyPrefix + itemId, 0);
        }

        internal virtual void Give(int amount)
        {
            // No event is raised here when a good's balance changes; Soomla raises
            // StoreEvents.OnGoodBalanceChanged for goods.
            Balance += amount;
        }

        internal virtual void Take(int amount)
        {
            Balance = Math.Max(0, Balance - amount);
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }

        internal override void Give(int amount)
        {
            base.Give(amount);
            StoreEvents.OnCurrencyBalanceChanged(this, Balance, amount);
        }

        internal override void Take(int amount)
        {
            base.Take(amount);
            StoreEvents.OnCurrencyBalanceChanged(this, Balance, -amount);
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>
    /// Owned once and for good: its balance is 0 or 1.
    /// </summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }

        internal override void Give(int amount)
        {
            if (amount > 0)
            {
                Balance = 1;
            }
        }

        internal override void Take(int amount)
        {
            if (amount > 0)
            {
                Balance = 0;
            }
        }
    }

    /// <summary>
    /// Giving a pack gives its amount of currency.
    /// </summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }

        internal override void Give(int amount)
        {
            StoreInventory.GiveItem(CurrencyItemId, CurrencyAmount * amount);
        }

        internal override void Take(int amount)
        {
            StoreInventory.TakeItem(CurrencyItemId, CurrencyAmount * amount);
        }
    }

    // The game lists its categories; nothing reads them.
    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds)
        {
        }
    }

    public abstract class PurchaseType
    {
        internal abstract void Buy(PurchasableVirtualItem item, string payload);
    }

    /// <summary>
    /// Priced in another virtual item (a currency): the price is taken from its balance.
    /// </summary>
    public class PurchaseWithVirtualItem : PurchaseType
    {
        public string TargetItemId;
        public int Amount;

        public PurchaseWithVirtualItem(string targetItemId, int amount)
        {
            TargetItemId = targetItemId;
            Amount = amount;
        }

        internal override void Buy(PurchasableVirtualItem item, string payload)
        {
            // A short balance is logged and reported as OnUnexpectedStoreError(0) in this stub;
            // Soomla's PurchaseWithVirtualItem throws InsufficientFundsException instead.
            if (StoreInventory.GetItemBalance(TargetItemId) < Amount)
            {
                SoomlaUtils.LogError("PurchaseWithVirtualItem", "not enough " + TargetItemId + " to buy " + item.ItemId);
                StoreEvents.OnUnexpectedStoreError(0);
                return;
            }
            StoreInventory.TakeItem(TargetItemId, Amount);
            StoreInventory.GiveItem(item.ItemId, 1);
            StoreEvents.OnItemPurchased(item, payload);
        }
    }

    /// <summary>
    /// Paid with real money through the device's billing (the stand-in in SoomlaStore).
    /// </summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }

        internal override void Buy(PurchasableVirtualItem item, string payload)
        {
            SoomlaStore.BuyWithBilling(item, MarketItem);
        }
    }

    public class MarketItem
    {
        public string ProductId;
        public double Price;
        public string MarketCurrencyCode;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string itemId)
            : base("Virtual item was not found when searching with itemId=" + itemId)
        {
        }
    }
}
