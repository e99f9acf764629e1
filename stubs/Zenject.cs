	// Stand-in for Zenject: binds instances by type and fills [Inject] fields with them.
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	namespace Zenject
	{
		public class InjectAttribute : Attribute
		{
		}

		public class DiContainer
		{
			private Dictionary<Type, object> instances = new Dictionary<Type, object>();

			public void BindInstance<T>(T instance) => instances[typeof(T)] = instance;

			public void Inject(object target)
			{
				foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (field.IsDefined(typeof(InjectAttribute)))
						field.SetValue(target, instances[field.FieldType]);
			}
		}
	}
