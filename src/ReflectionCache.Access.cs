using System;
using System.Reflection;

/// <summary>
/// The reflective reads, writes and construction behind ReflectionCache's cached delegates.
/// </summary>
internal sealed partial class ReflectionCache {
  static object _Construct( Type type ) {
    // Passing true also reaches a private parameterless constructor.
    return Activator.CreateInstance( type, true );
  }

  static object _GetField( FieldInfo field, object target ) {
    return field.GetValue( target );
  }

  static object _SetField( FieldInfo field, object target, object value ) {
    field.SetValue( target, value );
    // The result is always null; only the write matters.
    return null;
  }

  static object _InvokeGetter( MethodInfo getter, object target ) {
    return getter.Invoke( target, null );
  }

  static object _InvokeSetter( MethodInfo setter, object target, object value ) {
    // An exception thrown by the accessor arrives wrapped in TargetInvocationException.
    return setter.Invoke( target, new[] { value } );
  }
}
