	/*
	 * Holds the board: a model for each position of the 32 by 32 grid, the squares that lie on the
	 * level, and named locks that other managers check before changing a square. AnimateSquareView
	 * shows a pooled highlight for half a second.
	 */
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class BoardManager : MonoBehaviour
		{
			public static BoardManager Instance;

			// The board's squares, row by row from the top.
			public List<SquarePosition> positions = new List<SquarePosition>();
			/// <summary>
			/// A square can hold several locks under different keys and stays locked while any one
			/// remains; removing a key that was never added does nothing.
			/// </summary>
			private HashSet<(SquarePosition, string)> locks = new HashSet<(SquarePosition, string)>();

			private void Awake()
			{
				Instance = this;
			}

			public void Init(LevelData level)
			{
				positions.Clear();
				locks.Clear();
				// Every position from -16 to 15 gets a fresh model, so a neighbour looked up off
				// the level reads as an Empty square with no drop instead of null.
				for (int row = -16; row < 16; row++)
				{
					for (int col = -16; col < 16; col++)
					{
						var pos = SquarePosition.New(col, row);
						pos.squareModel = new SquareModel { pos = pos };
						if (col < 0 || row < 0 || col >= level.width || row >= level.height)
							continue;

						// Squares are stored row-major: in a 5-wide level, column 2 of row 1 is
						// entry 7.
						var data = level.squares[row * level.width + col];
						positions.Add(pos);
						pos.squareModel.type = data.squareType;
						pos.squareModel.exitPoint = data.exitPoint;
						if (data.obstacles != null)
							pos.squareModel.obstacles = data.obstacles.Select(o => new Obstacle { type = o.obstacleType }).ToList();
						if (data.dropType != DropType.None)
							pos.squareModel.container = new Container { drop = new Drop { type = data.dropType } };
					}
				}
			}

			public bool ValidatePosition(SquarePosition pos) => positions.Contains(pos);

			/// <summary>
			/// Rows grow downward on screen, so a row maps to negative y.
			/// </summary>
			public Vector3 SquarePositionToRealGlobalPosition(SquarePosition pos) => transform.position + new Vector3(pos.col, -pos.row, 0);

			public void LockSquare(SquarePosition pos, string key) => locks.Add((pos, key));

			public void UnlockSquare(SquarePosition pos, string key) => locks.Remove((pos, key));

			public bool IsLocked(SquarePosition pos) => locks.Any(l => l.Item1 == pos);

			public void AnimateSquareView(SquarePosition pos)
			{
				StartCoroutine(PlayHighlight(TrashMan.spawn("SquareHighlightAnimation", SquarePositionToRealGlobalPosition(pos))));
			}

			private IEnumerator PlayHighlight(GameObject highlight)
			{
				yield return new WaitForSeconds(0.5f);
				TrashMan.despawn(highlight);
			}
		}
	}
