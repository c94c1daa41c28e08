/*
 * Shows a single quest with one button. A completed quest gets a confirm button, and any other or
 * missing quest gets a cancel button that is grayed unless the quest counts as completed. Either
 * button calls its optional callback with the quest index and then closes the dialog.
 */
using System;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Dialog to see a quest with a single action button.
/// </summary>
public sealed class QuestDialog : ButtonDialog
{
	public Action<int> OnConfirm;
	public Action<int> OnCancel;
	private int QuestIndex;

	private void confirm()
	{
		if (OnConfirm != null)
		{
			OnConfirm(QuestIndex);
		}
		CloseDialog();
	}

	private void cancel()
	{
		if (OnCancel != null)
		{
			OnCancel(QuestIndex);
		}
		CloseDialog();
	}

	protected void _InitializeDialog(Rect rect, int questId)
	{
		_backgroundMode = BackgroundMode.LightDismiss;
		_fullScreenEffect = FullScreenEffect.Disabled;
		_animation = AnimationType.Expand;
		// Stored so that both button handlers and the highlight setup act on the same quest.
		QuestIndex = questId;
		ButtonEntry[] buttons = null;
		Quest quest = GetQuest(questId);

		// A null quest, from a bad index or absent quest data, falls through to the cancel button.
		if (quest != null && quest.IsCompleted)
		{
			buttons = new ButtonEntry[]
			{
				new ButtonEntry { TextKey = MessageFactory.LookupString(1648932494), Clicked = confirm }
			};
		}
		else
		{
			buttons = new ButtonEntry[]
			{
				new ButtonEntry { TextKey = MessageFactory.LookupString(1648932526), Clicked = cancel, Setup = QuestButtonDialogHighlightBehavior }
			};
		}

		SetTitle(Localization.Get(MessageFactory.LookupString(1648886014)));
		PlaceButtons(rect, CreateButtons(DialogObject, buttons), 16f, 12f, 20f, 6f, ButtonLayout.Default);
	}

	private Quest GetQuest(int index)
	{
		Quest quest = null;
		// Guards against a negative index, null containers and overrun; for example, index 3 with
		// three quests returns null.
		if (index >= 0 && PlayerState.Current.Quests != null && PlayerState.Current.Quests.Quests != null && index < PlayerState.Current.Quests.Quests.Length)
		{
			quest = PlayerState.Current.Quests.Quests[index];
		}
		return quest;
	}

	public static QuestDialog Create(Rect rect, int questIndex)
	{
		return UIDialog.CreateDialog<QuestDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), rect, questIndex);
	}

	void QuestButtonDialogHighlightBehavior(GameObject target)
	{
		ServerErrorCode code;

		// The button is grayed when quest data is missing or HaveCompletedQuest returns false; the
		// error code is ignored.
		MineriaExtensions.Grayscale(target, PlayerState.Current.Quests == null || !PlayerState.Current.Quests.HaveCompletedQuest(this.QuestIndex, out code));
	}
}
