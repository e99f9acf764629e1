	/*
	 * Removes drops, crediting their type to the targets, and places power-up drops on squares.
	 */
	using System;
	using System.Collections;
	using UnityEngine;

	namespace Match3
	{
		public class DropManager : MonoBehaviour
		{
			public static DropManager Instance;

			private void Awake()
			{
				Instance = this;
			}

			public void DestroyDrop(SquarePosition pos)
			{
				// The square must hold a drop; its target is credited before the container is
				// removed.
				TargetManager.Instance.Commit(pos.squareModel.container.drop.type);
				pos.squareModel.container = null;
			}

			public void CreatePowerUp(SquarePosition pos, PowerUpType powerUp, bool animate, Action created, Action animationEnd)
			{
				// A PowerUpType is parsed by name into the DropType of the same name. created runs
				// at once, and animationEnd runs after 0.3 seconds, or at once when nothing is
				// animated.
				pos.squareModel.container = new Container { drop = new Drop { type = Enum.Parse<DropType>(powerUp.ToString()) } };
				created();
				if (animate)
					StartCoroutine(PlayAppear(animationEnd));
				else
					animationEnd();
			}

			private IEnumerator PlayAppear(Action animationEnd)
			{
				yield return new WaitForSeconds(0.3f);
				animationEnd();
			}
		}
	}
