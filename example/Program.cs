// The example host: loads scene 0, then reads commands from standard input, one a line, and runs
// the frames. `show` stands in for the renderer and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Program
{
    const string Usage = "wait S | click X Y | rclick X Y | move X Y | key space|p | ui NAME click|double|down|up|enter|exit | ui NAME drag DX DY | type NAME TEXT | load N | log on|off | show";

    public static void Main()
    {
        Debug.unityLogger.logEnabled = false;
        UnityEngine.Random.InitState(1);
        SceneBuilder.RegisterScenes();
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string error;
            try { error = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line); }
            catch (Exception e) { error = e.Message; }
            if (error != null) Console.WriteLine("error: " + error + " (commands: " + Usage + ")");
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; returns an error, or null.</summary>
    static string Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "wait" when words.Length == 2:
                EngineHost.Run(Number(words[1]));
                return null;
            case "click" when words.Length == 3:
            case "rclick" when words.Length == 3:
            case "move" when words.Length == 3:
                if (Camera.main == null) return "no camera in this scene";
                Mouse.current.position.Set(Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0)));
                if (words[0] != "move") (words[0] == "click" ? Mouse.current.leftButton : Mouse.current.rightButton).Press();
                EngineHost.Frame();
                return null;
            case "key" when words.Length == 2 && (words[1] == "space" || words[1] == "p"):
                (words[1] == "space" ? Keyboard.current.spaceKey : Keyboard.current.pKey).Press();
                EngineHost.Frame();
                return null;
            case "ui" when words.Length >= 3:
                GameObject target = GameObject.Find(words[1]);
                if (target == null) return "no active object named " + words[1];
                string uiError = Pointer(target, words);
                if (uiError == null) EngineHost.Frame();
                return uiError;
            case "type" when words.Length >= 2:
                InputField field = GameObject.Find(words[1])?.GetComponent<InputField>();
                if (field == null) return "no active input field named " + words[1];
                int start = line.IndexOf(words[1], line.IndexOf(' ')) + words[1].Length;
                field.text = line.Substring(start).Trim();
                return null;
            case "load" when words.Length == 2:
                SceneManager.LoadScene(int.Parse(words[1]));
                EngineHost.Frame();
                return null;
            case "log" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                Debug.unityLogger.logEnabled = words[1] == "on";
                return null;
            case "show" when words.Length == 1:
                Console.Write(Show());
                return null;
            default:
                return "cannot read '" + line + "'";
        }
    }

    static string Pointer(GameObject target, string[] words)
    {
        PointerEventData Data(int clicks = 0) => new PointerEventData { clickCount = clicks };
        switch (words[2])
        {
            case "click":
            case "double":
                for (int clicks = 1; clicks <= (words[2] == "double" ? 2 : 1); clicks++)
                {
                    ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerDownHandler);
                    ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerUpHandler);
                    ExecuteEvents.Execute(target, Data(clicks), ExecuteEvents.pointerClickHandler);
                }
                return null;
            case "down": ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerDownHandler); return null;
            case "up": ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerUpHandler); return null;
            case "enter": ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerEnterHandler); return null;
            case "exit": ExecuteEvents.Execute(target, Data(), ExecuteEvents.pointerExitHandler); return null;
            case "drag" when words.Length == 5:
                PointerEventData drag = new PointerEventData { delta = new Vector2(Number(words[3]), Number(words[4])) };
                ExecuteEvents.Execute(target, drag, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(target, drag, ExecuteEvents.dragHandler);
                ExecuteEvents.Execute(target, drag, ExecuteEvents.endDragHandler);
                return null;
            default:
                return "cannot read the pointer event '" + string.Join(" ", words, 2, words.Length - 2) + "'";
        }
    }

    /// <summary>The renderer's stand-in: the scene as text.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
        GameObject groundObject = GameObject.Find("Ground");
        if (groundObject != null) Level(screen, groundObject.GetComponent<Tilemap>());
        else Desktop(screen);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (text.enabled) screen.Append(text.name + ": " + text.text.Replace("\n", " / ") + "\n");
        foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
            screen.Append(field.name + ": " + field.text.Replace("\n", " / ") + "\n");
        return screen.ToString();
    }

    static void Desktop(StringBuilder screen)
    {
        if (Cursor.current != null) screen.Append("cursor: " + Cursor.current.name + "\n");
        string At(Component c)
        {
            Vector2 p = c.GetComponent<RectTransform>().anchoredPosition;
            return " at (" + p.x.ToString(CultureInfo.InvariantCulture) + ", " + p.y.ToString(CultureInfo.InvariantCulture) + ")";
        }
        foreach (IconBehavior icon in UnityEngine.Object.FindObjectsOfType<IconBehavior>())
            screen.Append("icon " + icon.name + At(icon) + (icon.icon.GetComponent<Image>().sprite == icon.selectedSprite ? ", selected" : "") + "\n");
        foreach (WindowBehavior window in UnityEngine.Object.FindObjectsOfType<WindowBehavior>())
            screen.Append("window " + window.name + At(window) + "\n");
    }

    static void Level(StringBuilder screen, Tilemap ground)
    {
        Tilemap stacks = GameObject.Find("Stacks").GetComponent<Tilemap>();
        Dictionary<Vector3Int, char> marks = new Dictionary<Vector3Int, char>();
        void Mark(Component c, char mark)
        {
            Vector3Int cell = ground.WorldToCell(c.transform.position);
            marks[new Vector3Int(cell.x, cell.y, 0)] = mark;
        }
        foreach (ObeliskController obelisk in ObeliskManager.AllObelisks) if (obelisk != null) marks[obelisk.obCoords] = 'O';
        foreach (NeighborBehavior n in UnityEngine.Object.FindObjectsOfType<NeighborBehavior>()) Mark(n, 'n');
        foreach (SoldierController s in UnityEngine.Object.FindObjectsOfType<SoldierController>()) Mark(s, 's');
        foreach (WorkerBehavior w in UnityEngine.Object.FindObjectsOfType<WorkerBehavior>()) Mark(w, 'w');
        PlayerController player = PlayerController.Instance;
        if (player != null) Mark(player, '@');

        BoundsInt bounds = ground.cellBounds;
        screen.Append("    ");
        for (int x = bounds.min.x; x < bounds.max.x; x++) screen.Append((char)('0' + (x % 10 + 10) % 10));
        screen.Append('\n');
        for (int y = bounds.max.y - 1; y >= bounds.min.y; y--)
        {
            screen.Append(y.ToString().PadLeft(3) + " ");
            for (int x = bounds.min.x; x < bounds.max.x; x++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                TileBase tile = ground.GetTile(cell);
                int height = 0;
                for (int z = 1; z < stacks.cellBounds.max.z; z++) if (stacks.HasTile(new Vector3Int(x, y, z))) height++;
                TileBase onStack = stacks.GetTile(new Vector3Int(x, y, 1));
                screen.Append(marks.TryGetValue(cell, out char mark) ? mark
                    : tile?.name == "stairs_top" || onStack?.name == "stairs_bottom" ? '/'
                    : height > 0 ? (char)('0' + Math.Min(height, 9))
                    : tile == null ? '_'
                    : tile.name == "roseBlock" ? '*' : '.');
            }
            screen.Append('\n');
        }
        screen.Append("legend: . ground  _ hole  1-9 stack height  O obelisk  / stairs  * rose  @ player  w worker  s soldier  n neighbour\n");
        if (player != null)
        {
            Vector3Int cell = ground.WorldToCell(player.transform.position);
            screen.Append("player: cell (" + cell.x + ", " + cell.y + ")" + (player.hasBlock ? ", carrying " + player.carriedTile.name : ", empty-handed")
                          + (player.falling ? ", falling" : "") + (GameController.gameOver ? ", game over" : "") + "\n");
        }
        SpriteRenderer icon = GameObject.Find("CursorIcon")?.GetComponent<SpriteRenderer>();
        if (icon != null) screen.Append("cursor: " + (icon.enabled && icon.sprite != null ? icon.sprite.name : "arrow") + "\n");
        screen.Append("work mode: " + (GridCursor.workMode ? "on" : "off") + "\n");
        foreach (ObeliskController obelisk in ObeliskManager.AllObelisks)
            if (obelisk != null)
                screen.Append("obelisk " + obelisk.obID + " " + obelisk.obName + " at (" + obelisk.obCoords.x + ", " + obelisk.obCoords.y + "), height " + obelisk.obHeight
                              + ", debt " + obelisk.playerDebt + (obelisk.playerHasAgreement ? ", agreement" : "") + (obelisk.delinquent ? ", delinquent" : "") + "\n");
    }
}
