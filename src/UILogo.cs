/*
 * Gives a logo Image its sprite from the UI resource manager and tints it with one of sixteen
 * fixed colors chosen by the current theme id.
 */
using System.Collections.Generic;
using Welnora.Rush.Managers;
using UnityEngine;
using UnityEngine.UI;

public class UILogo : MonoBehaviour
{
	private Image _logo;
	private List<Color> _colors;

	private void Awake()
	{
		_logo = GetComponent<Image>();

		_colors = new List<Color>();
		// Components are written on a 0–255 scale and divided by 255 into Unity's 0–1 range, so
		// alpha 255 becomes 1.
		_colors.Add(new Color(253, 118, 118, 255) / 255);
		_colors.Add(new Color(175, 194, 69, 255) / 255);
		_colors.Add(new Color(217, 102, 150, 255) / 255);
		_colors.Add(new Color(241, 239, 240, 255) / 255);
		_colors.Add(new Color(230, 125, 87, 255) / 255);
		_colors.Add(new Color(197, 100, 209, 255) / 255);
		_colors.Add(new Color(245, 130, 13, 255) / 255);
		_colors.Add(new Color(213, 139, 43, 255) / 255);
		_colors.Add(new Color(213, 250, 255, 255) / 255);
		_colors.Add(new Color(255, 229, 229, 255) / 255);
		_colors.Add(new Color(71, 163, 0, 255) / 255);
		_colors.Add(new Color(255, 229, 245, 255) / 255);
		_colors.Add(new Color(2, 181, 177, 255) / 255);
		_colors.Add(new Color(35, 159, 193, 255) / 255);
		_colors.Add(new Color(227, 99, 0, 255) / 255);
		_colors.Add(new Color(250, 226, 140, 255) / 255);
	}

	private void Start()
	{
		_logo.sprite = UIResourceManager.Instance.GetSpriteByName(UIResourceName.StartPopupLogo);
	}

	public void ChangeColor()
	{
		// The theme id is the list index, so it must lie in 0–15, and Awake must have filled the
		// list first.
		_logo.color = _colors[ThemeManager.Instance.ThemeId];
	}
}
