/*
 * Decides per board whether sliders should appear, walking the ranges in
 * GameSettings.SliderSchedule with each range shifted by the board at which sliders were last
 * shown.
 */
namespace Welnora.Rush.Managers
{
	using System;
	using System.Linq;
	using UnityEngine;
	using Utils;

	public class SliderSchedule
	{
		private int _seenIndex;
		private int _scheduleCurrentRangeIndex;
		private int _boardIndexToShow = -1;

		public SliderSchedule()
		{
			_boardIndexToShow = -1;
		}

		public bool Get(int boardIndex, bool hasSliders)
		{
			boardIndex ++;

			if( _boardIndexToShow == -1 )
			{
				int[] scheduleRange = GameSettings.SliderSchedule.ElementAt(_scheduleCurrentRangeIndex);
				// Ranges are relative to the last board that showed sliders: range [3,6] after
				// sliders at board 4 becomes [7,10].
				int[] scheduleRangeModified = new int[]{ scheduleRange[0]+_seenIndex, scheduleRange[1]+_seenIndex};

				if( IsInRange(scheduleRangeModified, boardIndex))
				{
					GenerateRandomBoard(scheduleRangeModified);

					if( _boardIndexToShow == boardIndex)
					{
						Update(hasSliders);
		
						return hasSliders;
					}
				}
				else
				{
					return false;
				}
				
			}
			else if( _boardIndexToShow == boardIndex)
			{
				Update(hasSliders);
		
				return hasSliders;
			}

			return false;
		}

		private void GenerateRandomBoard(int[] scheduleRange)
		{
			// Integer Random.Range excludes its upper bound, so the target never falls on a
			// range's last board.
			_boardIndexToShow = UnityEngine.Random.Range(scheduleRange[0], scheduleRange[1]);
		}

		private bool IsInRange(int[] scheduleRange, int index)
		{
			return scheduleRange[0] <= index && index <= scheduleRange[1];
		}

		private void Update(bool seen)
		{
			if( seen )
			{
				_seenIndex = _boardIndexToShow;
				_boardIndexToShow = -1;
				
				// Once the last range is reached it is reused for every later cycle.
				if( _scheduleCurrentRangeIndex < GameSettings.SliderSchedule.Length-1)
				{
					_scheduleCurrentRangeIndex++;
				}
			}
			else
			{
				// The target board had no sliders, so the next board becomes the target.
				_boardIndexToShow ++;
			}
		}
	}
}
