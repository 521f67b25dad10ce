using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void BootReachesTitleMenu()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			Assert.True(World.Active("/TitleScene/Canvas/MainMenu/PlayButton"));
			Assert.True(UserData.savedata.mark_1stboot);
			Assert.Contains("User {1stboot=1}", world.Output);
		}
	}

	[Fact]
	public void SecondWorldStartsFresh()
	{
		using(var world = new World()) {
			world.ToTitleMenu();
			world.Tap("/TitleScene/Canvas/MainMenu/PlayButton");
			world.Wait(1f);
			Assert.True(World.Active("/Canvas/ScrollView/Content/StageIconRoot/IconLine1/1/Opened"));
		}
	}
}
