	// Stand-in for the TrashMan pooling asset: bins of instances, found by prefab or by its name.
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public static class TrashMan
	{
		private static Dictionary<object, TrashManRecycleBin> bins = new Dictionary<object, TrashManRecycleBin>();

		public static void manageRecycleBin(TrashManRecycleBin bin)
		{
			bins[bin.prefab] = bins[bin.prefab.name] = bin;
			bin.initialize();
		}

		public static TrashManRecycleBin recycleBinForGameObject(GameObject prefab) => bins.GetValueOrDefault(prefab);

		public static TrashManRecycleBin recycleBinForGameObjectName(string name) => bins.GetValueOrDefault(name);

		public static GameObject spawn(string name, Vector3 position)
		{
			var bin = bins[name];
			var instance = bin.instances.FirstOrDefault(i => !i.activeSelf);
			if (instance == null)
				bin.instances.Add(instance = new GameObject(name));
			instance.SetActive(true);
			instance.transform.position = position;
			return instance;
		}

		/// <summary>
		/// Excess inactive instances leave the bin at once here, and cullInterval is never read,
		/// whereas TrashMan culls such excess periodically, every cullInterval seconds.
		/// </summary>
		public static void despawn(GameObject instance)
		{
			var bin = bins[instance.name];
			instance.SetActive(false);
			if (bin.cullExcessPrefabs && bin.instances.Count(i => !i.activeSelf) > bin.instancesToMaintainInPool)
				bin.instances.Remove(instance);
		}
	}

	public class TrashManRecycleBin
	{
		public GameObject prefab;
		public int instancesToPreallocate;
		public int instancesToMaintainInPool;
		public bool cullExcessPrefabs;
		public float cullInterval;
		public List<GameObject> instances = new List<GameObject>();

		public void initialize()
		{
			while (instances.Count < instancesToPreallocate)
			{
				var instance = new GameObject(prefab.name);
				instance.SetActive(false);
				instances.Add(instance);
			}
		}

		public void clearBin(bool shouldDestroyAllManagedObjects) => instances.Clear();
	}
