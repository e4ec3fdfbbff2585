/*
 * Keeps a flower object bound to one cell of the "Ground" tilemap. Start finds the tilemaps by
 * name, converts the flower's position to a cell at z 0 and registers the flower with
 * FlowerManager. Update destroys the flower once its ground cell is empty or an overlay tile
 * covers it.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class FlowerController : MonoBehaviour
{
    public Tilemap groundMap;
    public Tilemap stacksMap;
    public Tilemap overlayMap;
    public AnimatedTile roseTile;
    Tile thisTile;
    Vector3Int groundPosition;
    public Vector3Int flowerGridPosition;

    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        overlayMap = GameObject.Find("Overlays").GetComponent<Tilemap>();
        stacksMap = GameObject.Find("Stacks").GetComponent<Tilemap>();
        flowerGridPosition = groundMap.WorldToCell(transform.position);
        // The z is forced to 0 so the ground and overlay lookups address the base layer whatever
        // the object's depth.
        groundPosition = new Vector3Int(flowerGridPosition.x, flowerGridPosition.y, 0);
        thisTile = groundMap.GetTile<Tile>(groundPosition);
        FlowerManager.Register(this);
        
        Debug.Log("Flower at " + flowerGridPosition + " has ground at " + groundPosition);
    }
    
   public void Grow(){
    }
    // Update is called once per frame
    void Update()
    {
       // Both checks run every frame. If the ground is missing and an overlay is present, Destroy
       // is called twice in the same frame, since destruction is deferred.
       if(!groundMap.HasTile(groundPosition))
        {
            Debug.Log("A flower at " + flowerGridPosition + "thinks there's no ground at location " + groundPosition);
            Destroy(gameObject);
        } else {

            Debug.Log("Flower at " + flowerGridPosition + "thinks it has ground at " + groundPosition);
        }

        if(overlayMap.HasTile(groundPosition))
        {
            Debug.Log("A flower was on private property" + groundPosition);
            Destroy(gameObject);
        }
    }
}
