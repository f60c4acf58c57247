/*
 * Attribute that pairs a state packet class with the state type it carries and the converter type
 * that translates between them.
 */
using System;

/// <summary>
/// コンバータで使われる。
/// </summary>
public class StatePacketAttribute : Attribute
{
    public StatePacketAttribute(Type stateType, Type converterType)
    {
        StateType = stateType;
        ConverterType = converterType;
    }


    public Type StateType { get; private set; }
    public Type ConverterType { get; private set; }
}
