/*
 * Converts objects to and from JSON text by reflection. Serialize<T> passes a value to _Serialize,
 * which first looks for a per-type writer in fixedSerializeType (numbers, strings, bools, Unity
 * vectors, colors, rects, int lists and arrays). Otherwise it handles enums, arrays, nullables,
 * List<>, two-argument generics as dictionaries, and classes by their public instance fields.
 * Deserialize<T> wraps the text in a Reader cursor and calls _Deserialize, which picks a branch
 * from the target type and the next character, recursing for elements and fields and calling
 * _SkipElement to step over values it cannot place. The static constructor fills the delegate and
 * escape tables, and the type initializer runs it before either direction is used.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Nyanko
{
public static class JSONSerializer
{
	/// <summary>
	/// Writers append the JSON form of a non-null object to the shared builder; readers consume one
	/// value from the cursor and return it boxed.
	/// </summary>
	delegate void SerializeDelegate (object obj, StringBuilder sb);
	delegate object DeserializeDelegate (Reader reader);

	/// <summary>
	/// Only public instance fields are written and read; properties, static fields and non-public
	/// fields are ignored in both directions.
	/// </summary>
	const BindingFlags fieldBindingFlags = BindingFlags.Instance | BindingFlags.Public;
	
	const char escape = '\\';
	
	static readonly Dictionary<Type, SerializeDelegate> fixedSerializeType = new Dictionary<Type, SerializeDelegate>();
	static readonly Dictionary<Type, DeserializeDelegate> fixedDeserializeType = new Dictionary<Type, DeserializeDelegate>();
	
	/// <summary>
	/// Indexed by an ASCII character. A nonzero entry is the letter written after a backslash for
	/// that character, and decodeTable holds the reverse mapping used by ReadString.
	/// </summary>
	static readonly char[] encodeTable = new char[128];
	static readonly char[] decodeTable = new char[128];
	
	// 型ごとのフィールドキャッシュ
	static Dictionary<Type, Dictionary<string, FieldInfo>> cacheType2FiledTable = new Dictionary<Type, Dictionary<string, FieldInfo>>();
	
	static JSONSerializer()
	{
		fixedSerializeType.Add(typeof(string), StringSerialize);
		fixedSerializeType.Add(typeof(float), DefaultSerialize);
		fixedSerializeType.Add(typeof(double), DefaultSerialize);
		fixedSerializeType.Add(typeof(int), DefaultSerialize);
		fixedSerializeType.Add(typeof(long), DefaultSerialize);
		fixedSerializeType.Add(typeof(bool), ToLowerSerialize);
		fixedSerializeType.Add(typeof(Vector2), Vector2Serialize);
		fixedSerializeType.Add(typeof(Vector3), Vector3Serialize);
		fixedSerializeType.Add(typeof(Vector4), Vector4Serialize);
		fixedSerializeType.Add(typeof(Quaternion), QuaternionSerialize);
		fixedSerializeType.Add(typeof(Color), ColorSerialize);
		fixedSerializeType.Add(typeof(Rect), RectSerialize);
		fixedSerializeType.Add(typeof(List<int>), IntListSerialize);
		fixedSerializeType.Add(typeof(int[]), IntArraySerialize);
		
		fixedDeserializeType.Add(typeof(string), StringDeserialize);
		fixedDeserializeType.Add(typeof(float), SingleDeserialize);
		fixedDeserializeType.Add(typeof(double), DoubleDeserialize);
		fixedDeserializeType.Add(typeof(int), Int32Deserialize);
		fixedDeserializeType.Add(typeof(long), Int64Deserialize);
		fixedDeserializeType.Add(typeof(bool), BoolDeserialize);
		fixedDeserializeType.Add(typeof(Vector2), Vector2Deserialize);
		fixedDeserializeType.Add(typeof(Vector3), Vector3Deserialize);
		fixedDeserializeType.Add(typeof(Vector4), Vector4Deserialize);
		fixedDeserializeType.Add(typeof(Quaternion), QuaternionDeserialize);
		fixedDeserializeType.Add(typeof(Color), ColorDeserialize);
		fixedDeserializeType.Add(typeof(Rect), RectDeserialize);
		fixedDeserializeType.Add(typeof(List<int>), IntListDeserialize);
		fixedDeserializeType.Add(typeof(int[]), IntArrayDeserialize);

		encodeTable['"'] = '"';
		encodeTable['\\'] = '\\';
		encodeTable['/'] = '/';
		encodeTable['\b'] = 'b';
		encodeTable['\f'] = 'f';
		encodeTable['\n'] = 'n';
		encodeTable['\r'] = 'r';
		encodeTable['\t'] = 't';
		
		// Inverts encodeTable, so decodeTable['n'] is '\n' and decodeTable['"'] is '"'.
		for (int i = 0; i < encodeTable.Length; ++i)
		{
			decodeTable[encodeTable[i]] = (char)i;
		}
	}
	
	/// <summary>
	/// Uses ToString, so float and double text follows the current culture, as does Parse on the
	/// reading side.
	/// </summary>
	static void DefaultSerialize(object obj, StringBuilder sb)
	{
		sb.Append(obj.ToString());
	}
	
	static void StringSerialize(object obj, StringBuilder sb)
	{
		sb.Append('"');
	    string str = obj.ToString();
	    for (int i = 0; i < str.Length; ++i)
		{
			char c = str[i];
			
			// Characters from space upward pass through unchanged, except '"' and '\\', and this
			// includes all non-ASCII ones; '/' lies in the '#'..'[' range and so is never escaped
			// here.
			if ((' ' <= c && c <= '!') || ('#' <= c && c <= '[') || (']' <= c))
			{
				// エスケープ不要な文字
				sb.Append(c);
			}
			else if ('\0' <= c && c < encodeTable.Length && encodeTable[c] != '\0')
			{
				// エスケープすべき文字
				sb.Append(escape);
				sb.Append(encodeTable[c]);
			}
			else
			{
				sb.Append(string.Format("\\u{0,4:X4}", (int)c));
			}
		}
		sb.Append('"');
	}
	
	/// <summary>
	/// bool.ToString gives True or False; lowering them yields the JSON literals true and false.
	/// </summary>
	static void ToLowerSerialize(object obj, StringBuilder sb)
	{
		sb.Append(obj.ToString().ToLower());
	}
	
	/// <summary>
	/// Unity structs are written as flat number arrays, e.g. Vector2(1, 2) becomes [1,2]; the
	/// matching readers expect the same component order.
	/// </summary>
	static void Vector2Serialize(object obj, StringBuilder sb)
	{
		Vector2 v = (Vector2)obj;
		sb.Append('[');
		sb.Append(v.x);
		sb.Append(',');
		sb.Append(v.y);
		sb.Append(']');
	}
	
	static void Vector3Serialize(object obj, StringBuilder sb)
	{
		Vector3 v = (Vector3)obj;
		sb.Append('[');
		sb.Append(v.x);
		sb.Append(',');
		sb.Append(v.y);
		sb.Append(',');
		sb.Append(v.z);
		sb.Append(']');
	}
	
	static void Vector4Serialize(object obj, StringBuilder sb)
	{
		Vector4 v = (Vector4)obj;
		sb.Append('[');
		sb.Append(v.x);
		sb.Append(',');
		sb.Append(v.y);
		sb.Append(',');
		sb.Append(v.z);
		sb.Append(',');
		sb.Append(v.w);
		sb.Append(']');
	}
	
	static void QuaternionSerialize(object obj, StringBuilder sb)
	{
		Quaternion q = (Quaternion)obj;
		sb.Append('[');
		sb.Append(q.x);
		sb.Append(',');
		sb.Append(q.y);
		sb.Append(',');
		sb.Append(q.z);
		sb.Append(',');
		sb.Append(q.w);
		sb.Append(']');
	}
	
	static void ColorSerialize(object obj, StringBuilder sb)
	{
		Color c = (Color)obj;
		sb.Append('[');
		sb.Append(c.r);
		sb.Append(',');
		sb.Append(c.g);
		sb.Append(',');
		sb.Append(c.b);
		sb.Append(',');
		sb.Append(c.a);
		sb.Append(']');
	}
	
	/// <summary>
	/// Order is x, y, width, height, matching RectDeserialize.
	/// </summary>
	static void RectSerialize(object obj, StringBuilder sb)
	{
		Rect rect = (Rect)obj;
		sb.Append('[');
		sb.Append(rect.x);
		sb.Append(',');
		sb.Append(rect.y);
		sb.Append(',');
		sb.Append(rect.width);
		sb.Append(',');
		sb.Append(rect.height);
		sb.Append(']');
	}
	
	static void IntListSerialize(object obj, StringBuilder sb)
	{
		List<int> list = (List<int>)obj;
		sb.Append('[');
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (i > 0) sb.Append(',');
				sb.Append(list[i]);
			}
		}
		sb.Append(']');
	}
	
	static void IntArraySerialize(object obj, StringBuilder sb)
	{
		int[] array = (int[])obj;
		sb.Append('[');
		if (array.Length > 0)
		{
			for (int i = 0; i < array.Length; ++i)
			{
				if (i > 0) sb.Append(',');
				sb.Append(array[i]);
			}
		}
		sb.Append(']');
	}
	
	/// <summary>
	/// Every element is written as the type of element 0: its runtime type, or the declared element
	/// type when it is null. So an object[] holding "a" then 5 is written as ["a","5"], because the
	/// int also goes through the string writer.
	/// </summary>
	static void ArraySerialize(object obj, StringBuilder sb)
	{
		Array a = (Array)obj;
		sb.Append('[');
		int len = a.Length;
		if (len > 0)
		{
			Type firstType = a.GetValue(0) != null ? a.GetValue(0).GetType() : a.GetType().GetElementType();
			for (int i = 0; i < len; ++i)
			{
				if (i > 0) sb.Append(',');
				_Serialize(firstType, a.GetValue(i), sb);
			}
		}
		sb.Append(']');
	}
	
	/// <summary>
	/// Dispatch uses typeof(T), not the runtime type. A value passed as object has no fixed writer
	/// and object has no public fields, so it comes out as {}.
	/// </summary>
	public static string Serialize<T>(T obj)
	{
		var sb = new StringBuilder();
		_Serialize(typeof(T), obj, sb);
		return sb.ToString();
	}
	
	/// <summary>
	/// type is the declared type at each level, and recursion passes field types, element types and
	/// generic arguments down. Fields that exist only on a subclass of the declared type are
	/// therefore not written.
	/// </summary>
	static void _Serialize(Type type, object obj, StringBuilder sb)
	{
		// リフレクション使用して汎用シリアライザ
		if (obj == null)
		{
			// クラス型で null
			sb.Append("null");
			return;
		}
		else
		{
			// 基本シリアル化型
			SerializeDelegate d;
			if (fixedSerializeType.TryGetValue(type, out d))
			{
				d(obj, sb);
				return;
			}
			else
			{
				// Enums are written as their name in quotes through ToString, e.g. "Red", which
				// Enum.Parse reads back.
				if (type.IsEnum)
				{
					// 列挙型
					StringSerialize(obj, sb);
					return;
				}
				
				if (type.IsArray)
				{
					// 配列型
					ArraySerialize(obj, sb);
					return;
				}
				else
				{
					// Generic types split three ways: a single Nullable or List argument, any type
					// with two arguments as a dictionary, and everything else as an empty {}.
					if (type.IsGenericType)
					{
						// ジェネリック(Listな)
						Type[] genericArgs = type.GetGenericArguments();
						
						// A boxed Nullable<T> that has a value is already a T, so it is written as
						// the underlying type; a null one was handled above.
						if (genericArgs.Length == 1 && Nullable.GetUnderlyingType(type) != null)
						{
							_Serialize(genericArgs[0], obj, sb);
							return;
						}
						
						// The list is read through reflection on its Count property and Item
						// indexer, and each element is serialized as the argument type.
						if (genericArgs.Length == 1 && type.GetGenericTypeDefinition() == typeof(List<>))
						{
							Type genericType = genericArgs[0];
							Type listType = typeof(List<>).MakeGenericType(new Type[] {genericType});
						
							// Count プロパティ
							int count = (int)listType.GetProperty("Count").GetValue(obj, new object[0]);
						
							// 配列
							sb.Append('[');
							if (count > 0)
							{
								// Item プロパティ(インデクサ)
								var itemProp = listType.GetProperty("Item");
								
								for (int i = 0; i < count; ++i)
								{
									if (i > 0) sb.Append(',');
									_Serialize(genericType, itemProp.GetValue(obj, new object[] {i}), sb);
								}
							}
							sb.Append(']');
							
							return;
						}
						else if (genericArgs.Length == 2)
						{
							// Any two-argument generic is treated as Dictionary<K,V>. Keys go
							// through _Serialize too, so string keys are quoted but int keys come
							// out bare, e.g. {1:"a"}.
							Type keyType = genericArgs[0];
							Type valueType = genericArgs[1];
							Type dictType = typeof(Dictionary<,>).MakeGenericType(new Type[] {keyType, valueType});
							
							// GetEnumerator メソッド
							var getEnumerator = dictType.GetMethod("GetEnumerator").Invoke(obj, new object[0]);
							
							// IEnumerator インタフェース型
							Type enumType = typeof(IEnumerator);
							
							// MoveNext メソッド
							var moveNext = enumType.GetMethod("MoveNext");
							
							// Current プロパティ
							var current = enumType.GetProperty("Current");
							
							// KeyValuePair<,> ジェネリック型
							Type kvpType = typeof(KeyValuePair<,>).MakeGenericType(new Type[] {keyType, valueType});
							
							// Key プロパティ
							var key = kvpType.GetProperty("Key");
							
							// Value プロパティ
							var value = kvpType.GetProperty("Value");
							
							// さいしょに戻す
							var reset = typeof(IEnumerator).GetMethod("Reset");
							// Invoke returned the dictionary's struct enumerator boxed once, so
							// Reset, MoveNext and Current here all act on that same boxed copy.
							reset.Invoke(getEnumerator, null);
							
							bool first = true;
							
							sb.Append('{');
							while ((bool)moveNext.Invoke(getEnumerator, null)) {
								if (first == false)
								{
									sb.Append(',');
								}
								else
								{
									first = false;
								}
								
								object kv = current.GetValue(getEnumerator, new object[0]);
								_Serialize(keyType, key.GetValue(kv, new object[0]), sb);
								sb.Append(':');
								
								_Serialize(valueType, value.GetValue(kv, new object[0]), sb);
							}
							sb.Append('}');
							
							return;
						}
						else
						{
							// No.
							sb.Append("{}");
							return;
						}
					}
					else
					{
						// クラス型
						sb.Append('{');
						
						// Field names are written without escaping; for public fields a=1 and b=2
						// the output is {"a":1,"b":2}.
						var fields = type.GetFields(fieldBindingFlags);
                        
						bool first = true;
						foreach (var fi in fields)
						{
							if (first == false)
							{
								sb.Append(",\"");
							}
							else
							{
								first = false;
								sb.Append('"');
							}
							sb.Append(fi.Name);
							sb.Append("\":");
							_Serialize(fi.FieldType, fi.GetValue(obj), sb);
						}
						
						sb.Append('}');
						return;
					}
				}
			}
		}
	}
	
	static object StringDeserialize(Reader reader)
	{
		return reader.ReadString();
	}
	
	static object SingleDeserialize(Reader reader)
	{
		// ReadValue stops at the next delimiter or whitespace, so "2.5," gives "2.5" and leaves
		// the comma unread; Parse throws on malformed text.
		return Single.Parse(reader.ReadValue());
	}
	
	static object DoubleDeserialize(Reader reader)
	{
		return Double.Parse(reader.ReadValue());
	}
	
	static object Int32Deserialize(Reader reader)
	{
		return Int32.Parse(reader.ReadValue());
	}

	static object Int64Deserialize(Reader reader)
	{
		return Int64.Parse(reader.ReadValue());
	}

	static object BoolDeserialize(Reader reader)
	{
		reader.SkipSpace();
		int c = reader.Peek();
		// Only the first letter is checked before the literal's length is skipped; any other
		// character returns false without advancing the cursor.
		if (c == 't')
		{
			reader.Skip(4);
			return true;
		}
		else if (c == 'f')
		{
			reader.Skip(5);
			return false;
		}
		else
		{
			return false;
		}
	}

	static object Vector2Deserialize(Reader reader)
	{
		reader.SkipSpace();
		// Skips the opening '['. Components are separated by SkipSpaceOrColon, which steps over
		// whitespace and commas, and the final Skip(1) consumes the ']'.
		reader.Skip(1);
		float x = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float y = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Vector2(x, y);
	}
	
	static object Vector3Deserialize(Reader reader)
	{
		reader.SkipSpace();
		reader.Skip(1);
		float x = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float y = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float z = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Vector3(x, y, z);
	}
	
	static object Vector4Deserialize(Reader reader)
	{
		reader.SkipSpace();
		reader.Skip(1);
		float x = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float y = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float z = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float w = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Vector4(x, y, z, w);
	}
	
	static object QuaternionDeserialize(Reader reader)
	{
		reader.SkipSpace();
		reader.Skip(1);
		float x = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float y = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float z = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float w = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Quaternion(x, y, z, w);
	}
	
	static object ColorDeserialize(Reader reader)
	{
		reader.SkipSpace();
		reader.Skip(1);
		float r = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float g = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float b = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float a = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Color(r, g, b, a);
	}
	
	static object RectDeserialize(Reader reader)
	{
		reader.SkipSpace();
		reader.Skip(1);
		float x = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float y = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float width = Single.Parse(reader.ReadValue());
		reader.SkipSpaceOrColon();
		float height = Single.Parse(reader.ReadValue());
		reader.SkipSpace();
		reader.Skip(1);
		return new Rect(x, y, width, height);
	}
	
	static object IntListDeserialize(Reader reader)
	{
		return reader.ReadIntList();
	}
	
	static object IntArrayDeserialize(Reader reader)
	{
		// Reads into a List<int> first, since the element count is not known in advance.
		return reader.ReadIntList().ToArray();
	}
	
	/// <summary>
	/// The first non-space character and the target type decide the branch, and each branch leaves
	/// the cursor just past the value it consumed.
	/// </summary>
	static object _Deserialize(Type type, Reader reader)
	{
		reader.SkipSpace();
		
		int c = reader.Peek();
		// Any value starting with 'n' is taken as null and four characters are skipped, before the
		// target type is consulted.
		if (c == 'n')
		{
			reader.Skip(4);
			return null;
		}
		
		// サポートしてる型
		DeserializeDelegate fixedDeserilizer;
		if (fixedDeserializeType.TryGetValue(type, out fixedDeserilizer))
		{
			return fixedDeserilizer(reader);
		}

		// Nullable
		Type underlyingType = Nullable.GetUnderlyingType(type);
		// Nullable<T> is read as T; the boxed result can be assigned to the nullable field.
		if (underlyingType != null)
		{
			return _Deserialize(underlyingType, reader);
		}

		// 列挙型
		if (type.IsEnum)
		{
			// The enum is read as a quoted name and parsed case-sensitively, e.g. "Red".
			return Enum.Parse(type, (string)StringDeserialize(reader));
		}

		// 配列
		if (c == '[')
		{
			reader.Skip(1);
			
			// ジェネリックの可能性
			if (type.IsGenericType)
			{
				// Any one-argument generic target gets a new List<T>, filled element by element.
				// After each element, whitespace and an optional comma are skipped, and Read
				// consumes the closing ']'.
				Type[] genericArgs = type.GetGenericArguments();
				if (genericArgs.Length == 1)
				{
					Type genericType = genericArgs[0];
					Type listType = typeof(List<>);
					Type genericListType = listType.MakeGenericType(new Type[] {genericType});
				
					// Add メソッド
					MethodInfo add = genericListType.GetMethod("Add");
				
					object list = Activator.CreateInstance(genericListType);
					while (reader.Peek() != ']' && reader.Peek() != -1)
					{
						object o = _Deserialize(genericType, reader);
						add.Invoke(list, new object[] {o});
						reader.SkipSpace();
						if (reader.Peek() == ',')
						{
							reader.Skip(1);
						}
					}
					reader.Read();
					
					return list;
				}
				else
				{
					// そんなものはない
					return null;
				}
			}
			else if (type.IsArray)
			{
				// Arrays are collected in a List of the element type and converted with ToArray,
				// so the array length equals the number of elements read.
				Type gentype = type.GetElementType();
				Type listType = typeof(List<>);
				Type genericListType = listType.MakeGenericType(new Type[] {gentype});
			
				// Add メソッド
				MethodInfo add = genericListType.GetMethod("Add");
				
				// ToArray メソッド
				MethodInfo toArray = genericListType.GetMethod("ToArray");
			
				object list = Activator.CreateInstance(genericListType);
				while (reader.Peek() != ']' && reader.Peek() != -1)
				{
					object o = _Deserialize(gentype, reader);
					add.Invoke(list, new object[] {o});
					reader.SkipSpace();
					if (reader.Peek() == ',')
					{
						reader.Skip(1);
					}
				}
				reader.Read();
				
				return toArray.Invoke(list, new object[0]);
			}
			else
			{
				// A '[' for a type that is neither generic nor an array is stepped over whole, and
				// the value becomes null.
				_SkipElement(reader);
				return null;
			}
		}
		
		// クラス型
		if (c == '{')
		{
			// Dictionary
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				// Each pair is read as key, one skipped character taken as the colon, then value.
				// The colon must directly follow the key, as Serialize writes it.
				reader.Skip(1);
				
				// KeyValue の2つ
				Type[] genArgsType = type.GetGenericArguments();
				
				// Dictionary ジェネリック
				Type dictType = typeof(Dictionary<,>);
				Type gendictType = dictType.MakeGenericType(new Type[] {genArgsType[0], genArgsType[1]});
			
				// Add メソッド
				MethodInfo add = gendictType.GetMethod("Add");
				
				object dict = Activator.CreateInstance(gendictType);
				while (reader.Peek() != '}')
				{
					object key = _Deserialize(genArgsType[0], reader);
					reader.Skip(1);
					object val = _Deserialize(genArgsType[1], reader);
					add.Invoke(dict, new object[] {key, val});
					if (reader.Peek() == ',')
					{
						reader.Skip(1);
					}
				}
				reader.Read();
				
				return dict;
			}
			else
			{
				// インスタンス作成
				object instance = System.Activator.CreateInstance(type);
			
				// フィールド収得
				var fields = type.GetFields(fieldBindingFlags);
				
				// フィールド名からフィールド情報を引く辞書を作る
				Dictionary<string, FieldInfo> nameToFieldInfo;
				
				// キャッシュから検索
				if (cacheType2FiledTable.TryGetValue(type, out nameToFieldInfo) == false)
				{
					// Builds the name-to-field map from this type's public fields when the cache
					// has no entry for the type.
					nameToFieldInfo = new Dictionary<string, FieldInfo>();
					foreach (var fi in fields)
					{
						// 左 : 文字列、右 : フィールド情報
						nameToFieldInfo.Add( fi.Name, fi );
					}
				}
				
				reader.Skip(1);
				reader.SkipSpace();
				while ((c = reader.Peek()) != '}' && c != -1)
				{
					// The field name is read as a string, and Read consumes the character after
					// its closing quote, which must be the colon.
					string name = reader.ReadString();
					c = reader.Read();
					FieldInfo f;
					
					if (nameToFieldInfo.TryGetValue(name, out f))
					{
						f.SetValue(instance, _Deserialize(f.FieldType, reader));
					}
					else
					{
						// Names with no matching public field have their value stepped over, so
						// extra keys in the input are ignored.
						_SkipElement(reader);
					}
					reader.SkipSpace();
					if (reader.Peek() == ',')
					{
						reader.Skip(1);
					}
					reader.SkipSpace();
				}
				// Consumes the closing '}'. Fields absent from the input keep the values set by
				// the type's parameterless constructor.
				reader.Read();
				
				return instance;
			}
		}
		
		Debug.Log("オブジェクトの先頭が { でも null のどちらでもありません");
		return null;
	}
	
	/// <summary>
	/// Advances the cursor past one JSON value without building it, stopping before any following
	/// ',' or closing bracket.
	/// </summary>
	static void _SkipElement(Reader reader)
	{
		reader.SkipSpace();
		int c = reader.Peek();
		
		if (c == '[' || c == '{')
		{
			// Brackets of each kind are counted separately, and skipping ends when both counts are
			// back at zero. Strings are read through, so brackets inside them are ignored:
			// {"a":[1,"]"]} ends at its final '}'.
			int curly = 0;
			int square = 0;
			do
			{
				c = reader.Read();
				switch (c)
				{
					case '[' :
						++square;
						break;
					case '{' :
						++curly;
						break;
					case ']' :
						--square;
						break;
					case '}' :
						--curly;
						break;
					case '"' :
						{
							do
							{
								c = reader.Read();
								if (c == escape)
								{
									reader.Read();
								}
							} while (c != '"' && c != -1);
						}
						break;
				}
			} while (c != -1 && (curly != 0 || square != 0));
		}
		else if (c == 'n' || c == 't')
		{
			// null and true are both four characters long; false is five.
			reader.Skip(4);
		}
		else if (c == 'f')
		{
			reader.Skip(5);
		}
		else if (c == '"')
		{
			reader.Skip(1);
			
			do
			{
				c = reader.Read();
				if (c == escape)
				{
					reader.Read();
				}
			} while (c != -1 && c != '"');
		}
		else
		{
			// Numbers and other bare values are skipped up to, but not including, the next
			// delimiter or the end of input.
			for (;;)
			{
				c = reader.Peek();
				if (c == '"')
				{
					_SkipElement(reader);
				}
				else if (c == ']' || c == '}' || c == ',' || c == ':' || c == -1)
				{
					break;
				}
				else
				{
					reader.Skip(1);
				}
			}
		}
	}
	
	/// <summary>
	/// T needs a parameterless constructor. The object result is cast to T, so a null result for a
	/// value-type T throws; the field-map cache is emptied after each call.
	/// </summary>
	public static T Deserialize<T>(string json) where T : new()
	{
		var reader = new Reader(json);
        T tmp = (T)_Deserialize(typeof(T), reader);
		cacheType2FiledTable.Clear();
		return tmp;
	}
	
	/// <summary>
	/// A forward-only cursor over the JSON text. Every read or skip advances index, and the
	/// deserializers rely on where it stands after each call.
	/// </summary>
	class Reader
	{
		public Reader(string json_)
		{
			json = json_;
			jsonLength = json.Length;
		}
		
		/// <summary>
		/// Any character at or below 0x20 counts as whitespace, which covers space, tab, CR, LF and
		/// the other control characters.
		/// </summary>
		public void SkipSpace()
		{
			while (index < jsonLength)
			{
				int c = json[index];
				if (c <= 0x20)
				{
					++index;
				}
				else
				{
					break;
				}
			}
		}
		
		public void SkipSpaceOrColon()
		{
			while (index < jsonLength)
			{
				int c = json[index];
				if (c == ',' || c <= 0x20)
				{
					++index;
				}
				else
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// No bounds check: index may pass the end, after which Peek and Read return -1.
		/// </summary>
		public void Skip(int n)
		{
			index += n;
		}
		
		/// <summary>
		/// Returns the next character as an int so that -1 can signal the end of input.
		/// </summary>
		public int Peek()
		{
			if (index < jsonLength)
			{
				return json[index];
			}
			return -1;
		}

		public int Read()
		{
			if (index < jsonLength)
			{
				return json[index++];
			}
			return -1;
		}

		/// <summary>
		/// Assumes the cursor is on the opening quote, which the pre-increment below steps over. On
		/// return index is just past the closing quote; the input "a\"b" yields a"b.
		/// </summary>
		public string ReadString()
		{
			SkipSpace();
			int startIndex = index;
			StringBuilder sb = new StringBuilder();
			while (++index < jsonLength)
			{
				char c = json[index];
				if (c == escape)
				{
					if (index + 1 >= jsonLength)
						break;
					
					c = json[++index];
					if (c == 'u')
					{
						// %x75 4HEXDIG )
						sb.Append((char)Convert.ToInt32(json.Substring(index + 1, 4), 16));
						index += 4;
					}
					else
					{
						// Other escape letters are mapped through decodeTable; a character of 128
						// or above after a backslash is dropped.
						if (c < decodeTable.Length)
						{
							sb.Append(decodeTable[c]);
						}
						else
						{
							continue;
						}
					}
				}
				else if (c == '"')
				{
					++index;
					break;
				}
				else
				{
					sb.Append(c);
				}
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// Needs a character at index, since the first json[index] access throws
		/// IndexOutOfRangeException at the end of input. The result runs up to the first ',', ']',
		/// '}', ':' or whitespace, and index is left on that character.
		/// </summary>
		public string ReadValue()
		{
			SkipSpace();
			int startIndex = index;
			do
			{
				int c = json[index];
				if (c == ',' || c == ']' || c == '}' || c == ':')
				{
					break;
				}
				else if (c <= 0x20)
				{
					break;
				}
				else
				{
					++index;
				}
			} while (index < jsonLength);
			
			return json.Substring(startIndex, (index - startIndex));
		}
		
		/// <summary>
		/// Skips whitespace and the opening '[' and cuts the text at each ',' and at the closing
		/// ']'. So [1,2] gives 1 and 2, and [] gives an empty list because the final slice has
		/// length zero. int.Parse accepts spaces around each number by default.
		/// </summary>
		public List<int> ReadIntList()
		{
			List<int> list = new List<int>();
			SkipSpace();
			Skip(1);
			int startIndex = index;
			
			do
			{
				int c = json[index++];
				if (c == ',')
				{
					list.Add(int.Parse(json.Substring(startIndex, (index - startIndex) - 1)));
					startIndex = index;
				}
				else if (c == ']')
				{
					int len = (index - startIndex) - 1;
					if (len > 0)
					{
						list.Add(int.Parse(json.Substring(startIndex, len)));
					}
					break;
				}
			} while (index < jsonLength);
			
			return list;
		}
		
	    readonly string json;
	    readonly int jsonLength;
		/// <summary>
		/// Position of the next unread character; it starts at zero.
		/// </summary>
		int index;
	}
}
}
