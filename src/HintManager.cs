	/*
	 * Five seconds after the last Reset, finds the first swap of two side-by-side squares that
	 * would make a match and highlights both. Reset cancels any pending search and restarts the
	 * timer.
	 */
	using System.Collections;
	using UnityEngine;

	namespace Match3
	{
		public class HintManager : MonoBehaviour
		{
			public static HintManager Instance;

			private Coroutine hintCoroutine;

			private void Awake()
			{
				Instance = this;
			}

			public void Reset()
			{
				if (hintCoroutine != null)
					StopCoroutine(hintCoroutine);
				hintCoroutine = StartCoroutine(ShowHint());
			}

			private IEnumerator ShowHint()
			{
				yield return new WaitForSeconds(5f);
				foreach (var pos in BoardManager.Instance.positions)
				{
					// Trying only the right and lower neighbours covers each adjacent pair once;
					// off-level neighbours have Empty models and never count as swappable.
					foreach (var other in new[] { pos + SquarePosition.New(1, 0), pos + SquarePosition.New(0, 1) })
					{
						if (pos.squareModel.IsSwapable() && other.squareModel.IsSwapable() && WouldMatch(pos.squareModel, other.squareModel))
						{
							BoardManager.Instance.AnimateSquareView(pos);
							BoardManager.Instance.AnimateSquareView(other);
							yield break;
						}
					}
				}
			}

			private static bool WouldMatch(SquareModel a, SquareModel b)
			{
				(a.container, b.container) = (b.container, a.container);
				var match = MatchManager.Instance.FindFittedTemplate(a.pos) != null || MatchManager.Instance.FindFittedTemplate(b.pos) != null;
				(a.container, b.container) = (b.container, a.container);
				return match;
			}
		}
	}
