/*
 * Lays out one row that shows a lord, with optional VIP badge, guild emblem, faction symbol and
 * name labels, packed left to right. The constructor scans the root's direct children and caches
 * the known widgets by object name. It records the original size and position of the guild sprite
 * and the original color of the guild-name label so they can be restored later. SetLord stores the
 * data and triggers OnDataUpdated, which switches widgets on or off and fills them in.
 * RecalculateObjectsPosition then repositions every active child. SetShowContinentName only takes
 * effect on the next SetLord call, because it does not refresh the view itself.
 */
using System.Collections.Generic;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

public sealed class LordEntryView
{
	private UILabel vipLevelLabel;

	private UISprite guildBGSprite;

	private UISprite symbolSprite;

	private UILabel memberName;

	private UILabel guildMemberName;

	private UILabel semiNameLabel;

	private Color allianceMemberColor;

	private Vector2 guildBGSpriteSize;

	private float guildBGSpriteYPos;

	private List<GameObject> childrenObjectList;

	private GameObject rootGameObject;

	private LordInfo playerInfo;

	private bool showContinentName;

	public LordEntryView(GameObject parentGO)
	{
		rootGameObject = parentGO;
		childrenObjectList = new List<GameObject>();
		// Every child is added to childrenObjectList in transform order, whether or not its name
		// matched. This order is the left-to-right order used by the layout.
		for (int i = 0; i < parentGO.transform.childCount; i++)
		{
			GameObject gameObject = parentGO.transform.GetChild(i).gameObject;
			string name = gameObject.name;
			if (name == MessageFactory.LookupString(1648939045))
			{
				vipLevelLabel = MineriaExtensions.GetChild<UILabel>(gameObject, MessageFactory.LookupString(1648940000));
			}
			else if (name == MessageFactory.LookupString(1648937302))
			{
				guildBGSprite = gameObject.GetComponent<UISprite>();
				// The prefab's size and y position are saved so a guild emblem can restore them
				// after a system account has overridden them.
				guildBGSpriteSize = new Vector2(guildBGSprite.width, guildBGSprite.height);
				guildBGSpriteYPos = guildBGSprite.transform.localPosition.y;
			}
			else if (name == MessageFactory.LookupString(1648912409))
			{
				guildMemberName = gameObject.GetComponent<UILabel>();
				allianceMemberColor = guildMemberName.color;
			}
			else if (name == MessageFactory.LookupString(1648939055))
			{
				semiNameLabel = gameObject.GetComponent<UILabel>();
			}
			else if (name == MessageFactory.LookupString(1648939999))
			{
				memberName = gameObject.GetComponent<UILabel>();
			}
			else if (name == MessageFactory.LookupString(1648939983))
			{
				symbolSprite = gameObject.GetComponent<UISprite>();
			}
			childrenObjectList.Add(gameObject);
		}
		RecalculateObjectsPosition();
	}

	public GameObject GetRoot()
	{
		return rootGameObject;
	}

	public LordInfo GetLord()
	{
		return playerInfo;
	}

	public void SetLord(LordInfo data)
	{
		playerInfo = data;
		OnDataUpdated();
	}

	public bool GetShowContinentName()
	{
		return showContinentName;
	}

	public void SetShowContinentName(bool value)
	{
		showContinentName = value;
	}

	private void OnDataUpdated()
	{
		if (vipLevelLabel != null)
		{
			// The badge's parent object is toggled, not the label itself. It appears only for VIP
			// level 4 and above.
			if (playerInfo != null && playerInfo.VIPLevel > 3)
			{
				vipLevelLabel.transform.parent.gameObject.SetActive(true);
				vipLevelLabel.text = MineriaExtensions.ToRomanString(playerInfo.VIPLevel);
			}
			else
			{
				vipLevelLabel.transform.parent.gameObject.SetActive(false);
			}
		}
		if (guildBGSprite != null)
		{
			// A system account gets a fixed 60×58 sprite at y -14. This branch is checked before
			// the guild branch, so it wins even when GuildInfo is set.
			if (playerInfo != null && playerInfo.IsSystemAccount)
			{
				guildBGSprite.gameObject.SetActive(true);
				guildBGSprite.spriteName = MessageFactory.LookupString(1648940011);
				guildBGSprite.width = 60;
				guildBGSprite.height = 58;
				Vector3 localPosition = guildBGSprite.transform.localPosition;
				localPosition.y = -14f;
				guildBGSprite.transform.localPosition = localPosition;
			}
			else if (playerInfo != null && playerInfo.GuildInfo != null)
			{
				guildBGSprite.gameObject.SetActive(true);
				guildBGSprite.spriteName = playerInfo.GuildInfo.GuildRankIcon;
				guildBGSprite.width = (int)guildBGSpriteSize.x;
				guildBGSprite.height = (int)guildBGSpriteSize.y;
				Vector3 localPosition2 = guildBGSprite.transform.localPosition;
				localPosition2.y = guildBGSpriteYPos;
				guildBGSprite.transform.localPosition = localPosition2;
			}
			else
			{
				guildBGSprite.gameObject.SetActive(false);
			}
		}
		if (symbolSprite != null)
		{
			if (playerInfo != null && !playerInfo.IsSystemAccount)
			{
				symbolSprite.spriteName = playerInfo.FactionSymbol;
				symbolSprite.gameObject.SetActive(true);
			}
			else
			{
				symbolSprite.gameObject.SetActive(false);
			}
		}
		if (guildMemberName != null)
		{
			guildMemberName.gameObject.SetActive(true);
			// The saved color is reapplied first, so a row reused after showing a system account
			// does not keep the blue color.
			guildMemberName.color = allianceMemberColor;
			if (playerInfo != null)
			{
				guildMemberName.text = playerInfo.NameWithShortCode;
				if (playerInfo.IsSystemAccount)
				{
					guildMemberName.color = DialogHelper.GetBlueColor();
				}
			}
			else
			{
				guildMemberName.text = Localization.Get(MessageFactory.LookupString(1648939905));
			}
		}
		if (memberName != null)
		{
			if (playerInfo != null)
			{
				memberName.gameObject.SetActive(true);
				memberName.text = playerInfo.Name;
				// A continent prefix is added only when the option is on and the lord's continent
				// is known and differs from the current player's.
				if (GetShowContinentName() && playerInfo.Continent != null && playerInfo.Continent != PlayerState.Current.Continent)
				{
					memberName.text = string.Format(MessageFactory.LookupString(1648901624), playerInfo.Continent.Name, memberName.text);
				}
			}
			else
			{
				memberName.gameObject.SetActive(false);
			}
		}
		if (semiNameLabel != null)
		{
			if (playerInfo != null)
			{
				semiNameLabel.gameObject.SetActive(true);
				semiNameLabel.text = playerInfo.NameWithGuild;
			}
			else
			{
				semiNameLabel.gameObject.SetActive(false);
			}
		}
		RecalculateObjectsPosition();
	}

	/// <summary>
	/// Packs active children from x = 0, leaving a 16-unit gap after each one, and skips inactive
	/// children. For example, with active widths of 100 and 50 and no adjustment, the children land
	/// at x = 0 and x = 116.
	/// </summary>
	private void RecalculateObjectsPosition()
	{
		int num = 0;
		for (int i = 0; i < childrenObjectList.Count; i++)
		{
			if (childrenObjectList[i].activeSelf)
			{
				Vector3 localPosition = childrenObjectList[i].transform.localPosition;
				localPosition.x = num + CalcAdjustedPosX(childrenObjectList[i]);
				childrenObjectList[i].transform.localPosition = localPosition;
				num += CalcWidthOfObj(childrenObjectList[i]) + 16;
			}
		}
	}

	/// <summary>
	/// The symbol and the non-system guild emblem are shifted 16 left. Together with the 32
	/// subtracted in CalcWidthOfObj, this overlaps them with their neighbours.
	/// </summary>
	private int CalcAdjustedPosX(GameObject obj)
	{
		int result = 0;
		string name = obj.name;
		if (name == MessageFactory.LookupString(1648937302))
		{
			if (playerInfo != null && playerInfo.IsSystemAccount)
			{
				result = 0;
			}
			else
			{
				result = -16;
			}
		}
		else if (name == MessageFactory.LookupString(1648939983))
		{
			result = -16;
		}
		return result;
	}

	private int CalcWidthOfObj(GameObject obj)
	{
		int spacingX = 0;
		string name = obj.name;
		if (name == MessageFactory.LookupString(1648939045))
		{
			// This branch measures the cached vipLevelLabel, not obj, scales it by its x scale and
			// adds 82 for the badge around it.
			spacingX = (int)(vipLevelLabel.width * vipLevelLabel.transform.localScale.x) + 82;
		}
		else if (name == MessageFactory.LookupString(1648939983))
		{
			spacingX = GetWidthFromWidget(obj) - 32;
		}
		else if (name == MessageFactory.LookupString(1648937302))
		{
			if (playerInfo != null && playerInfo.IsSystemAccount)
			{
				spacingX = GetWidthFromWidget(obj);
			}
			else
			{
				spacingX = GetWidthFromWidget(obj) - 32;
			}
		}
		else
		{
			spacingX = GetWidthFromWidget(obj);
		}
		return spacingX;
	}

	private int GetWidthFromWidget(GameObject obj)
	{
		int result = 0;
		UILocalize component = obj.GetComponent<UILocalize>();
		if (component != null)
		{
			// Sends the looked-up message to the object first, when it has a UILocalize component,
			// so that handlers run before the width is read.
			obj.SendMessage(MessageFactory.LookupString(1648892899));
		}
		UIWidget component2 = obj.GetComponent<UIWidget>();
		if (component2 != null)
		{
			// The width is multiplied by the x scale, so a 200-wide widget at scale 0.5 counts as
			// 100.
			result = (int)(component2.width * component2.transform.localScale.x);
		}
		return result;
	}
}
