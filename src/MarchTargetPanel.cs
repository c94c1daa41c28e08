/*
 * Builds one clickable entry that pairs a map cell with either a SlotInfo or an Army. Each
 * constructor sets only one of the two, and the methods branch on whichever is non-null.
 * CanReachTarget decides reachability from the continents. GetTravelSeconds and GetDistance
 * measure between the cell's centre and the pair's point. _Initialize fills the labels, greys out
 * an unreachable entry and adds a camp icon. The click handler runs its checks and then opens
 * TroopSendDialog.
 */
using System;
using Mineria.Data;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

public sealed class MarchTargetPanel : UIControl
{
	private SlotInfo kingdom;
	private Army army;
	private MapCell armyPlace;
	private bool stationed;
	private bool reinforcement;
	private GameObject attackIcon;

	public MarchTargetPanel(GameObject prefab_ui, SlotInfo kingdom, MapCell armyPlace, bool stationed, bool reinforcement) : base("_AssaultTargetUI", prefab_ui)
	{
		this.kingdom = kingdom;
		this.armyPlace = armyPlace;
		this.stationed = stationed;
		this.reinforcement = reinforcement;
		_Initialize();
	}
	public MarchTargetPanel(GameObject prefab_ui, Army army, MapCell armyPlace, bool stationed, bool reinforcement) : base("_AssaultArmyUI", prefab_ui)
	{
		this.army = army;
		this.armyPlace = armyPlace;
		this.stationed = stationed;
		this.reinforcement = reinforcement;
		_Initialize();
	}
	/// <summary>
	/// The &amp;&amp; binds tighter than ||. A target is reachable when IsSame accepts the source
	/// continent, or when this continent is open for war and cross-kingdom operation is enabled.
	/// </summary>
	public bool CanReachTarget()
	{
		// Stays false when armyPlace is null or when neither kingdom nor army is set.
		bool isClickable = false;
		if (armyPlace != null)
		{
			if (kingdom != null)
			{
				isClickable = (armyPlace.Continent.IsSame(kingdom.Continent) || armyPlace.Continent.IsCurrentlyOpenForWar && ConfigData.Current.CrossKingdomArmyOperationEnabled);
			}
			else if (army != null)
			{
				isClickable = (armyPlace.Continent.IsSame(army.Continent) || armyPlace.Continent.IsCurrentlyOpenForWar && ConfigData.Current.CrossKingdomArmyOperationEnabled);
			}
		}
		return isClickable;
	}
	public float GetTravelSeconds()
	{
		float moveDuration = 0f;
		if (CanReachTarget())
		{
			if (armyPlace != null)
			{
				if (kingdom != null)
				{
					// The last argument is !stationed, so stationed and non-stationed marches are
					// timed differently.
					moveDuration = (float)PlayerState.Current.GetMarchTime(armyPlace.CenterMapPoint, kingdom.MapPoint, !stationed).TotalSeconds;
				}
				else if (army != null)
				{
					moveDuration = (float)PlayerState.Current.GetMarchTime(armyPlace.CenterMapPoint, army.CurrentDisplayMapPoint, !stationed).TotalSeconds;
				}
			}
		}
		else
		{
			// When the target is unreachable, the time is measured instead on the default map from
			// (0, 0) to (kxw, kxx). _Initialize never calls this path, because it calls
			// GetTravelSeconds only when reachable.
			LocatedPointF from = new LocatedPointF
			{
				Map = BundleOffer.Current.Default,
				X = 0f,
				Y = 0f
			};
			LocatedPointF to = new LocatedPointF
			{
				Map = BundleOffer.Current.Default,
				X = BundleOffer.Current.kxw,
				Y = BundleOffer.Current.kxx
			};
			moveDuration = (float)PlayerState.Current.GetMarchTime(from, to, !stationed).TotalSeconds;
		}
		return moveDuration;
	}
	public float GetDistance()
	{
		float distance = 0f;
		if (CanReachTarget())
		{
			if (armyPlace != null)
			{
				if (kingdom != null)
				{
					distance = (float)DimensionHelper.Distance((PointF)armyPlace.CenterMapLocation, (PointF)kingdom.MapLocation);
				}
				else if (army != null)
				{
					distance = (float)DimensionHelper.Distance((PointF)armyPlace.CenterMapLocation, (PointF)army.CurrentDisplayLocation);
					// For a cell of Type 8, a distance under 1 counts as 0.
					if (armyPlace.Type == 8 && distance < 1f)
					{
						distance = 0f;
					}
				}
			}
		}
		else
		{
			// Uses the same fallback span as GetTravelSeconds, from (0, 0) to (kxw, kxx).
			distance = (float)DimensionHelper.Distance(new PointF(0f, 0f), new PointF((float)BundleOffer.Current.kxw, (float)BundleOffer.Current.kxx));
		}
		return distance;
	}
	private void _Initialize()
	{
		if (kingdom != null)
		{
			MineriaExtensions.GetChild<UILabel>(base.UIObject, "CapitalLabel").text = kingdom.DisplayName;
			MineriaExtensions.GetChild<UILabel>(base.UIObject, "TroopCountLabel").text = $"{kingdom.TotalTroopCount:N0}";
		}
		else
		{
			// This branch runs whenever kingdom is null, so it relies on the Army constructor
			// having been used.
			MineriaExtensions.GetChild<UILabel>(base.UIObject, "CapitalLabel").text = army.Name;
			MineriaExtensions.GetChild<UILabel>(base.UIObject, "TroopCountLabel").text = $"{army.TotalUnitCount:N0}";
			base.UIObject.GetComponent<UIPrefabLoader>().Prefab = army.ArmyIcon;
			UISprite component = base.UIObject.GetComponent<UISprite>();
			string spriteName;
			// Armies led by a hero get the hero target sprite, and all others get the army sprite.
			if (army.Hero != null)
			{
				spriteName = "IconHeroTarget";
			}
			else
			{
				spriteName = "IconArmyTarget";
			}
			component.spriteName = spriteName;
		}
		UILabel child = MineriaExtensions.GetChild<UILabel>(base.UIObject, "LengthLabel");
		if (CanReachTarget())
		{
			float moveDuration = GetTravelSeconds();
			UILabel obj = child;
			string text;
			// A positive duration is shown as a time. A duration of zero or less shows a localized
			// text instead.
			if (moveDuration > 0f)
			{
				text = TimeFormatter.Format(TimeSpan.FromSeconds(moveDuration));
			}
			else
			{
				text = Localization.Get("S_00_012_001");
			}
			obj.text = text;
			child.color = UnityEngine.Color.white;
		}
		else
		{
			child.text = Localization.Get("S_05_009_011");
			child.color = DialogHelper.GetOrangeColor();
			// Unreachable entries get orange text and a greyed-out UI. They stay clickable, and
			// Assault then shows the cross-kingdom error.
			MineriaExtensions.Grayscale(base.UIObject, true);
		}
		// Releases any earlier icon before adding a new one, so at most one attack icon is
		// attached.
		PrefabUtils.ReleaseObject(ref attackIcon);
		if (army != null && army.IsCamping && army.Target != null)
		{
			// Target types 6, 7, 17 and 19 each add their own icon at a slightly different offset.
			// Type 18 and every other type add none.
			switch (army.Target.Type)
			{
			case 6:
				attackIcon = PrefabUtils.AddPrefabChild("T_DeployKindBattleIcon", base.UIObject);
				attackIcon.transform.localPosition = new Vector3(-50f, 50f, 0f);
				break;
			case 7:
				attackIcon = PrefabUtils.AddPrefabChild("T_DeployKindReinforceIcon", base.UIObject);
				attackIcon.transform.localPosition = new Vector3(-45f, 50f, 0f);
				break;
			case 17:
				attackIcon = PrefabUtils.AddPrefabChild("T_DeployKindCampaignIcon", base.UIObject);
				attackIcon.transform.localPosition = new Vector3(-40f, 50f, 0f);
				break;
			case 19:
				attackIcon = PrefabUtils.AddPrefabChild("T_DeployKindRaidIcon", base.UIObject);
				attackIcon.transform.localPosition = new Vector3(-50f, 46f, 0f);
				break;
			case 18:
				break;
			}
			if (attackIcon != null)
			{
				UISprite component2 = attackIcon.GetComponent<UISprite>();
				if (component2 != null)
				{
					// Depth 30 sets the icon's draw order relative to the panel's other widgets.
					component2.depth = 30;
				}
			}
		}
		MineriaExtensions.GetEventListener(base.UIObject).onClick = Assault;
	}
	private void Assault(GameObject listener)
	{
		// Checks run in this order, and the first failing one shows its message and stops. For a
		// kingdom, an attack on it comes first, then a troop count of zero or less, then a send
		// already in progress. An army is checked only for being under attack.
		if (!CanReachTarget())
		{
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ARMY_CROSS_KINGDOM);
		}
		else if (kingdom != null)
		{
			if (kingdom.IsUnderAttack)
			{
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_SOURCE_UNDER_ATTACK);
			}
			else if (kingdom.TotalTroopCount <= 0)
			{
				MessageBox2.ShowUntilTapped(Localization.Get("S_00_012_002"));
			}
			else if (!Army.IsSendingArmyOngoing)
			{
				// Light-dismiss dialogs are cleared just before the send dialog opens.
				UIDialog.ClearLightDismissDialogs();
				TroopSendDialog.ShowDialog(armyPlace, kingdom, stationed, reinforcement);
			}
			else
			{
				MessageBox2.ShowBriefly(Localization.Get("S_00_012_003"));
			}
		}
		else if (army != null)
		{
			if (MapViewManager.Instance.IsArmyUnderAttack(army))
			{
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_SOURCE_UNDER_ATTACK);
			}
			else
			{
				UIDialog.ClearLightDismissDialogs();
				TroopSendDialog.ShowDialog(armyPlace, army, stationed, reinforcement);
			}
		}
	}
}
