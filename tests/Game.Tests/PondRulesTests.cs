using Xunit;

/// <summary>
/// The rules of gem progress, eggs and the mating wheel, on the started game's data and pond.
/// </summary>
public class PondRulesTests
{
	[Fact]
	public void GemProgressReadsTheSavedItemsThatFitTheRecipeAndThePortalState()
	{
		PondTestHelper.StartGame();
		int white = GemDataClass.GemColourFromPreyID(12);

		// Level 1 opened; its three items, the first one taken as prey 12, and one item too many.
		GemProgressDataClass opened = new GemProgressDataClass("1-2^1-2^0-1^0-1^0-9");
		Assert.True(opened.Ready);
		Assert.Equal(1, opened.PortalLevel);
		Assert.True(opened.PortalOpened);
		Assert.True(opened.PortalCrafted);
		Assert.Equal(12, opened.ItemIDForRow(0, true));
		Assert.Equal(2, opened.ItemCollectedForRow(0, true));
		// The uncoloured gems take the colour of the prey that crafts them.
		Assert.Equal(white | 1, opened.ResultDataForRow(0).id);
		Assert.Equal(white | 1, opened.ItemIDForRow(1, true));
		Assert.Equal("1-2^1-2^0-1^0-1", opened.ToString());

		// Crafted but not opened, with only the first item saved.
		GemProgressDataClass partial = new GemProgressDataClass("1-1^0-3");
		Assert.True(partial.PortalCrafted);
		Assert.False(partial.PortalOpened);
		Assert.Equal(3, partial.ItemCollectedForRow(0, true));
		Assert.Equal("1-1^0-3", partial.ToString());
	}

	[Fact]
	public void AnEggsHatchNowCostFallsHourByHourUntilItIsReady()
	{
		GameHarness.StartGame();
		GameClass.Obj.PondData["eggIncubationSeconds"] = "10800";
		int perHour = GameClass.Obj.PondData["hatchNowPearlsPerHour"].AsInt;
		int now = GameClass.Obj.ServerTimeNow;

		EggDataClass laidNow = new EggDataClass(1, (string)null, null, now);
		Assert.Equal(3 * perHour, laidNow.HatchNowCost);
		Assert.Equal(0f, laidNow.PercentageOfIncubationComplete);

		EggDataClass overAnHourOld = new EggDataClass(2, (string)null, null, now - 3601);
		Assert.Equal(2 * perHour, overAnHourOld.HatchNowCost);

		EggDataClass aSecondLeft = new EggDataClass(3, (string)null, null, now - 10799);
		Assert.Equal(1, aSecondLeft.ClientSecondsRemainingUntilHatch);
		Assert.Equal(perHour, aSecondLeft.HatchNowCost);
		Assert.True(aSecondLeft.PercentageOfIncubationComplete < 1f);

		EggDataClass ready = new EggDataClass(4, (string)null, null, now - 20000);
		Assert.Equal(0, ready.HatchNowCost);
		Assert.Equal(1f, ready.PercentageOfIncubationComplete);
	}

	[Fact]
	public void MatingWheelLaunchesTheServersEggOnceAndWarnsWhenNoEggCame()
	{
		PondTestHelper.StartGame();
		PondClass.Paused = true;
		PondClass pond = PondClass.Obj;
		FishControlClass fish = pond.Fish;
		int tick = 1000;

		// The egg that arrives while they circle is launched after the zoom-in, and only once.
		Assert.True(pond.TryAddPartnerFish("left", fish.Genetics.Fid));
		PartnerFishClass partner = pond.PartnerFish;
		MatingWheelClass wheel = new MatingWheelClass(pond, fish.x, fish.y, fish, partner);
		Turn(wheel, ref tick, 3f);
		Assert.True(wheel.SpawnEggs(new EggDataClass(71, fish.Genetics, fish.Genetics, GameClass.Obj.ServerTimeNow)));
		Turn(wheel, ref tick, 2.5f);
		Assert.Null(pond.Egg);
		Turn(wheel, ref tick, 1f);
		Assert.Equal(71, pond.Egg.Id);
		Assert.True(wheel.SpawnEggs(new EggDataClass(72, fish.Genetics, fish.Genetics, GameClass.Obj.ServerTimeNow)));
		Turn(wheel, ref tick, 1f);
		Assert.Equal(71, pond.Egg.Id);

		// Mating ends five seconds after the launch and the partner leaves; a later egg is refused.
		Turn(wheel, ref tick, 7f);
		Assert.True(wheel.MatingStopped);
		Assert.Equal(EggFishBaseClass.State.SWIM_TO_GOAL, partner.CurrentState);
		Assert.Equal(1f, pond.PondCamera.Zoom);
		Assert.False(wheel.SpawnEggs(new EggDataClass(73, fish.Genetics, fish.Genetics, GameClass.Obj.ServerTimeNow)));
		Assert.Null(GameHarness.FindAlert("Connection Lost"));
		wheel.Dispose();

		// With no egg the mating runs its full time, then the player is told and OK ends it.
		pond.Egg = null;
		pond.RemovePartnerFish();
		Assert.True(pond.TryAddPartnerFish("right", fish.Genetics.Fid));
		partner = pond.PartnerFish;
		wheel = new MatingWheelClass(pond, fish.x, fish.y, fish, partner);
		Turn(wheel, ref tick, 18f);
		Assert.Null(GameHarness.FindAlert("Connection Lost"));
		Turn(wheel, ref tick, 0.5f);
		Assert.True(wheel.MatingStopped);
		Assert.NotEqual(EggFishBaseClass.State.SWIM_TO_GOAL, partner.CurrentState);
		GameHarness.ClickAlertButton("OK");
		Assert.Equal(EggFishBaseClass.State.SWIM_TO_GOAL, partner.CurrentState);
		wheel.Dispose();
	}

	/// <summary>
	/// Runs the wheel as the pond does, a tenth of a second a frame.
	/// </summary>
	private static void Turn(MatingWheelClass inWheel, ref int ioTick, float inSeconds)
	{
		for (int i = 0; i < (int)(inSeconds * 10 + 0.5f); i++)
		{
			ioTick += 100;
			inWheel.FrameUpdate(0.1f, ioTick);
		}
	}
}
