/*
 * Tints a Text component with one of sixteen fixed colors picked by the current theme id, using
 * the same table as the logo tint.
 */
using System.Collections.Generic;
using Welnora.Rush.Managers;
using UnityEngine;
using UnityEngine.UI;

public class UIText : MonoBehaviour
{
	private Text _text;
	private List<Color> _colors; 
	
	private void Awake()
	{
		_text = GetComponent<Text>();

		_colors = new List<Color>();
		// Order matters: a color's position in this list is the theme id that selects it.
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


	public void ChangeColor()
	{
		// Throws if the theme id falls outside 0–15, and fails if called before Awake has set the
		// list.
		_text.color = _colors[ThemeManager.Instance.ThemeId];
	}
}
