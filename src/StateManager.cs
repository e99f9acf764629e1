	/*
	 * Holds a flag that blocks player actions while set, and logs each power-up merge with its
	 * square.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class StateManager : MonoBehaviour
		{
			public static StateManager Instance;

			private bool userActionsLocked;

			private void Awake()
			{
				Instance = this;
			}

			public void LockUserActions() => userActionsLocked = true;

			public void UnlockUserActions() => userActionsLocked = false;

			public bool IsUserActionsLocked() => userActionsLocked;

			/// <summary>
			/// Prints a line such as "Merge Horizontal at (3,4)".
			/// </summary>
			public void RegisterOrangeEventMerge(SquarePosition pos, PowerUpType powerUp) => Debug.Log("Merge " + powerUp + " at " + pos);
		}
	}
