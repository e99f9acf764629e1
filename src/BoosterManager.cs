	/*
	 * Holds which hammer boosters are selected, as flags that other code sets and reads through
	 * the two getters.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class BoosterManager : MonoBehaviour
		{
			public static BoosterManager Instance;

			// Set by the booster panel.
			public bool hammerSelected, rainbowHammerSelected;

			private void Awake()
			{
				Instance = this;
			}

			public bool IsHammerSelected() => hammerSelected;

			public bool IsRainbowHammerSelected() => rainbowHammerSelected;
		}
	}
