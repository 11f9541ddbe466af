using System.Collections.Generic;
using JalteVex.Domain.Model.Matrix;

namespace JalteVex.Domain.InternalModel.Matrix
{
    /// <summary>
    /// One asset placed on a layer at (row, col); movers also list their alternative positions.
    /// </summary>
    public class SLTInternalAssetInstance
    {
        public string Layer { get; set; }

        public string Token { get; set; }

        public string Name { get; set; }

        public int Row { get; set; }

        public int Col { get; set; }

        public List<SLTAltPosition> AltPositions { get; set; }
    }
}
