/*
 * Plays the game through a Host one frame at a time. host.hold drives a button for a count of
 * frames and host.frames lets idle frames pass, while Play's helpers start a game, place the
 * player on a cell and pick cells that suit a test. Each test builds its own Host, but the scene
 * list, Input and the console are process-wide static state, so a second Play.start in the same
 * test adds to what is already there. Expected pixel positions are traced from 48 px/s over 1/30 s
 * frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// What the player does, a short test each, through GameController as the host joins it.
public class GameTests
{
	/// <summary>
	/// Fourteen frames after the press is where StartSlidesTheInventoryOpenAndShut sees the panel
	/// fully open (5 frames, then 9 more), so callers can work the cursor straight after this.
	/// </summary>
	static void openInventory(Host host)
	{
		host.hold("Start", 1);
		host.frames(14);
		Assert.Equal(Inventory.inventoryState.open, host.inventory.State);
	}

	// Level1's item is made at the level's seed 0 after the two draws GameController wastes.
	const ulong LEVEL1_ITEM = 2;

	/// <summary>
	/// Play.place also waits ten frames, so the single-frame A is not read as half of a double tap.
	/// Nothing is asserted here: whether the item moves is up to each caller.
	/// </summary>
	static void pickUpLevel1Item(Host host)
	{
		Play.place(host, host.level.getItemRowByID(0), host.level.getItemColByID(0));
		host.hold("A", 1);
	}

	/// <summary>
	/// Used wherever a pickup or a drop should leave item 0 on the map at a known cell and out of
	/// the inventory.
	/// </summary>
	static void assertLevel1ItemLiesAt(Host host, int row, int col)
	{
		Assert.Equal(1, host.level.getNumItems());
		Assert.Equal(row, host.level.getItemRowByID(0));
		Assert.Equal(col, host.level.getItemColByID(0));
		Assert.False(host.inventory.containsJunk(LEVEL1_ITEM));
	}

	/// <summary>
	/// Loading must begin in the very frame A is held; untilPlaying then allows up to 200 frames
	/// for the new level.
	/// </summary>
	static void takeExit(Host host, string target)
	{
		Play.place(host, host.level.getExitRow(target), host.level.getExitCol(target));
		host.hold("A", 1);
		Assert.Equal(GameController.gameState.loading, host.gc.getState());
		Play.untilPlaying(host);
	}

	/// <summary>
	/// Searches only the player's active MobQuad_ children, so a part that is present but inactive
	/// does not count as shown.
	/// </summary>
	static bool shows(Host host, string part)
	{
		Texture texture = Resources.Load("data/sprites/Martha/" + part, typeof(Texture)) as Texture;
		return Play.quads(host).Exists(q => q.renderer.material.mainTexture == texture);
	}

	[Fact]
	public void StartOnTheSplashLoadsLevel1()
	{
		// Five idle frames are far too few for the splash to time out, so the switch to loading
		// comes from the Start press alone, within its frame.
		Host host = new Host();
		host.frames(5);
		Assert.Equal(GameController.gameState.splash, host.gc.getState());
		host.hold("Start", 1);
		Assert.Equal(GameController.gameState.loading, host.gc.getState());
		Play.untilPlaying(host);
		Assert.Equal(10, host.level.getCols());
		Assert.Equal(host.level.getExitRow("Level1"), host.playerRow());
		Assert.Equal(host.level.getExitCol("Level1"), host.playerCol());
	}

	[Fact]
	public void TheSplashEndsAfterFifteenSecondsWithoutInput()
	{
		// At 1/30 s a frame, fifteen seconds is 450 frames, so the splash must still be showing
		// after 445 and gone by 455.
		Host host = new Host();
		host.frames(445);
		Assert.Equal(GameController.gameState.splash, host.gc.getState());
		host.frames(10);
		Assert.Equal(GameController.gameState.loading, host.gc.getState());
	}

	[Fact]
	public void Level1IsGeneratedFromItsSeedWithItsExitsItemTexturesAndLabel()
	{
		Host host = null;
		// Console output is captured during the whole start, so the generation line and the render
		// line can be checked in order.
		string log = Play.output(() => host = Play.start());
		int generating = log.IndexOf("Generating map (10x10)");
		Assert.True(generating >= 0 && log.IndexOf("Map texture 100% rendered") > generating);
		Level level = host.level;
		Assert.Equal(2, level.getNumExits());
		Assert.Equal(1, level.getNumItems());
		Assert.True(Play.dryFloor(level, level.getItemRowByID(0), level.getItemColByID(0)));
		Assert.NotNull(Play.named("Text: Map size: 10x10\nSeed: 0"));

		// The up exit's mark points up, the down exit's down, on dry floor.
		int[] up = {level.getExitRow("Level1"), level.getExitCol("Level1")};
		int[] down = {level.getExitRow("Level2"), level.getExitCol("Level2")};
		Assert.True(Play.dryFloor(level, up[0], up[1]) && Play.dryFloor(level, down[0], down[1]));
		LevelTile upTile = Play.named("Tile " + up[0] + "," + up[1]).GetComponent<LevelTile>();
		LevelTile downTile = Play.named("Tile " + down[0] + "," + down[1]).GetComponent<LevelTile>();
		// The same two pixels swap roles between the tiles, so the test fails if both exits carry
		// the same mark.
		Assert.Equal(Color.white, upTile.getColor(11, 4));
		Assert.NotEqual(Color.white, upTile.getColor(4, 4));
		Assert.Equal(Color.white, downTile.getColor(4, 4));
		Assert.NotEqual(Color.white, downTile.getColor(11, 4));

		// The first wall cell and the first dry-floor cell, row by row, must differ at pixel
		// (5,5), so floor and wall do not draw alike.
		int[] wall = Play.find(level, (r, c) => !level.getTraversible(r, c, 5));
		int[] floor = Play.find(level, (r, c) => Play.dryFloor(level, r, c));
		Assert.NotEqual(Play.named("Tile " + wall[0] + "," + wall[1]).GetComponent<LevelTile>().getColor(5, 5),
			Play.named("Tile " + floor[0] + "," + floor[1]).GetComponent<LevelTile>().getColor(5, 5));

		// A tile out of the camera's view drops its quad and the quad's material.
		GameObject quad = Play.named("Tile " + up[0] + "," + up[1]).transform.GetChild(0).gameObject;
		Material material = quad.renderer.material;
		host.frame();
		Camera.mainCamera.transform.position += new Vector3(1000, 0, 0);
		host.frame();
		// The stub's implicit bool turns false once Destroy has run, so this checks that both were
		// destroyed, not merely hidden.
		Assert.False(quad || material);

		// A second fresh start has to rebuild the same terrain string, so Level1 depends on its
		// seed alone.
		string map = Play.terrain(level);
		Assert.Equal(map, Play.terrain(Play.start().level));
	}

	[Fact]
	public void ArrowsMoveThePlayerOnFloorAndWallsStopIt()
	{
		Host host = Play.start();
		Level level = host.level;
		int[] open = Play.find(level, (r, c) => Play.dryFloor(level, r, c) && Play.dryFloor(level, r, c+1));
		Play.place(host, open[0], open[1]);
		// 4 × 48/30 = 6.4 px, and the assert expects the player's x to land on 6.
		host.hold("Right", 4);
		// 48 px/s for four frames of 1/30 s
		Assert.Equal(16*open[1] + 6, Play.pos(host).x);

		int[] blocked = Play.find(level, (r, c) => Play.dryFloor(level, r, c) && !level.getTraversible(r, c+1, 5));
		Play.place(host, blocked[0], blocked[1]);
		// Twenty frames would carry the player 32 px, so ending 2 px into its own cell shows that
		// the wall stopped it.
		host.hold("Right", 20);
		Assert.Equal(16*blocked[1] + 2, Play.pos(host).x);
	}

	[Fact]
	public void WaterSlowsThePlayer()
	{
		Host host = Play.start();
		Level level = host.level;
		// The cell to the left only needs to pass at depth 5, so the player can leave the pool in
		// that direction.
		int[] pool = Play.find(level, (r, c) => level.getWaterDepth(r, c) == 2 && level.getTraversible(r, c-1, 5));
		Play.place(host, pool[0], pool[1]);
		// Moving left, so the expected x lies below the cell's start: 3.84 px is checked as 4.
		host.hold("Left", 4);
		// Depth 2 of 4 slows 48 px/s to 28.8: 3.84 px in four frames
		Assert.Equal(16*pool[1] - 4, Play.pos(host).x);
	}

	[Fact]
	public void ADoubleTapDashes()
	{
		Host host = Play.start();
		Level level = host.level;
		int[] run = Play.find(level, (r, c) => Play.dryFloor(level, r, c) && Play.dryFloor(level, r, c+1));
		Play.place(host, run[0], run[1]);
		// Release after one frame and press again: a double tap, counted because place already let
		// the earlier window run out.
		host.hold("Right", 1);
		// 1.6 px for the first frame plus 4 × 3.2 px gives 14.4, checked as 14.
		host.hold("Right", 4);
		// One step at 48 px/s, then four at 96
		Assert.Equal(16*run[1] + 14, Play.pos(host).x);
	}

	[Fact]
	public void SelectSwitchesMobilitySoWaterStopsThePlayer()
	{
		Host host = Play.start();
		Level level = host.level;
		// The cell to the right has water of any depth, while the start cell is dry.
		int[] shore = Play.find(level, (r, c) => Play.dryFloor(level, r, c) && level.getWaterDepth(r, c+1) > 0);
		Play.place(host, shore[0], shore[1]);
		host.hold("Select", 1);
		host.hold("Right", 10);
		// After one Select, ten frames of Right carry the player only 2 px into its cell, so the
		// water stopped it.
		Assert.Equal(16*shore[1] + 2, Play.pos(host).x);
		host.frames(10);
		host.hold("Select", 1);
		host.hold("Right", 10);
		// A second Select switches back, and the same ten frames now carry the player into the
		// water.
		Assert.True(Play.pos(host).x > 16*shore[1] + 2);
	}

	[Fact]
	public void AAndBPlayAttackPoses()
	{
		Host host = Play.start();
		Level level = host.level;
		// Exit cells and the item's cell are avoided, so A plays an attack instead of taking an
		// exit or picking up the item.
		int[] spot = Play.find(level, (r, c) => Play.dryFloor(level, r, c) && level.getExitAt(r, c).target == null
			&& !(level.getItemRowByID(0) == r && level.getItemColByID(0) == c));
		Play.place(host, spot[0], spot[1]);
		Assert.True(shows(host, "Down/Center/Head"));
		host.hold("A", 1);
		Assert.True(shows(host, "Down/RightStep/Head"));
		// Fifteen frames are enough for the A pose to end and the centre head to show again.
		host.frames(15);
		Assert.True(shows(host, "Down/Center/Head"));
		host.hold("B", 1);
		Assert.True(shows(host, "Down/LeftStep/Head"));

		// Letting go of an arrow does not cut an attack short.
		host.frames(15);
		// Down is held for a frame before A and released just after, so the attack starts while an
		// arrow is held.
		Input.Press("Down");
		host.frame();
		host.hold("A", 1);
		Input.Release("Down");
		host.frame();
		Assert.True(shows(host, "Down/RightStep/Head"));
	}

	[Fact]
	public void AOnAnItemsCellMovesItIntoTheInventory()
	{
		Host host = Play.start();
		pickUpLevel1Item(host);
		Assert.Equal(0, host.level.getNumItems());
		Assert.True(host.inventory.containsJunk(LEVEL1_ITEM));
	}

	[Fact]
	public void AFullInventoryLeavesTheItemOnTheMap()
	{
		Host host = Play.start();
		// Sixteen items, seeds 100 to 115, all go in, after which picking up Level1's item has to
		// fail.
		for(ulong seed = 100; seed < 116; seed++)
		{
			Assert.True(host.inventory.addJunk(Play.item(seed)));
		}
		int row = host.level.getItemRowByID(0);
		int col = host.level.getItemColByID(0);
		pickUpLevel1Item(host);
		assertLevel1ItemLiesAt(host, row, col);
	}

	[Fact]
	public void LevelsHoldTheirNumberOfItemsButNotOnesAlreadyCarried()
	{
		Host host = Play.start();
		pickUpLevel1Item(host);
		takeExit(host, "Level2");
		// Level2 is made with two items; on return Level1 shows none, because its only item is
		// being carried.
		Assert.Equal(2, host.level.getNumItems());
		takeExit(host, "Level1");
		Assert.Equal(0, host.level.getNumItems());
	}

	[Fact]
	public void ADownExitLoadsLevel2AndEachLevelKeepsItsSeed()
	{
		Host host = Play.start();
		string level1 = Play.terrain(host.level);
		takeExit(host, "Level2");
		// Arriving on Level2, the player stands on Level2's exit back to Level1.
		Assert.Equal(14, host.level.getCols());
		Assert.Equal(host.level.getExitRow("Level1"), host.playerRow());
		Assert.Equal(host.level.getExitCol("Level1"), host.playerCol());
		string level2 = Play.terrain(host.level);
		takeExit(host, "Level1");
		// Each level's terrain string must match its first visit, and Level1 shows its seed 0
		// label again.
		Assert.Equal(level1, Play.terrain(host.level));
		Assert.NotNull(Play.named("Text: Map size: 10x10\nSeed: 0"));
		takeExit(host, "Level2");
		Assert.Equal(level2, Play.terrain(host.level));
	}

	[Fact]
	public void AHiddenExitCannotBeTaken()
	{
		Host host = Play.start();
		// Takes the down exits from Level1 to Level5 in turn; Level5 is 36 columns wide.
		for(int n = 2; n <= 5; n++)
		{
			takeExit(host, "Level" + n);
		}
		Assert.Equal(36, host.level.getCols());
		Play.place(host, host.level.getExitRow("Level10"), host.level.getExitCol("Level10"));
		// A on Level5's Level10 exit must neither start loading nor change the level.
		host.hold("A", 1);
		Assert.Equal(GameController.gameState.playing, host.gc.getState());
		Assert.Equal(36, host.level.getCols());
	}

	[Fact]
	public void StartSlidesTheInventoryOpenAndShut()
	{
		Host host = Play.start();
		Transform panel = host.inventory.transform;
		// Closed, the panel sits at y = -540; open, at 0. Five frames after Start it lies strictly
		// between the two.
		Assert.Equal(-540, panel.localPosition.y);
		host.hold("Start", 1);
		host.frames(5);
		Assert.Equal(GameController.gameState.inventory, host.gc.getState());
		Assert.Equal(Inventory.inventoryState.opening, host.inventory.State);
		Assert.InRange(panel.localPosition.y, -539, -1);
		host.frames(9);
		Assert.Equal(Inventory.inventoryState.open, host.inventory.State);
		Assert.Equal(0, panel.localPosition.y);
		host.hold("Start", 1);
		// Closing takes 16 frames, two more than opening, before play resumes.
		host.frames(16);
		Assert.Equal(Inventory.inventoryState.closed, host.inventory.State);
		Assert.Equal(-540, panel.localPosition.y);
		Assert.Equal(GameController.gameState.playing, host.gc.getState());
	}

	[Fact]
	public void ArrowsMoveTheCursorAlongTheSlotLinks()
	{
		Host host = Play.start();
		openInventory(host);
		Transform reticle = Play.named("Target Reticle").transform;
		Vector3 junk0 = reticle.localPosition;
		// Two Rights move the reticle 48 px, so junk slots sit 24 px apart.
		host.hold("Right", 1);
		host.hold("Right", 1);
		Vector3 junk2 = reticle.localPosition;
		Assert.Equal(new Vector3(junk0.x + 48, junk0.y, junk0.z), junk2);
		host.hold("Up", 1);
		Vector3 rightHand = reticle.localPosition;
		Assert.Equal(junk2.x, rightHand.x);
		Assert.True(rightHand.y < junk2.y);
		host.hold("Left", 1);
		Assert.Equal(new Vector3(junk0.x, rightHand.y, junk0.z), reticle.localPosition);
		// From the hand row, two Downs reach the junk slot 24 px below junk0, in junk0's column.
		host.hold("Down", 1);
		host.hold("Down", 1);
		Vector3 junk8 = reticle.localPosition;
		Assert.Equal(new Vector3(junk0.x, junk0.y + 24, junk0.z), junk8);
		host.hold("Left", 1);
		Vector3 trash = reticle.localPosition;
		Assert.True(trash.x < junk8.x);
		// A Left on the trash leaves the reticle where it is, and a Right brings it back to junk8.
		host.hold("Left", 1);
		Assert.Equal(trash, reticle.localPosition);
		host.hold("Right", 1);
		Assert.Equal(junk8, reticle.localPosition);
	}

	[Fact]
	public void AMarksAndSwapsBCancelsAndTheDescriptionNamesTheItem()
	{
		Host host = Play.start();
		pickUpLevel1Item(host);
		// Opening the inventory prints the description of the slot under the cursor, which holds
		// the picked-up item.
		string log = Play.output(() => openInventory(host));
		Assert.Contains("Junk (" + LEVEL1_ITEM + ")\nMade of " + Play.item(LEVEL1_ITEM).getMetalName(), log);
		Renderer aux = Play.named("Aux Reticle").renderer;
		// A shows the aux reticle as a mark, and B hides it again.
		host.hold("A", 1);
		Assert.True(aux.enabled);
		host.hold("B", 1);
		Assert.False(aux.enabled);
		host.hold("A", 1);
		host.hold("Right", 1);
		// A on a second slot completes the swap: the mark clears and the moved item's name is
		// printed.
		log = Play.output(() => host.hold("A", 1));
		Assert.False(aux.enabled);
		Assert.Contains("Junk (" + LEVEL1_ITEM + ")", log);
		// Moving back onto the first slot prints no Junk line, so that slot is now empty, yet the
		// item stays in the inventory.
		log = Play.output(() => host.hold("Left", 1));
		Assert.DoesNotContain("Junk", log);
		Assert.True(host.inventory.containsJunk(LEVEL1_ITEM));
	}

	[Fact]
	public void AnItemInAHandSlotIsHeldByThePlayer()
	{
		Host host = Play.start();
		pickUpLevel1Item(host);
		openInventory(host);
		// A held item is told apart from other parts by a tint of half the item's colour and a
		// 16-pixel-wide texture.
		Color tint = Play.item(LEVEL1_ITEM).getColor() * 0.5f;
		Predicate<GameObject> held = q => q.renderer.material.GetColor("_TintColor").Equals(tint) && q.renderer.material.mainTexture.width == 16;
		// Mark the item, move up to a hand slot, then place it there.
		host.hold("A", 1);
		host.hold("Up", 1);
		host.hold("A", 1);
		Assert.Contains(Play.quads(host), held);
		// Moving it back down to the junk row takes it out of the player's hands.
		host.hold("A", 1);
		host.hold("Down", 1);
		host.hold("A", 1);
		Assert.DoesNotContain(Play.quads(host), held);
	}

	[Fact]
	public void TheTrashDropsAnItemOnThePlayersCell()
	{
		Host host = Play.start();
		pickUpLevel1Item(host);
		// The cell is read after the pickup, because the trash drops onto wherever the player
		// stands.
		int row = host.playerRow();
		int col = host.playerCol();
		openInventory(host);
		// Mark the item, move down to the lower junk row, then left onto the trash, and confirm
		// there.
		host.hold("A", 1);
		host.hold("Down", 1);
		host.hold("Left", 1);
		host.hold("A", 1);
		assertLevel1ItemLiesAt(host, row, col);
	}

	[Fact]
	public void FSwitchesToTheLargestResolutionAndBack()
	{
		Host host = Play.start();
		// The first f gives 1920x1080 full screen; the second goes back to a 960x540 window.
		host.hold("f", 1);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1080, Screen.height);
		Assert.True(Screen.fullScreen);
		host.hold("f", 1);
		Assert.Equal(960, Screen.width);
		Assert.Equal(540, Screen.height);
		Assert.False(Screen.fullScreen);
	}

	[Fact]
	public void TileImagesAreWhatTheirNamesSay()
	{
		// Each check reads one pixel, the one the mark should reach under mirroring, a half turn
		// or desaturation.
		Texture2D flipped = TileUtils.mirrorV(Pictures.marked(0, 0));
		Assert.True(Pictures.isMarked(flipped, 0, 15));
		Texture2D turned = TileUtils.rotate(Pictures.marked(0, 0), TileUtils.rotate_mode.cw180);
		Assert.True(Pictures.isMarked(turned, 15, 15));
		Texture2D grey = TileUtils.desaturate(Pictures.marked(0, 0));
		Assert.Equal(new Color(1f, 1f, 1f, 1f), grey.GetPixel(0, 15));
	}
}
