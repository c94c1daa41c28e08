using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A battle's report, as DataResponse carries it: where it was fought (jkx the attacker's cell id,
/// jko the target's, jka the target cell), the lord attacked (jkd), each side's troops lost (jkm the
/// attacker's, jkn the defender's) and extra troops (jkv, jkw), the buildings hit (jkt), the heroes
/// (jla, jlb), the bonuses in force (jkr, jks), the resources taken (jkg gold, jkh crystal, jki
/// mithril), the power each side lost (jkc, jkj) with the attacker's bonus (jky), the battle points
/// (jld, jle) and a message (jkz). Winner is 1 when the attacker won, 2 when the defender did.
/// </summary>
public sealed class BattleReport2
{
    public string Id;
    public string Attacker;
    public int Winner;
    public string jkx, jko, jkz, BattlePointsIcon;
    public MapCell jka;
    public LordInfo jkd;
    public Troop[] jkm, jkn;
    public Troop[] jkv = new Troop[0], jkw = new Troop[0];
    public BuildingInfo[] jkt;
    public ReportHero jla, jlb;
    public int[] jkr, jks;
    public long jkg, jkh, jki, jkc, jkj;
    public int jky, jld, jle;
    public bool IsRevivable;

    /// <summary>Whether the lord is the attacker, whose side the report shows on the left.</summary>
    public bool IsAttacker(string lordId)
    {
        return lordId == Attacker;
    }

    /// <summary>The outcome for the lord: 1 won, 2 lost.</summary>
    public int GetOutcome(string lordId)
    {
        return (Winner == 1) == IsAttacker(lordId) ? 1 : 2;
    }

    public static string GetOutcomeText(int outcome)
    {
        return Localization.Get(outcome == 1 ? "BattleResult_Victory" : "BattleResult_Defeat");
    }

    public static Color GetOutcomeColor(int outcome)
    {
        return outcome == 1 ? DialogHelper.GetGreenColor() : DialogHelper.GetRedColor();
    }
}
