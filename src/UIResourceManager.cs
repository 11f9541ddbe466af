/*
 * Gives UI code sprites that are assigned in the inspector. It looks them up either by resource
 * name or by image type plus theme index, and it exposes the most recently awakened instance as a
 * static singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Welnora.UI;

/// <summary>
/// The UI sprites of one resolution (the prefab "UI/UIResourcesSD" or "UI/UIResourcesHD"):
/// named sprites, and per-theme sprites indexed by theme id.
/// </summary>
public class UIResourceManager : MonoBehaviour
{
    /// <summary>
    /// These entries are serializable so they can be edited as inspector lists.
    /// </summary>
    [Serializable]
    public class NamedSprite
    {
        public UIResourceName name;
        public Sprite sprite;
    }

    [Serializable]
    public class ThemedSprites
    {
        public UIImageType type;
        public List<Sprite> sprites;
    }

    [SerializeField] private List<NamedSprite> _namedSprites;
    [SerializeField] private List<ThemedSprites> _themedSprites;

    public static UIResourceManager Instance { get; private set; }

    private void Awake()
    {
        // If several instances awake, the last one wins, and Instance stays null until one has
        // awakened.
        Instance = this;
    }

    public Sprite GetSpriteByName(UIResourceName resourceName)
    {
        // The search is linear and returns the first match, so a duplicate name after it is never
        // used.
        foreach (NamedSprite namedSprite in _namedSprites)
        {
            if (namedSprite.name == resourceName)
            {
                return namedSprite.sprite;
            }
        }
        // An unknown name gives null, which callers must handle.
        return null;
    }

    public Sprite GetSpriteByThemeIndex(UIImageType type, int themeId)
    {
        foreach (ThemedSprites themedSprites in _themedSprites)
        {
            if (themedSprites.type == type)
            {
                // The theme id is used directly as a list index, so it must be from 0 to Count−1.
                // An id outside that range throws ArgumentOutOfRangeException.
                return themedSprites.sprites[themeId];
            }
        }
        return null;
    }
}
