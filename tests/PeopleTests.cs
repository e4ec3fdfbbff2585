/*
 * Checks the people of the game scene: the path-finding mover, the worker that carries ground
 * blocks to obelisks, the soldier that chases the player and the neighbour that speaks. Tests load
 * scene 1, run the host for set times or until a condition holds, and compare positions as cells.
 * Digging away the ground under a person makes it fall and be destroyed, after which its obelisk's
 * debt equals the person's and a message shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimplePF2D;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class PeopleTests
{
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Runs frames until done holds, for at most the given seconds.</summary>
    static void RunUntil(Func<bool> done, float seconds)
    {
        // Counts 60 frames per second and checks done before each frame, so a 20-second limit
        // allows up to 1200 frames and stops early once done holds.
        for (int i = 0; i < seconds * 60 && !done(); i++) EngineHost.Frame();
    }

    static void Dig(Component standing) => TestScenes.Map("Ground").SetTile(TestScenes.CellOf(standing), null);

    /// <summary>Takes the ground from under a person; once it has fallen away its debt is its obelisk's.</summary>
    static void FallsAndPassesItsDebt(Component person, int debt, ObeliskController obelisk, string message)
    {
        Dig(person);
        // person == null uses UnityEngine.Object's equality, under which a destroyed object equals
        // null.
        RunUntil(() => person == null, 20);
        Assert.True(person == null);
        Assert.Equal(debt, obelisk.playerDebt);
        Assert.Equal(message, TestScenes.Text("MessageText"));
    }

    [Fact]
    public void AMoverWalksToACellDropsAFarOneAndCanFollowClicks()
    {
        TestScenes.Load(1);
        PathFinderMover mover = Find<PathFinderMover>("Soldier");

        mover.moveToGridPosition(TestScenes.Cell(11, 8));
        Assert.True(mover.hasDestination);
        Assert.False(mover.haveReachedDestination);
        EngineHost.Run(4);
        Assert.Equal(TestScenes.Cell(11, 8), TestScenes.CellOf(mover));
        Assert.True(mover.haveReachedDestination);

        // (1, 1) is too far for a mover with limited distance: the destination is dropped and no
        // path is generated until unlimitedDistanceAllowed is set.
        mover.moveToWorldPosition(new Vector2(1, 1));
        EngineHost.Frame();
        Assert.False(mover.hasDestination);
        Assert.True(mover.haveReachedDestination);
        Assert.False(mover.pathfinder.IsGenerated());
        mover.unlimitedDistanceAllowed = true;
        mover.moveToWorldPosition(new Vector2(1, 1));
        EngineHost.Frame();
        Assert.True(mover.pathfinder.IsGenerated());

        mover.unlimitedDistanceAllowed = false;
        // With dbgMoveToMouseClicks on, a clicked cell becomes the mover's destination.
        mover.dbgMoveToMouseClicks = true;
        TestScenes.Click(9, 8);
        EngineHost.Run(3);
        Assert.Equal(TestScenes.Cell(9, 8), TestScenes.CellOf(mover));
    }

    [Fact]
    public void AWorkerTakesABlockBesideItAndHandsItToADomain()
    {
        TestScenes.Load(1);
        WorkerBehavior worker = Find<WorkerBehavior>("Worker");
        Tilemap ground = TestScenes.Map("Ground");
        Vector3Int[] before = ground.cellBounds.allPositionsWithin.Where(c => ground.HasTile(c)).ToArray();

        RunUntil(() => worker.hasBlock, 5);
        // The only Ground cell that lost its tile is the one the worker took; a distance of
        // exactly 1 means it lies straight beside the worker, not diagonally.
        Vector3Int taken = before.Single(c => !ground.HasTile(c));
        Assert.Equal(1f, (TestScenes.CellOf(worker) - taken).magnitude);
        Assert.Equal("ground_block", worker.carriedTile.name);
        Assert.False(new Path(Find<SimplePathFinding2D>("Grid")).CreatePath(new Vector3(7, 5, 0), new Vector3(taken.x, taken.y, 0)));

        Dictionary<ObeliskController, int> heights = ObeliskManager.AllObelisks.ToDictionary(o => o, o => o.obHeight);
        int debt = worker.debt;
        RunUntil(() => !worker.hasBlock, 30);
        // Exactly one obelisk grows, by one block, and it is the worker's; the worker's debt falls
        // by one for the block.
        ObeliskController grown = heights.Keys.Single(o => o.obHeight != heights[o]);
        Assert.Equal(heights[grown] + 1, grown.obHeight);
        Assert.Same(grown, worker.obelisk);
        Assert.Equal(debt - 1, worker.debt);

        worker.transform.position = new Vector3(9, 9, 0);
        EngineHost.Run(0.1f);
        Assert.Equal(TestScenes.Cell(8, 9), TestScenes.CellOf(worker));
        Dig(worker);
        EngineHost.Run(0.1f);
        // Digging under the worker starts its fall, which turns its collider off before it is
        // destroyed.
        Assert.True(worker.falling);
        Assert.False(worker.GetComponent<Collider2D>().enabled);
        RunUntil(() => worker == null, 20);
        Assert.True(worker == null);
    }

    [Fact]
    public void AWorkerLeavesABlockUnderItsDomainOrAStackAlone()
    {
        TestScenes.Load(1);
        EngineHost.Run(0.2f);
        WorkerBehavior worker = Find<WorkerBehavior>("Worker");
        Vector3Int domain = worker.obelisk.obCoords + new Vector3Int(1, -1, 0);
        Assert.True(worker.domainMap.HasTile(domain + new Vector3Int(0, 0, 1)));

        // hasMoveDestination is set first so the check can see getBlock clear it; at (9, 9) and at
        // the domain cell the ground stays and no block is taken.
        foreach (Vector3Int cell in new[] { TestScenes.Cell(9, 9), domain })
        {
            worker.hasMoveDestination = true;
            worker.getBlock(cell);
            Assert.True(TestScenes.Map("Ground").HasTile(cell));
            Assert.False(worker.hasBlock);
            Assert.False(worker.hasMoveDestination);
        }
    }

    [Fact]
    public void ASoldierChasesAPlayerInItsZoneAndItsDebtPassesWhenItFalls()
    {
        TestScenes.Load(1);
        SoldierController soldier = Find<SoldierController>("Soldier");

        // Clicking (12, 7) walks the player into the soldier's zone; within three seconds the
        // player is its victim, and after two more the soldier stands on that cell.
        TestScenes.Click(12, 7);
        EngineHost.Run(3);
        Assert.Same(PlayerController.Instance.gameObject, soldier.victim);
        EngineHost.Run(2);
        Assert.Equal(TestScenes.Cell(12, 7), TestScenes.CellOf(soldier));

        TestScenes.Click(9, 6);
        EngineHost.Run(5);
        Assert.InRange(Vector3.Distance(soldier.transform.position, PlayerController.Instance.transform.position), 0, 1);

        FallsAndPassesItsDebt(soldier, soldier.debt, soldier.obelisk, "You inhereted the soldier's debt");
    }

    [Fact]
    public void ANeighbourSpeaksWhileThePlayerIsNearAndItsDebtPassesWhenItFalls()
    {
        TestScenes.Load(1);
        NeighborBehavior neighbour = Find<NeighborBehavior>("Neighbor");
        Text bubble = neighbour.bubbleMessage.GetComponent<Text>();
        EngineHost.Run(0.5f);

        string output = TestScenes.Output(() => { TestScenes.Click(5, 3); EngineHost.Run(3); });
        Assert.Equal(TestScenes.Cell(5, 1), TestScenes.PlayerCell);
        Assert.Contains("[audio] lament", output);
        Assert.InRange(neighbour.audioSource.pitch, 0.6f, 0.9f);
        Assert.Equal(neighbour.message, bubble.text);

        TestScenes.Click(8, 5);
        EngineHost.Run(3);
        // Once the player has walked away the bubble holds a single space.
        Assert.Equal(" ", bubble.text);

        FallsAndPassesItsDebt(neighbour, neighbour.debt, neighbour.obelisk, "You inhereted the pawn's debt");
    }

    [Fact]
    public void ASoldierChasesOnPOrForADelinquentObeliskButNotAFallingPlayerInItsZone()
    {
        TestScenes.Load(1);
        EngineHost.Run(0.5f);
        SoldierController soldier = Find<SoldierController>("Soldier");
        PlayerController player = PlayerController.Instance;

        // A falling player in the zone is not chased; pressing P, or the obelisk turning
        // delinquent, makes the player the victim.
        player.falling = true;
        player.transform.position = new Vector3(12, 7, 0);
        EngineHost.Run(0.1f);
        Assert.Null(soldier.victim);

        Keyboard.current.pKey.Press();
        EngineHost.Frame();
        Assert.Same(player.gameObject, soldier.victim);

        soldier.victim = null;
        soldier.obelisk.delinquent = true;
        EngineHost.Run(0.1f);
        Assert.Same(player.gameObject, soldier.victim);
    }

    [Fact]
    public void AFallenPersonsDebtPassesOnlyOnce()
    {
        TestScenes.Load(1);
        EngineHost.Run(0.5f);
        Dig(Find<SoldierController>("Soldier"));
        Dig(Find<NeighborBehavior>("Neighbor"));

        string output = TestScenes.Output(() => EngineHost.Run(20));
        // Split yields one more piece than there are matches, so Length - 1 counts the messages:
        // two falls must give exactly two.
        Assert.Equal(2, output.Split("[anim] MessageScroll messageScrollIn").Length - 1);
    }

    [Fact]
    public void SoldiersAndNeighboursChooseAmongEveryObelisk()
    {
        HashSet<int> soldiers = new HashSet<int>(), neighbours = new HashSet<int>();
        // Between them the two seeds must choose both obelisks for the soldier and for the
        // neighbour, so each seed picks a different one.
        foreach (int seed in new[] { 1, 2 })
        {
            TestScenes.Load(1, seed);
            EngineHost.Run(0.5f);
            soldiers.Add(Find<SoldierController>("Soldier").obelisk.obID);
            neighbours.Add(Find<NeighborBehavior>("Neighbor").obelisk.obID);
        }
        Assert.Equal(new[] { 1, 2 }, soldiers.OrderBy(id => id));
        Assert.Equal(new[] { 1, 2 }, neighbours.OrderBy(id => id));
    }
}
