using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Desktop launcher registry; icons and windows register themselves in Awake.
/// </summary>
public class GUIController : MonoBehaviour
{
	public IconBehavior activeIcon;
	/// <summary>
	/// Static lists are never cleared here, so entries from unloaded scenes remain after a reload.
	/// </summary>
	public static List<IconBehavior> AllIcons = new List<IconBehavior>();
    public static List<WindowBehavior> AllWindows = new List<WindowBehavior>();

    public static GUIController Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public static void Register(IconBehavior icon)
    {
        AllIcons.Add(icon);
    }

    public static void Register(WindowBehavior window)
    {
        AllWindows.Add(window);
    }

    // Start is called before the first frame update
    void Start()
    {
  }

    // Update is called once per frame
    void Update()
    {

    }
}
