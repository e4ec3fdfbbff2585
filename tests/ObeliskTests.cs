/*
 * Plays out the obelisk rules on the game scene: the letter that offers an agreement, the debt it
 * starts, taking and returning blocks, the timer that sums debts and ends cycles, bills, the
 * message scroll and each obelisk's hum. Each test reloads scene 1 and drives it by clicks on
 * cells and UI objects, direct field changes and timed host runs. Captured output carries the
 * [audio] and [anim] lines that show which sounds and animations played.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class ObeliskTests
{
    static PlayerController Player => PlayerController.Instance;
    /// <summary>
    /// Looked up again on each use, so after a reload it gives the new scene's obelisk 1.
    /// </summary>
    static ObeliskController First => ObeliskManager.GetByID(1);

    /// <summary>Signs obelisk 1's letter by clicking its domain and the accept button.</summary>
    static void Agree()
    {
        TestScenes.Click(4, 7);
        TestScenes.UiClick("AcceptButton");
    }

    static string WalkTo(int x, int y) => TestScenes.Output(() =>
    {
        Player.walkToLocation(TestScenes.Cell(x, y));
        EngineHost.Run(2);
    });

    [Fact]
    public void EnteringOrClickingADomainWithoutAnAgreementOpensTheLetter()
    {
        TestScenes.Load(1);
        // The second argument is a change in height: here one block is added, while 1 - obHeight
        // takes any height to 1, as in 7 + (1 - 7) = 1.
        First.redrawObelisk(First.obID, 1);
        string output = WalkTo(4, 6);
        Assert.True(Player.inputLock);
        Assert.Equal("Join " + First.obName, TestScenes.Text("LetterTitle"));
        // The body gives ten feet per block: a height of 7 reads 70 feet high.
        Assert.Contains((First.obHeight * 10) + " feet high", TestScenes.Text("LetterBody"));
        Assert.StartsWith("splash_", GameObject.Find("LetterImage").GetComponent<Image>().sprite.name);
        Assert.Contains("[audio] letter", output);
        Assert.Contains("[anim] Letter letterIn", output);
        Assert.False(Timer.Instance.useEventTimer);

        TestScenes.Load(1);
        Assert.Contains("[anim] Letter letterIn", TestScenes.Output(() => TestScenes.Click(4, 7)));
        Assert.True(Player.inputLock);

        TestScenes.Load(1);
        Player.falling = true;
        Assert.DoesNotContain("letterIn", WalkTo(4, 6));
        Assert.False(Player.inputLock);
    }

    [Fact]
    public void AcceptingOpensTheDomainOnDebtAndDecliningKeepsItClosed()
    {
        TestScenes.Load(1);
        Agree();
        // Accepting books ten stones per block, the same figure as the letter's feet, and makes
        // the obelisk due at once.
        Assert.Equal(First.obHeight * 10, First.playerDebt);
        Assert.Contains(1, Player.agreements);
        Assert.Contains(1, Player.due);
        Assert.False(Player.inputLock);
        Assert.True(Timer.Instance.useEventTimer);
        Assert.True(TestScenes.Reachable(3, 9));

        TestScenes.Load(1);
        TestScenes.Click(4, 7);
        TestScenes.UiClick("DeclineButton");
        Assert.False(Player.inputLock);
        Assert.True(Timer.Instance.useEventTimer);
        Assert.Empty(Player.agreements);
        Assert.Equal(0, First.playerDebt);
        Assert.False(TestScenes.Reachable(3, 9));
    }

    [Fact]
    public void TheDebtScrollShowsInsideAnAgreedDomain()
    {
        TestScenes.Load(1);
        Agree();
        Assert.Contains("[anim] Scroll scrollIn", WalkTo(4, 6));
        Assert.True(GameObject.Find("Scroll").activeSelf);
        Assert.Equal(First.playerDebt + " stones", TestScenes.Text("scrollText"));

        Assert.Contains("[anim] Scroll scrollOut", WalkTo(6, 5));
        First.delinquent = true;
        WalkTo(4, 6);
        Assert.Equal(First.playerDebt + " stones\nDELINQUENT", TestScenes.Text("scrollText"));
    }

    [Fact]
    public void WorkingAnAgreedObeliskTakesAndPaysBackBlocks()
    {
        TestScenes.Load(1);
        Tilemap stacks = TestScenes.Map("Stacks");
        Agree();
        int height = First.obHeight, debt = First.playerDebt;
        TestScenes.Click(7, 5, right: true);

        // Clicking the agreed obelisk takes its top block: height drops and debt rises by one, and
        // the cap moves down, so a height of 8 puts the cap at z 8 and clears z 9.
        TestScenes.Click(4, 7);
        Assert.Equal(height - 1, First.obHeight);
        Assert.Equal(debt + 1, First.playerDebt);
        Assert.True(Player.hasBlock);
        Assert.Equal("cap", stacks.GetTile(First.obCoords + TestScenes.Cell(0, 0, height)).name);
        Assert.Null(stacks.GetTile(First.obCoords + TestScenes.Cell(0, 0, height + 1)));

        First.delinquent = true;
        // With the obelisk delinquent the same click puts the block back, restores height and
        // debt, ends the delinquency and the due, and reopens the domain.
        TestScenes.Click(4, 7);
        Assert.Equal(height, First.obHeight);
        Assert.Equal(debt, First.playerDebt);
        Assert.False(Player.hasBlock);
        Assert.False(First.delinquent);
        Assert.Equal(debt + " stones", TestScenes.Text("scrollText"));
        Assert.DoesNotContain(1, Player.due);
        Assert.True(TestScenes.Reachable(3, 9));
    }

    [Fact]
    public void NoTakingWithoutAnAgreementFromADelinquentObeliskOrOneOfHeightOne()
    {
        TestScenes.Load(1);
        ObeliskController second = ObeliskManager.GetByID(2);
        int height = second.obHeight;
        Agree();
        TestScenes.Click(7, 5, right: true);
        TestScenes.Move(12, 3);
        // The second obelisk has no agreement, so the cursor shows not_allowed over it and a click
        // takes nothing.
        Assert.Equal("not_allowed", GameObject.Find("CursorIcon").GetComponent<SpriteRenderer>().sprite.name);
        TestScenes.Click(12, 3);
        Assert.Equal(height, second.obHeight);
        Assert.False(Player.hasBlock);

        First.delinquent = true;
        TestScenes.Click(4, 7);
        Assert.False(Player.hasBlock);

        First.delinquent = false;
        // At height 1 a take is refused with the nope sound and the height stays.
        First.redrawObelisk(1, 1 - First.obHeight);
        Assert.Contains("[audio] nope", TestScenes.Output(() => TestScenes.Click(2, 8)));
        Assert.Equal(1, First.obHeight);
        Assert.False(Player.hasBlock);
    }

    [Fact]
    public void TheTimerCountsDownSumsTheDebtsEachSecondAndEndsCycles()
    {
        TestScenes.Load(1);
        Assert.Equal("0 : 59", TestScenes.Text("Timer"));
        First.playerDebt = 5;
        ObeliskManager.GetByID(2).playerDebt = 7;
        // After a second the Debt text is the sum of all debts, 5 + 7 = 12; with the event timer
        // off it stays 12 although a debt becomes 20.
        EngineHost.Run(1.1f);
        Assert.Equal("12", TestScenes.Text("Debt"));

        Timer.Instance.useEventTimer = false;
        First.playerDebt = 20;
        EngineHost.Run(1.1f);
        Assert.Equal("12", TestScenes.Text("Debt"));

        Timer.Instance.useEventTimer = true;
        Player.agreements.Add(2);
        // A 0.5-second cycle ends within the one-second run and makes the newly agreed obelisk 2
        // due.
        Timer.Instance.cycleTime = 0.5f;
        EngineHost.Run(1);
        Assert.Contains(2, Player.due);
    }

    [Fact]
    public void BillsComeForDueObelisksOnlyAndGoWhenClicked()
    {
        TestScenes.Load(1);
        Agree();
        Player.agreements.Add(2);
        Timer.Instance.cycleTime = 0.5f;
        // Obelisk 1 is already due from Agree, so the ending cycle bills it and makes it
        // delinquent, closing its domain and stopping the timer; obelisk 2, only agreed, becomes
        // due without a bill.
        string output = TestScenes.Output(() => EngineHost.Run(1));

        Assert.Single(GameObject.FindGameObjectsWithTag("Bills"));
        Assert.Contains(First.obName, TestScenes.Text("BillText"));
        Assert.Contains("[audio] bill", output);
        Assert.True(Player.inputLock);
        Assert.True(First.delinquent);
        Assert.False(ObeliskManager.GetByID(2).delinquent);
        Assert.False(TestScenes.Reachable(3, 9));
        Assert.False(Timer.Instance.useEventTimer);
        Assert.Contains(2, Player.due);

        TestScenes.UiClick("Bill(Clone)");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bills"));
        Assert.False(Player.inputLock);
        Assert.True(Timer.Instance.useEventTimer);
    }

    [Fact]
    public void MessagesShowOnTheScrollAndObelisksHumOnlyNearby()
    {
        TestScenes.Load(1);
        Assert.Contains("[anim] MessageScroll messageScrollIn", TestScenes.Output(() => MessageManager.Instance.ShowMessage("Welcome")));
        Assert.Equal("Welcome", TestScenes.Text("MessageText"));

        AudioSource hum = First.GetComponent<AudioSource>();
        Assert.True(hum.isPlaying);
        // At (15, 0) the player is out of hum range; at (3, 8) the hum plays at full volume.
        Player.transform.position = new Vector3(15, 0, 0);
        EngineHost.Frame();
        Assert.False(hum.isPlaying);
        Player.transform.position = new Vector3(3, 8, 0);
        EngineHost.Frame();
        Assert.Equal(1, hum.volume);
        Assert.True(hum.isPlaying);
    }
}
