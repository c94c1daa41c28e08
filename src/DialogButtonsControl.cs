using ServiceHub;
using UnityEngine;
using Mineria.GUI;

public sealed class DialogButtonsControl : UIControl
{
	// Private
	private ViewContext context;

	// Public
	public DialogButtonsControl( GameObject root, UIDialog dialog ) : base( MessageFactory.LookupString( 1648918437 ), root )
	{
		context = dialog as ViewContext;

		// Both handlers read context when clicked, and each forwards a fixed looked-up string to
		// context.ShowPage.
		UIObject.GetEventListener( MessageFactory.LookupString( 1648918340 ) ).onClick = delegate( GameObject sender ) { context.ShowPage( MessageFactory.LookupString( 1648918386 ) ); };
		UIObject.GetEventListener( MessageFactory.LookupString( 1648912544 ) ).onClick = delegate( GameObject sender ) { context.ShowPage( MessageFactory.LookupString( 1648918376 ) ); };
	}
}
