	/*
	 * Fires power-up drops. A horizontal or vertical one clears its row or column at once, and a
	 * rainbow clears one colour after half a second; gravity then refills each cleared square.
	 * Only swappable, unlocked squares are cleared, so covered squares and held power-ups keep
	 * their drops.
	 */
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	namespace Match3
	{
		public class PowerUpManager : MonoBehaviour
		{
			public static PowerUpManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public bool IsPowerUp(SquarePosition pos) =>
				pos.squareModel.HasDrop() && pos.squareModel.container.drop.type is DropType.Horizontal or DropType.Vertical or DropType.Rainbow;

			/// <summary>
			/// The most common plain colour on the board is used; a tie goes to the colour met
			/// first in board order.
			/// </summary>
			public bool UsePowerUp(SquarePosition pos) => UsePowerUp(pos, MostCommonColour());

			public bool UsePowerUp(SquarePosition pos, DropType colour)
			{
				if (!IsPowerUp(pos) || BoardManager.Instance.IsLocked(pos))
					return false;

				var type = pos.squareModel.container.drop.type;
				if (type == DropType.Rainbow)
					StartCoroutine(FireRainbow(pos, colour));
				else
					Settle(Destroy(p => type == DropType.Horizontal ? p.row == pos.row : p.col == pos.col));
				return true;
			}

			public void UseCombo(SquarePosition a, SquarePosition b)
			{
				if (a.squareModel.container.drop.type == DropType.Rainbow && b.squareModel.container.drop.type == DropType.Rainbow)
				{
					Settle(Destroy(p => p.squareModel.container.drop.allowRainbowSelection));
					return;
				}

				// b is locked while a fires, so that a's area leaves it to fire its own.
				BoardManager.Instance.LockSquare(b, "Combo");
				UsePowerUp(a);
				BoardManager.Instance.UnlockSquare(b, "Combo");
				UsePowerUp(b);
			}

			private IEnumerator FireRainbow(SquarePosition pos, DropType colour)
			{
				// The rainbow's own square is locked during the wait, so gravity, matches and
				// other power-ups leave it in place.
				BoardManager.Instance.LockSquare(pos, "Rainbow");
				yield return new WaitForSeconds(0.5f);
				BoardManager.Instance.UnlockSquare(pos, "Rainbow");

				var cleared = Destroy(p => p == pos || p.squareModel.container.drop.type == colour);
				PlayerControlManager.Instance.OnRainbowAnimationEnd();
				Settle(cleared);
			}

			// Covered and locked squares keep their drops.
			private static List<SquarePosition> Destroy(Func<SquarePosition, bool> area)
			{
				// Gravity then runs once per cleared square; later passes over a column that has
				// already settled move nothing.
				var cleared = BoardManager.Instance.positions.Where(p => p.squareModel.IsSwapable() && !BoardManager.Instance.IsLocked(p) && area(p)).ToList();
				cleared.ForEach(DropManager.Instance.DestroyDrop);
				return cleared;
			}

			private static void Settle(List<SquarePosition> cleared) => cleared.ForEach(GravityManager.Instance.CheckSquareGravity);

			private static DropType MostCommonColour() => BoardManager.Instance.positions
				.Where(p => p.squareModel.HasDrop() && p.squareModel.container.drop.type <= DropType.Yellow)
				.GroupBy(p => p.squareModel.container.drop.type).OrderByDescending(g => g.Count()).First().Key;
		}
	}
