/*
 * Holds a character skin's id and sprites, and looks up its display names from localized character
 * texts on every read, overwriting the serialized name fields each time.
 */
using System;
using UnityEngine;

namespace Welnora.Rush.Skin
{
    public class SkinItem : MonoBehaviour
    {
        public SkinId skinId;
        [SerializeField]
        private string _skinName;
        [SerializeField]
        private string _skinAlterName;
        public Sprite leftSprite;
        public Sprite rightSprite;
        public Sprite leftReverseSprite;
        public Sprite rightReverseSprite;
        public Sprite faceLeftSprite;
        public Sprite faceRightSprite;

        public string SkinName
        {
            get
            {
                _skinName = LanguageTexts.Characters.GetCharacterName(skinId);

                return _skinName;
            }
        }
        public string SkinAlterName
        {
            get
            {
                _skinAlterName = LanguageTexts.Characters.GetCharacterAlterName(skinId);

                // An alternate name that is null or empty falls back to SkinName, which is looked
                // up again.
                if(_skinAlterName!=null&& _skinAlterName!=String.Empty)
                return _skinAlterName;

                return SkinName;
            }
        }
    }
}
