/*
 * JSON text of the models and save data, over System.Text.Json: the data as the models are
 * written, i.e. public fields and public auto-properties (get; set;), not the properties computed
 * from them; enums as numbers; no member of a delegate or engine-object type (textures and the
 * like are set at run time, never read from text), nor a field marked [NonSerialized]. Reading
 * ignores unknown keys and accepts numbers written as strings.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

public static class JSONSerializer
{
	private static readonly JsonSerializerOptions options = CreateOptions();

	private static JsonSerializerOptions CreateOptions()
	{
		var resolver = new DefaultJsonTypeInfoResolver();
		resolver.Modifiers.Add(SkipNotSerialized);
		return new JsonSerializerOptions
		{
			IncludeFields = true,
			IgnoreReadOnlyProperties = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
			ReferenceHandler = ReferenceHandler.IgnoreCycles,
			TypeInfoResolver = resolver,
		};
	}

	private static void SkipNotSerialized(JsonTypeInfo typeInfo)
	{
		if (typeInfo.Kind != JsonTypeInfoKind.Object)
		{
			return;
		}
		for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
		{
			JsonPropertyInfo property = typeInfo.Properties[i];
			FieldInfo field = property.AttributeProvider as FieldInfo;
			PropertyInfo member = property.AttributeProvider as PropertyInfo;
			if (typeof(Delegate).IsAssignableFrom(property.PropertyType)
				|| typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType)
				|| (field != null && field.IsDefined(typeof(NonSerializedAttribute), false))
				|| (member != null && !IsAutoProperty(member)))
			{
				typeInfo.Properties.RemoveAt(i);
			}
		}
	}

	private static bool IsAutoProperty(PropertyInfo property)
	{
		return property.DeclaringType.GetField("<" + property.Name + ">k__BackingField",
			BindingFlags.Instance | BindingFlags.NonPublic) != null;
	}

	public static string Serialize<T>(T obj)
	{
		return JsonSerializer.Serialize(obj, typeof(T), options);
	}

	public static string Serialize(object obj, Type type)
	{
		return JsonSerializer.Serialize(obj, type, options);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonSerializer.Deserialize<T>(json, options);
	}

	public static object Deserialize(string json, Type type)
	{
		return JsonSerializer.Deserialize(json, type, options);
	}
}
