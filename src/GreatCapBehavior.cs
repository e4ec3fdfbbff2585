using System.Collections.Generic;
using UnityEngine;

public class GreatCapBehavior : MonoBehaviour
{
    public GameObject cutscene;
    public List<Collider2D> triggered = new List<Collider2D>();

    /// <summary>
    /// Every entering collider is recorded, but only a player who is not falling starts the
    /// cutscene.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D target) { // this runs once when a collider enters the collider area.

        triggered.Add(target);

        bool playerFalling = PlayerController.Instance.falling; 
        
        if (target.tag == "Player" && !playerFalling) {
            Timer.Instance.useEventTimer = false; // because the CUTSCENE timer starts as soon as the cutscene START button is pressed.
            CameraController.Instance.SetTarget(gameObject.transform);
             
             
            // turn on the cutscene
            cutscene.active = true;
        }
         
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
         
    }
}
