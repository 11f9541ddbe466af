using System.Collections.Generic;

namespace JalteVex.Domain.Model.Matrix
{
    /// <summary>
    /// Another position of an asset, in board coordinates, with tags such as "speed_150".
    /// </summary>
    public class SLTAltPosition
    {
        public float Row { get; set; }

        public float Col { get; set; }

        public List<string> Tags { get; set; }
    }
}
