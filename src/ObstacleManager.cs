	/*
	 * Answers which obstacle rules a square: the first in its list, which must not be empty.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class ObstacleManager : MonoBehaviour
		{
			public static ObstacleManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public Obstacle GetPriorObstacle(SquarePosition pos) => pos.squareModel.obstacles[0];
		}
	}
