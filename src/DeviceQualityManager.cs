	/*
	 * Reports low quality when system memory, in megabytes, is under 2048.
	 */
	using UnityEngine;

	namespace Match3
	{
		public class DeviceQualityManager
		{
			public bool IsLowQuality => SystemInfo.systemMemorySize < 2048;
		}
	}
