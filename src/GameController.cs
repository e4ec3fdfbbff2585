/*
 * Builds the level at startup from the ground tilemap. Awake clears the nav tilemap. Start then
 * puts the path-stop tile on every cell the player must not walk onto, spawns an obelisk on each
 * foundation cell with its column of tiles in the stacks map, and finally marks the other stack
 * obstacles. The nav map ends up holding a tile exactly where walking is refused, and GridCursor
 * reads it that way. Each frame the player's height is checked, and the game-over screen is shown
 * once the static flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class GameController : MonoBehaviour
{
    public CursorMode cursorMode = CursorMode.Auto;
    /// <summary>
    /// Static, so it keeps its value across a scene reload; Start sets it back to false for each
    /// new run.
    /// </summary>
    public static bool gameOver = false;
    public GameObject gameOverScreen;

    public static GameController Instance { get; private set; } // static = don't need to assign this to the instance we're attached to. 

    Grid grid;

    public Tilemap groundMap;
    public Tilemap stacksMap;
    public Tilemap overlayMap;
    public Tilemap navMap;
    public Tile block;
    public Tile stackBlock;
    public Tile capstone;
    public Tile pathStop;

    public Tile[] domainPatterns;
    Tile defaultPattern;



    public GameObject obelisk; 

    public int numberOfObelisks;
 

    public GameObject player;


    void Awake() {
        Instance = this; 
        // Runs in Awake, before Start writes any path stops, so the nav marks come only from this
        // build of the level.
        ResetNav(); 
    }

    // Start is called before the first frame update
    void Start() {
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
        gameOver = false;
        gameOverScreen.SetActive(false);
        int i = 1; // this is the obelisk number
        // The array needs at least one entry, or this indexing throws before any obelisk is grown.
        defaultPattern = domainPatterns[0]; 

        Timer.Instance.useEventTimer = true; 

        // look throughout the grid, and as many cells again before its origin, so the empty cells
        // around the map are marked too
        for (int x = groundMap.origin.x - groundMap.size.x; x < groundMap.origin.x + groundMap.size.x; x++) {
            for (int y = groundMap.origin.y - groundMap.size.y; y < groundMap.origin.y + groundMap.size.y; y++) {
                // The scan covers twice the map size, starting one full size before the origin:
                // with origin.x -5 and size.x 10, x runs from -15 to 4.
                Vector3Int coords = new Vector3Int(groundMap.origin.x, groundMap.origin.y, 0);
                coords.x = x;
                coords.y = y;
                TileBase theTile = groundMap.GetTile(coords);

                // A cell with no ground tile gets a path stop, so walking is never offered off the
                // map.
                if (theTile != null) {
                    
                    // Matched by the tile asset's name. Foundation cells also become path stops,
                    // because an obelisk stands on them.
                    if (theTile.name == "foundation_block") {
                        navMap.SetTile(coords, pathStop);
 
                        // The integer overload of Random.Range excludes the upper bound, so
                        // heights are 6 to 9.
                        int height = Random.Range(6, 10);
                        GrowObelisk(coords, height, i);
                        // The counter grows from whatever value the inspector gave it, while i
                        // always restarts at 1.
                        numberOfObelisks++;
                        i += 1; //  obelisk numbers should be one off each other, starting at 1 (map borders are 0)
                    }

                }
                else {
                    navMap.SetTile(coords, pathStop);
                }

            }
        }


        // OBSTACLE TILES
        SetObstacles();



    }

    /// <summary>
    /// Joins three random picks with no separator: a prefix (13 choices), a first syllable (17) and
    /// a second syllable (17). For example, "Zor" + "hai" + "toth" gives "Zorhaitoth". The lists
    /// are rebuilt on every call.
    /// </summary>
    string NameObelisk() {
        List<string> employedLetters = new List<string>();
        employedLetters.Add("C'");
        employedLetters.Add("F'");
        employedLetters.Add("H'");
        employedLetters.Add("Na-");
        employedLetters.Add("Nafl'");
        employedLetters.Add("Ng'");
        employedLetters.Add("Nnn-");
        employedLetters.Add("Ph'");
        employedLetters.Add("Y");
        employedLetters.Add("Ul");
        employedLetters.Add("Zor");
        employedLetters.Add("Lu");
        employedLetters.Add("Omn");

      

        int letterIndex = Random.Range(0, employedLetters.Count);

        string prefix = employedLetters[letterIndex];

        
        List<string> firstSyllable = new List<string>();

        firstSyllable.Add("xitho");
        firstSyllable.Add("ftaghu");
        firstSyllable.Add("ni'");
        firstSyllable.Add("nulla");
        firstSyllable.Add("xtax'");
        firstSyllable.Add("zump");
        firstSyllable.Add("narga");
        firstSyllable.Add("thilho");
        firstSyllable.Add("hai");
        firstSyllable.Add("ro");
        firstSyllable.Add("nagulo");
        firstSyllable.Add("ulvo");
        firstSyllable.Add("lumno");
        firstSyllable.Add("bonda");
        firstSyllable.Add("arga");
        firstSyllable.Add("pepsi");
        firstSyllable.Add("blyxo");


        int firstIndex = Random.Range(0, firstSyllable.Count);
        string firstSound = firstSyllable[firstIndex];

        List<string> secondSyllable = new List<string>();
        secondSyllable.Add("thagn");
        secondSyllable.Add("toth");
        secondSyllable.Add("vul");
        secondSyllable.Add("hotep");
        secondSyllable.Add("bugg'");
        secondSyllable.Add("vagl");
        secondSyllable.Add("narga");
        secondSyllable.Add("ron");
        secondSyllable.Add("'ilyaa");
        // "ron" appears twice, so it is twice as likely as any other second syllable.
        secondSyllable.Add("ron");
        secondSyllable.Add("dron");
        secondSyllable.Add("yarnak");
        secondSyllable.Add("ulth");
        secondSyllable.Add("stelae");
        secondSyllable.Add("chuck");
        secondSyllable.Add("oth");
        secondSyllable.Add("zon");



        int secondIndex = Random.Range(0, secondSyllable.Count);
        string secondSound = secondSyllable[secondIndex];

        string obeliskName = prefix + firstSound + secondSound;

        return obeliskName;

    }

    /// <summary>
    /// Spawns the prefab at the cell's world position and fills in its controller. It then draws a
    /// column in the stacks map at the same x and y, using z as the level: the block at coords.z +
    /// 1 (z 1, since Start passes z 0), stack blocks at z 2 to height, and the capstone at height +
    /// 1. For height 6 that gives the block at 1, stacks at 2 to 6 and the cap at 7.
    /// </summary>
    void GrowObelisk(Vector3Int coords, int height, int obeliskNumber) {
        Vector3 worldLocation = groundMap.CellToWorld(coords);
        GameObject newObelisk = Instantiate(obelisk, worldLocation, Quaternion.identity);
        // The prefab must carry an ObeliskController, or the next assignments fail.
        ObeliskController obeliskController = newObelisk.GetComponent<ObeliskController>();

        obeliskController.obName = NameObelisk(); 
        obeliskController.obID = obeliskNumber;
        obeliskController.obHeight = height;  
        obeliskController.obCoords = coords;
        // Each obelisk picks its domain tile on its own, so two obelisks can share one.
        obeliskController.domainTile = domainPatterns[Random.Range(0,domainPatterns.Length)]; 

        Vector3Int blockCoords = new Vector3Int(coords.x, coords.y, coords.z + 1);
        stacksMap.SetTile(blockCoords, block);

     
        for (int n = 1; n <= height-1; n++) {
            Vector3Int stackCoords = new Vector3Int(coords.x, coords.y, n+1);
            stacksMap.SetTile(stackCoords, stackBlock);
        }


        Vector3Int capCoords = new Vector3Int(coords.x, coords.y, height + 1);
        stacksMap.SetTile(capCoords, capstone);
    }


    /// <summary>
    /// Checks only stack level 1 within the ground map's bounds. Any tile there other than the two
    /// stairs pieces, the cap or a stack block turns that cell into a path stop in the nav map.
    /// </summary>
    public void SetObstacles() {
        for (int x = groundMap.origin.x; x < groundMap.origin.x + groundMap.size.x; x++) {
            for (int y = groundMap.origin.y; y < groundMap.origin.y + groundMap.size.y; y++) {
                Vector3Int stackCoords = new Vector3Int(groundMap.origin.x, groundMap.origin.y, 0);
                stackCoords.x = x;
                stackCoords.y = y;
                stackCoords.z = 1;

                Tile stackTile = stacksMap.GetTile<Tile>(stackCoords);
               

                // These are exact, case-sensitive comparisons against the tile assets' names.
                if (stackTile != null && stackTile.name != "stairs_bottom" && stackTile.name != "stairs_top" && stackTile.name != "cap" && stackTile.name != "stack_block") {
                    Vector3Int navCoords = new Vector3Int(stackCoords.x, stackCoords.y, 0); 
                    navMap.SetTile(navCoords, pathStop);
                }

            }
        }
    }

    /// <summary>
    /// Clears nav cells at z=0, the layer the rest of the code reads and writes nav at.
    /// </summary>
    public void ResetNav() {
        for (int x = navMap.origin.x; x < navMap.origin.x + navMap.size.x; x++) {
            for (int y = navMap.origin.y; y < navMap.origin.y + navMap.size.y; y++) {
                Vector3Int navCoords = new Vector3Int(navMap.origin.x, navMap.origin.y, 0);
                navCoords.x = x;
                navCoords.y = y;
                navCoords.z = 0;
                 
                navMap.SetTile(navCoords, null);

          

            }
        }
    }
 



    // Update is called once per frame
    void Update() {
        // Falling below world y -40 ends the game. The flag stays set until Start runs again after
        // a reload.
        if (player.transform.position.y < -40) {
            gameOver = true;
        }

        // The screen stays on while the flag holds. GridCursor reloads the scene on the next left
        // click.
        if (gameOver) {
            gameOverScreen.SetActive(true);
        }
    }
}
