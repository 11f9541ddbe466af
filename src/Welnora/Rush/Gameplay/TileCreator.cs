using System;
using System.Collections.Generic;
using PathologicalGames;
using Welnora.Pool;
using Welnora.Rush.Managers;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// Lays the hero's path tiles (pool "Tile") under this board child, at the board's tile positions,
    /// and returns the oldest ones to the pool once they are far behind.
    /// </summary>
    public class TileCreator : MonoBehaviour
    {
        /// <summary>
        /// Rows of the default strip above its start tile; the managers reserve _defaultTileCount * 2.
        /// </summary>
        private const int DefaultTileCount = 8;
        private const string TilePrefabName = "Tile";

        private readonly List<Transform> _tiles = new List<Transform>();

        public event Action<int, int> TileCreatedEvent = (row, col) => { };

        /// <summary>
        /// The creator that laid the last default strip, that is, of the board in play.
        /// </summary>
        public static TileCreator Instance { get; private set; }

        /// <summary>
        /// The start tile, then one tile per row: the given directions first, then a straight
        /// Right/Left line. Each tile raises TileCreatedEvent, so the last one is under the hero.
        /// </summary>
        public void CreateDefaultTiles(int startRow, int col, List<TileDirection> directions)
        {
            Instance = this;

            int row = startRow;
            CreateTileWithEvent(row, col);
            for (int i = 0; i < DefaultTileCount; i++)
            {
                TileDirection direction = i < directions.Count ? directions[i] : (i % 2 == 0 ? TileDirection.Right : TileDirection.Left);
                row++;
                col += (int) direction;
                CreateTileWithEvent(row, col);
            }
        }

        public Transform CreateTileWithEvent(int row, int col)
        {
            Transform tile = PoolManager.Pools[PoolNames.Tile].Spawn(TilePrefabName, transform);
            tile.localPosition = BoardCreator.GetTilePositionByRowCol(row, col);
            _tiles.Add(tile);

            if (_tiles.Count > RushBoardManager.MinTileCountToCheckForPool)
            {
                PoolUtils.AddToPool(_tiles[0], PoolNames.Tile);
                _tiles.RemoveAt(0);
            }

            TileCreatedEvent(row, col);
            return tile;
        }

        /// <summary>
        /// The position the hero stands at on this tile.
        /// </summary>
        public Vector3 GetPositionByRowAndCol(int row, int col)
        {
            return BoardCreator.GetTilePositionByRowCol(row, col);
        }

        public void ChangeTileOrderInLayerToZero()
        {
            foreach (Transform tile in _tiles)
            {
                tile.GetComponent<View>().Renderer.sortingOrder = 0;
            }
        }

        public void Clear()
        {
            foreach (Transform tile in _tiles)
            {
                PoolUtils.AddToPool(tile, PoolNames.Tile);
            }
            _tiles.Clear();
        }
    }
}
