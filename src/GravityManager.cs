	/*
	 * Refills a column after drops are cleared: containers fall, new random colours fill the top,
	 * and each square that received something is checked for an exit point and a new match. Those
	 * checks can clear more squares and call back in. SearchTopSquare and IsStable only read a
	 * column.
	 */
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class GravityManager : MonoBehaviour
		{
			public static GravityManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public void CheckSquareGravity(SquarePosition pos)
			{
				var empty = new Queue<SquarePosition>();
				var received = new List<SquarePosition>();
				// From the bottom up each container falls into the lowest empty square below it;
				// holes and covered squares are passed, a locked square stops everything.
				foreach (var square in Column(pos).Reverse())
				{
					if (BoardManager.Instance.IsLocked(square))
						empty.Clear();
					else if (IsOpen(square) && square.squareModel.IsEmpty())
						empty.Enqueue(square);
					else if (IsOpen(square) && empty.Count > 0)
					{
						// Example, with rows 0 to 3 holding Blue, empty, Red, empty: Red falls to
						// row 3, which queues row 2, then Blue falls to row 2, and rows 1 and 0
						// are refilled.
						var target = empty.Dequeue();
						target.squareModel.container = square.squareModel.container;
						square.squareModel.container = null;
						empty.Enqueue(square);
						received.Add(target);
					}
				}

				foreach (var square in empty)
				{
					// Leftover empties get a random plain colour from Red to Yellow; the upper
					// bound of Range is exclusive, hence the + 1.
					square.squareModel.container = new Container { drop = new Drop { type = (DropType)Random.Range((int)DropType.Red, (int)DropType.Yellow + 1) } };
					received.Add(square);
				}

				// The checks run only after the whole column has settled, so a match never sees
				// drops halfway through a move.
				foreach (var square in received)
				{
					CheckExitPoint(square);
					MatchManager.Instance.CheckLocalMatch(square);
				}
			}

			public bool SearchTopSquare(SquarePosition pos)
			{
				// Walks up from just above pos: the first open square decides, and a lock, or no
				// open square at all, gives false.
				foreach (var square in Column(pos).Where(p => p.row < pos.row).Reverse())
				{
					if (BoardManager.Instance.IsLocked(square))
						return false;
					if (IsOpen(square))
						return !square.squareModel.IsEmpty();
				}
				return false;
			}

			/// <summary>
			/// The column is stable when no open square at or below pos is empty.
			/// </summary>
			public bool IsStable(SquarePosition pos) => !Column(pos).Any(p => p.row >= pos.row && IsOpen(p) && p.squareModel.IsEmpty());

			public void CheckExitPoint(SquarePosition pos)
			{
				// A collectable leaves the board on reaching an exit square, crediting its target,
				// and the square then refills through another gravity pass.
				if (pos.squareModel.exitPoint && pos.squareModel.HasDrop() && pos.squareModel.container.drop.type == DropType.Collectable)
				{
					DropManager.Instance.DestroyDrop(pos);
					CheckSquareGravity(pos);
				}
			}

			private static IEnumerable<SquarePosition> Column(SquarePosition pos) => BoardManager.Instance.positions.Where(p => p.col == pos.col);

			// A Normal square that no obstacle covers.
			private static bool IsOpen(SquarePosition pos) => pos.squareModel.type == SquareType.Normal &&
				(!pos.squareModel.HasObstacle() || ObstacleManager.Instance.GetPriorObstacle(pos).allowRainbowSelection);
		}
	}
