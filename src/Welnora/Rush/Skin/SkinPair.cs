/*
 * Holds two skins shown as a hero and enemy pair, together with price and like and follow
 * settings. The _isReversed flag decides which stored skin is the hero and which is the enemy, and
 * Reverse or IsReversed flips it. SkinPairName and SkinPairAlterName build an upper-cased title
 * from the skin names in hero-then-enemy order. GetUniqueIdBySkinPairs derives a number from two
 * skin IDs that does not depend on their order.
 */
using UnityEngine;
using Welnora.Rush.Skin;
using Welnora.Rush.Utils;
using Soomla.Store;

namespace Welnora.Rush.Skin
{
    public class SkinPair : MonoBehaviour
    {
        public float order;
        [SerializeField]
        SkinId _firstSkinId;
        [SerializeField]
        SkinId _secontSkinId;
        bool _isLikeable;
        public int price;
        public string MarketPrice { get; set; }
        public bool isEnabled;
        private bool _isReversed = false;
        public SkinPairID Id;

        /// <summary>
        /// When _isReversed is false the first stored skin is the hero and the second is the enemy.
        /// enemySkinId mirrors this, so the two properties always return different stored fields.
        /// </summary>
        public SkinId heroSkinId
        {
            get
            {
                if (!_isReversed)
                    return _firstSkinId;
                else
                    return _secontSkinId;

            }
        }
        public SkinId enemySkinId
        {
            get
            {
                if (!_isReversed)
                    return _secontSkinId;
                else
                    return _firstSkinId;
            }
        }
        public bool IsReversed
        {
            get
            {
                return _isReversed;
            }
            set
            {
                _isReversed = value;
            }
        }
        public string PageToLike
        {
            get;
            set;
        }
        public string PageToFollow
        {
            get;
            set;
        }
        public bool IsLikeable
        {
            get
            {
                return _isLikeable;
            }
            set
            {
                _isLikeable = value;
            }
        }
        [SerializeField]
        string _skinPairName;

        /// <summary>
        /// Looks up both skins in hero-then-enemy order, so reversing the pair swaps the names.
        /// When RushLangManager.IsNotLatino holds, the VS text sits between double spaces;
        /// otherwise it is wrapped in a size tag set to fontSize. Each call overwrites the
        /// serialized _skinPairName.
        /// </summary>
        public string SkinPairName(int fontSize = 60)
        {
            SkinItem firstSkin = SkinItems.Instance.GetSkinItemById(heroSkinId);
            SkinItem secondSkin = SkinItems.Instance.GetSkinItemById(enemySkinId);
            string vs = LanguageTexts.Common.VS;
            if (RushLangManager.IsNotLatino)
                _skinPairName = string.Format("{0}  {1}  {2}", firstSkin.SkinName, vs, secondSkin.SkinName).ToUpper();
            else
                _skinPairName = string.Format("{0} <size={1}>{3}</size> {2}", firstSkin.SkinName, fontSize, secondSkin.SkinName, vs).ToUpper();
            return _skinPairName;
        }
		public string SkinPairAlterName(int fontSize)
		{
			SkinItem firstSkin = SkinItems.Instance.GetSkinItemById(heroSkinId);
			SkinItem secondSkin = SkinItems.Instance.GetSkinItemById(enemySkinId);
			string vs = LanguageTexts.Common.VS;
			if (RushLangManager.IsNotLatino)
				_skinPairName = string.Format("{0}  {1}  {2}", firstSkin.SkinAlterName, vs, secondSkin.SkinAlterName).ToUpper();
			else
				_skinPairName = string.Format("{0} <size={1}>{3}</size> {2}", firstSkin.SkinAlterName, fontSize, secondSkin.SkinAlterName, vs).ToUpper();
			return _skinPairName;
		}
        public void Reverse()
        {
            _isReversed = !_isReversed;
        }
        /// <summary>
        /// Puts the larger ID first so argument order does not matter: IDs 3 and 7 become 700 and
        /// 300, joined as text into 700300. A zero ID adds just "0", so IDs 5 and 0 give 5000.
        /// Joined text beyond int.MaxValue makes int.Parse throw.
        /// </summary>
        public static int GetUniqueIdBySkinPairs(SkinId firstSkinId, SkinId secondSkinId)
        {
            int multiplier = 100;
            int firstSkin = (int)firstSkinId;
            int secondSkin = (int)secondSkinId;
            int max = firstSkin > secondSkin ? firstSkin : secondSkin;
            int min = firstSkin < secondSkin ? firstSkin : secondSkin;
            string result = "" + (max * multiplier) + "" + (min * multiplier);
            return int.Parse(result);
        }
    }
}
