/*
 * Builds stairs that link two tilemap levels: a bottom tile on stacksMap at z 1 and a top tile on
 * groundMap at z 0, offset along x by stairsLevelDistance, plus a spawned stairsObject for the
 * visuals. PlaceStairs chooses its branch from the z of the cell it is given, then blocks off
 * cells around the end it derived when that cell lacks four neighbours as judged by
 * GridFunctions.Instance. Start and RefreshAllStairs both scan the bounds of stacksMap at z 1 and
 * feed matching tiles to PlaceStairs. Awake publishes the component through the static Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;

public class StairwayManager : MonoBehaviour
{

    private Grid grid;
    public Tilemap groundMap;
    public Tilemap stacksMap;
    public Tilemap navMap;
    public Tile stairs_bottom;
    public Tile stairs_top;
    public Tile blockTile;
    public int stairsLevelDistance;

    public GameObject stairsObject;


    public static StairwayManager Instance
    {
        get; private set;
    }
    private void Awake()
    {
        Instance = this;
    }

    public void PlaceStairs(Vector3Int stairsCoords)
    {
        // Given a bottom cell, the top sits stairsLevelDistance further along x on level 0; for
        // example (3,5,1) with a distance of 2 gives an exit at (5,5,0).
        if (stairsCoords.z == 1)
        {
            // Bottom tile
            stacksMap.SetTile(stairsCoords, stairs_bottom);
            Vector3 stairsTilePosition = groundMap.CellToWorld(stairsCoords);


            Vector3Int stairsExitCoords = new Vector3Int(stairsCoords.x + stairsLevelDistance, stairsCoords.y, 0);
            Debug.Log("Adding stairs at " + stairsCoords + ", " + stairsExitCoords);
// Tile next to stairs
            groundMap.SetTile(stairsExitCoords, stairs_top);
            // Any nav tile at the exit cell is removed once the stairs top is placed there.
            navMap.SetTile(stairsExitCoords, null);
            
            // Instatiate a stair object
            Instantiate(stairsObject, stairsTilePosition, Quaternion.identity);
            // Placement Challenges:
            // Block the top tile off if it has less than 4 adjacent spaces
            if (!GridFunctions.Instance.hasFourNeighbors(stairsExitCoords))
            {
                Debug.Log("The top of the stairs at " + stairsExitCoords + " is inacccessible");
                List<Vector3Int> adjTiles = GridFunctions.Instance.getAdjacentSpaces(stairsExitCoords);
                Debug.Log(adjTiles.Count + " neighbors");
                // Only neighbours with no ground tile get a blockTile, so ground that is already
                // there is left alone.
                foreach (Vector3Int tileCoord in adjTiles)
                {
                    if (groundMap.GetTile(tileCoord) == null)
                    {
                        groundMap.SetTile(tileCoord, blockTile);
                        navMap.SetTile(tileCoord, null);
                    }
                }

            }

        }
        else if (stairsCoords.z == 0)
        {
            // Top tile
            groundMap.SetTile(stairsCoords, stairs_top);
            // Bottom tile
            Vector3Int stairsBottomCoords = new Vector3Int(stairsCoords.x - stairsLevelDistance, stairsCoords.y, 1);

            // Make the cliff tiles at the bottom
            stacksMap.SetTile(stairsBottomCoords, stairs_bottom);
            // The bottom is derived backwards: top (5,5,0) with a distance of 2 gives bottom
            // (3,5,1), and ground-level blocks at (3,5,0) and (2,5,0).
            Vector3Int bottomTopTile = new Vector3Int(stairsBottomCoords.x, stairsBottomCoords.y, 0);
            Vector3Int bottomBlockTile = new Vector3Int(stairsBottomCoords.x - 1, stairsBottomCoords.y, 0);
            groundMap.SetTile(bottomTopTile, blockTile);
            groundMap.SetTile(bottomBlockTile, blockTile);

            // Instatiate a visual object for stairs
            Vector3 stairsWorldPos = groundMap.CellToWorld(stairsBottomCoords);
            Instantiate(stairsObject, stairsWorldPos, Quaternion.identity);
            // Turn off the navTiles
            navMap.SetTile(bottomTopTile, null);
            navMap.SetTile(bottomBlockTile, null);
            // Block off the tiles around the bottom if it lacks four neighbors
            if (!GridFunctions.Instance.hasFourNeighbors(bottomTopTile))
            {
                Debug.Log("The bottom stairs are dangerous");
                // Unlike the other branch, this one uses getAdjacentTiles and overwrites every
                // returned cell with blockTile, whether or not a tile is already there.
                List<Vector3Int> adjTiles = GridFunctions.Instance.getAdjacentTiles(bottomTopTile);

                

                foreach (Vector3Int tileCoord in adjTiles)
                {
                    groundMap.SetTile(tileCoord, blockTile);
                    navMap.SetTile(tileCoord, null);
                }

            }
        }
        else
        {
            // Any z other than 0 or 1 only logs and changes nothing.
            Debug.Log("Error placing stairs!");
        }

    }

    public void RefreshAllStairs()
    {
        // Find and destroy all game objects with the stairs tag
        GameObject[] stairs_to_destroy = GameObject.FindGameObjectsWithTag("Stairs");
        // Objects tagged Stairs are removed first because each PlaceStairs call instantiates
        // another stairsObject.
        foreach (GameObject stairs in stairs_to_destroy)
        {
            Destroy(stairs);
        }
        // One vector is reused for every cell; z is forced to 1 so only the stacks level is read.
        Vector3Int stair_pos = stacksMap.origin;
        // The scan covers the map's bounds, from origin to origin plus size on each axis.
        for (int x = stacksMap.origin.x; x < stacksMap.origin.x + stacksMap.size.x; x++) {
            for (int y = stacksMap.origin.y; y < stacksMap.origin.y + stacksMap.size.y; y++) {
                stair_pos.x = x;
                stair_pos.y = y;
                stair_pos.z = 1;
                Tile thisTile = stacksMap.GetTile<Tile>(stair_pos);
                if( thisTile != null) {
                    Debug.Log("x:" + stair_pos.x+ " y:" + stair_pos.y + " z:" + stair_pos.z + " tile:" +  thisTile.name);
                    // Matching is by tile asset name, and because z is 1 every match goes through
                    // the bottom branch of PlaceStairs.
                    if (thisTile.name == "stairs_bottom")
                    {
                        PlaceStairs(stair_pos);
                    } 
                }
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // These lookups replace whatever was assigned in the inspector with the objects named
        // Ground and Stacks; navMap keeps its inspector value.
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        stacksMap = GameObject.Find("Stacks").GetComponent<Tilemap>();

        // Loop through all the tiles and check for start tiles
        Vector3Int tpos = stacksMap.origin;
        for (int x = stacksMap.origin.x; x < stacksMap.origin.x + stacksMap.size.x; x++)
        {
            for (int y = stacksMap.origin.y; y < stacksMap.origin.y + stacksMap.size.y; y++)
            {
                tpos.x = x;
                tpos.y = y;
                tpos.z = 1;
                Tile thisTile = stacksMap.GetTile<Tile>(tpos);
                if (thisTile != null)
                {
                    // Either name counts as a seed, but since the scanned cell has z 1, both run
                    // the bottom-tile branch of PlaceStairs.
                    if (thisTile.name == "stairs_bottom" || thisTile.name == "stairs_top")
                    {
                        Debug.Log("I found a stair-seed");
                        PlaceStairs(tpos);
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
