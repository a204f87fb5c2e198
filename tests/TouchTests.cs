using Jalrivia.GameSystem;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.Common;
using ZalviDor.ElbeTo;

public class TouchTests
{
	const string Panels = "SystemStartup/UI/UICanvas/Panels/";
	const string Story = "pMap/StoryParent/StoryView(Clone)/";

	// Pixels on the 1280x720 screen (y from the bottom), as the fight's input manager maps them:
	// the left half guards, the bottom centre is the special, the bottom right the hand's cards
	// (of which the first two are played: a card played leaves its player unguarded a while).
	static readonly float[][] SpecialAndCards = { new[] { 640f, 80f }, new[] { 983f, 70f }, new[] { 640f, 80f },
		new[] { 1102f, 70f }, new[] { 640f, 80f }, new[] { 640f, 80f } };

	[Fact]
	public void AStoryFightDrivenOnlyByTouchesIsWon()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.Boot(GameStart.NewDevice());
			GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
			GameStart.Click(GameStart.WaitFor(Panels + "Intro", 60));
			foreach (var path in new[] { "pNavigation/MapButton", "pMap/StoryButton",
				Story + "ActView/ActGrid/GridTransform/GridItemPrefab(Clone)/SelectItemButton",
				Story + "ActView/ChapterGrid/GridTransform/ChapterTile(Clone)/SelectItemButton",
				Story + "SelectTeamView/SelectedFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton",
				Story + "SelectTeamView/LocalFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton",
				Story + "SelectTeamView/BeginChapterButton" })
			{
				GameStart.Click(GameStart.WaitFor(Panels + path, 15));
			}
			GameStart.WaitFor("ThirdDPrefab(Clone)/NodeParent/ChapterNode(Clone)_0", 10).SendMessage("OnMouseUpAsButton");
			GameStart.Click(GameStart.WaitFor(Panels + Story + "SelectFighterView/FightButton", 5));
			var binding = BindingService.Instance;
			Assert.True(GameStart.Until(() => BattleCoreMain.instance != null && binding.Context.FightActive, 10));

			// One finger holds the guard; the other taps the special and the hand's cards in turn.
			var view = ViewManager.Instance.GetPanel("pBattleUI").GetComponent<BattleUIView>();
			var rivalLife = view.Battle.Player_2p.transform.Find("LifeGauge/BaseImage").GetComponent<Image>();
			EngineHost.Touch(320, 400, 100 * 60);
			for (int i = 0; i < 550 && binding.Results == null; i++)
			{
				var at = SpecialAndCards[i % SpecialAndCards.Length];
				EngineHost.Touch(at[0], at[1], 1);
				EngineHost.Frames(11);
			}
			Assert.NotNull(binding.Results);
			Assert.Equal(BattleResults.ResultType.Win, binding.Results.TypeOfResult);
			Assert.Equal(0f, rivalLife.fillAmount);

			var results = GameStart.WaitFor(Panels + "pMatchResults", 10);
			Assert.True(GameStart.Until(() => GameStart.Texts(results).Contains("YOU WIN!"), 20));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}
}
