// A run from the title popup, played by taps on the example's scenes.
using System.Linq;
using Assets.Scripts.Soomla;
using UnityEngine;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;
using Welnora.UI;
using Xunit;

namespace Rush.Tests.Jobs
{
    public class RunJobTests
    {
        // Past the tutorial, the enemy's hidden starts and the first-launch run.

        [Fact]
        public void TapsHopTheHeroScoreAndTheCameraFollows()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                int row = Game.Hero.Row, col = Game.Hero.Col;
                float cameraY = Camera.main.transform.position.y;

                game.Tap(InputType.Left);
                Assert.Equal((row + 1, col - 1), (Game.Hero.Row, Game.Hero.Col));
                game.Tap(InputType.Right);
                Assert.Equal((row + 2, col), (Game.Hero.Row, Game.Hero.Col));
                game.HopRows(10);
                game.Wait(0.6f);

                int score = Game.Hero.Row - row;
                Assert.Equal(score.ToString(), Game.TextOf("UIManager/ScoreUI/TxtScore"));
                Assert.True(Camera.main.transform.position.y > cameraY + 1, "the camera stayed behind");
                // The board ahead holds the obstacles of the shipped levels.
                Assert.Contains(Enumerable.Range(Game.Hero.Row, 30).SelectMany(r => Enumerable.Range(0, RushBoardManager.BoardWidth).Select(c => Game.Board.GetAssetAt(r, c).GetMainView().Value)),
                    t => t == RushCellType.Obstacle);
                Assert.Empty(EngineHost.Errors);
            }
        }

        static void DieOnAWall(Game game)
        {
            bool left = Game.PathTo((r, c, t) => c == 0) != null;
            Assert.True(game.HopTo((r, c, t) => c == (left ? 0 : 14)), "no way to a wall" + Game.BoardText());
            game.Tap(left ? InputType.Left : InputType.Right);
        }

        [Fact]
        public void GemsOfARunArePaidIntoTheStoreAtGameOver()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                int balance = SoomlaScript.Instance.GetGemBalance();

                // A gem out of reach is passed by.
                for (int i = 0; game.Gems < 2; i++)
                {
                    Assert.True(i < 100, "no gem within reach" + Game.BoardText());
                    if (!game.HopTo((r, c, t) => t == RushCellType.Gem))
                    {
                        game.HopRows(2);
                    }
                }
                Assert.Equal(balance, SoomlaScript.Instance.GetGemBalance());
                DieOnAWall(game);

                Assert.True(game.WaitFor(() => Game.Shown("UIManager/LevelEndPopup")));
                Assert.Equal(balance + game.Gems, SoomlaScript.Instance.GetGemBalance());
                Assert.True(game.WaitFor(() => Game.TextOf("UIManager/GemUI/TxtGemCount") == (balance + game.Gems).ToString()));
            }
        }

        [Fact]
        public void ObstacleWallAndEnemyEndTheRunReplayAndHome()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();

                // An obstacle: the end popup with the score, the best score kept.
                int start = Game.Hero.Row;
                Assert.True(game.HopTo((r, c, t) => t == RushCellType.Obstacle && c >= 0 && c < RushBoardManager.BoardWidth));
                int score = Game.Hero.Row - start;
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/LevelEndPopup")));
                Assert.False(GameplayManager.Instance.IsCollidedWithEnemy);
                Assert.Equal(score.ToString(), Game.TextOf("UIManager/LevelEndPopup/TxtScore"));
                // (The best score is the process's: a relaunch is in ProcessJobTests.)
                int best = ScoreManager.BestScore;
                Assert.True(best >= score);
                Assert.Equal(best.ToString(), Game.TextOf("UIManager/LevelEndPopup/TxtBestScore"));

                // A tap on the free space replays at once: a side wall ends that run.
                game.ClickWhenShown("UIManager/LevelEndPopup/FreeSpace");
                Assert.True(game.WaitFor(() => Game.Playing && !Game.Shown("UIManager/LevelEndPopup")));
                Assert.False(Game.Shown("UIManager/LevelStartPopup"));
                DieOnAWall(game);
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/LevelEndPopup")));
                Assert.Equal(best, ScoreManager.BestScore);

                // Home: the title popup; from there a run the enemy ends.
                game.ClickWhenShown("UIManager/LevelEndPopup/Buttons/BtnHome/Button");
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/LevelStartPopup/FreeSpace")));
                game.StartRun();
                game.Tap(InputType.Right);
                Assert.True(game.WaitFor(() => Game.Shown("UIManager/LevelEndPopup"), 20));
                Assert.True(GameplayManager.Instance.IsCollidedWithEnemy);
                Assert.Equal("1", Game.TextOf("UIManager/LevelEndPopup/TxtScore"));
            }
        }

        [Fact]
        public void EnemyChasesObstaclesMoveSlidersCarry()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();

                // The moving obstacles move on their own.
                ObstacleMover[] movers = GameObject.Find("RushBoard").GetComponentsInChildren<ObstacleMover>();
                Assert.NotEmpty(movers);
                Vector3[] before = movers.Select(m => m.transform.position).ToArray();
                Assert.True(game.WaitFor(() => movers.Any(m => !m.transform.position.Equals(before[System.Array.IndexOf(movers, m)])), 3));

                // The enemy follows the hero's path.
                int enemyRow = Enemy.Instance.Row;
                game.HopRows(2);
                Assert.True(game.WaitFor(() => Enemy.Instance.Row > enemyRow, 2));

                // A slider carries the hero on for one tap; one out of reach is passed by.
                var slider = game.HopUntilInReach((r, c, t) => t == RushCellType.Slider, 150);
                Assert.True(slider != null, "no slider within reach" + Game.BoardText());
                int sliderRow = Game.Hero.Row + slider.Count;
                Assert.True(game.HopTo((r, c, t) => t == RushCellType.Slider));
                game.Wait(0.5f);
                Assert.True(Game.Hero.Row > sliderRow, "the slider did not carry the hero" + Game.BoardText());
            }
        }

        [Fact]
        public void APipeLeadsToTheBonusLevelWithTripleGemsAndBack()
        {
            using (var game = new Game(Game.Seasoned))
            {
                game.Launch();
                game.StartRun();
                int balance = SoomlaScript.Instance.GetGemBalance();

                // The schedule puts a pipe on the second board for a player of 6 runs; a pipe out
                // of reach is left by a replay, which draws the board again.
                for (int run = 0; !game.EnterPipe(); run++)
                {
                    Assert.True(run < 3, "no pipe within reach" + Game.BoardText(60, 20));
                    DieOnAWall(game);
                    game.ClickWhenShown("UIManager/LevelEndPopup/FreeSpace");
                    game.StartRun();
                }
                // A gem taken just before the pipe shows the gem counter too, so the swap of
                // counters is what marks the bonus level.
                Assert.True(game.WaitFor(() => GameManager.Instance.isInBonusLevel && Game.Shown("UIManager/GemUI") && !Game.Shown("UIManager/ScoreUI"), 5));
                game.Wait(1f);

                // Each bonus gem counts three.
                string shown = Game.TextOf("UIManager/GemUI/TxtGemCount");
                Assert.True(game.HopTo((r, c, t) => t == RushCellType.Gem), "no bonus gem within reach");
                Assert.Equal((int.Parse(shown) + 3).ToString(), Game.TextOf("UIManager/GemUI/TxtGemCount"));

                // The bonus board's pipe leads back to the main board, where the floater shows the gems.
                Assert.True(game.EnterPipe(), "no way out of the bonus level" + Game.BoardText());
                Assert.True(game.WaitFor(() => !GameManager.Instance.isInBonusLevel && Game.Shown("UIManager/ScoreUI"), 5));
                Assert.True(game.WaitFor(() => GameObject.Find("Managers").GetComponentsInChildren<GemFloater>().Length > 0, 3));
                Assert.Empty(EngineHost.Errors);
            }
        }
    }
}
