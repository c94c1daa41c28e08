/// <summary>
/// Action control that labels itself as attacker troops lost and shows in Header2 the unit count
/// summed over every army in the current report, formatted by "(0)" so 1234 becomes "(1234)". It is
/// available only for building type 9 in the player's own city.
/// </summary>
public sealed class TroopTotalsDialog : ActionControlBase
{
	public TroopTotalsDialog(UnityEngine.GameObject prefab, DialogContext context) : base("Battle_Report", prefab, context)
	{
		var uiLabel = UIObject.GetChild<UILocalize>("Text");
		uiLabel.key = "Attacker_Troops_Lost";
		UIObject.GetChild("Header").SetActive(true);
		UIObject.GetChild("Header2").SetActive(true);

		long attkCount = 0;
		foreach (ServiceHub.Model.Army group in PlayerState.Current.Report.Armies)
		{
			attkCount += ServiceHub.Model.Troop.CalculateUnitCount(group.Troops);
		}

		var uis = UIObject.GetChild<UILabel>("Header2");
		uis.text = attkCount.ToString("(0)");
	}

	protected override bool IsAvailable()
	{
		return GetBuilding() != null && GetBuilding().BuildingTypeId == 9 && GetCity().ijo == SlotInfo.CityMode.Own;
	}

	protected override void Execute()
	{
		// With no armies in the report, a brief message is shown instead of the march queue.
		if (PlayerState.Current.Report.Armies.Count > 0)
		{
			MarchQueueDialog.Open(PlayerState.Current);
		}
		else
		{
			MessageBox2.ShowBriefly(Localization.Get("No _Troops_Lost"));
		}
	}

}
