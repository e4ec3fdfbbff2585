/*
 * Exercises the desktop scene, loaded as scene 0, by sending pointer events to named objects and
 * stepping the host one frame at a time. The static helpers look each object up with
 * GameObject.Find and pass ExecuteEvents.Execute the handler for the event, so only components on
 * that exact object react. Work the scene defers, such as a scene load or the readme request,
 * shows only after EngineHost.Frame. The readme test runs its own HTTP server and closes it when
 * done.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DesktopTests
{
    // Pointer events as the host's `ui NAME down|double|drag` send them.
    static void Down(string name) => ExecuteEvents.Execute(GameObject.Find(name), new PointerEventData(), ExecuteEvents.pointerDownHandler);

    static void DoubleClick(string name)
    {
        GameObject target = GameObject.Find(name);
        // Each of the two clicks is a press followed by a click with clickCount 1, then 2, as the
        // host sends them, so only the second click carries clickCount 2.
        for (int clicks = 1; clicks <= 2; clicks++)
        {
            ExecuteEvents.Execute(target, new PointerEventData(), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, new PointerEventData { clickCount = clicks }, ExecuteEvents.pointerClickHandler);
        }
    }

    static void Click(string name) => ExecuteEvents.Execute(GameObject.Find(name), new PointerEventData { clickCount = 1 }, ExecuteEvents.pointerClickHandler);

    static void Drag(string name, float dx, float dy)
    {
        GameObject target = GameObject.Find(name);
        // One event object carries the whole delta through begin, drag and end, so each of the
        // three handlers sees the same (dx, dy).
        PointerEventData drag = new PointerEventData { delta = new Vector2(dx, dy) };
        ExecuteEvents.Execute(target, drag, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(target, drag, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(target, drag, ExecuteEvents.endDragHandler);
    }

    static void AssertLook(string icon, bool selected)
    {
        // A selected icon shows its _selected sprite on a black background with a white label; an
        // unselected one shows _default, a white background and a black label.
        Assert.Equal(icon + (selected ? "_selected" : "_default"), GameObject.Find(icon + "Image").GetComponent<Image>().sprite.name);
        Assert.Equal(selected ? Color.black : Color.white, GameObject.Find(icon).GetComponent<Image>().color);
        Assert.Equal(selected ? Color.white : Color.black, GameObject.Find(icon + "Label").GetComponent<Text>().color);
    }

    static void ScaleCanvas(float scale) => GameObject.Find("Canvas").GetComponent<Canvas>().scaleFactor = scale;

    /// <summary>Opens the readme window and lets its load come in.</summary>
    static InputField OpenReadme()
    {
        DoubleClick("ReadmeIcon");
        EngineHost.Frame();
        EngineHost.Frame();
        return GameObject.Find("ReadmeText").GetComponent<InputField>();
    }

    [Fact]
    public void IconIsSelectedOnPressDraggedAndFiresItsEventOnDoubleClick()
    {
        TestScenes.Load(0);
        ScaleCanvas(2);
        Down("GameIcon");
        AssertLook("GameIcon", true);

        Drag("GameIcon", 10, -6);
        // (45, 597) is the icon's starting place moved by (10, -6) halved to (5, -3), matching the
        // canvas scale factor of 2 set above; the window drag below likewise expects (8, 4)
        // halved.
        Assert.True(GameObject.Find("GameIcon").GetComponent<RectTransform>().anchoredPosition == new Vector2(45, 597));

        DoubleClick("ReadmeIcon");
        Assert.NotNull(GameObject.Find("ReadmeWindow"));
        GameObject.Find("ReadmeIcon").GetComponent<IconBehavior>().closePanel();
        Assert.Null(GameObject.Find("ReadmeWindow"));

        string output = TestScenes.Output(() => DoubleClick("GameIcon"));
        Assert.Contains("[audio] floppy", output);
        // The cursor turns to the watch at once, but SceneManager.LoadScene only requests the
        // load, so Game becomes the active scene after the next frame.
        Assert.Equal("watch", Cursor.current.name);
        EngineHost.Frame();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WindowIsDraggedAndClosedByItsCloseButton()
    {
        TestScenes.Load(0);
        ScaleCanvas(2);
        DoubleClick("ReadmeIcon");
        EngineHost.Frame();

        Drag("ReadmeWindow", 8, 4);
        Assert.True(GameObject.Find("ReadmeWindow").GetComponent<RectTransform>().anchoredPosition == new Vector2(4, 2));

        Click("CloseButton");
        Assert.Null(GameObject.Find("ReadmeWindow"));
    }

    [Fact]
    public void ClockShowsTheTimeOfDayIn12HourForm()
    {
        TestScenes.Load(0);
        // The clock may change during the frame, so its text must equal the 12-hour time read just
        // before or just after it, which also covers a minute rolling over.
        string before = DateTime.Now.ToString("hh:mm", CultureInfo.InvariantCulture);
        EngineHost.Frame();
        string after = DateTime.Now.ToString("hh:mm", CultureInfo.InvariantCulture);

        Assert.Contains(GameObject.Find("Clock").GetComponent<Text>().text, new[] { before, after });
    }

    [Fact]
    public void ReadmeWindowLoadsItsTextFromTheServerAndSavesItBack()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "saved readme");
        HttpListener server = ReadmeServer.Start(80, file);
        // The finally block closes the server and deletes the temporary file even when an
        // assertion fails.
        try
        {
            TestScenes.Load(0);
            InputField field = OpenReadme();
            Assert.Equal("saved readme", field.text);

            field.text = "edited readme";
            Click("SaveButton");
            // The save button is gone while the save is pending and back after one frame, by which
            // time the file holds the edited text.
            Assert.Null(GameObject.Find("SaveButton"));
            EngineHost.Frame();
            Assert.NotNull(GameObject.Find("SaveButton"));
            Assert.Equal("edited readme", File.ReadAllText(file));
        }
        finally
        {
            server.Close();
            File.Delete(file);
        }
    }

    [Fact]
    public void OnlyOneIconIsSelectedAtATime()
    {
        TestScenes.Load(0);
        Down("GameIcon");
        Down("ReadmeIcon");
        AssertLook("GameIcon", false);
        AssertLook("ReadmeIcon", true);

        Down("GameIcon");
        AssertLook("GameIcon", true);
        AssertLook("ReadmeIcon", false);
    }

    [Fact]
    public void FailedLoadShowsDefaultTextAndLogsAnError()
    {
        // The load address is fixed (localhost, port 80): nothing listens there on CI's machine and
        // the readme test closes its own server, so the request is refused.
        TestScenes.Load(0);
        // Logging is on only while output is captured, so the error log lands in the captured
        // text.
        Debug.unityLogger.logEnabled = true;
        InputField field = null;
        // field is set inside the lambda because Output takes an action and returns only the
        // printed text.
        string output = TestScenes.Output(() => field = OpenReadme());
        Debug.unityLogger.logEnabled = false;

        Assert.Equal("Could not reach the readme server.", field.text);
        Assert.Contains("[error] failed to get text", output);
    }

    [Fact]
    public void StartGameOnTheLastSceneLoadsNothing()
    {
        // Only the Desktop scene is registered, so the game icon has no next scene to load; its
        // sound must still play, no error may be logged, and the same icon must remain after a
        // frame.
        EngineHost.Reset();
        EngineHost.AddScene("Desktop", SceneBuilder.BuildDesktop);
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        GameObject icon = GameObject.Find("GameIcon");

        Debug.unityLogger.logEnabled = true;
        string output = TestScenes.Output(() => { DoubleClick("GameIcon"); EngineHost.Frame(); });
        Debug.unityLogger.logEnabled = false;

        Assert.Contains("[audio] floppy", output);
        Assert.DoesNotContain("[error]", output);
        Assert.Same(icon, GameObject.Find("GameIcon"));
    }
}
