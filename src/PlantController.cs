/*
 * Gives a plant a randomly chosen doodle animation and removes the plant once the ground tile
 * under its starting cell is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using DoodleStudio95;

public class PlantController : MonoBehaviour
{
    public List<DoodleAnimationFile> doodles;
    public DoodleAnimationFile selectedDoodle;
    DoodleAnimator animator;
    public Tilemap groundMap;
    public Tilemap stacksMap;
    public Tilemap overlayMap;
    Tile thisTile;

    Vector3Int groundPosition;
    Vector3Int plantGridPosition;

    void Start()
    {
        // Integer Random.Range excludes the upper bound, so any index of doodles can be picked;
        // the list needs at least one entry.
        selectedDoodle = doodles[Random.Range(0, doodles.Count)];
        animator = GetComponent<DoodleAnimator>();
        animator.ChangeAnimation(selectedDoodle);

        //Find the tile of the plant in the ground
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        // The cell is cached once, so the plant keeps watching the ground cell where it started
        // even if it moves.
        plantGridPosition = groundMap.WorldToCell(this.transform.position);
        groundPosition = new Vector3Int(plantGridPosition.x, plantGridPosition.y, 0);
    }

    // Update is called once per frame
    void Update()
    {
        groundPosition = new Vector3Int(plantGridPosition.x, plantGridPosition.y, 0);
        if(!groundMap.HasTile(groundPosition))
        {
            Debug.Log("There's no ground at location " + groundPosition);
            // Destroy takes effect at the end of the frame, so the name is still readable in the
            // log that follows.
            Destroy(this.gameObject);
            Debug.Log("I think I destroyed " + this.gameObject.name);   
        }
    }
}
