// Stands in for the Unity engine's serialized asset files: a ScriptableObject asset is kept as JSON, a
// top-level object whose "m_Script" names the class (full name) and whose other keys are its serialized
// fields, read as Unity reads an asset (nested [Serializable] classes, lists, arrays, strings, numbers,
// booleans, enums, Vector/Color objects; unknown keys are ignored).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonAsset
	{
		// the ScriptableObject of a JSON text with "m_Script", else null
		internal static Object TryRead(byte[] bytes, string name)
		{
			if (bytes.AsSpan().IndexOf("\"m_Script\""u8) < 0) return null;
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(bytes, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException)
			{
				return null;
			}
			using (doc)
			{
				JsonElement root = doc.RootElement;
				JsonElement script;
				if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("m_Script", out script) || script.ValueKind != JsonValueKind.String)
					return null;
				Type type = Placeholders.ClassByFullName(script.GetString());
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
				{
					Debug.LogError("Asset " + name + ": no ScriptableObject class " + script.GetString());
					return null;
				}
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				asset.m_Name = name;
				Fill(asset, root, 0);
				return asset;
			}
		}

		static void Fill(object target, JsonElement json, int depth)
		{
			foreach (FieldInfo f in Serialization.Fields(target.GetType()))
			{
				if (typeof(Object).IsAssignableFrom(f.DeclaringType) && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				JsonElement value;
				if (!json.TryGetProperty(f.Name, out value)) continue;
				object v;
				if (Read(value, f.FieldType, depth, out v)) f.SetValue(target, v);
			}
		}

		static bool Read(JsonElement json, Type t, int depth, out object result)
		{
			result = null;
			if (json.ValueKind == JsonValueKind.Null) return !t.IsValueType;
			try
			{
				if (t == typeof(string))
				{
					result = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
					return true;
				}
				if (t == typeof(bool))
				{
					result = json.ValueKind == JsonValueKind.String ? bool.Parse(json.GetString()) : json.GetBoolean();
					return true;
				}
				if (t.IsEnum)
				{
					// Enums are read by name, ignoring case, or by number; Unity's asset files
					// keep an enum as its number.
					result = json.ValueKind == JsonValueKind.String
						? Enum.Parse(t, json.GetString(), true)
						: Enum.ToObject(t, json.GetInt64());
					return true;
				}
				if (t.IsPrimitive || t == typeof(decimal))
				{
					string text = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
					if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
						result = Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
					else
						result = Convert.ChangeType(long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
					return true;
				}
				if (t.IsArray && json.ValueKind == JsonValueKind.Array)
				{
					Type e = t.GetElementType();
					Array a = Array.CreateInstance(e, json.GetArrayLength());
					int i = 0;
					foreach (JsonElement item in json.EnumerateArray())
					{
						object v;
						if (Read(item, e, depth, out v)) a.SetValue(v, i);
						i++;
					}
					result = a;
					return true;
				}
				if (Serialization.IsList(t) && json.ValueKind == JsonValueKind.Array)
				{
					Type e = t.GetGenericArguments()[0];
					IList list = (IList)Activator.CreateInstance(t);
					foreach (JsonElement item in json.EnumerateArray())
					{
						object v;
						list.Add(Read(item, e, depth, out v) ? v : (e.IsValueType ? Activator.CreateInstance(e) : null));
					}
					result = list;
					return true;
				}
				// Nesting stops at depth 16 here, and an object any deeper is not read, so its
				// field keeps its value; Unity's serializer stops at 10 levels.
				if (json.ValueKind == JsonValueKind.Object && depth < 16 &&
					((t.IsValueType && !t.IsPrimitive) || Serialization.IsSerializableClass(t)))
				{
					object instance = t.IsValueType ? Activator.CreateInstance(t) : Serialization.Create(t);
					Fill(instance, json, depth + 1);
					result = instance;
					return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException)
			{
				Debug.LogError("Asset field of type " + t.Name + ": cannot read " + json.GetRawText());
			}
			return false;
		}
	}
}
