/*
 * TimedEntry is a row type ordered by timestamp, with the Order column as the tie-breaker.
 * ResearchCostButton is a dialog action that lets the player finish the current research by paying
 * gems. Its constructor fills a label with the remaining research seconds and colors it red when
 * the player's gems are fewer than that number. IsAvailable and Execute read the same
 * PlayerState.Current.TechnologyInResearch value that the constructor used.
 */
using System;
using Mineria.GUI;
using UnityEngine;

public sealed class TimedEntry : IComparable<TimedEntry>
{
	[Column("A")]
	public System.DateTime Timestamp;

	[Column("B")]
	public int Priority;

	[Column("C")]
	public string Label;

	[Column("D")]
	public int Order;

	[Exposed]
	public Type ElementType;

	public TimedEntry()
	{
	}

	/// <summary>
	/// Earlier timestamps sort first, and equal timestamps fall back to Order. For example, two
	/// entries at the same instant with Order 5 and 2 compare as 3, so the Order 2 entry sorts
	/// first.
	/// </summary>
	public int CompareTo(TimedEntry other)
	{
		if (Timestamp < other.Timestamp)
		{
			return -1;
		}
		if (Timestamp > other.Timestamp)
		{
			return 1;
		}
		return Order - other.Order;
	}
}

public sealed class ResearchCostButton : ActionControlBase
{
	public ResearchCostButton(GameObject ui, DialogContext context) : base(MessageFactory.LookupString(1648888603), ui, context)
	{
		UILabel uILabel = MineriaExtensions.FindChildComponentByName<UILabel>(UIObject, MessageFactory.LookupString(1648912591));
		long num;
		if (PlayerState.Current.TechnologyInResearch != null)
		{
			// Remaining seconds are clamped at zero, so research whose ready time has already
			// passed shows 0 rather than a negative value.
			num = Math.Max(0L, (long)(PlayerState.Current.TechnologyInResearch.UpgradeReady - ServerClock.UtcNow()).TotalSeconds);
		}
		else
		{
			num = 0L;
		}
		long num2 = num;
		uILabel.text = num2.ToString(MessageFactory.LookupString(1648886847));
		UILabel uILabel2 = uILabel;
		UnityEngine.Color color;
		// The gem count is compared directly with the seconds, so 120 seconds left with 100 gems
		// turns the label red.
		if (PlayerState.Current.Gem < num2)
		{
			color = UnityEngine.Color.red;
		}
		else
		{
			color = UnityEngine.Color.white;
		}
		uILabel2.color = color;
	}

	protected override bool IsAvailable()
	{
		// The action is offered only when all of these hold: a building of type 10 that is not
		// upgrading, the player's own city, and research in progress.
		if (GetBuilding() != null && GetBuilding().BuildingTypeId == 10L && !GetBuilding().IsUpgrading)
		{
			return GetCity().ijo == SlotInfo.CityMode.Own && PlayerState.Current.TechnologyInResearch != null;
		}
		return false;
	}

	protected override void Execute()
	{
		if (PlayerState.Current.TechnologyInResearch != null)
		{
			GetCity().FinishResearchWithGems(PlayerState.Current, GetBuilding(), PlayerState.Current.TechnologyInResearch.TypeId);
		}
	}
}
