// Stands in for the Unity engine: a ScriptableObject asset in the resources folder (JSON whose "m_Script" names its script), deserialized as Unity does.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class AssetFile
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The asset at path (file path + ".json" under UNITY_RESOURCES_PATH) as a new instance of its script, if that is of the asked type; else null.
		public static Object Load(string path, Type type)
		{
			string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (string.IsNullOrEmpty(root) || !File.Exists(Path.Combine(root, path + ".json"))) return null;
			using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(Path.Combine(root, path + ".json"))))
			{
				JsonElement script;
				if (json.RootElement.ValueKind != JsonValueKind.Object || !json.RootElement.TryGetProperty("m_Script", out script)) return null;
				Type scriptType = Find(script.GetString());
				if (scriptType == null || !type.IsAssignableFrom(scriptType)) return null;
				ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(scriptType, true);
				asset.name = Path.GetFileName(path);
				Fill(asset, json.RootElement);
				for (Type t = scriptType; t != typeof(ScriptableObject); t = t.BaseType)
				{
					MethodInfo onEnable = t.GetMethod("OnEnable", Fields, null, Type.EmptyTypes, null);
					if (onEnable == null) continue;
					onEnable.Invoke(asset, null);
					break;
				}
				return asset;
			}
		}

		static Type Find(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// Serialized fields: public or [SerializeField], not static, readonly or [NonSerialized], declared here or in a base.
		static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty property in json.EnumerateObject())
				for (Type type = target.GetType(); type != null; type = type.BaseType)
				{
					FieldInfo field = type.GetField(property.Name, Fields);
					if (field == null) continue;
					if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
						field.SetValue(target, Read(property.Value, field.FieldType));
					break;
				}
		}

		static object Read(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return json.GetString();
			if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				Array array = Array.CreateInstance(element, json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray()) array.SetValue(Read(item, element), i++);
				return type.IsArray ? array : Activator.CreateInstance(type, array);
			}
			object value = Activator.CreateInstance(type, true);
			Fill(value, json);
			return value;
		}
	}
}
