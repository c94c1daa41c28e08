/// <summary>
/// Text provider with title, description, label, tooltip and footer getters plus index-based
/// localized, formatted and settable values, together with a string-keyed lookup delegate and a
/// key, descriptor and type entry struct.
/// </summary>
public interface IUnitTextSource {
    string GetTitle();
    string GetDescription();
    string GetLabel();
    string GetTooltip();
    string GetFooter();
    string GetLocalizedText(int index);
    void SetValue(int index, object value);
    string GetFormattedText(int index);
}
public delegate object LookupHandler(string key);
internal struct ResourceEntry {
    public string Key;
    public ReflectionCache.ResourceDescriptor Descriptor;
    public System.Type ValueType;
}
