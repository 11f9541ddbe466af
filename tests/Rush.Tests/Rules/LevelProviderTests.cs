// The level pools: which levels a load asks for, which enter the pool, and which are dropped when
// the service's level list changes.
using System.Collections.Generic;
using System.Linq;
using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model;
using Welnora.Rush.Utils;
using Xunit;

namespace Rush.Tests.Rules
{
    /// <summary>
    /// Tests call MainLevelProvider and BonusLevelProvider directly with hand-made levels. They
    /// follow the order a load uses: GetRandomLevelsForPool, then UpdateNewLevels, with
    /// RemoveOutdateLevelsFromPool when the list changes.
    /// </summary>
    public class LevelProviderTests
    {
        /// <summary>
        /// Builds a level with the given indexes and version. With content false,
        /// InternalLevelContent stays unset, which the tests below use as a level that fails to
        /// load. RegenerateBoards runs either way.
        /// </summary>
        static SLTLevel Level(int global, int pack, int local = 0, string version = "1", bool content = true)
        {
            var level = new SLTLevel { GlobalIndex = global, LocalIndex = local, PackIndex = pack, Version = version };
            if (content)
            {
                level.InternalLevelContent = new SLTInternalLevelContent { Boards = new Dictionary<string, JalteVex.Domain.InternalModel.Matrix.SLTInternalMatrixBoard>() };
            }
            level.RegenerateBoards();
            return level;
        }

        /// <summary>
        /// Saves the gameplay count and a CurrentPipeScheduleIndex of 1. The paired schedules tie
        /// gameplay 0 to pack 0 and gameplay 10 to pack 1. Each load takes 3 levels, and the pool
        /// keeps 4.
        /// </summary>
        static Game Setup(int gameplays)
        {
            var game = new Game("\"TotalGameplaysCount\":\"i:" + gameplays + "\",\"CurrentPipeScheduleIndex\":\"i:1\"");
            GameSettings.LevelAvailabilityGamePlaySchedule = new[] { 0, 10 };
            GameSettings.LevelAvailabilityPackIndexSchedule = new[] { 0, 1 };
            GameSettings.SlowDeviceLevelsPerLoad = 3;
            GameSettings.SlowDevicePoolSize = 4;
            return game;
        }

        [Fact]
        public void MainPoolLoadsNewLevelsOfOpenPacksAndKeepsTheNewest()
        {
            using (Setup(0))
            {
                var provider = new MainLevelProvider();
                // Levels 0 to 11 are in pack 0 and 12 to 19 in pack 1, which 0 gameplays leave
                // closed.
                List<SLTLevel> all = Enumerable.Range(0, 20).Select(i => Level(i, i < 12 ? 0 : 1)).ToList();

                List<SLTLevel> picked = provider.GetRandomLevelsForPool(all);
                // Three levels, as set by SlowDeviceLevelsPerLoad.
                Assert.Equal(3, picked.Count(l => l.PackIndex == 0));
                Assert.DoesNotContain(picked, l => l.PackIndex == 1);
                provider.UpdateNewLevels(picked);
                Assert.Equal(3, provider.LoadedLevelsPool.Count);

                List<SLTLevel> next = provider.GetRandomLevelsForPool(all);
                // The second load skips every level already in the pool.
                Assert.Empty(next.Intersect(provider.LoadedLevelsPool));
                provider.UpdateNewLevels(next);
                // The pool holds 4 at most: the 3 newest first, then the newest of the first load.
                Assert.Equal(4, provider.LoadedLevelsPool.Count);
                // Traced: when the next load (n0, n1, n2) follows the first (p0, p1, p2), the pool
                // of 4 becomes n2, n1, n0, p2, and p1 and p0 are dropped.
                Assert.Equal(next.AsEnumerable().Reverse().Concat(picked.Skip(2)), provider.LoadedLevelsPool);

                // A level whose version changed, or that is gone, leaves the pool.
                SLTLevel changed = provider.LoadedLevelsPool[0];
                SLTLevel gone = provider.LoadedLevelsPool[1];
                // The changed level is replaced by a version "2" copy with the same index, and the
                // gone one is left out. Both leave the pool, so 4 becomes 2.
                List<SLTLevel> newList = all.Where(l => l != gone).Select(l => l == changed ? Level(l.GlobalIndex, 0, 0, "2") : l).ToList();
                provider.RemoveOutdateLevelsFromPool(newList);
                Assert.Equal(2, provider.LoadedLevelsPool.Count);
                Assert.DoesNotContain(changed, provider.LoadedLevelsPool);
                Assert.DoesNotContain(gone, provider.LoadedLevelsPool);
            }
        }

        /// <summary>
        /// Every level with content is in closed pack 1, and the three levels in open pack 0 have
        /// none. The pick is those three plus one reserve from pack 1's indexes 0 to 11, placed
        /// last, and only the reserve enters the pool.
        /// </summary>
        [Fact]
        public void MainPoolFallsBackToABundledReserveLevel()
        {
            using (Setup(0))
            {
                var provider = new MainLevelProvider();
                // Only levels from a later update, which fail to load.
                List<SLTLevel> all = Enumerable.Range(0, 12).Select(i => Level(i, 1))
                    .Concat(Enumerable.Range(12, 3).Select(i => Level(i, 0, 0, "1", false))).ToList();

                List<SLTLevel> picked = provider.GetRandomLevelsForPool(all);
                SLTLevel reserve = picked.Last();
                Assert.Equal(4, picked.Count);
                Assert.InRange(reserve.GlobalIndex, 0, 11);

                provider.UpdateNewLevels(picked);
                Assert.Equal(new[] { reserve }, provider.LoadedLevelsPool);
            }
        }

        /// <summary>
        /// There are six pack 1 levels with LocalIndex 0 to 5 and one pack 0 level with LocalIndex
        /// 1, as the CurrentPipeScheduleIndex saved by Setup, or 2. The argument-free
        /// RemoveOutdateLevelsFromPool empties a pool seeded with one level. The pick is the pack 0
        /// level when its index is 1, or another level when it is 2, followed by a pack 1 reserve.
        /// Only the first enters the pool.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BonusPoolHoldsTheScheduledLevelElseARandomOne(bool scheduledExists)
        {
            using (Setup(0))
            {
                var provider = new BonusLevelProvider();
                List<SLTLevel> all = Enumerable.Range(0, 6).Select(i => Level(i, 1, i)).ToList();
                SLTLevel scheduled = Level(6, 0, scheduledExists ? 1 : 2);
                all.Add(scheduled);
                provider.LoadedLevelsPool.Add(all[0]);

                provider.RemoveOutdateLevelsFromPool();
                Assert.Empty(provider.LoadedLevelsPool);
                List<SLTLevel> picked = provider.GetRandomLevelsForPool(all);
                Assert.Equal(2, picked.Count);
                Assert.Equal(1, picked[1].PackIndex);
                Assert.Equal(scheduledExists, picked[0] == scheduled);

                provider.UpdateNewLevels(picked);
                Assert.Equal(new[] { picked[0] }, provider.LoadedLevelsPool);
            }
        }

        /// <summary>
        /// The scheduled level here has no content, so the pool takes the reserve picked second.
        /// </summary>
        [Fact]
        public void BonusPoolUsesTheReserveWhenTheLevelHasNoContent()
        {
            using (Setup(0))
            {
                var provider = new BonusLevelProvider();
                List<SLTLevel> all = Enumerable.Range(0, 6).Select(i => Level(i, 1, i)).ToList();
                all.Add(Level(6, 0, 1, "1", false));

                provider.RemoveOutdateLevelsFromPool();
                List<SLTLevel> picked = provider.GetRandomLevelsForPool(all);
                provider.UpdateNewLevels(picked);

                Assert.Equal(new[] { picked[1] }, provider.LoadedLevelsPool);
            }
        }
    }
}
