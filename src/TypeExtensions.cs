/*
 * Wraps four System.Type checks as extension methods, each returning the matching property
 * unchanged for the given type.
 */
using System;

public static class TypeExtensions
{
	public static bool IsGenericKind( this Type type ) { return type.IsGenericType; }

	public static bool IsValueKind( this Type type ) { return type.IsValueType; }

	public static bool IsEnumKind( this Type type ) { return type.IsEnum; }

	public static bool IsClassKind( this Type type ) { return type.IsClass; }
}
