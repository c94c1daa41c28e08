/*
 * Shows the owner's stats beside an opponent's in a virtualized list. The constructor sizes the
 * container, binds a list holding one null placeholder row, and then sends a BuildRequest for the
 * owner's UserID. A successful reply carries both stat sets; ResponseLordInfo replaces the
 * placeholder with seven comparison rows, sets the title and refreshes widget depths. A failed
 * reply leaves the placeholder in place.
 */
using System.Collections.Generic;
using UnityEngine;
using ServiceHub.Model;
using Mineria.Data;
using Mineria.Network;
using Mineria.GUI;

public sealed class PlayerStatsControl : UIControl
{
    public PlayerStatsControl(GameObject host, UIDialog dialog) :
        base(MineriaExtensions_UIPanel.Pattern_TestWindow_Dialog, host)
    {
        // The dialog must be an ArenaMessageBuilder, because RequestLordInfo dereferences this
        // cast result to get the owner.
        m_dialog = dialog as ArenaMessageBuilder;

        var screen = ScreenInfo.GetSize();
        var container = UIObject.GetChild<UIWidget>(MineriaExtensions_UIPanel.Pattern_Container);
        // Example: a 1920x1080 screen gives a width of 1340 and y = (1080 - 128) / 2 - 156 = 320.
        container.width = (int)(screen.x - 580f);
        container.transform.localPosition = new Vector3(0f, (screen.y - 128f) / 2f - 156f, 0f);

        {
            m_data = new ObservableList<StatRow>();
            // The single null entry is the only row shown until a reply arrives; ResponseLordInfo
            // clears it.
            m_data.Add(null);

            m_containter = UIObject.GetChild<VirtualizedListView>(MineriaExtensions_UIPanel.Pattern_ListView, MineriaExtensions_UIPanel.Pattern_Container);

            m_containter.Factory = new StatRowFactory(null);
            m_containter.Data = m_data;

            // The request is sent only after Factory and Data are set, so the callback always
            // finds a bound list to fill.
            RequestLordInfo();
        }

    }

    void RequestLordInfo()
    {
        // The reply is routed to OnLordInfoResponse, which filters out failed responses.
        new BuildingTable2().Send(
            new BuildRequest()
            {
                UserId = m_dialog.GetOwner().UserID
            })
            .SetCallback(OnLordInfoResponse);
    }

    #region Attributes

    ArenaMessageBuilder m_dialog;
    VirtualizedListView m_containter;
    ObservableList<StatRow> m_data;

    #endregion

    #region Protected methods

    protected override void _DisposeInternal()
    {
        // The list view is released before base disposal runs.
        PrefabUtils.ReleaseObject(ref m_containter);

        base._DisposeInternal();
    }

    #endregion

    #region Private methods

    void ResponseLordInfo(PlayerStats2 self, OpponentStats opponent)
    {
        // A reply can arrive after the control has been disposed; in that case nothing is touched.
        if (_isDisposed)
            return;

        m_data.Clear();

        // Rows are collected in a separate list first and then added to the observable list with
        // one AddRange call.
        var data = new List<StatRow>();

        // Each row pairs the owner's value (Value) with the opponent's value (CompareValue) for
        // the same field.
        data.Add(new StatRow()
        {
            Title = Localization.Get(Desc_ID.UserInfoOrder_Lord),
            Value = self.LordLevel,
            CompareValue = opponent.LordLevel
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(Desc_ID.UserInfoOrder_VipLevel),
            Value = self.VipLevel,
            CompareValue = opponent.VipLevel,
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(Desc_ID.Text_Rank),
            Value = self.Rank,
            CompareValue = opponent.Rank
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(Desc_ID.Text_Icon),
            Value = self.Icon,
            CompareValue = opponent.Icon,
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(MessageFactory.LookupString(1648901221)),
            Value = self.Value5,
            CompareValue = opponent.Value5,
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(MessageFactory.LookupString(1648901168)),
            Value = self.Value6,
            CompareValue = opponent.Value6,
        });

        data.Add(new StatRow()
        {
            Title = Localization.Get(MessageFactory.LookupString(1648902081)),
            Value = self.Value7,
            CompareValue = opponent.Value7,
        });

        m_data.AddRange(data);

        UIObject.GetChild<UILabel>(
            MineriaExtensions_UIPanel.Pattern_Title,
            MineriaExtensions_UIPanel.Pattern_Label).text = Localization.Get(Desc_ID.Dialog_Friend);

        // Depths are recomputed last, after the rows and the title have been changed.
        DepthSorter.UpdateDepths(UIObject);
    }

    void OnLordInfoResponse(BuildResponse response, PropertyChange change)
    {
        if (BaseResponse.SUCCESS(response))
            ResponseLordInfo(response.SelfStats, response.TargetStats);
    }

    #endregion
}
