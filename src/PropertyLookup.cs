using System;
using System.Linq.Expressions;

/// <summary>
/// The name of a member of T, read off a lambda that returns it, as property changes name it.
/// </summary>
public static class PropertyLookup<T>
{
    public static string Name(Expression<Func<T, object>> member)
    {
        Expression body = member.Body is UnaryExpression boxed ? boxed.Operand : member.Body;
        return ((MemberExpression)body).Member.Name;
    }
}
