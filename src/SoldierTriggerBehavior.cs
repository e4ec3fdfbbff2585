/*
 * Records every collider entering this trigger and, when the player enters while not falling, sets
 * every object tagged Soldier to chase the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoldierTriggerBehavior : MonoBehaviour
{
    public List<Collider2D> triggered = new List<Collider2D>();
    private GameObject[] soldiers;
    void OnTriggerEnter2D(Collider2D target)
    {
        triggered.Add(target);
        bool falling = PlayerController.Instance.falling;
        // Soldiers are looked up afresh on each entry, so ones spawned or destroyed since are
        // counted; each tagged object is expected to carry a SoldierController.
        soldiers = GameObject.FindGameObjectsWithTag("Soldier");

        if (target.tag == "Player" && !falling)
        {
            foreach(GameObject soldier in soldiers)
            { 
                soldier.GetComponent<SoldierController>().setChaseTarget(PlayerController.Instance.gameObject);
            }
            
        }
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
