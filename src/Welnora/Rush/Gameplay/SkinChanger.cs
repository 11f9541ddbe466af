/*
 * Holds a left and a right sprite taken from a SkinItem and shows one of them on the child View
 * renderer according to SkinType. The current side is kept when the skin changes.
 */
using DG.Tweening;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    public class SkinChanger : MonoBehaviour
    {
        private const string SkinsFolderName = "Skins";

        private const string LeftSpriteEnding = "Left";
        private const string RightSpriteEnding = "Right";

        public SkinType SkinType { get; private set; }
        public string skinName;
        public SpriteRenderer viewRenderer;

        private Sprite _leftSprite;
        private Sprite _rightSprite;

        private void Awake()
        {
            Init();

        }
        private void Init()
        {
            viewRenderer = transform.FindChild(GONames.View).GetComponent<SpriteRenderer>();
            // The changer starts facing left. Until ChangeSkin runs, both sprites are null.
            SkinType = SkinType.Left;
        }

        public void ChangeSkin(SkinItem skinItem, bool useReversedImages = false)
        {
            _leftSprite = skinItem.leftSprite;
            _rightSprite = skinItem.rightSprite;

            // Reversed sprites are used only when both exist; otherwise the normal pair stays.
            if (useReversedImages && skinItem.leftReverseSprite != null && skinItem.rightReverseSprite != null)
            {
                _leftSprite = skinItem.leftReverseSprite;
                _rightSprite = skinItem.rightReverseSprite;
            }

            // Reapplies the current side, so the new skin shows at once without changing which way
            // it faces.
            TurnSkin(SkinType);
        }

        public void TurnSkin(SkinType skinType)
        {
            SkinType = skinType;

            viewRenderer.sprite = skinType == SkinType.Left ? _leftSprite : _rightSprite;
        }

        public void ChangeSortingLayer(int sortingOrder)
        {
            viewRenderer.sortingOrder = sortingOrder;
        }
    }
}
