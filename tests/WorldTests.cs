/*
 * Checks the world of scene 1 beyond the player: roses spreading over ground tiles, the flower and
 * conscription endings, plants, stairs and the camera. FlowerCells lists the cells of live
 * FlowerController objects, and Roses lists the cells whose ground tile is a rose block. Comparing
 * the two checks that controllers and tiles stay in step. Endings are followed through
 * EngineHost.Run until the Desktop scene is active.
 */
using System.Collections.Generic;
using System.Linq;
using DoodleStudio95;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    static PlayerController Player => PlayerController.Instance;

    static Vector3Int Cell(int x, int y, int z = 0) => TestScenes.Cell(x, y, z);

    /// <summary>
    /// Distinct drops a cell held by two controllers; sorting by x * 100 + y orders cells column by
    /// column, an order that holds only while y stays between 0 and 99.
    /// </summary>
    static List<Vector3Int> FlowerCells() =>
        Object.FindObjectsOfType<FlowerController>().Select(f => f.flowerGridPosition).Distinct().OrderBy(c => c.x * 100 + c.y).ToList();

    static List<Vector3Int> Roses()
    {
        Tilemap ground = TestScenes.Map("Ground");
        // The null-conditional covers empty cells, whose tile is null.
        return ground.cellBounds.allPositionsWithin.Where(c => ground.GetTile(c)?.name == "roseBlock").OrderBy(c => c.x * 100 + c.y).ToList();
    }

    static void EndsOnTheDesktopWithTheArrowCursor()
    {
        // Three seconds after its last message an ending has moved to the Desktop scene; a null
        // Cursor.current means no custom cursor is set.
        EngineHost.Run(3);
        Assert.Equal("Desktop", SceneManager.GetActiveScene().name);
        Assert.Null(Cursor.current);
    }

    /// <summary>
    /// Counts OnEnable calls, so the test sees how many times the logo is shown.
    /// </summary>
    class EnableCounter : MonoBehaviour
    {
        public int enables;
        void OnEnable() => enables++;
    }

    [Fact]
    public void FlowersSpreadEachCycleAndGoWithTheirGroundOrUnderAnOverlay()
    {
        TestScenes.Load(1);
        // The level starts with two flowers, at (10, 7) and (11, 7).
        Assert.Equal(new List<Vector3Int> { Cell(10, 7), Cell(11, 7) }, FlowerCells());

        EngineHost.Run(60);
        // Every flower with room has its turn in the cycle, not only the first to grow.
        Assert.True(Roses().Count > 3);
        Assert.Equal(Roses(), FlowerCells());
        // One flower a rose, counted once: the old flowers go when the list is rebuilt.
        Assert.Equal(Roses().Count, FlowerManager.AllFlowers.Count);
        Assert.Equal(Roses().Count, Object.FindObjectsOfType<FlowerController>().Length);

        // Taking the rose at (10, 7) carries the rose tile with the flower sprite; a pathStop
        // overlay on (11, 7) must remove that flower too, one frame later.
        TestScenes.Teleport(10, 8);
        TestScenes.Click(10, 8, right: true);
        TestScenes.Click(10, 7);
        Assert.Equal("roseBlock", Player.carriedTile.name);
        Assert.Equal("flower_block", Player.carriedBlockObject.GetComponent<SpriteRenderer>().sprite.name);
        TestScenes.Map("Overlays").SetTile(Cell(11, 7), GameController.Instance.pathStop);
        EngineHost.Frame();
        Assert.DoesNotContain(Cell(10, 7), FlowerCells());
        Assert.DoesNotContain(Cell(11, 7), FlowerCells());
    }

    [Fact]
    public void MoreThan150FlowersPlayTheFlowersEndingBackToTheDesktop()
    {
        TestScenes.Load(1);
        FlowersCutscene cutscene = FlowerManager.Instance.flowerCutscene.GetComponent<FlowersCutscene>();
        EnableCounter logo = cutscene.logo.AddComponent<EnableCounter>();
        Tilemap ground = TestScenes.Map("Ground");
        // Turning every plain ground tile into a rose pushes the count past 150, the threshold the
        // last test pins down.
        foreach (Vector3Int c in ground.cellBounds.allPositionsWithin)
            if (ground.GetTile(c)?.name == "ground_block") ground.SetTile(c, FlowerManager.Instance.roseBlock);
        FlowerManager.Instance.RefreshAllFlowers();

        // Half a second in, the cutscene has hidden the HUD, locked input, stopped the event timer
        // and the game controller's audio source, and shown the logo once; three seconds later the
        // logo has been shown a second time with the closing message.
        EngineHost.Run(0.5f);
        Assert.False(cutscene.hud.activeSelf);
        Assert.True(Player.inputLock);
        Assert.False(Timer.Instance.useEventTimer);
        Assert.False(GameController.Instance.GetComponent<AudioSource>().enabled);
        Assert.Equal(1, logo.enables);

        EngineHost.Run(3);
        Assert.Equal(2, logo.enables);
        Assert.Equal("Thank you for Playing", TestScenes.Text("MessageText"));

        EndsOnTheDesktopWithTheArrowCursor();
    }

    [Fact]
    public void APlantPlaysARandomDoodleAndGoesWithItsGround()
    {
        HashSet<string> picked = new HashSet<string>();
        // Four seeds give two different doodles, each taken from the plant's own list and playing
        // on its animator.
        for (int seed = 1; seed <= 4; seed++)
        {
            TestScenes.Load(1, seed);
            PlantController plant = Object.FindObjectsOfType<PlantController>().Single();
            Assert.Contains(plant.selectedDoodle, plant.doodles);
            Assert.Same(plant.selectedDoodle, plant.GetComponent<DoodleAnimator>().File);
            picked.Add(plant.selectedDoodle.name);
        }
        Assert.Equal(2, picked.Count);

        // The plant from the last load (seed 4) goes with its ground: taking the ground at (14, 8)
        // from (13, 8) removes it one frame later.
        TestScenes.Teleport(13, 8);
        TestScenes.Click(13, 8, right: true);
        TestScenes.Click(14, 8);
        EngineHost.Frame();
        Assert.Empty(Object.FindObjectsOfType<PlantController>());
    }

    [Fact]
    public void StairsLeadUpAndDownAndAreTakenAndBuiltAgain()
    {
        TestScenes.Load(1);
        Tilemap ground = TestScenes.Map("Ground"), stacks = TestScenes.Map("Stacks");
        // The stairs top is ground with no Nav tile, and one Stairs-tagged object stands for the
        // pair.
        Assert.Equal("stairs_top", ground.GetTile(Cell(3, 1)).name);
        Assert.False(TestScenes.Map("Nav").HasTile(Cell(3, 1)));
        Assert.Single(GameObject.FindGameObjectsWithTag("Stairs"));

        // Stepping on the bottom cell (1, 1) moves the player up to (4, 1), one past the top at
        // (3, 1); stepping to (4, 2) brings it down to (1, 1).
        TestScenes.Teleport(1, 1);
        Assert.Equal(Cell(4, 1), TestScenes.PlayerCell);
        TestScenes.Teleport(4, 2);
        Assert.Equal(Cell(1, 1), TestScenes.PlayerCell);

        // Taking the bottom turns the top back into ground; placing it on a stack builds anew.
        TestScenes.Teleport(2, 2);
        TestScenes.Click(2, 2, right: true);
        TestScenes.Click(1, 1);
        Assert.Equal("stairs_bottom", Player.carriedTile.name);
        Assert.Null(stacks.GetTile(Cell(1, 1, 1)));
        Assert.Equal("ground_block", ground.GetTile(Cell(3, 1)).name);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stairs"));
        // Placing the bottom as a stack at (1, 2) builds its top two cells to the right, at (3,
        // 2).
        TestScenes.Click(1, 2);
        Assert.Equal("stairs_bottom", stacks.GetTile(Cell(1, 2, 1)).name);
        Assert.Equal("stairs_top", ground.GetTile(Cell(3, 2)).name);
        Assert.Single(GameObject.FindGameObjectsWithTag("Stairs"));

        // Taking the top drops its bottom; the top fills a hole and builds its bottom two to the left.
        TestScenes.Click(3, 2);
        Assert.Equal("stairs_top", Player.carriedTile.name);
        Assert.Null(stacks.GetTile(Cell(1, 2, 1)));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Stairs"));
        TestScenes.Teleport(3, 3);
        // The hole at (4, 4) gets the top, and the bottom goes on a stack at (2, 4), two cells to
        // the left.
        TestScenes.Click(4, 4);
        Assert.Equal("stairs_top", ground.GetTile(Cell(4, 4)).name);
        Assert.Equal("stairs_bottom", stacks.GetTile(Cell(2, 4, 1)).name);
        Assert.Single(GameObject.FindGameObjectsWithTag("Stairs"));
    }

    [Fact]
    public void TheCameraKeepsItsStartingOffsetFromThePlayer()
    {
        TestScenes.Load(1);
        // The offset is measured before moving and checked both mid-walk and once the walk to (9,
        // 6) is done.
        Vector3 offset = Camera.main.transform.position - Player.transform.position;
        TestScenes.Click(9, 6);
        EngineHost.Run(0.5f);
        Assert.Equal(Player.transform.position + offset, Camera.main.transform.position);
        EngineHost.Run(2);
        Assert.Equal(Cell(9, 6), TestScenes.PlayerCell);
        Assert.Equal(Player.transform.position + offset, Camera.main.transform.position);
    }

    [Fact]
    public void WalkingIntoTheGreatCapPlaysTheConscriptionEnding()
    {
        TestScenes.Load(1);
        GameObject cap = GameObject.Find("GreatCap");
        // The walk to (15, 11) runs into the GreatCap; five seconds start the ending, which stops
        // the event timer, turns the camera to the cap, removes the HUD and locks input.
        TestScenes.Click(15, 11);
        EngineHost.Run(5);
        Assert.False(Timer.Instance.useEventTimer);
        Assert.Same(cap.transform, CameraController.Instance.overrideFollowTarget);
        Assert.NotNull(GameObject.Find("ConscriptionCutscene"));
        Assert.Null(GameObject.Find("HUD"));
        Assert.True(Player.inputLock);

        // The messages follow one second and four seconds later.
        EngineHost.Run(1);
        Assert.Equal("You have been conscripted", TestScenes.Text("MessageText"));
        EngineHost.Run(3);
        Assert.Equal("Game Over", TestScenes.Text("MessageText"));
        EndsOnTheDesktopWithTheArrowCursor();
    }

    [Fact]
    public void AFlowerSpreadsOnlyWithFourGroundNeighbours()
    {
        TestScenes.Load(1);
        Tilemap ground = TestScenes.Map("Ground");
        // Without ground at (10, 8) and (11, 8), neither rose has four ground neighbours, so
        // Propagate adds none.
        ground.SetTile(Cell(10, 8), null);
        ground.SetTile(Cell(11, 8), null);
        FlowerManager.Instance.Propagate();
        Assert.Equal(2, Roses().Count);

        // With ground back at (10, 8), only the rose at (10, 7) has four neighbours and spreads.
        ground.SetTile(Cell(10, 8), GameController.Instance.block);
        // Rose (11, 7) still lacks (11, 8), while (10, 7) now has (9, 7), (11, 7), (10, 6) and
        // (10, 8); new roses may land only on the three that aren't already roses.
        FlowerManager.Instance.Propagate();
        List<Vector3Int> grown = Roses().Except(new[] { Cell(10, 7), Cell(11, 7) }).ToList();
        Assert.NotEmpty(grown);
        Assert.All(grown, c => Assert.Contains(c, new[] { Cell(9, 7), Cell(10, 6), Cell(10, 8) }));
    }

    [Fact]
    public void AnExitLackingGroundGetsItsHolesFilledAndATakenExitIsNotBuiltAgain()
    {
        TestScenes.Load(1);
        Tilemap ground = TestScenes.Map("Ground"), stacks = TestScenes.Map("Stacks");
        // The rose at (5, 5) must survive. Stairs with their bottom at (3, 4) get their top at (5,
        // 4), two cells to the right, and the hole at (4, 4) between them is filled with ground
        // that has no Nav tile.
        ground.SetTile(Cell(5, 5), FlowerManager.Instance.roseBlock);
        StairwayManager.Instance.PlaceStairs(Cell(3, 4, 1));
        Assert.Equal("stairs_top", ground.GetTile(Cell(5, 4)).name);
        Assert.Equal("ground_block", ground.GetTile(Cell(4, 4)).name);
        Assert.False(TestScenes.Map("Nav").HasTile(Cell(4, 4)));
        Assert.Equal("roseBlock", ground.GetTile(Cell(5, 5)).name);

        // Taking the level's stairs top at (3, 1) removes its bottom too. RefreshAllStairs doesn't
        // build that pair again, while the new top at (5, 4) remains.
        TestScenes.Teleport(2, 1);
        TestScenes.Click(2, 1, right: true);
        TestScenes.Click(3, 1);
        StairwayManager.Instance.RefreshAllStairs();
        Assert.Null(ground.GetTile(Cell(3, 1)));
        Assert.Null(stacks.GetTile(Cell(1, 1, 1)));
        Assert.Equal("stairs_top", ground.GetTile(Cell(5, 4)).name);
    }

    [Fact]
    public void EndingsStartOnlyAbove150FlowersAndForAPlayerWhoIsNotFalling()
    {
        TestScenes.Load(1);
        while (FlowerManager.AllFlowers.Count < 150) FlowerManager.AllFlowers.Add(FlowerManager.AllFlowers[0]);
        EngineHost.Frame();
        Assert.False(FlowerManager.Instance.flowerCutscene.activeSelf);
        FlowerManager.AllFlowers.Add(FlowerManager.AllFlowers[0]);
        EngineHost.Frame();
        Assert.True(FlowerManager.Instance.flowerCutscene.activeSelf);

        TestScenes.Load(1);
        // A falling player is still recorded as triggering the GreatCap, but no conscription
        // ending starts and the event timer keeps running.
        Player.falling = true;
        TestScenes.Teleport(15, 11);
        Assert.Contains(Player.GetComponent<EdgeCollider2D>(), GameObject.Find("GreatCap").GetComponent<GreatCapBehavior>().triggered);
        Assert.Null(GameObject.Find("ConscriptionCutscene"));
        Assert.True(Timer.Instance.useEventTimer);
    }
}
