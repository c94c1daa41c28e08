/*
 * Attribute holding a column name set at construction and returned by GetColumnName.
 */
using System;

[AttributeUsage(AttributeTargets.All)]
public sealed class ColumnAttribute : Attribute
{
    private string columnName;

    public ColumnAttribute(string name)
    {
        columnName = name;
    }

    public string GetColumnName()
    {
        return columnName;
    }
}
