	// Stand-in for the SerializableDictionary asset: a Dictionary that a scene can fill.
	using System.Collections.Generic;

	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
