/*
 * Raises TileReachedBoardEndEvent whenever a collider tagged as a tile enters this trigger. The
 * static Instance is set in Awake so listeners can subscribe to it.
 */
using System;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using Welnora.Core.Utils;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
	public class BoardEndCheckLine : MonoBehaviour
	{
		#region Events

		public event Action TileReachedBoardEndEvent = () => { };

		#endregion

		public static BoardEndCheckLine Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (other.tag == TagNames.Tile)
				TileReachedBoardEndEvent();
		}
	}
}
