	/*
	 * Counts the moves left: set from the level, lowered by one per move, with a move allowed
	 * while the count is above zero.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class LimitManager : MonoBehaviour
		{
			public static LimitManager Instance;

			public int moves;

			private void Awake()
			{
				Instance = this;
			}

			public void Init(LevelData level) => moves = level.moves;

			public bool CanMove() => moves > 0;

			public void TriggerMove() => moves--;
		}
	}
