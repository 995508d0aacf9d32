/*
 * Starts the game through GameHarness and checks what the scenes and prefabs set up: a drag
 * threshold adjuster on the event system, screen-space-camera canvases, the pond's bubble
 * particles, and a fish slot row's skin sprite with its fading scroll bar. Each test starts the
 * game itself and moves time with GameHarness.RunFor, so particle motion and fades are seen after
 * simulated seconds.
 */
using lib.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the scenes and prefabs hold, created by the game's own start and seen working in the game.
/// </summary>
public class SceneWiringTests
{
	[Fact]
	public void TheFirstSceneScalesItsDragThresholdAndItsCanvases()
	{
		GameHarness.StartGame();

		Assert.NotNull(EventSystem.current.GetComponent<DragThresholdAdjusterClass>());
		// The threshold is 10 pixels times the device scale, truncated to an int; a scale of 1.5
		// gives 15.
		Assert.Equal((int)(10 * DeviceDetailsClass.Obj.ScaleFactor), EventSystem.current.pixelDragThreshold);
		foreach (Canvas canvas in new Canvas[] { GameController.Obj.ScreenCanvas, GameController.Obj.PopupCanvas, GameController.Obj.AlertCanvas })
		{
			Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
		}

		// A window shorter than the internal height still scales by at least 1.
		DeviceDetailsClass.Obj.Resize(1280, 720);
		float shortWindowScale = DeviceDetailsClass.Obj.ScaleFactor;
		// The real window size is restored before the assert, so a failing check still leaves the
		// device details at the screen's own size.
		DeviceDetailsClass.Obj.Resize(Screen.width, Screen.height);
		Assert.Equal(1f, shortWindowScale);
	}

	[Fact]
	public void BubblesAreScatteredAroundTheFishAndDrift()
	{
		PondTestHelper.StartGame();
		ParticleSystem bubbles = PondTestHelper.FindInChildren<ParticleSystem>(PondClass.Obj, "_bubbleParticles");
		ParticleSystem.Particle[] before = new ParticleSystem.Particle[bubbles.main.maxParticles];
		bubbles.GetParticles(before);
		GameHarness.RunFor(0.5f);
		ParticleSystem.Particle[] after = new ParticleSystem.Particle[bubbles.main.maxParticles];
		bubbles.GetParticles(after);

		// The first particle has moved over half a second, so bubbles drift; the next assert shows
		// two bubbles at different places.
		Assert.NotEqual(before[0].position, after[0].position);
		Assert.NotEqual(after[0].position, after[1].position);
		foreach (ParticleSystem.Particle bubble in after)
		{
			// Each read particle must lie within one internal width of the fish horizontally.
			Assert.True(Mathf.Abs(bubble.position.x - PondClass.Obj.Fish.x) <= DeviceDetailsClass.Obj.InternalWidth, "A bubble strayed from the fish.");
		}
	}

	[Fact]
	public void KoiSlotRowsShowTheKoisSkinAndTheScrollBarFadesAfterADrag()
	{
		GameHarness.StartGame();
		GameController.Obj.screenNavigator.Push(typeof(ScreenFishSlotsClass));
		GameHarness.RunFor(1f);
		ScreenFishSlotsClass screen = GameController.Obj.GetScreen<ScreenFishSlotsClass>();

		ListItemFishSlotClass row = screen.GetComponentInChildren<ListItemFishSlotClass>();
		int pattern = ((ListItemDataFishSlotClass)row.Data).Genetics.SkinPatternIndex;
		// The expected sprite name joins koiSkin with the row's skin pattern index passed through
		// Common.ZeroPad at width 2.
		Assert.Equal("koiSkin" + Common.ZeroPad(pattern, 2), PondTestHelper.FindInChildren<Image>(row, "_uiKoi").sprite.name);

		ScrollBarFadingClass scrollBar = screen.GetComponentInChildren<ScrollBarFadingClass>();
		Image handle = scrollBar.GetComponentInChildren<Image>();
		Assert.Equal(0f, handle.color.a);
		scrollBar.OnBeginDrag(new PointerEventData(EventSystem.current));
		Assert.Equal(1f, handle.color.a);
		scrollBar.OnEndDrag(new PointerEventData(EventSystem.current));
		// Half a second after the drag ends the handle is still fully shown; by two seconds it has
		// faded out, so the fade ends between those times.
		GameHarness.RunFor(0.5f);
		Assert.Equal(1f, handle.color.a);
		GameHarness.RunFor(1.5f);
		Assert.Equal(0f, handle.color.a);
	}
}
