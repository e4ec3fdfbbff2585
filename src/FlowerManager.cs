using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;


/// <summary>
/// Holds every live flower, spreads rose tiles to neighbouring cells and starts the flowers ending
/// past 150 flowers.
/// </summary>
public class FlowerManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the list outlives a scene reload unless RefreshAllFlowers clears it.
    /// </summary>
    public static List<FlowerController> AllFlowers = new List<FlowerController>();
    public GameObject flowerObject;
    FlowerController currentFlower;
    Tilemap groundMap;
    Tilemap stacksMap;
    public AnimatedTile roseBlock;
     public GameObject flowerCutscene;

    public static FlowerManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public static void Register(FlowerController flower)
    {
        // A flower made by RefreshAllFlowers registers again in its own Start.
        if (!AllFlowers.Contains(flower))
        {
            AllFlowers.Add(flower);
        }
    }

    public void Propagate(){

        // Destroyed flowers compare equal to null under Unity's overloaded operator and are
        // skipped.
        // A copy is walked, since RefreshAllFlowers clears and refills AllFlowers when one grows.
        foreach (FlowerController flower in new List<FlowerController>(AllFlowers))
        {
            
            if(flower != null){
                    bool hasRoom = GridFunctions.Instance.hasFourNeighbors(flower.flowerGridPosition);
                    List<Vector3Int> neighbors = GridFunctions.Instance.getAdjacentTiles(flower.flowerGridPosition);

                if(hasRoom){
                    Debug.Log("A flower has room to grow");
                    int choice = Random.Range (0, neighbors.Count);
                    // A neighbour that already holds a roseBlock tile is left alone, so spreading
                    // never replaces a rose with a rose.
                    if(groundMap.GetTile(neighbors[choice]).name != "roseBlock"){
                        groundMap.SetTile(neighbors[choice],roseBlock);
                        Debug.Log("A flower has room to grow and is growing");
                        RefreshAllFlowers();
                        Debug.Log("Allflowers: " + AllFlowers.Count);
                        }
                    }
                }
            }
        }

    public void RefreshAllFlowers()
    {
                Debug.Log("Refreshing flowers");
        // The list is rebuilt from scratch by scanning the tilemap, spawning a new flower object
        // for every roseBlock tile in place of the old ones.
        foreach (FlowerController flower in AllFlowers)
        {
            if (flower != null)
            {
                Destroy(flower.gameObject);
            }
        }
        AllFlowers.Clear();
        Vector3Int cellPosition = new Vector3Int(groundMap.origin.x, groundMap.origin.y, 0);

        // The scan covers the map's bounds, from origin to origin plus size on each axis.
        for (int x = groundMap.origin.x; x < groundMap.origin.x + groundMap.size.x; x++)
                {

                    for (int y = groundMap.origin.y; y < groundMap.origin.y + groundMap.size.y; y++)
                    {
                        cellPosition.x = x;
                        cellPosition.y = y;
                        AnimatedTile groundTile = groundMap.GetTile<AnimatedTile>(cellPosition);

                        if (groundTile != null)
                        {
                            if(  groundTile.name == "roseBlock")
                                {
                                    Vector3 flowerSpawnLocation = groundMap.CellToWorld(cellPosition);
                                    var flower = Instantiate(flowerObject, flowerSpawnLocation, Quaternion.identity).GetComponent<FlowerController>();
                                    Register(flower);
                                }

                        }

                    }
                }
    }

    // Start is called before the first frame update
    void Start()
    {
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        stacksMap = GameObject.Find("Stacks").GetComponent<Tilemap>();
        RefreshAllFlowers();
    }

    // Update is called once per frame
    void Update()
    {
        // Once more than 150 flowers exist, the ending cutscene object is switched on.
        if(AllFlowers.Count > 150){
            flowerCutscene.SetActive(true);
        }
    }
}
