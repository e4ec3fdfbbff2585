/*
 * Moves the player between the two ends of a stairway when they enter this object's trigger,
 * picking the direction from whether the object is named StairBottomObject or StairTopObject.
 * Start finds the Ground and Stacks tilemaps, records this object's cell and, for the top object,
 * moves it to the matching top cell.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class StairBehavior : MonoBehaviour
{
    private Tilemap groundMap;
    private Tilemap stacksMap;
    private Vector3Int gridCoords;
    private Vector3Int targetCoords;
    private Tile myStairTile;
    private Vector3Int topCoords;
    private Vector3 topWorld;
    private Vector3 targetWorld;
    // Start is called before the first frame update
    void Start()
    {
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        stacksMap = GameObject.Find("Stacks").GetComponent<Tilemap>();
        gridCoords = groundMap.WorldToCell(transform.position);
        // The top sits stairsLevelDistance + 1 cells right and one cell up; e.g. with a distance
        // of 3 and the object at cell (2,5), topCoords is (6,6).
        topCoords = new Vector3Int(gridCoords.x + StairwayManager.Instance.stairsLevelDistance + 1, gridCoords.y + 1, 0);
        topWorld = (groundMap.CellToWorld(topCoords));
        topWorld.z = 0f;
        if (gameObject.name == "StairTopObject")
        {
            gameObject.transform.position = topWorld;
        }

    }

    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.tag == "Player")
        {
            if (gameObject.name == "StairBottomObject")
            {
                // Climbing lands stairsLevelDistance + 1 cells right on the same row, nudged .4 up
                // in world space.
                targetCoords = new Vector3Int(gridCoords.x + StairwayManager.Instance.stairsLevelDistance + 1, gridCoords.y, 0);
                Debug.Log("Climbing stairs to " + targetCoords);
                targetWorld = groundMap.CellToWorld(targetCoords);
                targetWorld.y = targetWorld.y + .4f;

            }
            else if (gameObject.name == "StairTopObject")
            {
                // Subtracting the same distance plus one from topCoords.x returns to the bottom
                // column, on the row of this object's own cell.
                targetCoords = new Vector3Int(topCoords.x - StairwayManager.Instance.stairsLevelDistance - 1, gridCoords.y, 0);
                targetWorld = groundMap.CellToWorld(targetCoords);
                targetWorld.y = targetWorld.y - .1f;
                targetWorld.x = targetWorld.x - .5f;
                Debug.Log("Descending stairs to " + targetCoords);
            }
            else
            {
                Debug.Log("Stairway target error!");
            }

            collision.transform.position = targetWorld;
            // The player's pathfinder is reset after the jump so the route planned from the old
            // position is dropped.
            PlayerController.Instance.pathfinder.Reset();
            
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
