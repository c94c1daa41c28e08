/// <summary>
/// Change notification contract whose default object overload casts the sender to PropertyChange
/// and forwards it.
/// </summary>
public interface IChangeNotifier {
    void Notify(object sender) { Notify((PropertyChange)sender); }
    void Notify(PropertyChange change);
}
