/*
 * Declares AutoSetSearchType and a field-only PropertyAttribute whose constructors accept a search
 * type, a target type and a flag in several combinations.
 */
using UnityEngine;

using System;
using System.Diagnostics;

#region <Enum : AutoSetSearchType>

public enum AutoSetSearchType
{
	/// <summary>
	/// None is pinned to 0 so a default-initialised AutoSetSearchType reads as None; the others
	/// count up from 1.
	/// </summary>
	None		= 0,

	Self,
	Children,
	Hierarchy,
	Singleton,
	Parent,
	SceneAll,
}

#endregion

#region <Class : AutoSetAttribute>

/// <summary>
/// With Conditional("UNITY_EDITOR") the compiler keeps this attribute on fields only when
/// UNITY_EDITOR is defined.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
[Conditional("UNITY_EDITOR")]
public class AutoSetAttribute : PropertyAttribute
{
	public bool isRecursive;

	#region <Public : Constructors>

	public AutoSetAttribute()
	{

	}

	public AutoSetAttribute(AutoSetSearchType searchType)
	{

	}

	public AutoSetAttribute(bool useVariableName)
	{

	}

	public AutoSetAttribute(AutoSetSearchType searchType, bool useVariableName)
	{

	}

	public AutoSetAttribute(Type targetType, 
		AutoSetSearchType searchType = AutoSetSearchType.Children,
		bool useVariableName = false)
	{

	}

	#endregion

}

#endregion
