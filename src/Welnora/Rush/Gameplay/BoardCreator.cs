/*
 * Places pooled board pieces on a grid. Init finds the container children and shifts the board
 * left by half its width in tile steps. Each Create method spawns a themed or bonus prefab from
 * its pool, moves it under its container and sets its local position from GetTilePositionByRowCol.
 * Clear returns every spawned piece to its pool and clears the tile creator, so Init must run
 * before either.
 */
using Welnora.Rush.Managers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using PathologicalGames;
using Welnora.Pool;
using Welnora.Rush.Utils;
using Vector3 = UnityEngine.Vector3;

namespace Welnora.Rush.Gameplay
{
	public class BoardCreator : MonoBehaviour
	{
		public const float TileHorizontalStepSize = .77f;
		public const float TileVerticalStepSize = .58f;
		public const float TileZStepSize = .00001f;
		/// <summary>
		/// Static, so it is shared by all instances and set by the last Init. It is added only when
		/// a global position is requested.
		/// </summary>
		private static Vector3 InitialPosition;

		private GameObject _obstacles;
		private GameObject _pipes;
		private GameObject _gems;
		private GameObject _sliders;

		public TileCreator TileCreator { get; private set; }

		public void Clear()
		{
			// The children are copied into a list first, so returning them to the pool does not
			// change the collection being walked.
			List<Transform> gems = _gems.transform.Cast<Transform>().ToList();
			foreach (Transform gem in gems)
			{
				PoolUtils.AddToPool(gem, GONames.Gem);
			}

			// Child movers sit under their root mover, so every obstacle view below the container is returned.
			List<Transform> obstacles = _obstacles.GetComponentsInChildren<ObstacleView>().Select(view => view.transform).ToList();
			foreach (Transform obstacle in obstacles)
			{
				PoolUtils.AddToPool(obstacle, GONames.Obstacle);
			}

			List<Transform> sliders = _sliders.transform.Cast<Transform>().ToList();
			foreach (Transform slider in sliders)
			{
				PoolUtils.AddToPool(slider, GONames.Slider);
			}

			List<Transform> pipes = _pipes.transform.Cast<Transform>().ToList();
			foreach (Transform pipe in pipes)
			{
				PoolUtils.AddToPool(pipe, GONames.Pipe);
			}
			TileCreator.Clear();
		}

		public void Init(int boardWidth)
		{
			_obstacles = transform.FindChild(GONames.Obstacles).gameObject;
			_pipes = transform.FindChild(GONames.Pipes).gameObject;
			_gems = transform.FindChild(GONames.Gems).gameObject;
			// The slider container is found by the singular name Slider.
			_sliders = transform.FindChild(GONames.Slider).gameObject;
			// boardWidth/2 is integer division. A width of 7 gives 3 steps, so x = -0.77 * 3 =
			// -2.31.
			float initialPosition = -TileHorizontalStepSize*(boardWidth/2);
			transform.position = new Vector3(initialPosition, transform.position.y, transform.position.z);
			InitialPosition = transform.position;
			TileCreator = gameObject.GetChild<TileCreator>(GONames.TileCreator);
		}

		public Transform CreateObstacle(int row, int col)
		{
			string name = ThemeManager.Instance.GetNameByTheme(GONames.Obstacle);
			Transform obstacle = PoolManager.Pools[GONames.Obstacle].Spawn(name, transform);
			Vector3 position = GetTilePositionByRowCol(row, col);
			obstacle.parent = _obstacles.transform;
			obstacle.localPosition = position;
			return obstacle;
		}

		public Transform CreatePipe(int row, int col, bool isBonusLevel)
		{
			string name = ThemeManager.Instance.GetNameByTheme(GONames.Pipe);
			// Bonus levels use a fixed prefab name instead of the theme's name.
			if(isBonusLevel)
				name = "PipeBonus";
			Transform pipe = PoolManager.Pools[GONames.Pipe].Spawn(name, transform);
			Vector3 position = GetTilePositionByRowCol(row, col);
			pipe.parent = _pipes.transform;
			pipe.localPosition = position;
			return pipe;
		}

		public Transform CreateSliderItem(bool isFirstItem, int row, int col)
		{
			Transform sliderItem = PoolManager.Pools[GONames.Slider].Spawn(GONames.Slider, transform);
			Vector3 position = GetTilePositionByRowCol(row, col);
			sliderItem.parent = _sliders.transform;
			sliderItem.localPosition = position;
			return sliderItem;
		}

		public Transform CreateGem(int row, int col, bool isBonusLevel)
		{
			string name = GONames.Gem;

			if(isBonusLevel)
				name = "GemBonus";

			Transform gem = PoolManager.Pools[GONames.Gem].Spawn(name, transform);
			Vector3 position = GetTilePositionByRowCol(row, col);
			gem.parent = _gems.transform;
			gem.localPosition = position;
			return gem;
		}

		public static Vector3 GetTilePositionByRowCol(int row, int col, bool isGlobalPosition = false)
		{
			// Row 2, column 3 gives (2.31, 1.16, 0.00002). Each row adds a tiny z step, so rows
			// get distinct depths without any visible shift.
			Vector3 pos = new Vector3(TileHorizontalStepSize * col, TileVerticalStepSize * row, row * TileZStepSize);
			if (isGlobalPosition) pos += InitialPosition;
			return pos;
		}
	}
}
