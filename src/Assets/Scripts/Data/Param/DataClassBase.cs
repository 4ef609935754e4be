using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// パラメータ表の基底。表はResourcesのデータファイル (JSON、キーはシリアライズされるフィールド名) から読む。
/// </summary>
public class DataClassBase : ScriptableObject
{
	private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>
	/// データファイルから表を作る。無ければnull。
	/// </summary>
	public static T Load<T>(string path) where T : DataClassBase
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null) {
			return null;
		}
		T data = ScriptableObject.CreateInstance<T>();
		data.name = path;
		using (JsonDocument json = JsonDocument.Parse(asset.text)) {
			Fill(data, json.RootElement);
		}
		MethodInfo onEnable = typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (onEnable != null) {
			onEnable.Invoke(data, null);
		}
		return data;
	}

	private static void Fill(object target, JsonElement json)
	{
		foreach (JsonProperty property in json.EnumerateObject()) {
			FieldInfo field = null;
			for (Type type = target.GetType(); field == null && type != null; type = type.BaseType) {
				field = type.GetField(property.Name, FieldFlags);
			}
			if (field != null) {
				field.SetValue(target, Read(property.Value, field.FieldType));
			}
		}
	}

	private static object Read(JsonElement json, Type type)
	{
		if (json.ValueKind == JsonValueKind.Null) {
			return null;
		}
		if (type == typeof(string)) {
			return json.GetString();
		}
		if (type.IsEnum) {
			return (json.ValueKind == JsonValueKind.String) ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
		}
		if (type == typeof(bool)) {
			return json.GetBoolean();
		}
		if (type.IsPrimitive) {
			return Convert.ChangeType(json.GetDouble(), type);
		}
		if (type.IsArray || typeof(IList).IsAssignableFrom(type)) {
			Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			Array array = Array.CreateInstance(elementType, json.GetArrayLength());
			int i = 0;
			foreach (JsonElement element in json.EnumerateArray()) {
				array.SetValue(Read(element, elementType), i++);
			}
			return type.IsArray ? array : Activator.CreateInstance(type, array);
		}
		object value = Activator.CreateInstance(type, true);
		Fill(value, json);
		return value;
	}
}
