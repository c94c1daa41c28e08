/*
 * Caches per-type reflection results in one shared instance: assembly-qualified names, types
 * resolved by name, parameterless factories and lists of readable members. Each lookup first tries
 * its dictionary, computes the value on a miss, stores it with AddIfMissing and returns the value
 * it computed. The static helpers wrap FieldInfo and PropertyInfo access in delegates that
 * GetMembers stores in its entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed partial class ReflectionCache {
  /// <summary>
  /// Read only when a type's member list is first built, so changing it does not alter lists
  /// already cached.
  /// </summary>
  public bool includeReadOnly;

  SyncDictionary<Type, string> _TypeNames = new SyncDictionary<Type, string>();
  SyncDictionary<string, Type> _TypesByName = new SyncDictionary<string, Type>();
  SyncDictionary<Type, ParameterlessFactory> _Factories = new SyncDictionary<Type, ParameterlessFactory>();
  SyncDictionary<Type, List<ResourceEntry>> _Members = new SyncDictionary<Type, List<ResourceEntry>>();

  ReflectionCache() {
  }

  static readonly Type[] _NoTypes = Type.EmptyTypes;
  /// <summary>
  /// The constructor is private, so this field is the only instance.
  /// </summary>
  public static readonly ReflectionCache Instance = new ReflectionCache();

  internal string GetTypeName( Type type ) {
    string name = string.Empty;
    if ( _TypeNames.TryGetValue( type, out name ) ) {
      return name;
    }
    string qualifiedName = type.AssemblyQualifiedName;
    _TypeNames.AddIfMissing( type, qualifiedName );
    return qualifiedName;
  }

  internal Type GetTypeByName( string name ) {
    Type type = null;
    if ( _TypesByName.TryGetValue( name, out type ) ) {
      return type;
    }
    // Type.GetType with one argument returns null for an unknown name instead of throwing, and
    // that null is stored like any other result.
    Type found = Type.GetType( name );
    _TypesByName.AddIfMissing( name, found );
    return found;
  }

  internal object CreateInstance( Type type ) {
    // The try covers both the cached call and the first call, so any failure in construction
    // surfaces wrapped, with the type's names in the message and the original as the inner
    // exception.
    try {
      ParameterlessFactory factory = null;
      if ( _Factories.TryGetValue( type, out factory ) ) {
        return factory();
      }
      factory = () => _Construct( type );
      _Factories.AddIfMissing( type, factory );
      return factory();
    } catch ( Exception e ) {
      throw new Exception( string.Format( MessageFactory.LookupString( 1648966929 ), type.FullName, type.AssemblyQualifiedName ), e );
    }
  }

  internal static ValueSetter CreateFieldSetter( Type type, FieldInfo field ) {
    return ( target, value ) => _SetField( field, target, value );
  }

  internal static ValueSetter CreatePropertySetter( Type type, PropertyInfo property ) {
    // GetSetMethod without arguments finds only a public set accessor, so a property with a
    // private or missing setter yields null, which callers must check.
    MethodInfo setter = property.GetSetMethod();
    if ( setter == null ) {
      return null;
    }
    return ( target, value ) => _InvokeSetter( setter, target, value );
  }

  internal static ResourceDescriptor CreateFieldGetter( Type type, FieldInfo field ) {
    return target => _GetField( field, target );
  }

  internal static ResourceDescriptor CreatePropertyGetter( Type type, PropertyInfo property ) {
    MethodInfo getter = property.GetGetMethod();
    if ( getter == null ) {
      return null;
    }
    return target => _InvokeGetter( getter, target );
  }

  internal List<ResourceEntry> GetMembers( Type type ) {
    List<ResourceEntry> members = null;
    if ( _Members.TryGetValue( type, out members ) ) {
      return members;
    }

    members = new List<ResourceEntry>();

    foreach ( PropertyInfo property in type.GetProperties( BindingFlags.Instance | BindingFlags.Public ) ) {
      // Properties without a setter are skipped unless includeReadOnly is set; fields get no such
      // filter.
      if ( !property.CanWrite && !includeReadOnly ) {
        continue;
      }
      bool exposed = false;
      string key = property.Name;
      foreach ( object attribute in property.GetCustomAttributes( false ) ) {
        if ( attribute is ExposedAttribute ) {
          exposed = true;
        } else if ( attribute is ColumnAttribute ) {
          key = ( attribute as ColumnAttribute ).GetColumnName();
        }
      }
      // Members carrying ExposedAttribute are left out of the list, and a ColumnAttribute renames
      // the entry key.
      if ( exposed ) {
        continue;
      }
      ResourceDescriptor getter = CreatePropertyGetter( type, property );
      if ( getter != null ) {
        ResourceEntry entry = new ResourceEntry();
        entry.Key = key;
        entry.Descriptor = getter;
        entry.ValueType = property.PropertyType;
        members.Add( entry );
      }
    }

    // Fields are appended after all properties, so property entries always come first.
    foreach ( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public ) ) {
      bool exposed = false;
      string key = field.Name;
      foreach ( object attribute in field.GetCustomAttributes( false ) ) {
        if ( attribute is ExposedAttribute ) {
          exposed = true;
        } else if ( attribute is ColumnAttribute ) {
          key = ( attribute as ColumnAttribute ).GetColumnName();
        }
      }
      if ( exposed ) {
        continue;
      }
      ResourceDescriptor getter = CreateFieldGetter( type, field );
      if ( getter != null ) {
        ResourceEntry entry = new ResourceEntry();
        entry.Key = key;
        entry.Descriptor = getter;
        entry.ValueType = field.FieldType;
        members.Add( entry );
      }
    }

    _Members.AddIfMissing( type, members );
    return members;
  }

  delegate object ParameterlessFactory();
  internal delegate object ResourceDescriptor( object target );
  internal delegate object ValueSetter( object target, object value );
}
