/*
 * Wraps a prefab instance holding two labels, a title named Name and a value named Info, and gives
 * get and set access to their text, the value label's color and the root widget.
 */
using UnityEngine;

using Mineria.GUI;
using Mineria.Network;
using Mineria.Data;
using ServiceHub.GUI.Dialog;

#region UIControl Untility Extensions
public sealed class DualLabelControl : UIControl {
  UIWidget _UIWidget;
  UILabel _Name;                     // name
  UILabel _Info;                   // info

  public DualLabelControl( string name, GameObject parent ) : base( name, parent ) {
    _InitializeElement();
  }
  /// <summary>
  /// Uses a fixed object name when the caller gives none.
  /// </summary>
  public DualLabelControl( GameObject parent ) : base( "PublicProfileElement", parent ) {
    _InitializeElement();
  }

  public UIWidget GetRootWidget() {
    return _UIWidget;
  }

  public string GetTitle() {
    return _Name.text;
  }
  public void SetTitle( string text ) {
    _Name.text = text;
  }
  public string GetValue() {
    return _Info.text;
  }
  public void SetValue( string text ) {
    _Info.text = text;
  }
  public Color GetValueColor() {
    return _Info.color;
  }
  public void SetValueColor( Color color ) {
    _Info.color = color;
  }
  #region Private Methods
  /// <summary>
  /// Both constructors call this once, after the base constructor, to cache the two child labels
  /// and the root widget that every accessor reads.
  /// </summary>
  void _InitializeElement() {
    _Name = UIObject.GetChild<UILabel>( "Name" );
    _Info = UIObject.GetChild<UILabel>( "Info" );
    _UIWidget = UIObject.GetComponent<UIWidget>();
  }
  #endregion
}
#endregion
