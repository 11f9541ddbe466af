/*
 * A popup that fills its right-side and left-side tap hints with localized tutorial text.
 */
using UnityEngine.UI;

namespace Welnora.UI
{
	public class StaticTutorial : Popup
	{
		
		private Text tapRightSide;
		private Text tapLeftSide;
		
		public void Init()
		{
			tapRightSide = transform.FindChild("TutStaticRight/HintText").GetComponent<Text>();
			tapLeftSide = transform.FindChild("TutStaticLeft/HintText").GetComponent<Text>();
		}
		
		/// <summary>
		/// Init must run first to find both hint Text children, or these fields are still null.
		/// </summary>
		public void UpdateTexts()
		{
			tapRightSide.text = LanguageTexts.TutorialTexts.TapRightSide;
			tapLeftSide.text = LanguageTexts.TutorialTexts.TapLeftSide;
		}
	}
}
