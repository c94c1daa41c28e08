/*
 * Builds a panel of three stacked bonus lists, sized from the screen. Each list is filled from
 * GetBonuses with a different type number (2, 1, 0) and then placed top to bottom with 20-unit
 * gaps, and the card list's height grows to fit them. The three lists are released before base
 * disposal.
 */
using System.Collections.Generic;
using UnityEngine;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Data;

public sealed class BonusPanel : UIControl
{
    private BonusList m_myPowerList;
    private BonusList m_levelBonusList;
    private BonusList m_recoveryBonusList;

    public BonusPanel(GameObject parent, UIDialog dialog)
    : base(MessageFactory.LookupString(1648944584), parent)
    {
        Vector2 screenSize = ScreenInfo.GetSize();
        UIWidget cardList = MineriaExtensions.GetChild<UIWidget>(UIObject, MessageFactory.LookupString(1648918057));
        // Leaves 580 units of the screen width unused; 1920 gives 1340.
        cardList.width = (int)(screenSize.x - 580f);
        // Centred in the height left after a 128-unit band; 1080 gives 476.
        cardList.transform.localPosition = new Vector3(0f, (screenSize.y - 128f) / 2f, 0f);

        m_myPowerList = new BonusList(MineriaExtensions.GetChild<UIWidget>(cardList, new object[] { MessageFactory.LookupString(1648944613) }));
        m_levelBonusList = new BonusList(MineriaExtensions.GetChild<UIWidget>(cardList, new object[] { MessageFactory.LookupString(1648944532) }));
        m_recoveryBonusList = new BonusList(MineriaExtensions.GetChild<UIWidget>(cardList, new object[] { MessageFactory.LookupString(1648944518) }));

        UIWidget myPowerWidget = m_myPowerList.GetRoot();
        // Each list is 70 units narrower than the card list; 1340 gives 1270.
        int width = cardList.width - 70;
        m_recoveryBonusList.GetRoot().width = width;
        m_levelBonusList.GetRoot().width = width;
        myPowerWidget.width = width;

        // Filled before layout, so the heights read below are those of the filled lists.
        m_myPowerList.SetBonuses(GetBonuses(2));
        m_levelBonusList.SetBonuses(GetBonuses(1));
        m_recoveryBonusList.SetBonuses(GetBonuses(0));

        // Stacking starts at -56, and each list moves y down by its height plus 20. Heights 100,
        // 200 and 50 give positions -56, -176 and -396, and a final y of -466.
        int y = -56;
        m_myPowerList.GetRoot().transform.localPosition = new Vector3(0f, (float)y, 0f);
        y -= m_myPowerList.GetRoot().height + 20;
        m_levelBonusList.GetRoot().transform.localPosition = new Vector3(0f, (float)y, 0f);
        y -= m_levelBonusList.GetRoot().height + 20;
        m_recoveryBonusList.GetRoot().transform.localPosition = new Vector3(0f, (float)y, 0f);
        y -= m_recoveryBonusList.GetRoot().height + 20;
        // Covers the whole stack plus 32; a y of -466 gives 498.
        cardList.height = 32 - y;
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref m_myPowerList);
        PrefabUtils.ReleaseObject(ref m_levelBonusList);
        PrefabUtils.ReleaseObject(ref m_recoveryBonusList);

        base._DisposeInternal();
    }

    /// <summary>
    /// Takes the entries of GuildData.Current.gmm whose jmm equals bonusType, keyed by jmj, with
    /// the player's Bonus value at that index. Entries are skipped when Bonus is null or jmj is
    /// past its end; a repeated jmj throws from Dictionary.Add.
    /// </summary>
    private Dictionary<int, int> GetBonuses(int bonusType)
    {
        Dictionary<int, int> bonuses = new Dictionary<int, int>();
        foreach (BonusCalculator bonus in GuildData.Current.gmm)
        {
            if (bonus.jmm == bonusType && PlayerState.Current.Bonus != null && bonus.jmj < PlayerState.Current.Bonus.Length)
            {
                bonuses.Add(bonus.jmj, PlayerState.Current.Bonus[bonus.jmj]);
            }
        }
        return bonuses;
    }
}
