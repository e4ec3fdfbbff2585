using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;

/// <summary>Loads the example host's scenes and plays input into them, as the host does.</summary>
static class TestScenes
{
    public static void Load(int buildIndex, int seed = 1)
    {
        EngineHost.Reset();
        Debug.unityLogger.logEnabled = false;
        UnityEngine.Random.InitState(seed);
        SceneBuilder.RegisterScenes();
        EngineHost.LoadScene(buildIndex);
        EngineHost.Frame();
    }

    public static Tilemap Map(string name) => GameObject.Find(name).GetComponent<Tilemap>();

    public static Vector3Int Cell(int x, int y, int z = 0) => new Vector3Int(x, y, z);

    public static string Text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>Whether a path leads from cell (7, 6) to this cell.</summary>
    public static bool Reachable(int x, int y) =>
        new SimplePF2D.Path(GameObject.Find("Grid").GetComponent<SimplePF2D.SimplePathFinding2D>()).CreatePath(new Vector3(7, 6, 0), new Vector3(x, y, 0));

    /// <summary>A pointer click on a UI object (down, up, click), then a frame.</summary>
    public static void UiClick(string name)
    {
        GameObject target = GameObject.Find(name);
        ExecuteEvents.Execute(target, new PointerEventData(), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, new PointerEventData(), ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, new PointerEventData { clickCount = 1 }, ExecuteEvents.pointerClickHandler);
        EngineHost.Frame();
    }

    public static Vector3Int CellOf(Component c) => Map("Ground").WorldToCell(c.transform.position);

    public static Vector3Int PlayerCell => CellOf(PlayerController.Instance);

    /// <summary>Puts the player on a world point and runs a tenth of a second.</summary>
    public static void Teleport(float x, float y)
    {
        PlayerController.Instance.transform.position = new Vector3(x, y, 0);
        EngineHost.Run(0.1f);
    }

    /// <summary>Moves the mouse to a world point for one frame.</summary>
    public static void Move(float x, float y)
    {
        Mouse.current.position.Set(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
        EngineHost.Frame();
    }

    /// <summary>Moves the mouse to a world point and presses for one frame (left, or right).</summary>
    public static void Click(float x, float y, bool right = false)
    {
        Mouse.current.position.Set(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
        (right ? Mouse.current.rightButton : Mouse.current.leftButton).Press();
        EngineHost.Frame();
    }

    /// <summary>What the stand-in printed (sounds, animator triggers) while act ran.</summary>
    public static string Output(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { act(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
