	/*
	 * Tells whether a wall stands between two neighbouring squares; either square may carry it on
	 * the side facing the other.
	 */
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class WallManager : MonoBehaviour
		{
			public static WallManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public bool IsWallBlockingBetween(SquarePosition a, SquarePosition b) => HasWallToward(a, b - a) || HasWallToward(b, a - b);

			private static bool HasWallToward(SquarePosition pos, SquarePosition dir)
			{
				// dir must be one step: (1,0) is right, (-1,0) left and (0,1) down, since rows
				// grow downward; anything else counts as up.
				var wall = dir.col == 1 ? ObstacleType.WallRight : dir.col == -1 ? ObstacleType.WallLeft :
					dir.row == 1 ? ObstacleType.WallDown : ObstacleType.WallUp;
				return pos.squareModel.obstacles.Any(o => o.type == wall);
			}
		}
	}
