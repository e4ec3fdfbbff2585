/*
 * Loads the game scene (scene 1) and checks the level it builds on its tilemaps: one obelisk
 * stacked on each foundation tile of Ground, which cells the path finder can reach, and Nav tiles
 * wherever Ground has none.
 */
using System.Collections.Generic;
using SimplePF2D;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class LevelTests
{
    [Fact]
    public void LoadingTheGameSceneGrowsAnObeliskOnEachFoundation()
    {
        TestScenes.Load(1);
        Tilemap ground = TestScenes.Map("Ground"), stacks = TestScenes.Map("Stacks"), nav = TestScenes.Map("Nav"), overlays = TestScenes.Map("Overlays");
        List<Vector3Int> foundations = new List<Vector3Int>();
        // allPositionsWithin walks every cell of the bounding box, so GetTile may return null
        // there; the ?. keeps those cells out.
        foreach (Vector3Int cell in ground.cellBounds.allPositionsWithin)
            if (ground.GetTile(cell)?.name == "foundation_block") foundations.Add(cell);

        Assert.Equal(2, foundations.Count);
        Assert.Equal(2, ObeliskManager.AllObelisks.Count);
        Path path = new Path(GameObject.Find("Grid").GetComponent<SimplePathFinding2D>());
        for (int id = 1; id <= 2; id++)
        {
            ObeliskController obelisk = ObeliskManager.GetByID(id);
            Vector3Int c = obelisk.obCoords;
            Assert.Contains(c, foundations);
            Assert.Matches("^(C'|F'|H'|Na-|Nafl'|Ng'|Nnn-|Ph'|Y|Ul|Zor|Lu|Omn)[a-z']+$", obelisk.obName);
            Assert.InRange(obelisk.obHeight, 6, 9);
            // An obelisk of height h is a block at z 1, stack_block from z 2 to h, a cap at h + 1
            // and nothing above; for h 6 the cap sits at z 7.
            Assert.Equal("block", stacks.GetTile(c + TestScenes.Cell(0, 0, 1)).name);
            for (int z = 2; z <= obelisk.obHeight; z++) Assert.Equal("stack_block", stacks.GetTile(c + TestScenes.Cell(0, 0, z)).name);
            Assert.Equal("cap", stacks.GetTile(c + TestScenes.Cell(0, 0, obelisk.obHeight + 1)).name);
            Assert.Null(stacks.GetTile(c + TestScenes.Cell(0, 0, obelisk.obHeight + 2)));
            Assert.True(obelisk.obTilemap.HasTile(c + TestScenes.Cell(1, 0, 1)));
            Assert.Equal("block_shadow", overlays.GetTile(c + TestScenes.Cell(0, -1, 1)).name);
            Assert.False(path.CreatePath(PlayerController.Instance.transform.position, ground.CellToWorld(c + TestScenes.Cell(1, 0))));
        }
        Assert.True(path.CreatePath(PlayerController.Instance.transform.position, ground.CellToWorld(TestScenes.Cell(8, 6))));

        // Covers every cell from -size to size - 1 on each axis, twice the ground's extent around
        // cell (0, 0); for a size of 10, x runs from -10 to 9.
        for (int x = -ground.size.x; x < ground.size.x; x++)
            for (int y = -ground.size.y; y < ground.size.y; y++)
                if (!ground.HasTile(TestScenes.Cell(x, y))) Assert.True(nav.HasTile(TestScenes.Cell(x, y)));
        // The marks painted on the Nav tilemap are cleared at Awake.
        Assert.False(nav.HasTile(TestScenes.Cell(5, 5)));
    }
}
