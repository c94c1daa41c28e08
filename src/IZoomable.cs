/// <summary>
/// Exposes read-only zoom bounds, settable Zoom and ZoomValue, and property change notifications.
/// </summary>
public interface IZoomable : System.ComponentModel.INotifyPropertyChanged
{
    float ZoomMax { get; }
    float ZoomMin { get; }
    float Zoom { get; set; }
    float ZoomValue { get; set; }
}
