/*
 * Finds packet types that derive from Coop_Model_Base and carry a StatePacketAttribute, and builds
 * lookup tables from them once, in the static constructor. ToState and ToPacket pick a converter
 * type from those tables, and GetConverter supplies one shared instance of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class Coop_Model_StatePacket: Coop_Model_Base
{
	static Dictionary<Type, Type> _converterTypesForPacketTypes = null;
	static Dictionary<Type, Type> _converterTypesForStateTypes = null;
	static Dictionary<Type, IStatePacketConverter> _converters = new Dictionary<Type, IStatePacketConverter>();

	static Coop_Model_StatePacket()
	{
		var types =
			(from type in TypeHelper.GetAllTypes()
				where type.IsSubclassOf(typeof(Coop_Model_Base))
				select type
			).ToArray();

		var typesWithAttrs =
			from packetType in types
				select new { packetType = packetType, attr = ((System.Reflection.MemberInfo)packetType).GetCustomAttributes(typeof(StatePacketAttribute), false).Cast<StatePacketAttribute>().FirstOrDefault() }
				;

		// Each entry holds the packet type under "p", the state type under "s" and the converter
		// type under "c".
		var defs =
			(from a in typesWithAttrs
				where a.attr != null
				select new Dictionary<string, Type> { { "p", a.packetType }, { "s", a.attr.StateType }, { "c", a.attr.ConverterType }, }
			).ToArray();

		_converterTypesForPacketTypes =
			(from d in defs
				group d["c"] by d["p"]
			).ToDictionary(g => g.Key, g => g.FirstOrDefault());

		// If several packets declare the same state type, the first one found in the scan decides
		// the converter.
		_converterTypesForStateTypes =
			(from d in defs
				group d["c"] by d["s"]
			).ToDictionary(g => g.Key, g => g.FirstOrDefault());
	}

	public IState ToState()
	{
		Type converterType;
		// The lookup matches the exact runtime type, so an unregistered type gets null.
		if (_converterTypesForPacketTypes.TryGetValue(this.GetType(), out converterType))
			return GetConverter(converterType).ToState(this);
		else
			return null;
	}

	public static Coop_Model_StatePacket ToPacket(IState state)
	{
		Type converterType;
		if (_converterTypesForStateTypes.TryGetValue(state.GetType(), out converterType))
			return GetConverter(converterType).ToPacket(state);
		else
			return null;
	}

	static IStatePacketConverter GetConverter(Type type)
	{
		IStatePacketConverter converter;

		if (!_converters.TryGetValue(type, out converter))
		{
			// This needs a constructor with no parameters, and the one instance then serves every
			// packet and state mapped to this converter type.
			converter = (IStatePacketConverter) Activator.CreateInstance(type);
			_converters.Add(type, converter);
		}

		return converter;
	}
}
