/*
 * Swaps an Image's sprite for the variant of its configured type that matches the current theme.
 */
using Welnora.Rush.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
	public class UIImageChangerByTheme : MonoBehaviour
	{
		public UIImageType type;
		private Image image;
		private void Awake()
		{
			InitComponents();
		}
		
		/// <summary>
		/// Replaces the sprite rather than tinting the Image, and relies on Awake having cached it.
		/// </summary>
		public void SetButtonColor()
		{
			var themeId = ThemeManager.Instance.ThemeId;
			image.sprite = UIResourceManager.Instance.GetSpriteByThemeIndex(type,themeId);
		}
		
		
		private void InitComponents()
		{
			image = GetComponent<Image>();
		}
	}
}
