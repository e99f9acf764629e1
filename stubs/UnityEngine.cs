	// Stand-in for the Unity engine, which can't run here: only the members the game calls, doing
	// the plain work. Time.Advance is the stand-in's own call that moves the clock.
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text.Json;
	using System.Text.Json.Serialization;

	namespace UnityEngine
	{
		public class Object
		{
			public string name;
		}

		public class GameObject : Object
		{
			public Transform transform = new Transform();
			public bool activeSelf = true;
			private List<Component> asleep = new List<Component>();

			public GameObject(string name)
			{
				this.name = name;
			}

			public void SetActive(bool value)
			{
				activeSelf = value;
				if (value)
				{
					asleep.ForEach(Awake);
					asleep.Clear();
				}
			}

			public T AddComponent<T>() where T : Component, new()
			{
				var component = new T { gameObject = this };
				if (activeSelf)
					Awake(component);
				else
					asleep.Add(component);
				return component;
			}

			private static void Awake(Component component)
			{
				component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
			}
		}

		public class Component : Object
		{
			public GameObject gameObject;
			public Transform transform => gameObject.transform;
		}

		public class MonoBehaviour : Component
		{
			public Coroutine StartCoroutine(IEnumerator routine)
			{
				var coroutine = new Coroutine { routine = routine };
				Time.Resume(coroutine);
				return coroutine;
			}

			public void StopCoroutine(Coroutine coroutine) => coroutine.stopped = true;
		}

		public class Transform
		{
			public Vector3 position;
		}

		public struct Vector3
		{
			public float x, y, z;

			public Vector3(float x, float y, float z)
			{
				this.x = x;
				this.y = y;
				this.z = z;
			}

			public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		// Nothing is drawn here, so playing a state has nothing to show.
		public class Animator : Component
		{
			public void Play(string stateName, int layer, float normalizedTime)
			{
			}

			public void Update(float deltaTime)
			{
			}
		}

		public class Coroutine
		{
			internal IEnumerator routine;
			internal float due;
			internal bool stopped;
		}

		public class WaitForSeconds
		{
			internal float seconds;

			public WaitForSeconds(float seconds)
			{
				this.seconds = seconds;
			}
		}

		public static class Time
		{
			public static float time;
			private static List<Coroutine> waiting = new List<Coroutine>();

			public static void Advance(float seconds)
			{
				var end = time + seconds;
				Coroutine next;
				while ((next = waiting.Where(c => c.due <= end).MinBy(c => c.due)) != null)
				{
					waiting.Remove(next);
					time = next.due;
					Resume(next);
				}
				time = end;
			}

			internal static void Resume(Coroutine coroutine)
			{
				if (!coroutine.stopped && coroutine.routine.MoveNext())
				{
					coroutine.due = time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0);
					waiting.Add(coroutine);
				}
			}
		}

		public static class Random
		{
			/// <summary>
			/// System.Random drives this stub, so a given seed yields a different sequence than
			/// Unity's Random with that seed.
			/// </summary>
			private static System.Random random = new System.Random(1);

			public static void InitState(int seed) => random = new System.Random(seed);

			public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
		}

		public static class Debug
		{
			public static void Log(object message) => Console.WriteLine(message);
		}

		// The social platform: prints the report and accepts it.
		public static class Social
		{
			public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
			{
				Console.WriteLine("Achievement " + achievementID + ": " + progress);
				callback(true);
			}
		}

		public static class JsonUtility
		{
			/// <summary>
			/// Enums are read from their names and the nested tutorial lists are filled here,
			/// whereas Unity's JsonUtility reads enums as numbers and skips nested arrays.
			/// </summary>
			public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json,
				new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
		}

		public static class SystemInfo
		{
			/// <summary>
			/// Shifting by 20 turns bytes into megabytes; this is the memory the .NET runtime can
			/// use, not the device RAM that Unity reports.
			/// </summary>
			public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
		}
	}
