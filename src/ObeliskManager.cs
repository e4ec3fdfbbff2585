/*
 * Keeps a static registry of ObeliskController instances, which obelisks fill from their own Awake
 * and other code searches by ID. It also totals the player's debt across obelisks and, for each
 * obelisk ID listed as due, shows a bill on the screen canvas and marks that obelisk delinquent.
 * The registry is cleared when this component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using DoodleStudio95;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObeliskManager : MonoBehaviour
{
    ObeliskController currentObelisk;

    // A list containing all registered obelisks.
    public static List<ObeliskController> AllObelisks = new List<ObeliskController>();

    public GameObject billObject;
    public GameObject screenCanvas;

    void Awake()
    {
    }

    public static void Register(ObeliskController obCont)
    {
        AllObelisks.Add(obCont);
    }

    /// <summary>
    /// Linear search that returns the first obelisk with a matching obID, or null when none is
    /// registered with it.
    /// </summary>
    public static ObeliskController GetByID(int id)
    {
        foreach(ObeliskController ob in AllObelisks)
        {
            if(ob.obID == id)
            {
                return ob;
            }
        }
        return null;
    }

    /// <summary>
    /// Passes the sum of every registered obelisk's playerDebt to the player; taking two blocks
    /// from one obelisk and returning one to another gives 2 + (-1) = 1.
    /// </summary>
    public void AggregateDebt()
    {
        int TotalObeliskDebt = 0;
        foreach(ObeliskController ob in AllObelisks)
        {
            TotalObeliskDebt += ob.playerDebt;
        }
        PlayerController.Instance.changeDebt(TotalObeliskDebt);
    }

    /// <summary>
    /// Shows a bill for each obelisk the player owes and marks that obelisk delinquent.
    /// </summary>
    public void SendBills()
    {
        // Each bill's pivot y rises by 0.05, so successive bills get pivots 0.5, 0.55, 0.6 and
        // appear offset instead of on one spot.
        float yPosIterator = 0.5f;

        Debug.Log(" SendBills triggered... ");
        foreach (int dueObeliskID in PlayerController.Instance.due)
        {
            Debug.Log(dueObeliskID + " debt"); 

            Vector3 spawnPos = Vector3.zero;
            GameObject pastDueTextClone = Instantiate(billObject, spawnPos, Quaternion.identity);
            MessageManager.Instance.billsUp++;
            ((RectTransform)(pastDueTextClone.transform)).pivot = new Vector2(0.5f, yPosIterator);
            // Passing false keeps the clone's layout relative to the canvas instead of its world
            // position.
            pastDueTextClone.transform.SetParent(screenCanvas.transform, false);

            // Every due ID must belong to a registered obelisk, because the result is used without
            // a null check.
            ObeliskController obCont = GetByID(dueObeliskID);
            
            Debug.Log(obCont.obName + " is assessing...");
            //fill out past due text with debt amount and other info
            pastDueTextClone.GetComponent<BillBehavior>().WriteBill(obCont);

            obCont.delinquent = true;
            yPosIterator += 0.05f;
        }
        
        // Called after the loop has read every due ID.
        PlayerController.Instance.MarkDebtsDue();
    }

    void Start()
    {
        Debug.Log("There are " + AllObelisks.Count + " obelisks");
    }
    void OnDestroy()
    {
        // The list is static and outlives the scene; clearing it stops obelisks from an unloaded
        // scene being found by GetByID after a reload.
        AllObelisks.Clear();
    }
}
