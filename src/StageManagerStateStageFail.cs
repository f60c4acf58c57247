/*
 * Handles a failed stage on entry: it stops the music, plays the failure jingle outside scenario
 * play and asks the server to retire the quest. In co-op it first leaves the room. Drop items are
 * destroyed rather than collected, and Update never leaves the state itself.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class StageManagerStateStageFail : StageManagerStateBase
{
	public StageManagerStateStageFail(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return 8;
	}

	public override void OnEnter(IState prev)
	{
		Action aAction = delegate
		{
			Singleton<SoundManager>.I.StopBGM();
			if (!Singleton<InGameManager>.I.IsScenario)
			{
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionfaild, isLoop: false);
			}
			RequestQuestRetire();
		};
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (flag)
		{
			Singleton<UIManager>.I.CommonUI.CloseCoopContinueDialog();
			Singleton<UIManager>.I.CommonUI.CloseWaitForContinueDialog();
			// In co-op the music stop, jingle and retire request run only from the LeaveRoom
			// callback.
			Singleton<CoopManager>.I.LeaveRoom(aAction);
		}
		else
		{
			aAction();
		}
		foreach (DropItem dropItem in owner.dropItems)
		{
			Object.Destroy(dropItem.gameObject);
		}
		owner.dropItems.Clear();
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit(IState next)
	{
	}

	private void RequestQuestRetire()
	{
		QuestRetireSendParam questRetireSendParam = new QuestRetireSendParam();
		questRetireSendParam.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
		// On success the returned user status is stored and FailedQuest is called. An error opens
		// a Yes/No dialog, where Yes sends a fresh request through this same method and No changes
		// to the Fatal scene.
		Singleton<NetworkManager>.I.Request(QuestRetireModel.URL, questRetireSendParam, delegate(QuestRetireModel ret)
		{
			App.Network.Error error = ret.Error;
			if (error == App.Network.Error.None)
			{
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<InGameManager>.I.FailedQuest();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestQuestRetire();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}
}
