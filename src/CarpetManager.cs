	/*
	 * Tracks which squares carry carpet, filling the set from the level and growing it through
	 * CreateCarpetImmediate.
	 */
	using System.Collections.Generic;
	using UnityEngine;

	namespace Match3
	{
		public class CarpetManager : MonoBehaviour
		{
			public static CarpetManager Instance;

			private HashSet<SquarePosition> carpets = new HashSet<SquarePosition>();

			private void Awake()
			{
				Instance = this;
			}

			public void Init(LevelData level)
			{
				carpets.Clear();
				// Uses the row-major order of the square list: entry 7 of a 5-wide level is column
				// 2, row 1.
				for (int i = 0; i < level.squares.Count; i++)
					if (level.squares[i].carpet)
						carpets.Add(SquarePosition.New(i % level.width, i / level.width));
			}

			public bool HasCarpet(SquarePosition pos) => carpets.Contains(pos);

			public void CreateCarpetImmediate(SquarePosition pos)
			{
				// Only Normal squares take carpet; adding one twice leaves the set unchanged.
				if (pos.squareModel.type == SquareType.Normal)
					carpets.Add(pos);
			}
		}
	}
