/*
 * Links each network packet class to an in-game operation type and a converter between the two.
 * The static constructor scans the loaded types once for the OperationPacket attribute and builds
 * two lookups, one from packet type and one from operation type to converter type. ToOperation and
 * the static ToPacket look up by exact runtime type, get or create the converter, and delegate to
 * it. Either returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class Coop_Model_OperationPacket : Coop_Model_Base
{
	#region Static Converters

	/// <summary>
	/// Both maps are filled only by the static constructor, which the language runs before any
	/// member of this class is used.
	/// </summary>
	private static Dictionary<Type,Type> _converterTypesForPacketTypes = null;
	private static Dictionary<Type,Type> _converterTypesForOperationTypes = null;
	/// <summary>
	/// Holds one converter instance per converter type, created on first request and reused by
	/// every later conversion.
	/// </summary>
	private static Dictionary<Type,IOperationPacketConverter> _converters = new Dictionary<Type, IOperationPacketConverter>();
	
	static Coop_Model_OperationPacket()
	{
		var packetTypes = TypeHelper.GetAllTypes().Where(type => type.IsSubclassOf(typeof(Coop_Model_Base))).ToArray();
		
		var candidates = packetTypes.Select(packetType => {
			// The inherit argument is false, so a subclass of a tagged packet does not pick up its
			// parent's attribute; lookups use the exact type, so such a subclass yields null.
			var attr = ((OperationPacketAttribute[])packetType.GetCustomAttributes(typeof(OperationPacketAttribute), false)).FirstOrDefault();
			return new {packetType, attr};
		}).
		Where(a => a.attr != null).
		Select(a => new Dictionary<string,Type>(){
			{"p",a.packetType}, {"o",a.attr.OperationType}, {"c",a.attr.ConverterType}
		}).ToArray();
		
		// Grouping keeps one converter per key: if packets A and B both name operation X, X maps
		// to whichever of A or B GetAllTypes lists first.
		_converterTypesForPacketTypes = candidates.GroupBy(d => d["p"], d => d["c"]).ToDictionary(
			g => g.Key, g => g.FirstOrDefault());
		_converterTypesForOperationTypes = candidates.GroupBy(d => d["o"], d => d["c"]).ToDictionary(
			g => g.Key, g => g.FirstOrDefault());
	}
	#endregion
	
	#region Properties
	public float tm;
	public float time {
		get { return tm; }
		set { tm = value; }
	}
	
	bool de;
	public bool done {
		get { return de; }
		set { de = value; }
	}
	#endregion
	
	protected Coop_Model_OperationPacket()
	{
		
	}
	
	public Operation ToOperation()
	{
		Type converterType;
		if(_converterTypesForPacketTypes.TryGetValue(this.GetType(), out converterType))
		{
			var converter = GetConverter(converterType);
			return converter.ToOperation(this);
		}
		
		return null;
	}
	public static Coop_Model_OperationPacket ToPacket(Operation operation)
	{
		Type converterType;
		// A null operation throws from GetType here.
		if(_converterTypesForOperationTypes.TryGetValue(operation.GetType(), out converterType))
		{
			var converter = GetConverter(converterType);
			return converter.ToPacket(operation);
		}
		
		return null;
	}
	
	private static IOperationPacketConverter GetConverter(Type type)
	{
		IOperationPacketConverter converter;
		if(!_converters.TryGetValue(type, out converter))
		{
			// Activator.CreateInstance requires the converter type to have a public parameterless
			// constructor.
			converter = (IOperationPacketConverter) Activator.CreateInstance(type);
			_converters.Add(type, converter);
		}
		return converter;
	}
}

/// <summary>
/// Placed on a packet class; that class itself is the packet type, so the attribute names only the
/// operation and the converter.
/// </summary>
public class OperationPacketAttribute : Attribute
{
	public OperationPacketAttribute(Type operationType, Type converterType)
	{
		this.OperationType = operationType;
		this.ConverterType = converterType;
	}

	public Type OperationType {get; private set;}
	public Type ConverterType {get; private set;}
}
