/// <summary>
/// Delegate that takes any object and returns a string for it.
/// </summary>
public delegate string Formatter(object value);
