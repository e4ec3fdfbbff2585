/*
 * Plays mouse and keyboard input into scene 1 and checks how the player walks, works, builds and
 * falls. Each test starts with TestScenes.Load(1), which resets the engine. It then drives frames
 * through EngineHost and reads results back from the player, the tilemaps, HUD sprites and
 * captured console lines such as "[audio] footstep". TestScenes.Click presses and runs only one
 * frame, so a walk needs EngineHost.Run before its result is checked.
 */
using DoodleStudio95;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Read anew on each use rather than cached, so after a restart it names the new controller;
    /// the falling test keeps the old one in a local to tell them apart.
    /// </summary>
    static PlayerController Player => PlayerController.Instance;

    [Fact]
    public void LeftClickOnGroundWalksThePlayerThere()
    {
        TestScenes.Load(1);
        string output = TestScenes.Output(() =>
        {
            // Two seconds of engine time let the walk from the start cell (7, 5) to (9, 6) finish
            // before the asserts.
            TestScenes.Click(9, 6);
            EngineHost.Run(2);
        });

        Assert.Equal(TestScenes.Cell(9, 6), TestScenes.PlayerCell);
        Assert.Contains("[audio] footstep", output);
        // The walk heads up and to the right, so the test expects the back-right animation with
        // the sprite left unflipped.
        Assert.Equal("walk_back_right", Player.pivotObject.GetComponent<DoodleAnimator>().File.name);
        Assert.False(Player.pivotObject.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void NoWalkOnAHoleWhileLockedOrWhileTheHudTakesTheClick()
    {
        TestScenes.Load(1);
        // (4, 4) is a hole, so the player stays on its start cell (7, 5).
        TestScenes.Click(4, 4);
        EngineHost.Run(1);
        Assert.Equal(TestScenes.Cell(7, 5), TestScenes.PlayerCell);

        // With inputLock set, a click on walkable ground at (8, 5) is ignored too.
        Player.inputLock = true;
        TestScenes.Click(8, 5);
        EngineHost.Run(1);
        Assert.Equal(TestScenes.Cell(7, 5), TestScenes.PlayerCell);

        Player.inputLock = false;
        // Hovering the work button makes the HUD hold the click; only after the exit event does
        // the same click walk.
        ExecuteEvents.Execute(GameObject.Find("WorkButton"), new PointerEventData(), ExecuteEvents.pointerEnterHandler);
        TestScenes.Click(8, 5);
        EngineHost.Run(1);
        Assert.Equal(TestScenes.Cell(7, 5), TestScenes.PlayerCell);

        ExecuteEvents.Execute(GameObject.Find("WorkButton"), new PointerEventData(), ExecuteEvents.pointerExitHandler);
        TestScenes.Click(8, 5);
        EngineHost.Run(1);
        Assert.Equal(TestScenes.Cell(8, 5), TestScenes.PlayerCell);
    }

    [Fact]
    public void APathOfFifteenStepsIsKeptAndOneOfSixteenDropped()
    {
        TestScenes.Load(1);
        TestScenes.Teleport(0, 5);

        // From (0, 5) to (15, 5) is fifteen steps, and the path list holds the start as well,
        // giving 16 points; no Run follows, so the path is read on the click's own frame.
        TestScenes.Click(15, 5);
        Assert.True(Player.pathfinder.IsGenerated());
        Assert.Equal(16, Player.pathfinder.GetPathPointList().Count);

        // (15, 6) needs one more step up, sixteen in all, so the pathfinder drops the path.
        TestScenes.Click(15, 6);
        Assert.False(Player.pathfinder.IsGenerated());
    }

    [Fact]
    public void CursorShowsWhatAClickWouldDoAndWorkModeToggles()
    {
        TestScenes.Load(1);
        SpriteRenderer icon = GameObject.Find("CursorIcon").GetComponent<SpriteRenderer>();
        // Returns the icon's sprite name, or "arrow" when the icon is hidden and the plain cursor
        // shows.
        string Cursor(float x, float y)
        {
            TestScenes.Move(x, y);
            return icon.enabled ? icon.sprite.name : "arrow";
        }
        Tilemap stacks = TestScenes.Map("Stacks");
        Tile block = GameController.Instance.block;

        Assert.Equal("walk", Cursor(8, 5));
        Assert.Equal("arrow", Cursor(4, 4));
        // A right click turns work mode on; the cursor over ground then offers to grab.
        TestScenes.Click(8, 5, right: true);
        Assert.True(GridCursor.workMode);
        Assert.Equal("grab", Cursor(8, 5));
        // A block at layer 2 over (8, 5) makes a grab there not allowed.
        stacks.SetTile(TestScenes.Cell(8, 5, 2), block);
        Assert.Equal("not_allowed", Cursor(8, 5));

        // From here the player holds a block, so the cursor shows build targets: open ground at
        // (8, 6) and the hole at (4, 4) are allowed, while (8, 5), now with blocks at layers 1 and
        // 2, and (-1, 5), which has no ground, are not.
        Player.toggleUIBlock();
        stacks.SetTile(TestScenes.Cell(8, 5, 1), block);
        Assert.Equal("build", Cursor(8, 6));
        Assert.Equal("not_allowed", Cursor(8, 5));
        Assert.Equal("build", Cursor(4, 4));
        Assert.Equal("not_allowed", Cursor(-1, 5));

        ExecuteEvents.Execute(GameObject.Find("WorkButton"), new PointerEventData(), ExecuteEvents.pointerEnterHandler);
        Assert.Equal("question", Cursor(8, 6));
        ExecuteEvents.Execute(GameObject.Find("WorkButton"), new PointerEventData(), ExecuteEvents.pointerExitHandler);

        // Space toggles work mode, which was on, so it goes off.
        Keyboard.current.spaceKey.Press();
        EngineHost.Frame();
        Assert.False(GridCursor.workMode);

        Image button = GameObject.Find("WorkButton").GetComponent<Image>();
        // Pressing the work button swaps in the pressed sprite; releasing it toggles work mode
        // back on and shows the on sprite.
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(), ExecuteEvents.pointerDownHandler);
        Assert.Equal("work_pressed", button.sprite.name);
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(), ExecuteEvents.pointerUpHandler);
        Assert.True(GridCursor.workMode);
        Assert.Equal("work_on", button.sprite.name);
    }

    [Fact]
    public void TakingABlockFromANearbyStackOrTheGround()
    {
        TestScenes.Load(1);
        Tilemap stacks = TestScenes.Map("Stacks"), ground = TestScenes.Map("Ground");
        // A block at layer 1 over (8, 5), beside the start cell; the right click enters work mode.
        stacks.SetTile(TestScenes.Cell(8, 5, 1), GameController.Instance.block);
        TestScenes.Click(7, 5, right: true);

        // Taking from a stack removes only the stack tile; the ground under it stays, and both the
        // HUD and the carried sprite show the block.
        TestScenes.Click(8, 5);
        Assert.True(Player.hasBlock);
        Assert.Null(stacks.GetTile(TestScenes.Cell(8, 5, 1)));
        Assert.True(ground.HasTile(TestScenes.Cell(8, 5)));
        Assert.Equal("hud_stone", GameObject.Find("Stone").GetComponent<Image>().sprite.name);
        Assert.True(Player.carriedBlockObject.GetComponent<SpriteRenderer>().enabled);

        // With the held block toggled off, the next work click takes again; with no stack at (8,
        // 6) it takes the ground itself, leaving a hole the pathfinder can't reach.
        Player.toggleUIBlock();
        TestScenes.Click(8, 6);
        Assert.Equal("ground_block", Player.carriedTile.name);
        Assert.False(ground.HasTile(TestScenes.Cell(8, 6)));
        Assert.False(TestScenes.Reachable(8, 6));

        Player.toggleUIBlock();
        // A stack block at layer 2 over (6, 5) can't be taken: the click plays the nope sound and
        // leaves the ground in place.
        stacks.SetTile(TestScenes.Cell(6, 5, 2), GameController.Instance.stackBlock);
        string output = TestScenes.Output(() => TestScenes.Click(6, 5));
        Assert.Contains("[audio] nope", output);
        Assert.False(Player.hasBlock);
        Assert.True(ground.HasTile(TestScenes.Cell(6, 5)));

        // A hole has nothing to take.
        Assert.Contains("[audio] nope", TestScenes.Output(() => TestScenes.Click(8, 6)));
        Assert.False(Player.hasBlock);
    }

    [Fact]
    public void PlacingStacksOnGroundFillsAHoleWithTwoNeighboursAndRefusesTheRest()
    {
        TestScenes.Load(1);
        Tilemap stacks = TestScenes.Map("Stacks"), ground = TestScenes.Map("Ground"), nav = TestScenes.Map("Nav");
        // Work mode, then a block in hand without taking one.
        TestScenes.Click(7, 5, right: true);
        Player.toggleUIBlock();

        // Placing on ground puts the block at layer 1 of the Stacks map, empties the hand and
        // blocks the path to that cell.
        TestScenes.Click(8, 6);
        Assert.Equal("block", stacks.GetTile(TestScenes.Cell(8, 6, 1)).name);
        Assert.False(Player.hasBlock);
        Assert.False(TestScenes.Reachable(8, 6));

        // Taking a stack back opens its cell again, as does taking one the level starts with.
        TestScenes.Click(8, 6);
        Assert.True(TestScenes.Reachable(8, 6));
        Player.toggleUIBlock();
        TestScenes.Teleport(9, 8);
        TestScenes.Click(9, 9);
        Assert.True(Player.hasBlock);
        Assert.True(TestScenes.Reachable(9, 9));
        Player.toggleUIBlock();

        // Placing on the player's own cell (5, 5) is refused; the hole at (4, 4) gets ground and
        // stays walkable though the Nav map has no tile there.
        TestScenes.Teleport(5, 5);
        Player.toggleUIBlock();
        Assert.Contains("[audio] nope", TestScenes.Output(() => TestScenes.Click(5, 5)));
        TestScenes.Click(4, 4);
        Assert.True(ground.HasTile(TestScenes.Cell(4, 4)));
        Assert.False(nav.HasTile(TestScenes.Cell(4, 4)));
        Assert.True(TestScenes.Reachable(4, 4));

        // Where there is no ground, at (-1, 5), nothing is placed and the block stays in hand.
        TestScenes.Teleport(0, 5);
        Player.toggleUIBlock();
        Assert.Contains("[audio] nope", TestScenes.Output(() => TestScenes.Click(-1, 5)));
        Assert.False(ground.HasTile(TestScenes.Cell(-1, 5)));
        Assert.True(Player.hasBlock);
    }

    [Fact]
    public void AWorkClickFarAwayWalksBesideTheCellThenTakes()
    {
        TestScenes.Load(1);
        TestScenes.Click(7, 5, right: true);

        // (10, 9) is not beside the start cell, so the player first walks to (10, 8) and then
        // takes the stack at layer 1; four seconds cover the walk.
        TestScenes.Click(10, 9);
        EngineHost.Run(4);

        Assert.Equal(TestScenes.Cell(10, 8), TestScenes.PlayerCell);
        Assert.True(Player.hasBlock);
        Assert.Null(TestScenes.Map("Stacks").GetTile(TestScenes.Cell(10, 9, 1)));

        // One too far away is dropped for good: a later walk to the cell beside it takes nothing.
        Player.toggleUIBlock();
        // From (9, 11) the work click at (0, 0) is too far and is dropped; a later walk to (0, 1),
        // beside (0, 0), must not take its ground.
        TestScenes.Teleport(9, 11);
        TestScenes.Click(9, 11, right: true);
        TestScenes.Click(0, 0);
        TestScenes.Teleport(0, 3);
        TestScenes.Click(0, 1);
        EngineHost.Run(2);
        Assert.Equal(TestScenes.Cell(0, 1), TestScenes.PlayerCell);
        Assert.False(Player.hasBlock);
        Assert.True(TestScenes.Map("Ground").HasTile(TestScenes.Cell(0, 0)));
    }

    [Fact]
    public void FallingEndsTheGameAndAClickStartsAFreshOne()
    {
        TestScenes.Load(1);
        // A work click on the player's own cell takes the ground under it. Within half a second
        // the player is falling, with its edge collider off and the wind sound playing, but the
        // game isn't over yet.
        TestScenes.Click(7, 5, right: true);
        TestScenes.Click(7, 5);
        string output = TestScenes.Output(() => EngineHost.Run(0.5f));
        Assert.True(Player.falling);
        Assert.False(Player.GetComponent<EdgeCollider2D>().enabled);
        Assert.Contains("[audio] wind", output);
        Assert.False(GameController.gameOver);

        // Four more seconds of falling end the game and show the game-over screen.
        EngineHost.Run(4);
        Assert.True(GameController.gameOver);
        Assert.True(GameController.Instance.gameOverScreen.activeSelf);
        Assert.True(TestScenes.Reachable(3, 9));

        PlayerController fallen = Player;
        // Debt set to 50 must read "0" after the restart, and the ground taken at (7, 5) comes
        // back.
        Player.changeDebt(50);
        // The HUD is hovered when the restarting click comes.
        ExecuteEvents.Execute(GameObject.Find("WorkButton"), new PointerEventData(), ExecuteEvents.pointerEnterHandler);
        TestScenes.Click(5, 5);
        EngineHost.Frame();
        Assert.NotSame(fallen, Player);
        Assert.False(GameController.gameOver);
        Assert.Equal("0", TestScenes.Text("Debt"));
        Assert.True(TestScenes.Map("Ground").HasTile(TestScenes.Cell(7, 5)));
        // The old game's HUD, hovered when it ended, takes no click in the fresh one.
        TestScenes.Click(8, 5);
        EngineHost.Run(1);
        Assert.Equal(TestScenes.Cell(8, 5), TestScenes.PlayerCell);

        // A fresh game also ends once the player is put far below the map, at y = -41, with no
        // fall started by taking ground.
        Player.transform.position = new Vector3(7, -41, 0);
        EngineHost.Frame();
        Assert.True(GameController.gameOver);
    }
}
