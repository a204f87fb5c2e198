using Bluetooth;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using UnityEngine;
using ZalviDor.Common;
using ZalviDor.ElbeTo;
using Xunit;

public class TutorialAndBluetoothTests
{
	const string Panels = "SystemStartup/UI/UICanvas/Panels/";
	const string Bluetooth = Panels + "pBluetoothPanel/";

	static string SavedTutorial()
	{
		string state = null;
		TutorialService.Instance.DeserializeTutorialState(s => state = s, e => { });
		Assert.True(GameStart.Until(() => state != null, 5));
		return state;
	}

	// The Bluetooth panel's bottom button (Search, Decide) once the page shows it.
	static void Decide()
	{
		GameStart.Click(GameStart.WaitFor(Bluetooth + "BluetoothBottomButton(Clone)/activeButton", 5));
	}

	[Fact]
	public void UnreadableSavedTutorialProgressIsClearedAndTheIntroShowsAgain()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			string device = GameStart.NewDevice();
			GameStart.Boot(device);
			GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
			Assert.NotNull(GameStart.WaitFor(Panels + "Intro", 60));
			bool saved = false;
			ServiceLocator.Get<IRemoteStorage>().SetUserData("Tutorial", "not json", () => saved = true, e => { }, null);
			Assert.True(GameStart.Until(() => saved, 5));

			GameStart.Boot(device);
			Assert.NotNull(GameStart.WaitFor(Panels + "Intro", 60));
			Assert.Equal("", SavedTutorial());
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}

	// The rival is the game on another device whose player picked Brann (id 2, life 800).
	[Fact]
	public void TwoBluetoothEndsFindEachOtherExchangeTheirFightersAndTheFightStarts()
	{
		BluetoothRadio.Reset();
		var rival = BluetoothRadio.AddDevice("Rival_R1");
		rival.Play(2, 800, 2);
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/MapButton", 10));
			GameStart.Click(GameStart.WaitFor(Panels + "pMap/BluetoothButton", 5));

			Decide();
			var device = GameStart.WaitFor(Bluetooth + "Pages/DeviceListPage(Clone)/Content/DeviceButton(Clone)", 5);
			Assert.Equal("Rival_R1", device.GetComponent<BluetoothDeviceButton>().deviceName.text);
			Assert.Equal(new[] { BluetoothRadio.Local }, rival.Found);
			GameStart.Click(device);
			Decide();

			GameStart.Click(GameStart.WaitFor(Bluetooth + "Pages/CharaSelectPage(Clone)/FighterGrid/Fighters/CharacterGrid_Aiko_1/SelectItemButton", 5));
			Decide();
			Assert.NotNull(GameStart.WaitFor(Bluetooth + "Pages/WazaSelectPage(Clone)", 20));
			Decide();

			Assert.NotNull(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)", 20));
			Assert.Equal("1,1000,2", rival.Receive());
			var opponent = BattleCoreMain.instance.getPlayerInterface(1);
			Assert.Equal(2, opponent.getCharacterID());
			Assert.Equal(800f, opponent.getLifeMax());
			Assert.NotNull(GameObject.Find("Char_2(Clone)"));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
			BluetoothRadio.Reset();
		}
	}
}
