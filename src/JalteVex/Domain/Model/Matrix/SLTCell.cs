/*
 * Stores a board cell's row and column, and keeps one asset instance per layer token in a
 * dictionary.
 */
using System.Collections.Generic;

namespace JalteVex.Domain.Model.Matrix
{
    /// <summary>
    /// One board cell with at most one asset per layer.
    /// </summary>
    public class SLTCell
    {
        private Dictionary<string, SLTAssetInstance> _assetsByLayer;

        public SLTCell(float row, float col)
        {
            Row = row;
            Col = col;
            _assetsByLayer = new Dictionary<string, SLTAssetInstance>();
        }

        public float Row { get; private set; }

        public float Col { get; private set; }

        public SLTAssetInstance GetAssetByLayerToken(string layerToken)
        {
            SLTAssetInstance asset;
            // A layer with no asset gives null rather than throwing, and a null token throws
            // ArgumentNullException.
            _assetsByLayer.TryGetValue(layerToken, out asset);
            return asset;
        }

        public void SetAssetInstance(string layerToken, SLTAssetInstance asset)
        {
            // Setting the same layer again replaces the earlier asset instead of adding a second
            // one.
            _assetsByLayer[layerToken] = asset;
        }
    }
}
