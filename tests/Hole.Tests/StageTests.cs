/*
 * Xunit tests that play the game through World: each test builds a fresh World inside a using
 * block, so Dispose restores the console and resets the host even when an assert throws. Most
 * tests reach a stage through ToStage, which boots to the title menu, unlocks the stage in the
 * save and taps its icon. They then tap jump and result buttons by hierarchy path, waiting fixed
 * seconds between taps so jumps and scene loads can finish. The asserts read the UserData statics,
 * which objects are active, NumImgCtrl targets, private fields read by reflection, and the console
 * text that World captures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StageTests
{
	/// <summary>
	/// Path prefixes that callers complete with a child name, such as "LeftButton" or "star_mark".
	/// </summary>
	const string Jumps = "/STAGE_SET/UICanvas/JumpButtons/";
	const string Missed = "/ResultScene/CanvasMain/MissedRoot/";
	const string Cleared = "/ResultScene/CanvasMain/ClearedRoot/";
	/// <summary>
	/// Expected step digit colours; Assert.Equal compares them with the digit Image colour, so they
	/// have to match exactly what the game sets.
	/// </summary>
	static readonly Color NiceColor = new Color(1f, 0.6431373f, 0f);
	static readonly Color MissColor = new Color(0.80784315f, 0f, 0f);

	/// <summary>
	/// Icons sit five to a line, and both lines and slots count from 1: index 7 gives IconLine2/3,
	/// and index 119 gives IconLine24/5.
	/// </summary>
	static string Icon(int index) { return "/Canvas/ScrollView/Content/StageIconRoot/IconLine" + (index / 5 + 1) + "/" + (index % 5 + 1); }

	/// <summary>
	/// Assumes the title menu is already showing, then waits one second for stage select to open.
	/// </summary>
	static void ToStageSelect(World world)
	{
		world.Tap("/TitleScene/Canvas/MainMenu/PlayButton");
		world.Wait(1f);
	}

	/// <summary>
	/// The unlock is written after the boot and before stage select opens. A locked icon hides its
	/// Opened child (see the first test), and Opened is what gets tapped here.
	/// </summary>
	static void ToStage(World world, int index)
	{
		world.ToTitleMenu();
		UserData.savedata.stageData[index].unlocked = true;
		ToStageSelect(world);
		world.Tap(Icon(index) + "/Opened");
		world.Wait(1f);
	}

	/// <summary>
	/// Each tap is followed by 1.2 s so the jump ends before the next one; for example, "Right"
	/// taps /STAGE_SET/UICanvas/JumpButtons/RightButton.
	/// </summary>
	static void Jump(World world, params string[] buttons)
	{
		foreach(string button in buttons) {
			world.Tap(Jumps + button + "Button");
			world.Wait(1.2f);
		}
	}

	static bool ResultLoaded() { return SceneManager.GetSceneByName("Result").isLoaded; }
	/// <summary>
	/// Reads the colour of the first step digit, which the game tints when a stage is cleared
	/// nicely or missed.
	/// </summary>
	static Color StepColor() { return World.Find("/STAGE_SET/UICanvas/StepCount/CurrentStep/digit0").GetComponent<Image>().color; }
	static int Aim(string path) { return World.Find(path).GetComponent<NumImgCtrl>().m_AimNumber; }
	/// <summary>
	/// Reads a private instance field by reflection; an unknown name makes GetField return null, so
	/// GetValue then throws a NullReferenceException.
	/// </summary>
	static T Field<T>(object target, string name) { return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target); }

	/// <summary>Icons show the save's locks, clears, stars and gems and the numbers 1 to 120; a tap loads that stage.</summary>
	[Fact]
	public void StageSelectShowsTheSaveAndLoadsTheTappedStage()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			List<UserData.StageData> stages = UserData.savedata.stageData;
			// Stage 0 gets a nice clear (star), stage 1 a plain clear, and stage 2 an unlock with
			// its gem showing; stage 3 stays locked.
			stages[0].cleared = stages[0].nice = true;
			stages[1].cleared = true;
			stages[2].unlocked = stages[2].gem_appear = true;
			stages[119].unlocked = true;
			ToStageSelect(world);

			Assert.True(World.Active(Icon(0) + "/Cleared/Star"));
			Assert.True(World.Active(Icon(1) + "/Cleared"));
			Assert.False(World.Active(Icon(1) + "/Cleared/Star") || World.Active(Icon(1) + "/Lock"));
			Assert.True(World.Active(Icon(2) + "/Opened") && World.Active(Icon(2) + "/Gem"));
			Assert.False(World.Active(Icon(2) + "/Lock") || World.Active(Icon(2) + "/Cleared"));
			Assert.True(World.Active(Icon(3) + "/Lock"));
			Assert.False(World.Active(Icon(3) + "/Opened") || World.Active(Icon(3) + "/Number"));
			// Numbers use the 1keta, 2keta or 3keta child by digit count: index 9 shows 10 in
			// 2keta, and index 100 shows 101 with only 3keta active.
			Assert.Equal(1, Aim(Icon(0) + "/Number/1keta"));
			Assert.Equal(10, Aim(Icon(9) + "/Number/2keta"));
			Assert.True(World.Active(Icon(100) + "/Number/3keta"));
			Assert.False(World.Active(Icon(100) + "/Number/1keta"));
			Assert.Equal(101, Aim(Icon(100) + "/Number/3keta"));
			Assert.Equal(120, Aim(Icon(119) + "/Number/3keta"));

			world.Tap(Icon(2) + "/Opened");
			world.Wait(1f);
			// The tapped index selects the scene through StageFileTable and is stored as both the
			// current stage and last_stage.
			Assert.True(SceneManager.GetSceneByName(StageFileTable.GetSceneFile(2)).isLoaded);
			Assert.True(World.Active("/STAGE_SET/BallRoot/Ball"));
			Assert.Equal(2, UserData.I().stage.stageIdx);
			Assert.Equal(2, UserData.savedata.last_stage);
		}
	}

	/// <summary>Only a jump from a bar counts; a clear in ClearStep steps is nice (step digits in the nice colour), past it not.</summary>
	[Fact]
	public void RightClearsNiceWithinClearStepAndNotPastIt()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			// Both taps come before the first jump ends, so only one step and one jump_count are
			// recorded.
			world.Tap(Jumps + "LeftButton");
			world.Tap(Jumps + "LeftButton");
			Assert.Equal(1, UserData.I().stage.step);
			Assert.Equal(1, UserData.savedata.jump_count);
			world.Wait(1.2f);
			Jump(world, "Right", "Left", "Right");
			// The final jump is the fifth step; after this tap the test waits 1 s instead of 1.2
			// s.
			world.Tap(Jumps + "RightButton");
			world.Wait(1f);
			Assert.True(UserData.I().stage.clear && UserData.I().stage.nice);
			Assert.Equal(5, UserData.I().stage.step);
			Assert.Equal(5, UserData.savedata.jump_count);
			Assert.Equal(NiceColor, StepColor());
			// About 2.5 s after the clearing tap the result scene is not yet loaded; one more
			// second later its star is showing.
			world.Wait(1.5f);
			Assert.False(ResultLoaded());
			world.Wait(1f);
			Assert.True(World.Active(Cleared + "star_mark"));

			world.Tap(Cleared + "buttons/not_shop/RetryButton");
			world.Wait(1f);
			Assert.Equal(Color.white, StepColor());
			// Seven steps still clear the stage but are past the nice limit, so nice stays false.
			Jump(world, "Left", "Right", "Left", "Right", "Left", "Right", "Right");
			Assert.True(UserData.I().stage.clear);
			Assert.False(UserData.I().stage.nice);
			Assert.Equal(7, UserData.I().stage.step);
		}
	}

	/// <summary>Left2 misses by damage (result after 2 s), Right2 by leaving the screen (result at once); the step digits turn the miss colour.</summary>
	[Fact]
	public void Left2MissesByDamageAndRight2ByScreenOut()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			world.Tap(Jumps + "Left2Button");
			// A damage miss is flagged within a second, but the result scene waits about two more
			// seconds.
			world.Wait(1f);
			Assert.True(UserData.I().stage.miss && UserData.I().stage.damaged);
			Assert.Equal(MissColor, StepColor());
			Assert.False(ResultLoaded());
			world.Wait(2f);
			Assert.True(World.Active(Missed + "miss_mark"));

			world.Tap(Missed + "buttons/RetryButton");
			world.Wait(1f);
			// A screen-out miss shows the result within the one-second wait, with damaged left
			// false.
			world.Tap(Jumps + "Right2Button");
			world.Wait(1f);
			Assert.True(UserData.I().stage.miss);
			Assert.False(UserData.I().stage.damaged);
			Assert.True(World.Active(Missed + "miss_mark"));
			// The analytics event is visible here because World sends the console output into
			// Output.
			Assert.Contains("Analytics.CustomEvent: Stage {Miss=1}", world.Output);
		}
	}

	/// <summary>The device walls are the screen edges, 0 and Screen.width: they push the ball back in and leave the middle free.</summary>
	[Fact]
	public void DeviceWallsAreTheScreenEdges()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			Ball ball = UnityEngine.Object.FindObjectOfType<Ball>();
			// Pairs of start x and expected x: -365 is pushed to -350, 0 stays put, and 365 is
			// pushed to 350. The check returns true only when it moved the ball.
			foreach(float[] at in new float[][] { new float[] { -365f, -350f }, new float[] { 0f, 0f }, new float[] { 365f, 350f } }) {
				ball.transform.position = new Vector3(at[0], 0f, 0f);
				Assert.Equal(at[0] != at[1], ball.CheckCollision_DeviceWall());
				Assert.Equal(at[1], ball.transform.position.x, 3);
			}
		}
	}

	/// <summary>A first nice clear pays the bonus and the stage gem and unlocks the next stage, without the shop button (avatar 90 is no gem price); a second pays nothing.</summary>
	[Fact]
	public void FirstNiceClearPaysAndUnlocksTheNextStage()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			Jump(world, "Right");
			// A single Right jump clears stage 0 nicely; three more seconds let the result scene
			// open.
			world.Wait(3f);
			// The first nice clear pays 10 gems in total, counting the clear bonus and the stage
			// gem.
			Assert.Equal(10u, UserData.savedata.gem);
			Assert.True(UserData.savedata.stageData[0].nice && UserData.savedata.stageData[1].unlocked);
			Assert.False(UserData.savedata.stageData[0].gem_appear);
			Assert.True(World.Active(Cleared + "info_bars_root/clear_bonus_gem_root") && World.Active(Cleared + "info_bars_root/stage_gem_root"));
			Assert.True(World.Active(Cleared + "buttons/not_shop/OkButton"));
			Assert.False(World.Active(Cleared + "buttons/has_shop"));

			world.Tap(Cleared + "buttons/not_shop/RetryButton");
			world.Wait(1f);
			Jump(world, "Right");
			world.Wait(3f);
			// The repeat clear shows the star but pays nothing, so the total stays at 10.
			Assert.Equal(10u, UserData.savedata.gem);
			Assert.True(World.Active(Cleared + "star_mark"));
			Assert.False(World.Active(Cleared + "info_bars_root/clear_bonus_gem_root") || World.Active(Cleared + "info_bars_root/stage_gem_root"));
		}
	}

	/// <summary>The third miss in a row offers Skip in place of OK, and Skip unlocks the next stage.</summary>
	[Fact]
	public void ThreeMissesInARowOfferSkip()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			// Right2 is the screen-out miss, so the result buttons show without the two-second
			// delay; Retry sends the player back between misses.
			for(int miss = 1; miss <= 3; ++miss) {
				Jump(world, "Right2");
				Assert.Equal(miss < 3, World.Active(Missed + "buttons/OkButton"));
				Assert.Equal(miss == 3, World.Active(Missed + "buttons/SkipButton"));
				if(miss < 3) {
					world.Tap(Missed + "buttons/RetryButton");
					world.Wait(1f);
				}
			}
			world.Tap(Missed + "buttons/SkipButton");
			world.Wait(1f);
			Assert.True(UserData.savedata.stageData[1].unlocked);
			// Skip also resets the consecutive miss count and returns to stage select, where icon
			// 1 is now opened.
			Assert.Equal(0, UserData.savedata.continuous_miss);
			Assert.True(World.Active(Icon(1) + "/Opened"));
		}
	}

	/// <summary>Back after clearing the 15th stage asks for a review; once answered, it is not asked again.</summary>
	[Fact]
	public void BackOnThe15thStageAsksForAReviewOnce()
	{
		using(var world = new World()) {
			// The dialog line the game prints into the captured output.
			string ask = "Dialog: " + TextData.AskReview;
			// Index 14 is the 15th stage.
			ToStage(world, 14);
			Jump(world, "Right");
			world.Wait(3f);
			world.Tap(Cleared + "buttons/not_shop/OkButton");
			Assert.Contains(ask, world.Output);
			// Cancelling still sets reviewed, so the dialog is not asked again.
			world.Do("dialog cancel");
			world.Wait(1f);
			Assert.True(UserData.savedata.reviewed);
			Assert.True(World.Active(Icon(14) + "/Cleared"));

			// Output is cleared so that the second check sees only the second clear.
			world.ClearOutput();
			world.Tap(Icon(14) + "/Cleared");
			world.Wait(1f);
			Jump(world, "Right");
			world.Wait(3f);
			world.Tap(Cleared + "buttons/not_shop/OkButton");
			world.Wait(1f);
			Assert.DoesNotContain(ask, world.Output);
			Assert.True(World.Active(Icon(14) + "/Cleared"));
		}
	}

	/// <summary>ResultScene's ads timing: ten plays give an interstitial and a free gem; a fifth miss in a row none; Japanese needs score 5, others 8; offline none; after an interstitial a clear's gem counter still counts to the new total.</summary>
	[Fact]
	public void ResultAdsTimingRules()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			// Creates the interstitial ads manager before the misses so it exists when the result
			// scene asks for it.
			SingletonMono<InterstitialAdsMgr>.I();
			// Rows are language, online, prior misses, plays, score and expected free gem. Nine
			// plays make this miss the tenth and pay 5; four prior misses block it; Japanese score
			// 4 reaches 5 and pays 3; English score 6 reaches only 7 of 8; offline gets nothing.
			MissWithAds(world, SystemLanguage.English, true, 0, 9, 0, 5);
			MissWithAds(world, SystemLanguage.English, true, 4, 9, 0, 0);
			MissWithAds(world, SystemLanguage.Japanese, true, 0, 0, 4, 3);
			MissWithAds(world, SystemLanguage.English, true, 0, 0, 6, 0);
			MissWithAds(world, SystemLanguage.Japanese, false, 0, 0, 4, 0);

			// The clear becomes the tenth play and shows an interstitial, yet the gem counter
			// still aims at 10, the first nice clear's total.
			UserData.savedata.play_count4free_gem = 9;
			Jump(world, "Right");
			world.Wait(3f);
			Assert.Contains("Ads: interstitial shown", world.Output);
			Assert.Equal(10, Aim(Cleared + "UserGemRoot/GemNumber"));
		}
	}

	// A miss after that many misses, plays and ads score; freeGem 0 means no interstitial and no free gem.
	static void MissWithAds(World world, SystemLanguage language, bool online, int misses, int plays, int score, int freeGem)
	{
		// Host statics feed the language and reachability that the game reads; the save counters
		// are set right before the miss.
		Host.language = language;
		Host.network = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		UserData.savedata.continuous_miss = misses;
		UserData.savedata.play_count4free_gem = plays;
		UserData.savedata.ads_score = score;
		// Clearing the output lets the ads check see only this miss.
		world.ClearOutput();
		Jump(world, "Right2");
		world.Wait(1f);
		Assert.Equal(freeGem > 0, world.Output.Contains("Ads: interstitial shown"));
		Assert.Equal(freeGem > 0, World.Active(Missed + "info_bars_root/free_gem_root"));
		if(freeGem > 0) {
			Assert.Equal(freeGem, Aim(Missed + "info_bars_root/free_gem_root/button"));
			// Showing an interstitial resets the play counter to 0; otherwise the play count and
			// ads score each go up by one.
			Assert.Equal(0, UserData.savedata.play_count4free_gem);
		} else {
			Assert.Equal(plays + 1, UserData.savedata.play_count4free_gem);
			Assert.Equal(score + 1, UserData.savedata.ads_score);
		}
		// Retrying returns to the stage, so the next call starts from there.
		world.Tap(Missed + "buttons/RetryButton");
		world.Wait(1f);
	}

	/// <summary>The screenshot walk captures every stage from TUTORIAL1 to the last, then stops.</summary>
	[Fact]
	public void AutoScreenShotModeCapturesEveryStageFromTutorial1()
	{
		using(var world = new World()) {
			// Starts at the AutoScreenShotMode scene instead of Boot.
			world.Start("AutoScreenShotMode");
			// Polls once per simulated second, for at most 120 s, and stops early when the mode
			// flag drops.
			for(int i = 0; i < 120 && UserData.developStageScreenShotMode; ++i) {
				world.Wait(1f);
			}
			Assert.False(UserData.developStageScreenShotMode);
			Assert.Equal(StageFileTable.stageNum, AutoScreenShot.crStageNo);
			for(int stage = 0; stage < StageFileTable.stageNum; ++stage) {
				// A PNG named after each scene file lands in DataDir for stages from TUTORIAL1 on,
				// and none for earlier ones.
				Assert.Equal(stage >= STAGE.TUTORIAL1, File.Exists(Path.Combine(world.DataDir, StageFileTable.GetSceneFile(stage) + ".png")));
			}
			Assert.Contains("-- All Done! --(120)", world.Output);
		}
	}

	/// <summary>Each lift goes end to end and pauses, in world positions under the parts parent at (0,450); shadows fall along the light, a lift's with it.</summary>
	[Fact]
	public void LiftsGoEndToEndAndShadowsFollowTheLight()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			Vector3[] bar = Field<GameObject>(World.Find("/STAGE_SET/start_bar").GetComponent<AutoShadowSprite>(), "my_shadow_object").GetComponent<MeshFilter>().mesh.vertices;
			// The light vector is straight down rotated by LightDegree about z, with length 1300.
			Vector3 light = Quaternion.AngleAxis(AutoShadowSprite.LightDegree, Vector3.forward) * Vector3.down * 1300f;
			Assert.Equal(new Vector3(-355f, -330f, 100f), bar[0]);
			Assert.Equal(new Vector3(70f, -300f, 100f), bar[1]);
			// Shadow vertices 2 and 3 are vertices 0 and 1 moved along the light, within 0.01.
			Assert.True(Vector3.Distance(bar[0] + light, bar[2]) < 0.01f && Vector3.Distance(bar[1] + light, bar[3]) < 0.01f);
			Transform h = World.Find("/STAGE_SET/parts/parts_lift_h").transform;
			Transform v = World.Find("/STAGE_SET/parts/parts_lift_v").transform;
			Mesh shadow = Field<GameObject>(h.GetComponent<AutoShadowSprite>(), "my_shadow_object").GetComponent<MeshFilter>().mesh;
			var hx = new List<float>();
			var vy = new List<float>();
			for(int frame = 0; frame < 240; ++frame) {
				float last = h.position.x;
				// Frames are stepped one at a time so that each lift position is recorded.
				Host.Frame();
				// On a frame where the horizontal lift did not move, its shadow's first vertex
				// sits 60 units left of it.
				if(h.position.x == last) {
					Assert.Equal(last - 60f, shadow.vertices[0].x, 3);
				}
				Assert.Equal(450f, h.position.y, 3);
				Assert.Equal(-20f, v.position.x, 3);
				hx.Add(h.position.x);
				vy.Add(v.position.y);
			}
			Assert.Equal(-250f, hx.Min(), 3);
			Assert.Equal(-150f, hx.Max(), 3);
			Assert.Equal(400f, vy.Min(), 3);
			Assert.Equal(500f, vy.Max(), 3);
			foreach(List<float> track in new List<float>[] { hx, vy }) {
				// Each end pause lasts 30 to 36 frames, counted by LongestRun at the track's
				// minimum and maximum.
				Assert.InRange(LongestRun(track, track.Min()), 30, 36);
				Assert.InRange(LongestRun(track, track.Max()), 30, 36);
			}
		}
	}

	/// <summary>The ball landing on a lift rides it; back on STAGE_SET while still on it, it is attached again.</summary>
	[Fact]
	public void BallRidesALiftAndAttachesAgainAfterLeavingIt()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			Ball ball = UnityEngine.Object.FindObjectOfType<Ball>();
			// The ball's parent, not the ball, is what gets moved under a lift.
			Transform root = ball.transform.parent;
			Transform lift = World.Find("/STAGE_SET/parts/parts_lift_v").transform;
			// Setting both the Rigidbody2D and the transform keeps physics and rendering at the
			// same spot 40 above the lift.
			ball.GetComponent<Rigidbody2D>().position = ball.transform.position = lift.position + new Vector3(0f, 40f, 0f);
			world.Wait(0.2f);
			Assert.Same(lift, root.parent);
			float low = float.MaxValue, high = float.MinValue;
			for(int frame = 0; frame < 120; ++frame) {
				Host.Frame();
				// While the lift travels more than 50 units, the ball stays 33 to 37 units above
				// it.
				Assert.InRange(ball.transform.position.y - lift.position.y, 33f, 37f);
				low = Math.Min(low, lift.position.y);
				high = Math.Max(high, lift.position.y);
			}
			Assert.True(high - low > 50f);
			// Puts the parent back under STAGE_SET; because the ball is still on the lift, it is
			// attached again within 0.1 s.
			ball.SetDefaultParent();
			Assert.Equal("STAGE_SET", root.parent.name);
			world.Wait(0.1f);
			Assert.Same(lift, root.parent);
		}
	}

	/// <summary>The block factory drops a block every 0.3 to 1 s, picking each kind by its rate.</summary>
	[Fact]
	public void BlockFactoryDropsBlocksByItsRates()
	{
		using(var world = new World()) {
			ToStage(world, 0);
			StageMovingBlockFactory factory = UnityEngine.Object.FindObjectOfType<StageMovingBlockFactory>();
			GameObject box = Resources.Load<GameObject>("Stage/parts/movingbox");
			// Both slots use the same movingbox, so only the drop index printed to the output
			// tells the kinds apart.
			Host.SetField(factory, "m_BlockPartsList", new GameObject[] { box, box });
			Host.SetField(factory, "m_Rates", new float[] { 0.25f, 0.75f });
			// A fixed seed makes the sequence of random draws repeat on every run.
			UnityEngine.Random.InitState(1);
			world.ClearOutput();
			world.Wait(60f);
			int index;
			// Only output lines that parse as integers count as drops.
			List<int> drops = world.Output.Split('\n').Where(line => int.TryParse(line.Trim(), out index)).Select(line => int.Parse(line.Trim())).ToList();
			// Sixty seconds at one drop every 0.3 to 1 s gives roughly 60 to 200 drops.
			Assert.InRange(drops.Count, 60, 200);
			Assert.All(drops, drop => Assert.InRange(drop, 0, 1));
			// Index 0 has rate 0.25, so its share must fall between 15% and 35%.
			Assert.InRange(drops.Count(drop => drop == 0), drops.Count * 0.15f, drops.Count * 0.35f);
		}
	}

	/// <summary>
	/// Returns the longest streak of consecutive entries within 0.001 of value: [1, 1, 2, 1] with
	/// value 1 gives runs 1, 2, 0, 1 and returns 2.
	/// </summary>
	static int LongestRun(List<float> track, float value)
	{
		int longest = 0;
		int run = 0;
		foreach(float x in track) {
			run = Math.Abs(x - value) < 0.001f ? run + 1 : 0;
			longest = Math.Max(longest, run);
		}
		return longest;
	}
}
