/*
 * Builds a control with five clickable children, each of which opens a web page. The constructor
 * attaches one handler to each child. Each handler localizes its own key and passes the result to
 * Application.OpenURL, so the address comes from the localization table for the current language.
 */
using Mineria.GUI;
using UnityEngine;

public sealed class ExternalLinksControl : UIControl {
  public ExternalLinksControl( GameObject parent ) : base( MessageFactory.LookupString( 1648917695 ), parent ) {
    // Assigning onClick replaces any handler already on that child, so each child triggers exactly
    // one link.
    MineriaExtensions.GetEventListener( UIObject, MessageFactory.LookupString( 1648917594 ) ).onClick = _OpenFirstLink;
    MineriaExtensions.GetEventListener( UIObject, MessageFactory.LookupString( 1648917574 ) ).onClick = _OpenSecondLink;
    MineriaExtensions.GetEventListener( UIObject, MessageFactory.LookupString( 1648917622 ) ).onClick = _OpenThirdLink;
    MineriaExtensions.GetEventListener( UIObject, MessageFactory.LookupString( 1648917606 ) ).onClick = _OpenFourthLink;
    MineriaExtensions.GetEventListener( UIObject, MessageFactory.LookupString( 1648917529 ) ).onClick = _OpenFifthLink;
  }

  #region Private Methods
  /// <summary>
  /// The clicked object is ignored; the handler depends only on its key.
  /// </summary>
  static void _OpenFirstLink( GameObject go ) {
    Application.OpenURL( Localization.Get( MessageFactory.LookupString( 1648917513 ) ) );
  }

  static void _OpenSecondLink( GameObject go ) {
    Application.OpenURL( Localization.Get( MessageFactory.LookupString( 1648917541 ) ) );
  }

  static void _OpenThirdLink( GameObject go ) {
    Application.OpenURL( Localization.Get( MessageFactory.LookupString( 1648918469 ) ) );
  }

  static void _OpenFourthLink( GameObject go ) {
    Application.OpenURL( Localization.Get( MessageFactory.LookupString( 1648918498 ) ) );
  }

  static void _OpenFifthLink( GameObject go ) {
    Application.OpenURL( Localization.Get( MessageFactory.LookupString( 1648918405 ) ) );
  }
  #endregion
}
