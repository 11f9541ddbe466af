/*
 * Describes the store catalogue handed to SoomlaStore.Initialize: one gem currency, one category,
 * and goods and currency packs that a caller adds to instance lists through AddGoods and AddPacks.
 * GetGoods and GetCurrencyPacks read from those lists, so the catalogue holds only what was added
 * before it is read. The static pack, good and ID members are fixed definitions that other code
 * refers to by item ID.
 */
using System.Collections.Generic;
using System.Linq;
using Welnora.Rush.Utils;
using Soomla.Store;
using UnityEngine;

namespace Assets.Scripts.Soomla
{
    public class SoomlaAssets : IStoreAssets
    {
        /// <summary>
        /// Empty until AddGoods runs, so a catalogue with no AddGoods call reports an empty goods
        /// array.
        /// </summary>
        List<VirtualGood> _goods = new List<VirtualGood>();
        List<VirtualCurrencyPack> _packs = new List<VirtualCurrencyPack>();

        public SoomlaAssets()
        {
           
        }

        /// <summary>
        /// Always reports catalogue version 0.
        /// </summary>
        public int GetVersion()
        {
            return 0;
        }

        /** Virtual Currencies **/

        public const string GEMS_CURRENCY_ITEM_ID = "currency_gems";

        /// <summary>
        /// Shared gem currency whose item ID is the one the packs and the character good in this
        /// class use for their amounts and prices.
        /// </summary>
        public static VirtualCurrency GEMS_CURRENCY = new VirtualCurrency("Gems", string.Empty, GEMS_CURRENCY_ITEM_ID);

        public VirtualCurrency[] GetCurrencies()
        {
            return new VirtualCurrency[] { GEMS_CURRENCY };
        }

        /** Virtual Goods **/

        public VirtualGood[] GetGoods()
        {
            // Returns a new array copied from the list on each call.
            return _goods.ToArray();
        }

        /** Virtual Currency Packs **/
        public const string GEMS_SMALL_PACK_ITEM_ID = "gems_pack_small";
        public const string GEMS_MEDIUM_PACK_ITEM_ID = "gems_pack_medium";
        public const string GEMS_LARGE_PACK_ITEM_ID = "gems_pack_large";

        /// <summary>
        /// Fixed pack definitions granting 100, 500 and 2000 gems at listed prices 0.99, 1.99 and
        /// 4.99. This class does not put them in the pack list, which holds only what AddPacks
        /// supplies.
        /// </summary>
        public static VirtualCurrencyPack GEMS_SMALL_PACK = new VirtualCurrencyPack("Gems Small Pack", "Gems Small Pack", GEMS_SMALL_PACK_ITEM_ID, 100, GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack1Iap, 0.99));
        public static VirtualCurrencyPack GEMS_MEDIUM_PACK = new VirtualCurrencyPack("Gems Medium Pack", "Gems Medium Pack", GEMS_MEDIUM_PACK_ITEM_ID, 500, GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack2Iap, 1.99));
        public static VirtualCurrencyPack GEMS_LARGE_PACK = new VirtualCurrencyPack("Gems Large Pack", "Gems Large Pack", GEMS_LARGE_PACK_ITEM_ID, 2000, GEMS_CURRENCY_ITEM_ID, new PurchaseWithMarket(GameSettings.GemPack3Iap, 4.99));

        public VirtualCurrencyPack[] GetCurrencyPacks()
        {
            return _packs.ToArray();
        }

        /** Virtual Categories **/
        public const string CHARACTER_ITEM_ID = "character";

        /// <summary>
        /// Single-use good bought with 100 gems rather than through the market; the General
        /// category lists it by its item ID.
        /// </summary>
        public static VirtualGood CHARACTER_GOOD = new SingleUseVG("Character", "Character", CHARACTER_ITEM_ID, new PurchaseWithVirtualItem(GEMS_CURRENCY_ITEM_ID, 100));

        public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
            "General", new List<string>(new string[] { CHARACTER_ITEM_ID })
        );
        /// <summary>
        /// Appends in the given order without checking for duplicates, so passing the same packs
        /// twice lists them twice.
        /// </summary>
        public void AddPacks(List<VirtualCurrencyPack> packsToAdd)
        {
            foreach (var v in packsToAdd)
            {
                _packs.Add(v);
            }
        }
        public void AddGoods(List<VirtualGood> goods)
        {
            foreach(var v in goods)
            {
                _goods.Add(v);
            }
        }

        public VirtualCategory[] GetCategories()
        {
            return new VirtualCategory[] { GENERAL_CATEGORY };
        }
        public const string NO_ADS_ITEM_ID = "noAds";
        public static VirtualGood NO_ADS_LTVG = new LifetimeVG("No Ads", "No More Ads!", NO_ADS_ITEM_ID,
            new PurchaseWithMarket(GameSettings.NoAdsProductId, 0.99)); 
        
        #region CharackterIds

        public const string CHARACKTER_CASTROCIA_PRODUCT_ID = "com.welnora.rush.castrocia";
        public const string CHARACKTER_LEOOSCAR_PRODUCT_ID = "com.welnora.rush.leooscar";
        public const string CHARACKTER_POPELAVA_PRODUCT_ID = "com.welnora.rush.popedalailama";
        public const string CHARACKTER_PUTINOBAMA_PRODUCT_ID = "com.welnora.rush.putinobama";
        public const string CHARACKTER_QUEENTHRONE_PRODUCT_ID = "com.welnora.rush.queenthrone";
        public const string CHARACKTER_TRUMPCLINTONE_PRODUCT_ID = "com.welnora.rush.trumpclinton";

        #endregion
    }
}
