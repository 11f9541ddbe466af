using System.Collections.Generic;

namespace JalteVex.Domain.Model.Matrix
{
    /// <summary>
    /// An asset placed in a cell; a mover lists the other positions of its path.
    /// </summary>
    public class SLTAssetInstance
    {
        public SLTAssetInstance(string token, string name, List<SLTAltPosition> altPositions)
        {
            Token = token;
            Name = name;
            AltPositions = altPositions;
        }

        public string Token { get; private set; }

        public string Name { get; private set; }

        public List<SLTAltPosition> AltPositions { get; private set; }
    }
}
