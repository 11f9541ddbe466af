/*
 * Names the spawn pools that PoolUtils looks up in PoolManager.Pools; a Poolable defaults to
 * Default.
 */
namespace Welnora.Pool
{
    public class PoolNames
    {
        public const string Default = "Default";
        public const string Tile = "Tile";
        public const string Obstacle = "Obstacle";
        public const string Pipe = "Pipe";
        public const string Gem = "Gem";
        public const string Slider = "Slider";
    }
}
