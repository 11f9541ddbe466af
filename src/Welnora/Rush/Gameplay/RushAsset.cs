/*
 * A grid slot that stacks views, each paired with the cell type it brought. Cell.Type always
 * follows the most recently added entry, or becomes Free when the stack is empty. ObstacleMover
 * uses Add and Remove to claim and release path slots, and the lookup methods to find which moving
 * obstacles sit on a slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
	[Serializable]
	public class RushAsset
	{
		/// <summary>
		/// The parameterless constructor makes a Free cell at row 0, column 0.
		/// </summary>
		public RushAsset() : this(0, 0, RushCellType.Free)
		{
		}

		public RushAsset(int row, int col, RushCellType type = RushCellType.Free)
		{
			Cell = new RushCell(row, col, type);
		}

        public List<KeyValuePair<View, RushCellType>> ViewData { get; private set; }

		public RushCell Cell { get; private set; }

		public View View 
		{ 
			get
            {
                // The top of the stack is the last entry added. It is null when the list is
                // missing or empty.
                if (ViewData != null && ViewData.Count > 0)
                {
                    return ViewData.Last().Key;
                }

                return null;                    
            }			
		}
      
        public void Add(View view, RushCellType rushCellType)
        {
            // The list is created on first use and is set back to null by Clear.
            if (ViewData == null) { ViewData = new List<KeyValuePair<View, RushCellType>>(); }
            
            ViewData.Add(new KeyValuePair<View, RushCellType>(view, rushCellType));             
            
            UpdateType();
        }

        public KeyValuePair<View, RushCellType> GetMainView()
        {            
            // On a moving-obstacle cell, the first entry tagged Obstacle is preferred. Otherwise
            // the top view is paired with the current cell type.
            if (Cell.IsMovingObstacle)
            {
                foreach (var viewCellType in ViewData)
                {
                    if (viewCellType.Value == RushCellType.Obstacle)
                    {
                        return viewCellType;
                    }
                }
            }

            return new KeyValuePair<Gameplay.View, Gameplay.RushCellType>(View, Cell.Type);
        }

        public List<ObstacleMover> GetAllMovingObstacles(ObstacleMover parent)
        {
            // Keeps moving-obstacle entries whose mover is the given root or one of its children.
            // Every such view must carry an ObstacleMover, and ViewData must be non-null.
            return ViewData.Select(entry => new { entry = entry, mover = entry.Key.GetComponent<ObstacleMover>() })
                           .Select(withMover => new { withMover = withMover, type = withMover.entry.Value })
                           .Where(item => (item.type == RushCellType.MovingObstacle || item.type == RushCellType.MovingObstacleTransparent) && 
                                          (item.withMover.mover.parent == parent || item.withMover.mover == parent))
                           .Select(item => item.withMover.mover)
                           .ToList();
        }

        public List<ObstacleMover> GetAllParentMovingObstacleViews()
        {
            // The set removes duplicates, so two children of one root on this slot yield that root
            // once.
            HashSet<ObstacleMover> parents = new HashSet<ObstacleMover>();

            foreach (var viewCellType in ViewData)
            {
                RushCellType type = viewCellType.Value; 

                if (type == RushCellType.MovingObstacle || type == RushCellType.MovingObstacleTransparent)
                {
                    ObstacleMover mover = viewCellType.Key.GetComponent<ObstacleMover>();

                    if (mover.parent != null)
                    {
                        parents.Add(mover.parent);
                    } else
                    {
                        parents.Add(mover);
                    }
                    
                }
            }

            return parents.ToList();
        }

        public void Remove(View view)
        {
            // Only the first matching entry is removed. Breaking right after the removal keeps the
            // enumeration from running over a list that changed during the loop.
            foreach (var viewCellType in ViewData)
            {
                if (viewCellType.Key == view)
                {
                    ViewData.Remove(viewCellType);
                    break;
                }
            }

            UpdateType();
        }

        private void UpdateType()
        {
            // Checking View covers both a null list and an empty list.
            Cell.Type = View == null ? RushCellType.Free : ViewData.Last().Value;
        }

        public void Clear()
        {
            // Drops every entry at once and resets the type to Free.
            ViewData = null;

            UpdateType();
        }

        public void EnableView(bool isEnabled)
        {
            foreach (var viewCellType in ViewData)
            {
                viewCellType.Key.Enable(isEnabled);
            }
        }

        public override string ToString()
        {
            // Produces a debug string made of the hash, row:col, the type and the top view when
            // there is one.
            return GetHashCode() + " # " + Cell.Row + ":" + Cell.Col + "  " + Cell.Type +
                   (View != null ? " " + View.ToString() : string.Empty);
        }
    }
}
