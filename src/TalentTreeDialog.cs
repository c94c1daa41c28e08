using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Hosted dialog of one talent tree of the hero (kind 1: PvP, 2: monster points): a button a talent, in
/// the table's rows. A tap spends the tree's free points on the talent's next level (AddSkillPoints).
/// </summary>
public sealed class TalentTreeDialog : UIDialog, IHostedDialog, IHostedDialogBackAction
{
    private int[][] rows;
    private Hero hero;
    private int kind;

    public UIDialog Dialog { get { return this; } }
    public IHostedDialogBackAction BackAction { get { return this; } }
    public System.Type DialogType { get { return GetType(); } }
    public bool OnBack(IHostingDialog host) { return true; }

    public void OnRemoved(IHostingDialog host, IHostedDialog next)
    {
        // When another dialog covers this one, it is only hidden so GoBack can show it again. When
        // it is removed with nothing after it, it is disposed.
        if (next != null)
            DialogObject.SetActive(false);
        else
            Dispose();
    }

    public IHostedDialog GoBack(IHostingDialog host, IHostedDialog previous)
    {
        DialogObject.SetActive(true);
        // Points or levels may have changed while the dialog was hidden.
        Refresh();
        return this;
    }

    public static TalentTreeDialog Show(IHostingDialog host, int[][] rows, Hero hero, int kind)
    {
        TalentTreeDialog dialog = CreateDialog<TalentTreeDialog>(host, "Dialog/TalentTree", rows, hero, kind);
        host.HostDialog(dialog);
        return dialog;
    }

    private void _InitializeDialog(int[][] rows, Hero hero, int kind)
    {
        this.rows = rows;
        this.hero = hero;
        this.kind = kind;
        for (int row = 0; row < rows.Length; row++)
            foreach (int talent in rows[row])
            {
                int index = talent;
                // The tap acts on the talent index alone; the row is used only to find the button.
                UIEventListener.Get(TalentButton(row, index)).onClick = sender => Spend(index);
            }
        Refresh();
    }

    private GameObject TalentButton(int row, int talent)
    {
        return DialogObject.GetChild("Row" + row, "Talent" + talent);
    }

    private int FreePoints
    {
        // Any kind other than 1 reads the monster points.
        get { return kind == 1 ? hero.PvPPoints : hero.MonsterPoints; }
    }

    private bool CanSpend(TalentNode node)
    {
        TalentLevelInfo next = node.NextLevelInfo;
        // A talent can be spent on only if it has a next level, that level is unlocked, and its
        // cost fits the free points.
        return next != null && !node.IsNextLevelLocked && next.Points <= FreePoints;
    }

    private void Spend(int talent)
    {
        TalentNode node = hero.Units[talent];
        // Buttons are only grayed, not disabled, so the check is repeated on each tap.
        if (!CanSpend(node))
            return;
        new SyncRequest().Send(new ArmyRequestPayload { SkillIndex = talent }).SetCallback((reply, connection) =>
        {
            if (!BaseResponse.SUCCESS(reply))
                return;
            // The level rises only after the server accepts. The model changes even if the dialog
            // has closed, but the display is only redrawn while the dialog still exists.
            node.Level++;
            if (!IsDisposed)
                Refresh();
        });
    }

    private void Refresh()
    {
        DialogObject.GetChild<UILabel>("Points").text = FreePoints.ToString();
        for (int row = 0; row < rows.Length; row++)
            foreach (int talent in rows[row])
            {
                TalentNode node = hero.Units[talent];
                GameObject button = TalentButton(row, talent);
                button.GetChild<UILabel>("Name").text = Localization.Get(node.Info.Name);
                button.GetChild<UILabel>("Level").text = node.Level + "/" + node.MaxLevel;
                button.Grayscale(!CanSpend(node));
            }
    }
}
