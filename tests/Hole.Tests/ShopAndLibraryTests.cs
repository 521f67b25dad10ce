using System;
using System.Collections.Generic;
using System.Globalization;
using Nex8Tracking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopAndLibraryTests
{
	const string Items = "/ShopScene/Canvas/ScrollView/Content/shopitem(Clone)";
	const string AdsRoot = "/ShopScene/Canvas/ads_to_gem_root";

	static void ToShop(World world)
	{
		world.Tap("/TitleScene/Canvas/MainMenu/ShopButton");
		world.Wait(1f);
	}

	static void TapItem(World world, int index)
	{
		world.Do("scroll " + index);
		world.Wait(1f);
		world.Tap(Items + "[" + index + "]");
	}

	/// <summary>Buying needs the price in gems, then unlocks, equips, spends and saves; an owned avatar is only equipped.</summary>
	[Fact]
	public void ShopBuysAndEquipsAvatars()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			UserData.savedata.gem = 30;
			ToShop(world);

			TapItem(world, 4);
			Assert.Equal(30u, UserData.savedata.gem);
			Assert.False(UserData.savedata.avatar_unlocked[2]);
			Assert.Equal(0, UserData.savedata.avatar_id);
			Assert.True(World.Active(Items + "[4]/scaler/lock"));

			TapItem(world, 3);
			UserData.SaveData saved = SaveDataMgr.Load<UserData.SaveData>();
			Assert.Equal(5u, saved.gem);
			Assert.True(saved.avatar_unlocked[1]);
			Assert.Equal(1, saved.avatar_id);
			Assert.False(World.Active(Items + "[3]/scaler/lock"));
			Assert.True(World.Active(Items + "[3]/scaler/you"));
			Assert.Equal(5, World.Find("/ShopScene/Canvas/UserGem").GetComponent<NumImgCtrl>().m_AimNumber);

			TapItem(world, 0);
			saved = SaveDataMgr.Load<UserData.SaveData>();
			Assert.Equal(0, saved.avatar_id);
			Assert.Equal(5u, saved.gem);
			Assert.True(saved.avatar_unlocked[1]);
			Assert.False(World.Active(Items + "[3]/scaler/you"));
			Assert.True(World.Active(Items + "[0]/scaler/you"));

			// With an avatar left out of the shop before the equipped one, the view still opens on the equipped entry.
			TapItem(world, 3);
			AvatarInfo.ItemList[10].buyable = false;
			try {
				world.Tap("/ShopScene/Canvas/BackButton");
				world.Wait(1f);
				ToShop(world);
				Assert.Equal(2, World.Find("/ShopScene/Canvas/ScrollView").GetComponent<ScrollSnapSelector>().hIndex);
			} finally {
				AvatarInfo.ItemList[10].buyable = true;
			}
		}
	}

	/// <summary>The shop video pays 15 gems three times, then only after ten minutes.</summary>
	[Fact]
	public void ShopVideoPaysThreeTimesThenWaitsTenMinutes()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			for(int i = 1; i <= 3; ++i) {
				ToShop(world);
				world.Tap(AdsRoot + "/AdsToGemButton");
				Assert.Equal(15u * (uint)i, UserData.savedata.gem);
				Assert.False(World.Active(AdsRoot));
				world.Tap("/ShopScene/Canvas/BackButton");
				world.Wait(1f);
			}
			ToShop(world);
			Assert.False(World.Active(AdsRoot));
			Assert.Equal(3, SaveDataMgr.Load<UserData.SaveData>().shop_ads_to_gem_count);

			world.Tap("/ShopScene/Canvas/BackButton");
			world.Wait(1f);
			UserData.savedata.shop_ads_to_gem_time = UserData.savedata.shop_ads_to_gem_time.AddMinutes(-11);
			ToShop(world);
			world.Tap(AdsRoot + "/AdsToGemButton");
			Assert.Equal(60u, UserData.savedata.gem);
		}
	}

	/// <summary>A gem counter moves up or down one step per 0.033 s after Set, by 10 while over 50 away, and caps at 999.</summary>
	[Fact]
	public void NumImgCtrlCountsTowardItsTargetAndCaps()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			NumImgCtrl counter = World.Find("/TitleScene/Canvas/MainMenu/UserGemRoot/GemNumber").GetComponent<NumImgCtrl>();
			SingletonMono<UserData>.I().AddUserGem(60);
			counter.Set((int)SingletonMono<UserData>.I().GetUserGemCount());
			var seen = new List<int>();
			for(int i = 0; i < 6; ++i) {
				Host.Frame();
				seen.Add(counter.m_CurrentNumber);
			}
			Assert.Equal(new[] { 0, 10, 10, 11, 11, 12 }, seen);
			Assert.Equal("number_2", counter.m_NumObjects[0].GetComponent<Image>().sprite.name);
			Assert.Equal("number_1", counter.m_NumObjects[1].GetComponent<Image>().sprite.name);
			Assert.False(counter.m_NumObjects[2].activeSelf);
			world.Wait(2f);
			Assert.Equal(60, counter.m_CurrentNumber);

			Host.Frame();
			counter.Set(0);
			seen.Clear();
			for(int i = 0; i < 4; ++i) {
				Host.Frame();
				seen.Add(counter.m_CurrentNumber);
			}
			Assert.Equal(new[] { 60, 50, 50, 49 }, seen);

			counter.Set(5000);
			Assert.Equal(999, counter.m_AimNumber);
			counter.Set(5000, true);
			Assert.Equal(999, counter.m_CurrentNumber);
			foreach(GameObject digit in counter.m_NumObjects) {
				Assert.Equal("number_9", digit.GetComponent<Image>().sprite.name);
			}
		}
	}

	/// <summary>TState reports the first update after Set only once; Step restarts StepTime.</summary>
	[Fact]
	public void TStateFirstUpdateAndStepTime()
	{
		var state = new TState<SimplePopup.State>();
		var first = new List<bool>();
		state.Add(SimplePopup.State.Open, () => {
			first.Add(state.Is1stUpdate());
			if(state.StepTime >= 0.25f) {
				state.Step = 1;
			}
		});
		state.Set(SimplePopup.State.Open);
		for(int i = 0; i < 3; ++i) {
			state.Update(0.1f);
			Assert.False(state.Is1stUpdate());
		}
		Assert.Equal(new[] { true, false, false }, first);
		Assert.Equal(0.3f, state.StepTime, 4);
		state.Update(0.1f);
		Assert.Equal(1, state.Step);
		Assert.Equal(0f, state.StepTime);
		Assert.Equal(0.4f, state.Time, 4);
		state.Set(SimplePopup.State.Open);
		state.Update(0.1f);
		Assert.True(first[first.Count - 1]);
		Assert.Equal(0, state.Step);
	}

	/// <summary>LoadAsync holds a stage at 0.9 until TransScene; stage 121 wraps to the first stage's scene.</summary>
	[Fact]
	public void SceneLoaderHoldsActivationUntilTransScene()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			Assert.Equal(StageFileTable.GetSceneFile(0), StageFileTable.GetSceneFile(120));
			string stage = StageFileTable.GetSceneFile(120);
			SceneLoader.LoadAsync(stage);
			world.Wait(1f);
			Assert.True(SceneLoader.isLoaded);
			Assert.False(SceneManager.GetSceneByName(stage).isLoaded);
			Assert.True(World.Active("/TitleScene"));

			SceneLoader.TransScene();
			Host.Frame();
			Assert.True(SceneManager.GetSceneByName(stage).isLoaded);
			Assert.False(World.Active("/TitleScene"));
		}
	}

	static float Alpha() { return GameObject.Find("/Canvas/SimplePopup/parts/title").GetComponent<Text>().color.a; }

	/// <summary>A button popup fades in, hands the tapped answer to its callback once and fades out; opened again, it waits for a new answer.</summary>
	[Fact]
	public void PopupAnswerReachesCallbackAndFadesOut()
	{
		using(var world = new World()) {
			var answers = new List<SimplePopup.Answer>();
			SimplePopup popup = LibraryExample.OpenPopup(SimplePopup.Type.HasButton, 0.34f, answers.Add);
			world.Wait(0.5f);
			Assert.Equal(1f, Alpha());
			Assert.Null(Host.Tap(GameObject.Find("/Canvas/SimplePopup/parts/NoButton")));
			world.Wait(1.5f);
			Assert.Equal(new[] { SimplePopup.Answer.No }, answers);
			Assert.Equal(0f, Alpha());

			// Opened again, it waits for a new answer.
			popup.Open();
			world.Wait(1.5f);
			Assert.Single(answers);
			Assert.Equal(1f, Alpha());
		}
	}

	/// <summary>Mends 7 and 9: with no fade a no-button popup still waits for a click, which answers Ok.</summary>
	[Fact]
	public void PopupWithoutFadeAnswersOkOnClick()
	{
		using(var world = new World()) {
			var answers = new List<SimplePopup.Answer>();
			LibraryExample.OpenPopup(SimplePopup.Type.NoButton, 0f, answers.Add);
			world.Wait(0.1f);
			Host.Click();
			world.Wait(1f);
			Assert.Equal(new[] { SimplePopup.Answer.Ok }, answers);
			Assert.Equal(0f, Alpha());
		}
	}

	/// <summary>Mend 8: Close fades out a popup that is open and waiting, with no answer.</summary>
	[Fact]
	public void PopupCloseFadesOutAnOpenPopup()
	{
		using(var world = new World()) {
			var answers = new List<SimplePopup.Answer>();
			SimplePopup popup = LibraryExample.OpenPopup(SimplePopup.Type.HasButton, 0.34f, answers.Add);
			world.Wait(0.5f);
			popup.Close();
			world.Wait(0.5f);
			Assert.Equal(0f, Alpha());
			Assert.Empty(answers);
		}
	}

	/// <summary>Item and Member payloads reach the platform call with their wire keys, numbers with a decimal point in any locale and strings escaped.</summary>
	[Fact]
	public void TrackerPayloadsCarryItemAndMemberKeys()
	{
		using(var world = new World()) {
			Tracker tracker = LibraryExample.TrackerOn(RuntimePlatform.Android);
			var items = new List<Item> {
				new Item.Builder().SetCode("ball_01").SetName("Ball").SetUnitPrice(100).SetQuantity(2).Build(),
			};
			tracker.BoughtItems("order-1", 200, 0, 0, 0, items);
			tracker.RegisteredMember(new Member.Builder().SetSex(Member.Sex.Female).SetGeneration(Member.Generation.Twenties).SetAccountId("player-1").Build());
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try {
				tracker.BoughtItems("order-2", 4.5, 0, 0, 0, new List<Item> { new Item.Builder().SetName("12\" \\ Ball").Build() });
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Contains("Tracker.boughtItems(\"{\"eo\": \"order-1\",\"ez\": 200,", world.Output);
			Assert.Contains("\"items\": [{\"ec1\": \"\",", world.Output);
			Assert.Contains("\"en\": \"Ball\",", world.Output);
			Assert.Contains("\"ei\": \"ball_01\",", world.Output);
			Assert.Contains("\"eq\": 2,\"eup\": 100}]}\")", world.Output);
			Assert.Contains("Tracker.registeredMember(\"{\"sx\": 2,\"gn\": 20,\"oc\": \"\",\"pf\": \"\",\"ac\": \"player-1\"}\")", world.Output);
			Assert.Contains("\"ez\": 4.5,\"ed\": 0,", world.Output);
			Assert.Contains("\"en\": \"12\\\" \\\\ Ball\",", world.Output);
		}
	}

	/// <summary>Mend 2: Android gets the Java plugin, iPhone the native calls, any other platform the Stub.</summary>
	[Fact]
	public void TrackingFactoryChoosesByPlatform()
	{
		using(var world = new World()) {
			LibraryExample.TrackerOn(RuntimePlatform.Android).OpenedApp();
			Assert.Contains("AndroidJavaObject net.nex8.tracking.unity.Tracker.openedApp()", world.Output);

			Exception native = Record.Exception(() => LibraryExample.TrackerOn(RuntimePlatform.IPhonePlayer).OpenedApp());
			Assert.True(native is EntryPointNotFoundException || native is DllNotFoundException, "got " + native);

			world.ClearOutput();
			LibraryExample.TrackerOn(RuntimePlatform.LinuxPlayer).OpenedApp();
			Assert.Equal("OpenedApp", world.Output.Trim());
		}
	}
}
