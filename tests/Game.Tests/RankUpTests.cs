// The rank-up notice (UI_RankUp, with the buildings it opens) and the class-up notice
// (UI_ClassUp), opened as the quest result and the town open them.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RankUpTests
{
	static BuildingCompleteModel.OpenBuilding Building(string name, int beforeLevel, int beforeNum, int level, int num)
	{
		BuildingCompleteModel.OpenBuilding building = new BuildingCompleteModel.OpenBuilding();
		building.name = name;
		// A beforeLevel of 0 leaves before null, marking a building that was not there before;
		// otherwise before and after both carry the name as modelId.
		building.before = beforeLevel == 0 ? null : new BuildingCompleteModel.OpenBuildingItem { modelId = name, level = beforeLevel, num = beforeNum };
		building.after = new BuildingCompleteModel.OpenBuildingItem { modelId = name, level = level, num = num };
		return building;
	}

	static T Open<T>(string prefab) where T : Component
	{
		// Loads the prefab by its Resources path and instantiates it; the returned T is the one on
		// the copy's root object.
		GameObject obj = Object.Instantiate(Resources.Load(prefab)) as GameObject;
		return obj.GetComponent<T>();
	}

	[Fact]
	public void ARankUpListsTheBuildingsItOpensAndEndsWhenTheyAreSeen()
	{
		using (GameWorld game = new GameWorld())
		{
			UI_RankUp rankup = Open<UI_RankUp>("UI/Prefabs/UI_RankUp");
			bool complete = false;
			rankup.Open("Rank 2", new List<BuildingCompleteModel.OpenBuilding> { Building("Inn", 0, 0, 1, 1), Building("Forge", 1, 2, 2, 3), Building("Farm", 1, 1, 1, 1) });
			// m_OnComplete is set after Open, and the asserts below rely on it not having fired in
			// between.
			rankup.m_OnComplete = () => complete = true;
			// The rank text passed to Open ends the message label on its own line.
			Assert.EndsWith("\nRank 2", rankup.transform.Find("messageLabel").GetComponent<UILabel>().text);
			Assert.True(game.Until(() => game.Find<UI_ResultOpenBuildingDialog>() != null, 60));
			// All three buildings are listed, including the Farm whose level and count did not
			// change.
			Assert.Equal(3, Object.FindObjectsOfType<UI_ResultOpenBuildingListItem>().Length);
			// A condition that is never true makes Until wait out its full 60, letting time pass
			// before checking that the rank-up has not completed on its own.
			game.Until(() => false, 60);
			Assert.False(complete);

			game.Tap("Button OK", "UI_ResultOpenBuildingDialog.OnButton");
			Assert.True(game.Until(() => complete, 60));
		}
	}

	[Fact]
	public void ARankUpTappedBeforeItsBuildingsShowOpensTheirDialogOnce()
	{
		using (GameWorld game = new GameWorld())
		{
			UI_RankUp rankup = Open<UI_RankUp>("UI/Prefabs/UI_RankUp");
			rankup.Open("Rank 2", new List<BuildingCompleteModel.OpenBuilding> { Building("Inn", 0, 0, 1, 1) });
			game.Tap("OK", "UI_RankUp.OnButtonOK");
			game.Until(() => false, 60);
			// Tapping OK before the dialog shows still leaves exactly one dialog after the wait.
			Assert.Single(Object.FindObjectsOfType<UI_ResultOpenBuildingDialog>());
		}
	}

	[Fact]
	public void ARankUpOpeningNothingOrAClassUpEndsByItself()
	{
		using (GameWorld game = new GameWorld())
		{
			UI_RankUp rankup = Open<UI_RankUp>("UI/Prefabs/UI_RankUp");
			bool rankupComplete = false;
			// With only an unchanged Farm and an empty text, the rank-up completes without any
			// building dialog.
			rankup.Open(string.Empty, new List<BuildingCompleteModel.OpenBuilding> { Building("Farm", 1, 1, 1, 1) });
			rankup.m_OnComplete = () => rankupComplete = true;
			Assert.True(game.Until(() => rankupComplete, 90));
			Assert.Null(game.Find<UI_ResultOpenBuildingDialog>());

			UI_ClassUp classup = Open<UI_ClassUp>("UI/Prefabs/UI_ClassUp");
			bool classupComplete = false;
			classup.Open();
			classup.m_OnComplete = () => classupComplete = true;
			Assert.True(game.Until(() => classupComplete, 90));
		}
	}
}
