/*
 * Tints the loading overlay's Image with a stored background color. The tint is applied only when
 * the overlay is shown from inactive, or hidden, so a SetBackground call made while it is visible
 * takes effect on the next transition.
 */
using Welnora.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI 
{
	public class LoadingPopup: Popup 
	{
		private Color _background;
		private Image _image;
        private Text _txtLoading;

        public LoadingPopup()
        {
        }

        public void Init()
        {
            _image = GetComponent<Image>();
            _txtLoading = transform.FindChild("TxtLoading").GetComponent<Text>();
        }

        public void UpdateTexts()
        {
            _txtLoading.text = LanguageTexts.Common.LoadingTitle;
        }

		public void Show()
		{
            // Recolors only when showing from inactive, so an overlay that is already visible
            // keeps its current tint.
            if (!gameObject.active)
            {
                ChangeColor();
            }
			Show(null);
		}

	    public void Hide()
	    {
             Hide(null);
	         gameObject.SetActive(false);
	         ChangeColor();
	    }

        public void SetBackground(Color color)
        {
            _background = color;
        }

        private void ChangeColor()
        {
			_image.color = _background;
        }
	}
}
