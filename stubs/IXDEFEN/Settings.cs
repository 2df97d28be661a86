// Stand-in for the maker's IXDEFEN.Settings library: a settings interface implemented at run time over a
// registry key (Mono keeps its registry in files). Reads see the key as it is; Save writes what was set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXDEFEN.Core;
using Microsoft.Win32;

namespace IXDEFEN.Settings
{
	public interface ISettings
	{
		void Save();
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class SettingAttribute : Attribute
	{
		/// <summary>The value is stored as its name (REG_SZ) rather than as a number.</summary>
		public bool AsString { get; set; }
	}

	public class RegistrySettingsProvider : Disposable
	{
		public T Get<T>(RegistryKey root, string keyName) where T : class, ISettings
		{
			var settings = DispatchProxy.Create<T, RegistrySettings>();
			var proxy = (RegistrySettings)(object)settings;
			proxy.Root = root;
			proxy.KeyName = keyName;
			proxy.Properties = new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).SelectMany(t => t.GetProperties()).ToList();
			return settings;
		}

		protected override void Dispose(bool disposing)
		{
		}
	}

	public class RegistrySettings : DispatchProxy
	{
		private readonly Dictionary<PropertyInfo, object> _changes = new Dictionary<PropertyInfo, object>();

		internal RegistryKey Root { get; set; }
		internal string KeyName { get; set; }
		internal List<PropertyInfo> Properties { get; set; }

		protected override object Invoke(MethodInfo targetMethod, object[] args)
		{
			var property = Properties.FirstOrDefault(p => p.GetMethod == targetMethod || p.SetMethod == targetMethod);
			if (property == null)
			{
				// Save, or adding or removing a PropertyChanged or PropertyChanging handler: nothing raises them here.
				if (targetMethod.Name == nameof(ISettings.Save))
					Save();
				return null;
			}
			if (targetMethod == property.SetMethod)
			{
				_changes[property] = args[0];
				return null;
			}
			return _changes.TryGetValue(property, out var value) ? value : Read(property);
		}

		private object Read(PropertyInfo property)
		{
			using (var key = Root.OpenSubKey(KeyName))
			{
				var value = key?.GetValue(property.Name);
				var type = property.PropertyType;
				if (value == null)
					return type.IsValueType ? Activator.CreateInstance(type) : null;
				if (type.IsEnum)
					return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
				return Convert.ChangeType(value, type);
			}
		}

		private void Save()
		{
			using (var key = Root.CreateSubKey(KeyName))
			{
				foreach (var change in _changes)
				{
					if (change.Key.GetCustomAttribute<SettingAttribute>()?.AsString == true)
						key.SetValue(change.Key.Name, change.Value.ToString(), RegistryValueKind.String);
					else
						key.SetValue(change.Key.Name, change.Value is Enum ? Convert.ToInt32(change.Value) : change.Value);
				}
			}
			_changes.Clear();
		}
	}
}
