/*
 * Marker attribute for classes, with no data of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class RestorableClassAttribute :
	Attribute
{
}
