	/*
	 * Walks through tutorial steps, each naming the squares the player may use. While steps
	 * remain, only those squares can be clicked, double-clicked or swapped, and each reported swap
	 * or double click moves to the next step. A level without a tutorial gets an empty list, so
	 * HasTutorial is false from the start.
	 */
	using System.Collections.Generic;
	using UnityEngine;

	namespace Match3
	{
		public class Match3TutorialManager : MonoBehaviour
		{
			public static Match3TutorialManager Instance;

			private List<int[]> steps;
			private int step;

			private void Awake()
			{
				Instance = this;
			}

			public void Init(LevelData level)
			{
				steps = level.tutorial ?? new List<int[]>();
				step = 0;
			}

			public bool HasTutorial() => step < steps.Count;

			/// <summary>
			/// Needs a current step, so callers check HasTutorial first, as the two checks below
			/// do. A step of {2,3,2,4} allows (2,3) and (2,4).
			/// </summary>
			public bool IsClickActionAllowed(SquarePosition pos)
			{
				// A step lists its squares as col, row pairs.
				for (int i = 0; i < steps[step].Length; i += 2)
					if (steps[step][i] == pos.col && steps[step][i + 1] == pos.row)
						return true;
				return false;
			}

			public bool IsDoubleClickActionAllowed(SquarePosition pos) => !HasTutorial() || IsClickActionAllowed(pos);

			public bool IsSwapActionAllowed(SquarePosition a, SquarePosition b) =>
				!HasTutorial() || IsClickActionAllowed(a) && IsClickActionAllowed(b);

			public void SendBoardSwapAction()
			{
				if (HasTutorial())
					step++;
			}

			public void SendBoardDoubleClickAction() => SendBoardSwapAction();
		}
	}
