/*
 * Holds the fixed names under which board objects, child containers and pools are looked up, so
 * that every lookup and spawn refers to one shared string.
 */
namespace Welnora.Rush
{
	public class GONames
	{
		public const string Light = "Light";
		public const string Background = "Background";
		public const string TileLight = "TileLight";
		public const string Obstacle = "Obstacle";
		public const string Pipe = "Pipe";
		public const string Gem = "Gem";
		public const string PipeGem = "PipeGem";
		public const string Slider = "Slider";
		public const string TileCreator = "TileCreator";
		public const string Hero = "Hero";
		public const string ObstacleFinder = "ObstacleFinder";
		public const string GameplayManager = "GameplayManager";
		public const string GameManager = "GameManager";
		public const string Gems = "Gems";
		public const string Obstacles = "Obstacles";
		public const string Pipes = "Pipes";
		public const string PathTiles = "PathTiles";
		public const string ObstacleTiles = "ObstacleTiles";
		public const string GemsHeapPrize = "GemsHeapPrize";
		/// <summary>
		/// The value differs from the constant name: the object is found as "TxtGemsCount".
		/// </summary>
		public const string GemsCountPrize = "TxtGemsCount";
		public const string Particles = "Particles";
		/// <summary>
		/// The two obstacle view names hold "ViewTop" and "ViewBottom", without the Obstacle
		/// prefix.
		/// </summary>
		public const string ObstacleViewTop = "ViewTop";
		public const string ObstacleViewBottom = "ViewBottom";
		public const string View = "View";
		public const string TileLeft = "TileLeft";
		public const string TileTop = "TileTop";
		public const string TileRight = "TileRight";
		public const string TileRightUp = "TileRightUp";
		public const string TileRightDown = "TileRightDown";
	}
}
