using System.Collections.Generic;

namespace JalteVex.Domain.InternalModel.Matrix
{
    /// <summary>
    /// A board as stored: its size, layer tokens, properties and the placed assets (sparse; every
    /// other cell is empty).
    /// </summary>
    public class SLTInternalMatrixBoard
    {
        public int Rows { get; set; }

        public int Cols { get; set; }

        public List<string> Layers { get; set; }

        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        public List<SLTInternalAssetInstance> Assets { get; set; }
    }
}
