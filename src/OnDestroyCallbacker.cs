using System;
using UnityEngine;


/// <summary>
/// Raises an event carrying the GameObject when that object is destroyed.
/// </summary>
public class OnDestroyCallbacker : MonoBehaviour
{
    /// <summary>
    /// The empty default handler keeps the event non-null, so OnDestroy can invoke it without a
    /// check.
    /// </summary>
    public event Action<GameObject> OnDestroyed = (g) => { };

    void OnDestroy()
    {
        OnDestroyed(gameObject);
    }

    public static void AddOnDestroyedCallback(Component o, Action<GameObject> callback)
    {
        // An existing component is reused, so repeated calls add handlers to one event.
        var comp = o.GetComponent<OnDestroyCallbacker>();
        if (comp == null)
        {
            comp = o.gameObject.AddComponent<OnDestroyCallbacker>();
        }
        comp.OnDestroyed += callback;
    }
}
