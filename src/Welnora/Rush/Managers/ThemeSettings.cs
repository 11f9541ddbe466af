using System;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    /// <summary>
    /// One colour theme, set in ThemeManager's list; the list index is the theme id.
    /// </summary>
    [Serializable]
    public class ThemeSettings
    {
        public Color backgroundColor;
        public float ambientIntensity;
        public float tutorialFadeLimit;
    }
}
