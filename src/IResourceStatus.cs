/// <summary>
/// Change-notifying resource view in which resource and gold loads are read-only, while crystal,
/// mithril, gold and honor are settable.
/// </summary>
public interface IResourceStatus : System.ComponentModel.INotifyPropertyChanged {
    long ResourceLoad {
        get;
    }
    long GoldLoad {
        get;
    }
    long Crystal {
        get;
        set;
    }
    long Mithril {
        get;
        set;
    }
    long Gold {
        get;
        set;
    }
    float Honor {
        get;
        set;
    }
}
