/*
 * Tests for the title, config and save flows, each run in a World that is disposed when its using
 * block ends. They drive the game by tapping scene paths, waiting simulated seconds and sending
 * commands through Do, then check the scene tree, the saved data and the text the world printed to
 * Output. Relaunch models a restart by building a second World while the first is still open and
 * pointing Host.dataPath at the first one's DataDir, so whatever the first wrote with Save is what
 * the second loads on Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Path prefixes for the title main menu and the config menu; tests append button names to
	/// them.
	/// </summary>
	const string Menu = "/TitleScene/Canvas/MainMenu/";
	const string Config = "/ConfigScene/Canvas/Menu/";

	// The next launch of the app: a fresh world on the save folder of the one before.
	static World Relaunch(World before)
	{
		// dataPath is set after the new World is built and before the caller starts it, so the
		// restart reads the earlier world's save folder.
		var world = new World();
		Host.dataPath = before.DataDir;
		return world;
	}

	static int Count(string text, string part)
	{
		int count = 0;
		// Counts matches that do not overlap, because each search resumes after the end of the
		// last match: Count("aaaa", "aa") finds index 0, then index 2, then -1, giving 2, not 3.
		for(int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length)) {
			++count;
		}
		return count;
	}

	static void ToConfig(World world)
	{
		// The title menu must be up for the config button to exist; the one-second wait lets the
		// config scene come in before the caller taps on it.
		world.ToTitleMenu();
		world.Tap(Menu + "ConfigButton");
		world.Wait(1f);
	}

	/// <summary>A first boot marks the save and loads Title; an older version goes back to the tutorial.</summary>
	[Fact]
	public void BootMarksFirstBootAndSendsAnOlderVersionBackToTheTutorial()
	{
		using(var first = new World()) {
			first.Start();
			first.Wait(1f);
			Assert.True(UserData.savedata.mark_1stboot);
			Assert.Contains("Analytics.CustomEvent: User {1stboot=1}", first.Output);
			Assert.True(World.Active("/TitleScene"));
			Assert.False(SingletonMono<UserData>.I().newVersionFlag);
			// Makes the save look like an older install: version 100, already reviewed, last
			// played on a later stage, so the next start shows what an upgrade resets.
			UserData.savedata.app_version = 100;
			UserData.savedata.reviewed = true;
			UserData.savedata.last_stage = 7;
			SingletonMono<UserData>.I().Save();

			using(var next = Relaunch(first)) {
				next.Start();
				next.Wait(1f);
				// After the restart, the version check has sent last_stage back to the tutorial,
				// cleared reviewed, raised newVersionFlag and rewritten the save file with version
				// 200.
				Assert.Equal(STAGE.TUTORIAL1, UserData.savedata.last_stage);
				Assert.False(UserData.savedata.reviewed);
				Assert.True(SingletonMono<UserData>.I().newVersionFlag);
				// The first-boot event is not sent again, since the save already carries the mark.
				Assert.DoesNotContain("1stboot", next.Output);
				Assert.True(World.Active("/TitleScene"));
				Assert.Contains("\"app_version\":200", File.ReadAllText(Path.Combine(first.DataDir, "mtrapphole")));
			}
		}
	}

	/// <summary>Setup counts to 100% and "complete", shows the menu, and the version notice comes a page at a time.</summary>
	[Fact]
	public void TitleSetupCompletesAndShowsTheVersionNoticeOnePageAtATime()
	{
		using(var world = new World()) {
			// The language is chosen before Start so title setup runs with it.
			Host.language = SystemLanguage.Japanese;
			world.Start();
			world.Wait(1f);
			Text label = World.Find("/TitleScene/Canvas/Progress/Text").GetComponent<Text>();
			Assert.Equal("checking", label.text);
			// The flag is raised by hand while setup is still running, so the version notice shows
			// once setup ends.
			SingletonMono<UserData>.I().newVersionFlag = true;
			// Runs at most 600 frames and stops as soon as the label reads complete; if it never
			// does, the assert below fails instead of the test hanging.
			for(int frame = 0; frame < 600 && label.text != "complete"; ++frame) {
				Host.Frame();
			}
			Assert.Equal("complete", label.text);
			Assert.Equal("100%", World.Find("/TitleScene/Canvas/Progress/Value").GetComponent<Text>().text);
			world.Wait(5f);
			Assert.True(World.Active(Menu + "PlayButton"));
			Assert.False(World.Active("/TitleScene/Canvas/Progress"));

			List<string> pages = TextData.Versionup2_Explain;
			Assert.Equal(2, pages.Count);
			// Only one dialog has been printed: the second page appears only after the first is
			// answered.
			Assert.Equal(1, Count(world.Output, "Dialog: "));
			Assert.Contains("Dialog: " + pages[0] + " [OK]", world.Output);
			world.Do("dialog ok");
			Assert.Contains("Dialog: " + pages[1] + " [OK]", world.Output);
			Assert.Equal(2, Count(world.Output, "Dialog: "));
			// The flag stays set until the last page is dismissed.
			Assert.True(SingletonMono<UserData>.I().newVersionFlag);
			world.Do("dialog ok");
			Assert.False(SingletonMono<UserData>.I().newVersionFlag);
			Assert.False(PlatformDialog.isOpen);
		}
	}

	/// <summary>Achievement shows the list or asks to log in; No Ads unpaid leaves ads on; Play opens StageSelect.</summary>
	[Fact]
	public void TitleMenuButtons()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			world.Tap(Menu + "AchievementButton");
			Assert.Contains("GameCenter: achievements:", world.Output);
			world.Wait(0.1f);
			world.Tap(Menu + "NoAdsButton");
			// Host.Tap reports "input off" while the purchase is pending, so Play cannot be
			// pressed then.
			Assert.Equal("input off", Host.Tap(World.Find(Menu + "PlayButton")));
			world.Wait(0.5f);
			Assert.Contains("Store: purchase NoAds not made", world.Output);
			Assert.False(UserData.savedata.has_NoAds);
			world.Tap(Menu + "PlayButton");
			world.Wait(1f);
			Assert.False(World.Active("/TitleScene"));
			Assert.True(World.Active("/Canvas/ScrollView/Content/StageIconRoot/IconLine1/1/Opened"));
		}
		using(var world = new World()) {
			world.Start();
			// Sign-in is turned off before setup ends; after the eight-second wait the achievement
			// button asks for a login instead of listing.
			world.Do("set signin off");
			world.Wait(8f);
			world.Tap(Menu + "AchievementButton");
			Assert.DoesNotContain("GameCenter: achievements:", world.Output);
			Assert.Contains("Dialog: Please login to \"GameCenter\". [OK]", world.Output);
			world.Do("dialog ok");
			world.Tap(Menu + "PlayButton");
		}
	}

	/// <summary>The sound switch mutes, is saved, is applied on the next start, and unmutes (mend 5).</summary>
	[Fact]
	public void ConfigSoundSwitchIsKeptOnTheNextStart()
	{
		using(var first = new World()) {
			ToConfig(first);
			// The toggle starts off with sound playing; one tap mutes and stops the title music.
			Assert.False(World.Find(Config + "Android/SoundToggle").GetComponent<Toggle>().isOn);
			first.Tap(Config + "Android/SoundToggle");
			Assert.True(Sound.player.isMute);
			Assert.False(Sound.player.IsPlaying("amachamusic_bird"));

			using(var next = Relaunch(first)) {
				ToConfig(next);
				// On the next start the saved mute is applied before any tap, and the toggle shows
				// it.
				Assert.True(Sound.player.isMute);
				Assert.False(Sound.player.IsPlaying("amachamusic_bird"));
				Assert.True(World.Find(Config + "Android/SoundToggle").GetComponent<Toggle>().isOn);
				next.Tap(Config + "Android/SoundToggle");
				Assert.False(Sound.player.isMute);
				Assert.True(Sound.player.IsPlaying("amachamusic_bird"));
				Assert.False(UserData.savedata.isMute);
			}
		}
	}

	/// <summary>Restore asks first; No does nothing, Yes restores and the unpaid store gives the failure message (mend 1).</summary>
	[Fact]
	public void ConfigRestoreAsksThenReportsTheFailure()
	{
		using(var world = new World()) {
			ToConfig(world);
			world.Tap(Config + "RestoreButton");
			Assert.Contains("Dialog: " + TextData.AskRestore + " [Yes] [No]", world.Output);
			// Cancel, then half a second so any restore would have printed; none has.
			world.Do("dialog cancel", "wait 0.5");
			Assert.DoesNotContain("Store: restore", world.Output);

			world.Tap(Config + "RestoreButton");
			world.Do("dialog ok");
			// After Yes, input is off while the restore runs.
			Assert.Equal("input off", Host.Tap(World.Find(Config + "ReturnButton")));
			world.Wait(0.5f);
			Assert.Contains("Dialog: " + TextData.AskRestore_Failure + " [OK]", world.Output);
			Assert.False(UserData.savedata.has_NoAds);
			world.Do("dialog ok");
			world.Tap(Config + "ReturnButton");
		}
	}

	/// <summary>Gems cap at 999 (the debug button) and the total at 99999999; spending floors at 0.</summary>
	[Fact]
	public void GemsAreCappedAndFloored()
	{
		using(var world = new World()) {
			ToConfig(world);
			// Each debug tap adds 999: the first gives 999, the second would make 1998 but gem
			// stays capped at 999, while gem_total keeps the full 1998.
			world.Tap(Config + "DbgAddGemButton");
			world.Tap(Config + "DbgAddGemButton");
			Assert.Equal(999u, UserData.savedata.gem);
			Assert.Equal(1998u, UserData.savedata.gem_total);
			Assert.Contains("\"gem\":999,", File.ReadAllText(Path.Combine(world.DataDir, "mtrapphole")));

			// 99999990 plus 20 would be 100000010, so the total is capped at 99999999; spending
			// 1000 of 999 gems floors at 0.
			UserData.savedata.gem_total = 99999990u;
			SingletonMono<UserData>.I().AddUserGem(20);
			Assert.Equal(99999999u, UserData.savedata.gem_total);
			SingletonMono<UserData>.I().ConsumeUserGem(1000);
			Assert.Equal(0u, UserData.savedata.gem);
		}
	}

	/// <summary>A first clear passes the StageClear_1 border and reports it; a second clear does not again.</summary>
	[Fact]
	public void AchievementTierIsReportedOnce()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			world.Tap(Menu + "PlayButton");
			world.Wait(1f);
			// Opens stage 1 and clears it with one jump right; the StageClear_1 tier is reported
			// once.
			world.Tap("/Canvas/ScrollView/Content/StageIconRoot/IconLine1/1/Opened");
			world.Wait(1f);
			world.Tap("/STAGE_SET/UICanvas/JumpButtons/RightButton");
			world.Wait(4f);
			Assert.Equal(1, Count(world.Output, "GameCenter: achievement StageClear_1 100%"));
			// A retry clears the stage again, yet the tier count stays at 1 and no second tier is
			// reached.
			world.Tap("/ResultScene/CanvasMain/ClearedRoot/buttons/not_shop/RetryButton");
			world.Wait(1f);
			world.Tap("/STAGE_SET/UICanvas/JumpButtons/RightButton");
			world.Wait(4f);
			Assert.True(World.Active("/ResultScene/CanvasMain/ClearedRoot"));
			Assert.Equal(1, Count(world.Output, "GameCenter: achievement StageClear_1 100%"));
			Assert.DoesNotContain("StageClear_2", world.Output);
		}
	}

	/// <summary>Title setup re-reports tiers the save has earned and the service lacks, and only those.</summary>
	[Fact]
	public void AchievementRestoreReportsEarnedTiersNotCompleted()
	{
		using(var first = new World()) {
			first.Start();
			first.Wait(1f);
			// Earned progress is written straight into the save; a cleared stage and ten jumps
			// earn the first stage and jump tiers but not the second ones.
			UserData.savedata.stageData[0].cleared = true;
			UserData.savedata.jump_count = 10;
			SingletonMono<UserData>.I().Save();

			using(var next = Relaunch(first)) {
				next.ToTitleMenu();
				Assert.Contains("Achievement [StageClear_1] Restore", next.Output);
				Assert.Contains("Achievement [Jump_1] Restore", next.Output);
				Assert.DoesNotContain("StageClear_2", next.Output);
				Assert.DoesNotContain("Jump_2", next.Output);
				Assert.DoesNotContain("Gem_1", next.Output);
				// Output is cleared so a second Restore can be checked on its own: the tiers
				// reported a moment ago are now held by the service, so nothing is re-reported.
				next.ClearOutput();
				SingletonMono<AchievementCtrl>.I().Restore();
				Assert.DoesNotContain("Restore", next.Output);
			}
		}
	}

	/// <summary>A save is loaded back whole on the next start: lists not doubled, values and dates kept.</summary>
	[Fact]
	public void SaveDataIsLoadedBackWhole()
	{
		// The value carries milliseconds, so the round trip checks that the saved date keeps them.
		DateTime when = new DateTime(2020, 1, 2, 3, 4, 5, 678);
		using(var first = new World()) {
			first.Start();
			first.Wait(1f);
			UserData.SaveData data = UserData.savedata;
			data.stageData[3].cleared = true;
			data.stageData[3].nice = true;
			data.avatar_unlocked[5] = true;
			data.avatar_id = 5;
			data.gem = 123;
			data.shop_ads_to_gem_time = when;
			// The daily gem stages are captured before saving; the restart is on the same day, so
			// they must come back unchanged.
			List<bool> gems = data.stageData.ConvertAll(s => s.gem_appear);
			SingletonMono<UserData>.I().Save();

			using(var next = Relaunch(first)) {
				next.Start();
				next.Wait(1f);
				data = UserData.savedata;
				// Counts equal to the maximums show that loading replaces the lists instead of
				// appending to the defaults.
				Assert.Equal(UserData.MAX_STAGE_NUM, data.stageData.Count);
				Assert.Equal(UserData.MAX_AVATAR_NUM, data.avatar_unlocked.Count);
				Assert.True(data.stageData[3].cleared && data.stageData[3].nice);
				Assert.False(data.stageData[4].cleared);
				Assert.True(data.avatar_unlocked[5]);
				Assert.Equal(5, data.avatar_id);
				Assert.Equal(123u, data.gem);
				Assert.Equal(when, data.shop_ads_to_gem_time);
				Assert.Equal(DateTime.Today, data.gem_update_time);
				Assert.Equal(gems, data.stageData.ConvertAll(s => s.gem_appear));
			}
		}
	}

	/// <summary>On a new day the roll lights one stage in each run of five and resets the daily counters, once.</summary>
	[Fact]
	public void DailyRollRunsOnceADay()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			UserData.SaveData data = UserData.savedata;
			// A date one day back makes the next StageSelect open run the daily roll.
			data.gem_update_time = DateTime.Today.AddDays(-1);
			data.shop_ads_to_gem_count = 3;
			data.ads_adcolony_count = 20;
			world.Tap(Menu + "PlayButton");
			world.Wait(1f);
			Assert.Equal(DateTime.Today, data.gem_update_time);
			Assert.Equal(0, data.shop_ads_to_gem_count);
			Assert.Equal(0, data.ads_adcolony_count);
			// Every run of five consecutive stages has exactly one stage with a gem.
			for(int run = 0; run < UserData.MAX_STAGE_NUM; run += 5) {
				Assert.Single(data.stageData.GetRange(run, 5).FindAll(s => s.gem_appear));
			}

			List<bool> gems = data.stageData.ConvertAll(s => s.gem_appear);
			// The counters are set again and StageSelect reopened on the same day; they keep their
			// values and the gem stages are unchanged, so the roll ran only once.
			data.shop_ads_to_gem_count = 3;
			data.ads_adcolony_count = 20;
			world.Tap("/Canvas/BackButton");
			world.Wait(1f);
			world.Tap(Menu + "PlayButton");
			world.Wait(1f);
			Assert.Equal(3, data.shop_ads_to_gem_count);
			Assert.Equal(20, data.ads_adcolony_count);
			Assert.Equal(gems, data.stageData.ConvertAll(s => s.gem_appear));
		}
	}
}
