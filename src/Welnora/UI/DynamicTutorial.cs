using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// First-run hint that points at the side to tap next, one side at a time.
    /// </summary>
    public class DynamicTutorial : Popup
    {
        private GameObject _left;
        private GameObject _right;
        private Text _txtLeft;
        private Text _txtRight;

        public void Init()
        {
            _left = transform.FindChild("TutLeft").gameObject;
            _right = transform.FindChild("TutRight").gameObject;
            _txtLeft = transform.FindChild("TutLeft/HintText").GetComponent<Text>();
            _txtRight = transform.FindChild("TutRight/HintText").GetComponent<Text>();
        }

        /// <summary>
        /// Appears at once, so the reset in the callback comes before the first part is shown.
        /// </summary>
        public new void Show(System.Action onShown = null)
        {
            ShowAnimated(PopupAnimationType.None, onShown);
        }

        public void UpdateTexts()
        {
            _txtLeft.text = LanguageTexts.TutorialTexts.TapLeftSide;
            _txtRight.text = LanguageTexts.TutorialTexts.TapRightSide;
        }

        public void ResetParts()
        {
            _left.SetActive(false);
            _right.SetActive(false);
        }

        public void ShowParts(bool isLeft)
        {
            _left.SetActive(isLeft);
            _right.SetActive(!isLeft);
        }
    }
}
