	/*
	 * Holds the action mode, which starts as Click, the only value its enum defines.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class DebugManager : MonoBehaviour
		{
			public static DebugManager Instance;

			public ACTION_MODE_TYPE actionMode = ACTION_MODE_TYPE.Click;

			private void Awake()
			{
				Instance = this;
			}
		}
	}
