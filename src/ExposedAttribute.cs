using System;

/// <summary>
/// Marks a member that the data layer and the views may read and write by name.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
public sealed class ExposedAttribute : Attribute
{
}
