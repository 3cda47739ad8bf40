using System;
using UnityEngine;

/// <summary>
/// One player on one device. The first round on the first level is the tutorial: the move, shoot
/// and jump prompts come before any spawning, and the first unlocked level is offered at once.
/// </summary>
public class SinglePlayer : BaseGameMode
{
	/// <summary>Set when a level got unlocked, so the after-death menu points at level select.</summary>
	public bool AnimateLevelSelectButton { get; set; }

	public bool TutorialMode
	{
		get
		{
			return gpc.LEVEL_ACTUALLY_LOADED == 2 && gpc.PrefKeeper.GetValueCS<bool>("noob at device", true);
		}
	}

	public override void OnLevelSetupReady(LevelSetUp setUp)
	{
		if (!TutorialMode && gpc.TutorialGUIManager)
		{
			gpc.TutorialGUIManager.DeactivateAndDestroy();
		}
		base.OnLevelSetupReady(setUp);
	}

	/// <summary>The tutorial GUI starts the spawning itself once every prompt has been tried (the first time).</summary>
	protected override void StartSpawning()
	{
		if (TutorialMode && gpc.TutorialGUIManager && !ins.StartedSpawningEnemies)
		{
			if (GConst.IsPcMac)
			{
				gpc.TutorialGUIManager.InitializeMac();
			}
			else
			{
				gpc.TutorialGUIManager.Initialize();
			}
		}
		else
		{
			base.StartSpawning();
		}
	}

	public override void StartSpawningMuffins()
	{
		base.StartSpawningMuffins();
		if (TutorialMode && gpc.TutorialGUIManager)
		{
			gpc.TutorialGUIManager.ShowMuffinsText();
		}
	}

	public override void OnPlayerCollectedMuffin(PlayerController pc, MuffinScript muffin)
	{
		if (gpc.TutorialGUIManager)
		{
			gpc.TutorialGUIManager.DeactivateAndDestroy();
		}
		base.OnPlayerCollectedMuffin(pc, muffin);
	}

	/// <summary>Each tutorial message shows once on this device.</summary>
	public void CheckAndShowTutorialMessage(int message)
	{
		string key = "TutMsgShown" + message;
		if (!gpc.PrefKeeper.GetValueCS<bool>(key, false))
		{
			gpc.popUpSystem.AddTutorialMessageWithImage(Language.Instance.GetText("TUTORIAL_MESSAGE_" + message), OnPopUpHideOnClickClicked, gpc.popUpSystem.PopupTutorialWithImage, message, null);
			gpc.popUpSystem.ShowAllMessages();
			gpc.PrefKeeper.SetValueCS<bool>(key, true);
		}
	}

	/// <summary>The tutorial's level-unlocked popup takes the player to the forest at once.</summary>
	public void OnVisitLevelForestClicked(object sender, EventArgs ea)
	{
		OnPopUpHideOnClickClicked(sender, ea);
		PrefsWriter.SetValue<int>("LevelToLoad", 3);
		ApplicationTools.LoadLevelGamePlay();
	}

	public void ShowRateTheGamePopup()
	{
		gpc.popUpSystem.AddPopupWithButtonsMessage(Language.Instance.GetText("RATE_THE_GAME"), new EventHandler[] { OnRateTheGameClicked, OnPopUpHideOnClickClicked }, gpc.popUpSystem.popupRateGame, null);
	}

	void OnRateTheGameClicked(object sender, EventArgs ea)
	{
		OnPopUpHideOnClickClicked(sender, ea);
		Application.OpenURL("market://details?id=com.zenvavo.muffinknight");
	}
}
