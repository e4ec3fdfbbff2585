/*
 * Grid queries over the ground tilemap using four-way (Manhattan) adjacency: neighbour lists,
 * diamond-shaped ranges, the nearest cell free of nav tiles, and a search for domain cells across
 * tagged tilemaps. Every cell these methods build has z 0. The ground-filtered queries keep only
 * cells that have a ground tile. Other scripts call in through the static Instance set in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class GridFunctions : MonoBehaviour
{
    // singleton
    public static GridFunctions Instance { get; private set; } 

    [SerializeField] private Tilemap groundMap;
    [SerializeField] private Tilemap navMap;
    [SerializeField] private Tilemap overlayMap;


    private void Awake() {
        Instance = this;     
    }

    public List<Vector3Int> getAdjacentTiles(Vector3Int coords) {
        List<Vector3Int> adjacentTiles = new List<Vector3Int>();
        
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {

                if (x != 0 || y != 0) { // this is so that the current square isn't added, that would be silly. 

                    // The Manhattan test keeps only the four orthogonal neighbours and drops the
                    // diagonals.
                    if (System.Math.Abs(x) + System.Math.Abs(y) <= 1) {

                        Vector3Int checkableSpace = new Vector3Int(coords.x + x, coords.y + y, 0);

                        if (groundMap.HasTile(checkableSpace)) { // do not include the SPACE unless there is a walkable TILE there!!

                          
                            adjacentTiles.Add(checkableSpace);
                        }

                      
                    }

                    

                }
            }
        }

        return adjacentTiles;
    }

    /// <summary>
    /// Returns the four orthogonal cells around coords whatever the tilemaps hold, with z forced to
    /// 0.
    /// </summary>
    public List<Vector3Int> getAdjacentSpaces(Vector3Int coords) { // unlike the original method, this gets adjacents whether or not there's a tile. 
        List<Vector3Int> adjacentTiles = new List<Vector3Int>();

        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {

                if (x != 0 || y != 0) { // this is so that the current square isn't added, that would be silly. 

                    if (System.Math.Abs(x) + System.Math.Abs(y) <= 1) {

                        Vector3Int checkableSpace = new Vector3Int(coords.x + x, coords.y + y, 0);

                      
                        adjacentTiles.Add(checkableSpace);


                    }



                }
            }
        }

        return adjacentTiles;
    }

    /// <summary>
    /// A diamond around coords with the centre left out. Range 2 gives up to 12 cells at distances
    /// 1 and 2. Cells come in order of x from -range upward, then y.
    /// </summary>
    public List<Vector3Int> getRange(Vector3Int coords, int range) { // this one, it also gets the TILES
        List<Vector3Int> adjacentTiles = new List<Vector3Int>();

        for (int x = -range; x <= range; x++) {
            for (int y = -range; y <= range; y++) {

                if (x != 0 || y != 0) { // this is so that the current square isn't added, that would be silly. 

                    if (System.Math.Abs(x) + System.Math.Abs(y) <= range) {

                        Vector3Int checkableSpace = new Vector3Int(coords.x + x, coords.y + y, 0);

                        if (groundMap.HasTile(checkableSpace)) { // do not include the SPACE unless there is a walkable TILE there!!


                            adjacentTiles.Add(checkableSpace);
                        }


                    }



                }
            }
        }

        return adjacentTiles;
    }

    /// <summary>
    /// Needs at least one ground cell within range. With an empty list, index 0 does not exist.
    /// </summary>
    public Vector3Int GetRandomTileinRange(Vector3Int coords, int range){
        List<Vector3Int> availableTiles = getRange(coords, range); 
        
        int randomIndex = UnityEngine.Random.Range(0,availableTiles.Count);

        return availableTiles[randomIndex];
    }

    /// <summary>
    /// Counts only ground neighbours, so true means at least two of the four orthogonal cells have
    /// ground.
    /// </summary>
    public bool hasAtLeastTwoNeighbors(Vector3Int coords) {
        List<Vector3Int> neighbors = getAdjacentTiles(coords);

        if (neighbors.Count > 1) {
            return true; 
        }
        else {
            return false; 
        }
    }

    public bool hasFourNeighbors(Vector3Int coords) {
        List<Vector3Int> neighbors = getAdjacentTiles(coords);

        if (neighbors.Count > 3) {
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Widens the diamond one step at a time, up to range 199, and returns the first ground cell
    /// that has no nav tile. Each pass rescans the inner cells as well. The centre is never
    /// returned, because getRange leaves it out.
    /// </summary>
    public Vector3Int getNearestWalkableTile(Vector3Int coords) { // ie not pathstop
        bool found = false; 
        int range = 1; 

        while (!found && range < 200) {
            List<Vector3Int> tilesInRange = getRange(coords, range); 

            foreach (Vector3Int loc in tilesInRange) { 

                if (!navMap.HasTile(loc)) {
                    found = true;
                    return loc; 
                }

            }

            range += 1; 

        }


        // Reached only after every range fails. It shows the message and returns cell (0,0,0).
        MessageManager.Instance.ShowMessage("exiled from area"); 
        
        return new Vector3Int(0,0,0); 
    }

    public List<Vector3Int> GetAllDomainTilePositions() {
        List<Vector3Int> positions = new List<Vector3Int>();

        // Positions are read in each tagged tilemap's own cell coordinates. A cell found in
        // several tilemaps is added once per tilemap.
        GameObject[] obeliskTilemaps = GameObject.FindGameObjectsWithTag("ObeliskTilemap"); 

        foreach (GameObject tilemapGO in obeliskTilemaps) {
            Tilemap obeliskDomainTilemap = tilemapGO.GetComponent<Tilemap>();

            foreach (Vector3Int position in obeliskDomainTilemap.cellBounds.allPositionsWithin) {
                if (obeliskDomainTilemap.HasTile(position)) {
                    positions.Add(position); 
                }
            }
        }
        
        return positions; 
    }

    /// <summary>
    /// Returns the first in-range ground cell found on any domain tilemap, in getRange's scan
    /// order, so it is not necessarily the nearest. If there is none, it returns a random ground
    /// cell in range, which needs at least one to exist.
    /// </summary>
    public Vector3Int GetWalkableDomainTileinRange(Vector3Int coords, int range) {
        // these do NOT have neighboring property check
        List<Vector3Int> tilesInRange = getRange(coords, range);

        List<Vector3Int> domainTiles = GetAllDomainTilePositions();

        bool gotDomainTile = false;

        foreach (Vector3Int loc in tilesInRange) {
            if (domainTiles.Contains(loc)) {
                gotDomainTile = true;
                return loc;
            }
        }

        if (!gotDomainTile) { // go random 
            int randomIndex = UnityEngine.Random.Range(0,tilesInRange.Count); 
            return tilesInRange[randomIndex];
        }


        return coords; 
    }
}
