/*
 * Maps a board index to a gem count. GemDensityBoardSchedule holds range lengths in boards, and
 * the range the index falls in selects an entry of GemDensityGemCountPerBoard, clamped to its last
 * entry.
 */
using System.Linq;
using Welnora.Rush.Utils;

namespace Welnora.Rush.Managers
{
    public class GemSchedule
    {
        public GemSchedule()
        {
        }

        public int Get(int boardIndex)
        {
            var tmpBoardIndexSum = 0;

            var currentBoardRangeIndex = -1;

            GameSettings.GemDensityBoardSchedule.TakeWhile(bi =>
            {
                if (tmpBoardIndexSum <= boardIndex)
                {
                    currentBoardRangeIndex++;
                    tmpBoardIndexSum += bi;
                    return true;
                }

                return false;

            }).ToList();

            // With schedule {2,3}, board 0 lands in range 0, while boards 2 and 5 both pass the
            // first sum of 2 and end at index 1.
            int gems = GetGemsCountFromConfig(currentBoardRangeIndex);

            // if no board seen so far, do not show gems, first board is board 0
            return currentBoardRangeIndex == -1 ? 0 : gems;
        }

        private int GetGemsCountFromConfig(int index)
        {
            if (index < 0)
            {
                return 0;
            }
            if (index >= GameSettings.GemDensityGemCountPerBoard.Length)
            {
                index = GameSettings.GemDensityGemCountPerBoard.Length - 1;
            }
            return GameSettings.GemDensityGemCountPerBoard.ElementAt(index);
        }
    }
}
