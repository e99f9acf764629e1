	/*
	 * Moves containers between squares for swaps. The model changes at once, and the callback runs
	 * after a fixed 0.2 second wait for the move.
	 */
	using System;
	using System.Collections;
	using UnityEngine;

	namespace Match3
	{
		public class ContainerManager : MonoBehaviour
		{
			public static ContainerManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public bool HasContainerAt(SquarePosition pos) => !pos.squareModel.IsEmpty();

			// The model changes at once; done is called when the move has played.
			public void Swap(SquarePosition a, SquarePosition b, Action done)
			{
				(a.squareModel.container, b.squareModel.container) = (b.squareModel.container, a.squareModel.container);
				StartCoroutine(PlayMove(done));
			}

			/// <summary>
			/// Swapping the same two squares again restores them, so undo is one more swap with its
			/// own 0.2 second wait.
			/// </summary>
			public void UndoSwap(SquarePosition a, SquarePosition b, Action done) => Swap(a, b, done);

			/// <summary>
			/// Combo and unavailable moves leave the model unchanged and only wait before calling
			/// done.
			/// </summary>
			public void SwapCombo(SquarePosition a, SquarePosition b, Action done) => StartCoroutine(PlayMove(done));

			public void SwapUnavailable(SquarePosition a, SquarePosition b, Action done) => StartCoroutine(PlayMove(done));

			private IEnumerator PlayMove(Action done)
			{
				yield return new WaitForSeconds(0.2f);
				done();
			}
		}
	}
