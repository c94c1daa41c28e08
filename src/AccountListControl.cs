/*
 * Shows the player's accounts in a virtualized list and offers kingdoms where a new account can be
 * added. The constructor sizes the card list from the screen, binds m_list to m_accounts and sets
 * up the add button. If the player has a BoundEmail, a MoveRequest is sent and its reply fills the
 * list through OnAccountsReceived and SetAccounts; otherwise the current player is added directly.
 * Selecting a row runs OnItemSelected. The add button builds a KingdomCandidates set and hands it,
 * through a DialogContext, to a selection dialog's close handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Network;


public sealed partial class AccountListControl : UIControl
{
    /// <summary>
    /// Its Data is m_accounts, so changes to that collection change the rows; released in
    /// _DisposeInternal.
    /// </summary>
    private VirtualizedListView m_list;
    /// <summary>
    /// Filled by SetAccounts and read by OnAddClicked to leave out kingdoms that a listed account
    /// already holds.
    /// </summary>
    private ObservableList<PlayerState> m_accounts;
    /// <summary>
    /// Visible while the accounts request is pending; SetAccounts hides it on every call made
    /// before disposal.
    /// </summary>
    private UISprite m_arrow;
    private UISprite m_addButton;

    /// <summary>
    /// When BoundEmail is set, the accounts are requested and the arrow stays visible until the reply.
    /// Otherwise the list holds just the current player.
    /// </summary>
    public AccountListControl(GameObject parent, ViewContext context)
    : base(MessageFactory.LookupString(1648885774), parent)
    {
        Vector2 screenSize = ScreenInfo.GetSize();
        UIWidget cardList = MineriaExtensions.GetChild<UIWidget>(UIObject, MessageFactory.LookupString(1648918057));
        // Leaves 580 units of the screen width unused; a 1920-wide screen gives 1340.
        cardList.width = (int)(screenSize.x - 580f);
        // Half the height left after a 128-unit band, moved down 360; a 1080-high screen gives
        // (1080 - 128) / 2 - 360 = 116.
        cardList.transform.localPosition = new Vector3(0f, (screenSize.y - 128f) / 2f - 360f, 0f);

        MineriaExtensions.GetChild<UILabel>(UIObject, new object[] { MessageFactory.LookupString(1648885806), MessageFactory.LookupString(1648886748) }).text = TimeFormatter.Format(MessageFactory.LookupString(1648886730), new object[] { ConfigData.Current.HeroSkillCap });
        m_accounts = new ObservableList<PlayerState>();
        m_list = MineriaExtensions.GetChild<VirtualizedListView>(UIObject, new object[] { MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057) });
        // Every row the factory creates reports its selection to OnItemSelected.
        m_list.Factory = new ItemFactory(new ListItemContext.ItemSelectHandler(OnItemSelected));
        // Bound while still empty; SetAccounts later clears and refills this same instance rather
        // than replacing it.
        m_list.Data = m_accounts;

        m_addButton = MineriaExtensions.GetChild<UISprite>(UIObject, new object[] { MessageFactory.LookupString(1648885806), MessageFactory.LookupString(1648886657) });
        // Uses the same BoundEmail test that OnAddClicked uses to choose between offering kingdoms
        // and showing an error.
        m_addButton.spriteName = PlayerState.Current.BoundEmail != null ? MessageFactory.LookupString(1648886079) : MessageFactory.LookupString(1648886043);
        MineriaExtensions.GetEventListener(m_addButton).onClick = new UIEventListener.VoidDelegate(OnAddClicked);

        m_arrow = MineriaExtensions.GetChild<UISprite>(m_list, new object[] { MessageFactory.LookupString(1648886668) });
        m_arrow.gameObject.SetActive(PlayerState.Current.BoundEmail != null);
        if (PlayerState.Current.BoundEmail != null)
        {
            // The reply comes later in OnAccountsReceived, possibly after disposal, which
            // SetAccounts checks before touching anything.
            new ResourceRequestHandler().Send(new MoveRequest()).SetCallback(new CommandBase<MoveRequest, MoveResponse>.Callback(OnAccountsReceived));
        }
        else
        {
            // With no request, the list fills at once and the arrow is hidden straight away.
            SetAccounts(new PlayerState[] { PlayerState.Current });
        }
    }

    protected override void _DisposeInternal()
    {
        // Released before base._DisposeInternal; a late reply is stopped by the _isDisposed guard
        // in SetAccounts.
        PrefabUtils.ReleaseObject(ref m_list);

        base._DisposeInternal();
    }

    /// <summary>
    /// Selection is exclusive: the chosen account is marked and every other one cleared, compared
    /// by reference. The confirm dialog opens only for an account whose PlayerId differs from the
    /// current player's.
    /// </summary>
    private void OnItemSelected(ListItemContext item)
    {
        // Rows whose data is not a PlayerState are ignored.
        PlayerState account = item.Data as PlayerState;
        if (account != null)
        {
            // Marked before the loop so the loop can skip it by reference; other instances with
            // equal values are still cleared.
            account.IsSelected = true;

            for (int i = 0; i < m_accounts.Count; i++)
            {
                if (m_accounts[i].IsSelected && (object)m_accounts[i] != (object)account)
                {
                    m_accounts[i].IsSelected = false;
                }
            }

            if (account.PlayerId != PlayerState.Current.PlayerId)
            {
                // Screen point scaled by pixels per unit to match the Rect units; widths halve as
                // integers, so a 201-wide item at x 400 starts at 300.
                Vector3 screenPoint = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(item.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
                ConfirmActionDialog.Open(new Rect(screenPoint.x - item.Item.width / 2, screenPoint.y - item.Item.height / 2, (float)item.Item.width, (float)item.Item.height), item.Data as PlayerState);
            }
        }
    }

    /// <summary>
    /// Without BoundEmail, this shows the no-registered-email error. An empty account list does nothing.
    /// </summary>
    private void OnAddClicked(GameObject sender)
    {
        if (PlayerState.Current.BoundEmail != null)
        {
            if (m_accounts.Count > 0)
            {
                // Starts empty, so if no continent qualifies, the Count test below picks the error
                // branch.
                KingdomCandidates kingdomCandidates = new KingdomCandidates();
                kingdomCandidates.candidates = new List<Continent>();
                foreach (Continent continent in BundleOffer.Current.Continents)
                {
                    // A candidate is a ready kingdom not under maintenance and not already held by
                    // a listed account, matched on Code. If none remain, the max-accounts error is
                    // shown.
                    if (continent.IsKingdom && !continent.IsUnderMaintenance && continent.IsReady)
                    {
                        bool taken = false;
                        foreach (PlayerState account in m_accounts)
                        {
                            if (account.Continent.Code == continent.Code)
                            {
                                taken = true;
                                break;
                            }
                        }

                        if (!taken)
                        {
                            kingdomCandidates.candidates.Add(continent);
                        }
                    }
                }

                if (kingdomCandidates.candidates.Count > 0)
                {
                    DialogContext dialogContext = new DialogContext();
                    dialogContext.candidateSet = kingdomCandidates;
                    // names has the same order as candidates, so an index chosen in the dialog
                    // maps to the candidate at that index.
                    dialogContext.names = new string[kingdomCandidates.candidates.Count];
                    for (int i = 0; i < kingdomCandidates.candidates.Count; i++)
                    {
                        dialogContext.names[i] = kingdomCandidates.candidates[i].KingdomNameWithID;
                    }

                    // The dialog is stored in dialogContext so that its close handler can reach
                    // the candidates.
                    dialogContext.dialog = SelectionDialog.Show(Localization.Get(MessageFactory.LookupString(1648886717)), dialogContext.names, 800, 128, -1);
                    // dialogContext carries the candidates and names past this method's return,
                    // until the dialog closes.
                    dialogContext.dialog.OnDialogClosed += new UIDialog.OnDialogClosedHandler(dialogContext.OnSelectionClosed);
                }
                else
                {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_USER_MAX_ACCOUNTS_PER_EMAIL);
                }
            }
        }
        else
        {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_USER_NO_REGISTERED_EMAIL);
        }
    }

    private void SetAccounts(PlayerState[] accounts)
    {
        // Guards the asynchronous path: a reply after disposal changes nothing.
        if (!_isDisposed)
        {
            // Hidden on every call, including the synchronous call from the constructor.
            m_arrow.gameObject.SetActive(false);

            // Cleared first, so a repeated call replaces the accounts rather than appending; a
            // null array leaves the list empty.
            m_accounts.Clear();
            if (accounts != null)
            {
                m_accounts.AddRange(accounts);
            }
        }
    }

    private void OnAccountsReceived(MoveResponse response, PropertyChange reference)
    {
        // A failed response changes nothing: the arrow stays visible and the list stays empty.
        if (BaseResponse.SUCCESS(response))
        {
            SetAccounts(response.Accounts);
        }
    }

    private sealed partial class DialogContext
    {
        /// <summary>
        /// State handed to the dialog's close handler: the dialog, its display names and the
        /// candidates in the same order.
        /// </summary>
        internal SelectionDialog dialog;
        internal string[] names;
        internal KingdomCandidates candidateSet;

        public DialogContext()
        {
        }

        /// <summary>
        /// Pairs an Account with a candidate set and a link back to its owning DialogContext.
        /// </summary>
        private sealed class SelectionContext
        {
            internal Account account;
            internal KingdomCandidates selectedCandidates;
            internal DialogContext parent;

            public SelectionContext()
            {
            }
        }
    }

    /// <summary>
    /// Wraps the candidate list so that DialogContext can hold it; candidates stays null until
    /// OnAddClicked assigns it.
    /// </summary>
    private sealed class KingdomCandidates
    {
        internal List<Continent> candidates;

        public KingdomCandidates()
        {
        }
    }
}
