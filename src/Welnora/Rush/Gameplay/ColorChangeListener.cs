/*
 * Switches a sprite between its original color and a dimmed one, and restores the original on
 * despawn.
 */
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
	public class ColorChangeListener : MonoBehaviour
	{
		public Color Color;
		private Color _defaultColor;
		private SpriteRenderer _mainRenderer;

		public void Init()
		{
			_mainRenderer = GetComponent<SpriteRenderer>();
			_defaultColor = _mainRenderer.color;
			// A default of (1, 0.5, 0, 1) becomes (0.3, 0.15, 0, 1), because alpha is forced back
			// to 1.
			Color = _defaultColor * .3f;
			Color.a = 1;
		}

		private void Awake()
		{
		}

		public void ChangeColor()
		{
			_mainRenderer.color = Color;
		}

		public void ResetColorToDefault()
		{
			_mainRenderer.color = _defaultColor;
		}

		private void OnDespawned()
		{
			ResetColorToDefault();
			Destroy(this);
		}
	}
}
