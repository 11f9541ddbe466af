/*
 * Turns a "#RRGGBB" hex string into an opaque Unity Color.
 */
using System;
using UnityEngine;

namespace Welnora.Rush.Utils
{
    public static class Tools
    {
        /// <summary>
        /// "#RRGGBB" (as in GameSettings.CustomColors) to an opaque colour.
        /// </summary>
        public static Color MakeColor(string hex)
        {
            // "#FF8000" gives r = 255/255 = 1, g = 128/255 ≈ 0.502 and b = 0. Fewer than six hex
            // digits throws, and any digits after the sixth are ignored.
            hex = hex.TrimStart('#');
            float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
            float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
            float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
            return new Color(r, g, b, 1f);
        }
    }
}
