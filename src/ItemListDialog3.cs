/*
 * Fills a dialog with its model's items, sorted by Index and then by Type, and toggles one child
 * on or off depending on whether a model exists. A click on the banner is handled only once: it
 * closes the dialog, and then either sends a build request for the current account or plays a
 * sound when there is no model. Open creates the dialog under the shared root for a given reward
 * kind.
 */
using Mineria.Audio;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Dialog listing the items of its model.
/// </summary>
public sealed partial class ItemListDialog3 : ItemListDialog
{
	protected override void OnModelChanged()
	{
		// Skipped after disposal, since every step reads or writes children of DialogObject.
		if( !IsDisposed )
		{
			// set titles
			DialogObject.GetChild<UISprite>( new object[] { MessageFactory.LookupString( 1648887588 ), MessageFactory.LookupString( 1648886657 ) } ).spriteName = MessageFactory.LookupString( 1648887025 );
			DialogObject.GetChild<UILabel>( new object[] { MessageFactory.LookupString( 1648887588 ), MessageFactory.LookupString( 1648886657 ), MessageFactory.LookupString( 1648886201 ) } ).text = Localization.Get( MessageFactory.LookupString( 1648939445 ) );

			DialogObject.GetChild<UILabel>( new object[] { MessageFactory.LookupString( 1648887588 ), MessageFactory.LookupString( 1648894379 ), MessageFactory.LookupString( 1648912409 ) } ).text = Localization.Get( MessageFactory.LookupString( 1648922422 ) );
			// Cleared first so that each model change replaces the list instead of appending to
			// it.
			items.Clear();

			// The sort puts lower Index first and breaks ties by Type; for example,
			// (2,B),(1,C),(1,A) becomes (1,A),(1,C),(2,B).
			if( model != null )
			{
				// transfer
				items.AddRange( model.Items );

				// sort
				items.Sort( ( ServiceHub.Model.Item a, ServiceHub.Model.Item b ) => ( a.Index != b.Index ) ? a.Index.CompareTo( b.Index ) : a.Type.CompareTo( b.Type ) );

				// This child is hidden while a model is present and shown when the model is null.
				DialogObject.GetChild( new object[] { MessageFactory.LookupString( 1648894379 ), MessageFactory.LookupString( 1648896786 ) } ).SetActive( false );
			}
			else
			{
				DialogObject.GetChild( new object[] { MessageFactory.LookupString( 1648894379 ), MessageFactory.LookupString( 1648896786 ) } ).SetActive( true );
			}
		}
	}

	protected override void __n9feacd464f7fa25f2cef3240()
	{
		// Routes clicks on the banner child to OnBannerClick.
		DialogObject.GetChild( new object[] { MessageFactory.LookupString( 1648887588 ), MessageFactory.LookupString( 1648886657 ) } ).GetEventListener().onClick = OnBannerClick;
	}

	public static ItemListDialog3 Open( RewardKind kind )
	{
		return UIDialog.CreateDialog<ItemListDialog3>( DialogHelper.GetRootObject(), MessageFactory.LookupString( 1648922329 ), kind );
	}

	private void OnBannerClick( GameObject target )
	{
		// isReady works as a one-shot latch: the first click sets it, and later clicks do nothing.
		if( !isReady )
		{
			isReady = true;
			DialogObject.GetChild<UISprite>( new object[] { MessageFactory.LookupString( 1648887588 ), MessageFactory.LookupString( 1648886657 ) } ).spriteName = MessageFactory.LookupString( 1648886043 );
			// The dialog closes before the request is sent, so the response goes to a separate
			// ConfirmContext rather than back to this dialog.
			CloseDialog();

			if( model != null )
			{
				ConfirmContext context = new ConfirmContext();
				AudioManager.PlaySound( MessageFactory.LookupString( 1648922360 ) );
				context.selection = Account.GetCurrent();
				new ServerRequestA().Send( new BuildRequest() ).SetCallback( new CommandBase<BuildRequest, BuildResponse>.Callback( context.OnBuildResponse ) );
			}
			else
			{
				AudioManager.PlaySound( MessageFactory.LookupString( 1648941749 ) );
			}
		}
	}

	private sealed partial class ConfirmContext
	{
		/// <summary>
		/// Account taken at click time and later read by OnBuildResponse.
		/// </summary>
		internal Account selection;
	}
}
