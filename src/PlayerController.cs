using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using System;
using System.Linq;
using DoodleStudio95;
using SimplePF2D;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton player for the scene: walks a grid by pathfinding, carries one block at a time, and
/// falls once it stands on a cell with no ground tile.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public TileBase carriedTile;
    public bool hasBlock;
    public Tilemap stackMap;
    public Tilemap navMap;
    public AudioClip stoneGetSound;
    public AudioClip stonePutSound;
    public AudioClip windSound;
    public AudioClip nopeSound;
    public AudioClip footstepSound;
    public AudioClip agreementSound;
    private AudioSource footstepAudioSource;

    private SimplePathFinding2D pathfindingGrid;
    private Vector3Int playerGridPosition;
    private MouseInput mouseInput;
    public Tilemap groundMap;
    private Rigidbody2D rb;
    private Vector3 destination;          //movement control
    private Vector3 nextPoint;              //movement control

    public Path pathfinder;
    private bool isStationary = true;           //animation control

    //Animations
    public DoodleAnimationFile animFrontRight;
    public DoodleAnimationFile animBackRight;

    //Banana bucks xD
    public static int playerDebt;
    public GameObject hud;
    public Text debtText;
    public Sprite hudHasStone;
    public Sprite hudNoStone;

    //Block Behaviors
    public GameObject pivotObject;
    public GameObject carriedBlockObject;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer blockSpriteRenderer;
    public Sprite flowerBlock;

    //I should prolly remove these soon - and have the block just share the shadow texture
    public GameObject shadow;
    private SpriteRenderer shadowRenderer;
    public GameObject stairsObject;
    public Tile blockTile;
    public AudioSource audioSource;
    public bool falling;
    public bool inputLock = false;
    [SerializeField] private float movementSpeed;
    // I should prolly remove the above

    public static PlayerController Instance;
    /// <summary>
    /// Obelisk IDs the player has an agreement with; MarkDebtsDue copies them into due without
    /// duplicates.
    /// </summary>
    public List<int> agreements = new List<int>();
    public List<int> due = new List<int>();
    public bool haveReachedDestination { get; private set; } = false;

    /// <summary>
    /// Instance is overwritten even when one already exists, so the newest player wins and the
    /// error is only logged.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("Multiple players! something is wrong");
        }
        Instance = this;
        // Created here rather than in Start because OnEnable, which enables it, runs before Start.
        mouseInput = new MouseInput();
    }

    void OnDestroy()
    {
        // Only clear the static if it still points at this player, so a newer instance is not
        // wiped.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void OnEnable()
    { mouseInput.Enable(); }
    void OnDisable()
    { mouseInput.Disable(); }

    void Start()
    {
        // Static debt survives a scene reload, so it is reset and pushed to the HUD on every
        // start.
        playerDebt = 0;
        changeDebt(0);
        GridCursor.workMode = false;

        spriteRenderer = pivotObject.GetComponent<SpriteRenderer>();
        blockSpriteRenderer = carriedBlockObject.GetComponent<SpriteRenderer>();
        shadowRenderer = shadow.GetComponent<SpriteRenderer>();
        destination = transform.position;

        pathfindingGrid = GameObject.Find("Grid").GetComponent<SimplePathFinding2D>();
        pathfinder = new Path(pathfindingGrid);
        rb = GetComponent<Rigidbody2D>();
        nextPoint = Vector3.zero;

        audioSource = GetComponent<AudioSource>();
        falling = false;

        // A second AudioSource keeps the looping footsteps separate from the one-shot effects on
        // audioSource.
        footstepAudioSource = gameObject.AddComponent<AudioSource>();
        footstepAudioSource.playOnAwake = false;
        footstepAudioSource.clip = footstepSound;
        footstepAudioSource.loop = true;
        footstepAudioSource.Stop();
    }

    public void ToggleInputLock()
    {
        inputLock = !inputLock;
    }

    /// <summary>
    /// Sets the debt to amount rather than adding it; changeDebt(5) leaves the debt at 5 whatever
    /// it was.
    /// </summary>
    public void changeDebt(int amount)
    {
        playerDebt = amount;
        debtText.text = playerDebt.ToString();
        
    }

    public void MarkDebtsDue()
    {
        foreach (int agreement in agreements)
        {
            if (!due.Contains(agreement))
                due.Add(agreement);
        }
    }

    /// <summary>
    /// Assumes GetByID finds an obelisk for this ID; SetObstacles runs last so the pathing sees the
    /// domain already lifted.
    /// </summary>
    public void MakePayment(int obeliskID)
    {
        ObeliskController obelisk = ObeliskManager.GetByID(obeliskID);

        due.Remove(obeliskID);
        obelisk.delinquent = false;
        obelisk.BlockDomainToggle(obelisk.obID, false);
        audioSource.PlayOneShot(agreementSound);
        GameController.Instance.SetObstacles();
    }

    /// <summary>
    /// Takes the block at a cell: layer 1 of stackMap if present, otherwise the ground tile.
    /// Refused with a sound when layer 2 is occupied or the cell is a hole.
    /// </summary>
    public void getBlock(Vector3Int gridPosition)
    {
        if (hasBlock != true)
        {
            Vector3Int abovePosition = new Vector3Int(gridPosition.x, gridPosition.y, 1);     //Which layer/constraints are present
            Vector3Int above2Position = new Vector3Int(gridPosition.x, gridPosition.y, 2);

            if (stackMap.HasTile(above2Position) != true   //3rd layer isn't blocked - make sure theres nothing above
                && (stackMap.HasTile(abovePosition) || groundMap.HasTile(gridPosition)))   //and there is a block to take
            {
                if (stackMap.HasTile(abovePosition) == true)   //We're taking from a stack
                {
                    Debug.Log("This is a stack!");
                    carriedTile = stackMap.GetTile(abovePosition);

                    // Stair tiles come in pairs stairsLevelDistance apart on x; taking the upper
                    // half puts a plain block back on the ground under its partner.
                    if (carriedTile.name == "stairs_top" || carriedTile.name == "stairs_bottom")
                    {
                        Vector3Int correspondingBottom = new Vector3Int(abovePosition.x + StairwayManager.Instance.stairsLevelDistance, abovePosition.y, 0);
                        groundMap.SetTile(correspondingBottom, blockTile);
                        stackMap.SetTile(abovePosition, null);
                        Debug.Log("Trying to cleanup top stairs at " + correspondingBottom);
                        StairwayManager.Instance.RefreshAllStairs();
                    }
                    // toggleUIBlock reads carriedTile, so it must be assigned before this point.
                    stackMap.SetTile(abovePosition, null);     //remove the block
                    audioSource.PlayOneShot(stoneGetSound);
                    pathfindingGrid.SetNavTileBlocked(gridPosition, false); //the ground under it is walkable again
                    navMap.SetTile(gridPosition, null);
                    toggleUIBlock();
                }
                else         //We're taking from the ground
                {
                    carriedTile = groundMap.GetTile(gridPosition);

                    if (carriedTile.name == "stairs_top" || carriedTile.name == "stairs_bottom") 
                    {
                        // Mirror of the stack case: the partner top sits stairsLevelDistance to
                        // the left on layer 1.
                        Vector3Int correspondingTop = new Vector3Int(abovePosition.x - StairwayManager.Instance.stairsLevelDistance, abovePosition.y, 1);
                        stackMap.SetTile(correspondingTop, null);
                        Debug.Log("Trying to cleanup bottom stairs at " + correspondingTop);
                        StairwayManager.Instance.RefreshAllStairs();
                    }

                    // A removed ground cell becomes a hole, so it is also blocked for pathfinding.
                    groundMap.SetTile(gridPosition, null);     //remove the block
                    audioSource.PlayOneShot(stoneGetSound);
                    pathfindingGrid.SetNavTileBlocked(gridPosition, true); //possibly remove because this is getting rewritten
                    toggleUIBlock();
                }

            }
            else
            {
                audioSource.PlayOneShot(nopeSound);
            }

        }

    }

    /// <summary>
    /// True for the 3x3 square around the player, including the player's own cell and diagonals.
    /// Uses playerGridPosition as last updated.
    /// </summary>
    public bool isAdjacent(Vector3Int mouseGridPosition)
    {
        if (playerGridPosition.x - mouseGridPosition.x >= -1 && playerGridPosition.x - mouseGridPosition.x <= 1 && playerGridPosition.y - mouseGridPosition.y >= -1 && playerGridPosition.y - mouseGridPosition.y <= 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void walkToAndTakeSpace(Vector2 mouseWorldPosition) // this is to be called when right clicking a tile
    {
        GridCursor.workMode = false;
        StartCoroutine(walkToAndTakeSpaceRoutine(mouseWorldPosition));
    }

    /// <summary>
    /// Walks to the first cell from getAdjacentTiles that has ground and no stacked block, waits
    /// until arrival, then acts on the clicked cell.
    /// </summary>
    private IEnumerator walkToAndTakeSpaceRoutine(Vector2 worldDestination)
    {
        Vector3Int gridCoords = groundMap.WorldToCell(worldDestination);


        List<Vector3Int> adjacentTiles = GridFunctions.Instance.getAdjacentTiles(gridCoords);

        //Look into each adjacent tile to see if it's empty and has ground. If so, take it.
        bool stepChosen = false;
        foreach (Vector3Int adjacent in adjacentTiles)
        {
            Vector3Int above = new Vector3Int(adjacent.x, adjacent.y, 1);
            if (stackMap.HasTile(above) == false && groundMap.HasTile(adjacent))
            {
                if (stepChosen == false)
                {
                    Debug.Log("I think that " + adjacent + " Is safe to step on");
                    gridCoords = adjacent;
                    stepChosen = true; //temp until we get a good way to cancel walking to not-marked tiles
                }


            }
        }

        walkToLocation(gridCoords);

        // haveReachedDestination is set by FixedUpdate once the path runs out of points, or by
        // flipWalkingSprite when no path is kept.
        while (!haveReachedDestination)
        {
            yield return null;
        }

        // Acts only when the player really stands on the chosen cell, not when the walk ended
        // somewhere else.
        if (groundMap.WorldToCell(transform.position) == gridCoords)
        {
            yield return new WaitForSeconds(0.15f);
            takeOrPlaceStone(worldDestination); 
        }
    }

    /// <summary>
    /// Places the carried block on layer 1 above the clicked cell; the 2D cell is kept in gridPos
    /// for the pathfinder.
    /// </summary>
    public void putBlock(Vector3Int gridPosition)   //this is already gridPos, and comes in 2D
    {
        Vector3Int gridPos = gridPosition;
        gridPosition.z = 1;


        if (hasBlock == true)
        {

            if (carriedTile.name == "stairs_top" || carriedTile.name == "stairs_bottom") //STAIR CARVING!
            {
                StairwayManager.Instance.PlaceStairs(gridPosition);
            }
            else //NORMAL
            {
                stackMap.SetTile(gridPosition, carriedTile);
                pathfindingGrid.SetNavTileBlocked(gridPos, true);
            }
            audioSource.PlayOneShot(stonePutSound);
            toggleUIBlock();
        }
        FlowerManager.Instance.RefreshAllFlowers();
    }

    public void putGround(Vector3Int gridPosition)
    {
        Vector3Int gridPos = gridPosition;  //For pathfinder
        gridPosition.z = 0;


        // Fills a hole with the carried tile and makes it walkable again; the navMap marker is
        // cleared so FixedUpdate stops pushing the player away from it.
        if (hasBlock == true)
        {
            if (carriedTile.name == "stairs_top" || carriedTile.name == "stairs_bottom")
            {
                StairwayManager.Instance.PlaceStairs(gridPosition);
            }
            groundMap.SetTile(gridPosition, carriedTile);
            audioSource.PlayOneShot(stonePutSound);
            toggleUIBlock();
            pathfindingGrid.SetNavTileBlocked(gridPos, false); //set walkable in pathfinder.
            navMap.SetTile(gridPos, null);
        }
    }

    /// <summary>
    /// Flips the carried state and keeps HUD, carried sprite and speed in step: 2.1 while carrying,
    /// 3 empty-handed.
    /// </summary>
    public void toggleUIBlock()
    {
        if (hasBlock != true)
        {
            
            hasBlock = true;
            hud.GetComponent<UnityEngine.UI.Image>().sprite = hudHasStone;

            Tile tile;
            tile = carriedTile as Tile;
            if (tile == null)
            {
                // A tile that is not a Tile is taken to be an AnimatedTile; only one named
                // roseBlock gets a sprite, others keep the previous one.
                var flowerTile = carriedTile as AnimatedTile;
                if (flowerTile.name == "roseBlock")
                {
                    blockSpriteRenderer.sprite = flowerBlock;
                }

            }
            else
            {
                blockSpriteRenderer.sprite = tile.sprite;
            }
            blockSpriteRenderer.enabled = true;

            movementSpeed = 2.1f;
            

        }
        else
        {
            hasBlock = false;
            hud.GetComponent<UnityEngine.UI.Image>().sprite = hudNoStone;
            blockSpriteRenderer.enabled = false;
            movementSpeed = 3f;
        }
    }

    /// <summary>
    /// Picks facing from where the destination lies, then requests a path and waits for it. Paths
    /// longer than 15 are dropped.
    /// </summary>
    private IEnumerator flipWalkingSprite(Vector3 destination)
    {
        haveReachedDestination = false;
        DoodleAnimator anim = pivotObject.GetComponent<DoodleAnimator>();
        if (transform.position.y < destination.y)     //I'm below|under the destination. This becomes a "back" animation
        {
            anim.ChangeAnimation(animBackRight);
        }
        else     //I'm above|over the destination. This becomes a "front" animation
        {
            anim.ChangeAnimation(animFrontRight);
        }

        if (transform.position.x < destination.x)    //I'm to the left of destination, this becomes an "animFrontRight" animation
        {
            spriteRenderer.flipX = false;
        }
        else    //I'm to the right
        {
            spriteRenderer.flipX = true;
        }

        bool succeeded = pathfinder.CreatePath(transform.position, destination); //try to find path
        if (!succeeded)
        {
            pathfinder.Reset();
            haveReachedDestination = true;
        }
        while (succeeded && pathfinder.IsGenerated() == false)      //wait for path to be done calculating. When this is done - rb.velocity should start the animation below.
        {
            yield return null;
        }
        if (getTotalPathLength() > 15)
        {
            Debug.Log("Path request too far!!!");
            pathfinder.Reset();
            haveReachedDestination = true;
        }

    }

    private float getTotalPathLength()  //iterates through the pathfinder's list of points, aggregates length, and returns it.
    {
        float totalPathLength = 0f;
        List<Vector3Int> list = pathfinder.GetPathPointList();
        for(int i = 0; i + 1 < list.Count; i++)
        {
            totalPathLength = totalPathLength + (list[i + 1] - list[i]).magnitude;
        }

        return totalPathLength;
    }

    public void MouseLeftClick()
    {
        Vector2 mousePos = mouseInput.Mouse.MousePosition.ReadValue<Vector2>();
        Vector2 mouseWorldPosition = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3Int mouseGridPosition = groundMap.WorldToCell(mouseWorldPosition);

        playerGridPosition = groundMap.WorldToCell(transform.position);

        // Walking is refused on holes, while input is locked, or when a hovered interactable takes
        // the click.
        if (inputLock == false && groundMap.HasTile(mouseGridPosition)  && !GridCursor.OverridingWalk)
        {
            walkToLocation(mouseWorldPosition);
        }

    }

    public void walkToLocation(Vector2 mouseWorldPosition)
    {
        Vector3Int mouseGridPosition = groundMap.WorldToCell(mouseWorldPosition);
        walkToLocation(mouseGridPosition);
    }

    public void walkToLocation(Vector3Int mouseGridPosition)
    {
        // CellToWorld gives the cell's corner, not its centre; isMoving in FixedUpdate compares
        // against this point.
        destination = groundMap.CellToWorld(mouseGridPosition);
        StartCoroutine(flipWalkingSprite(destination));
    }

    public void takeOrPlaceStone(Vector2 mouseWorldPosition) //this is to be called when right clicking a tile
    {
        Vector3Int mouseGridPosition = groundMap.WorldToCell(mouseWorldPosition);
        takeOrPlaceStone(mouseGridPosition);
    }

    /// <summary>
    /// Empty-handed it picks up; carrying, it stacks on ground or fills a hole next to other tiles,
    /// and never targets the player's own cell.
    /// </summary>
    public void takeOrPlaceStone(Vector3Int mouseGridPosition)
    {
        if (hasBlock != true)
        {
            getBlock(mouseGridPosition);
        }
        else //  We have the block!
        {
            if (playerGridPosition == mouseGridPosition)
            {
                audioSource.PlayOneShot(nopeSound);
            }
            else
            {
                List<Vector3Int> adjacentTiles = GridFunctions.Instance.getAdjacentTiles(mouseGridPosition);
                bool hasNeighbor = false;
                // getAdjacentTiles includes the centre cell, so more than one entry means a real
                // neighbour exists.
                if (adjacentTiles.Count >1) //we already count center tile in this
                {
                    hasNeighbor = true;
                }


                Vector3Int layerOnePosition = new Vector3Int(mouseGridPosition.x, mouseGridPosition.y, 1); //UGR - constraint setted for next construct
                Vector3Int layerTwoPosition = new Vector3Int(mouseGridPosition.x, mouseGridPosition.y, 2); //UGR


                if (groundMap.HasTile(mouseGridPosition)                            //TARGET NODE HAS GROUND
                                    && stackMap.HasTile(layerOnePosition) == false    //Nothing already carved here
                                    && stackMap.HasTile(layerTwoPosition) == false)   //Nothing already carved here above
                {
                    putBlock(new Vector3Int(mouseGridPosition.x, mouseGridPosition.y, 1));
                }
                else if (groundMap.HasTile(mouseGridPosition) == false   //TARGET NODE DOES NOT HAVE GROUND
                                    && hasNeighbor)                       //HAS SOME NEIGHBOR
                {
                    putGround(mouseGridPosition);
                    FlowerManager.Instance.RefreshAllFlowers();
                }
                else
                {
                    audioSource.PlayOneShot(nopeSound);
                }
            }


        }
    }

    /// <summary>
    /// Falling sequence: the collider goes off so nothing stops the drop, and drawing goes behind
    /// the level. Game over comes 4 seconds later.
    /// </summary>
    private IEnumerator waitDeath()
    {
        Debug.Log("Started Coroutine at timestamp : " + Time.time);
        falling = true;
        GetComponent<EdgeCollider2D>().enabled = false;
        spriteRenderer.flipY = true;
        rb.gravityScale = 20;
        spriteRenderer.sortingOrder = -1;
        blockSpriteRenderer.sortingOrder = -1;
        pivotObject.transform.position = new Vector3(pivotObject.transform.position.x, pivotObject.transform.position.y, 0);
        shadowRenderer.enabled = false;
        audioSource.PlayOneShot(windSound,1);
        yield return new WaitForSeconds(4);
        Death();
        Debug.Log("Finished Coroutine at timestamp : " + Time.time);

    }

    private void hardRestartGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    private void Death()
    {
        GameController.gameOver = true;
        foreach(ObeliskController obelisk in ObeliskManager.AllObelisks)
        {
            obelisk.BlockDomainToggle(obelisk.obID, false);
        }
    }

    void FixedUpdate()
    {


        playerGridPosition = groundMap.WorldToCell(transform.position);
        // The falling flag keeps this from starting the death coroutine again on every physics
        // step.
        if (groundMap.HasTile(playerGridPosition) == false && !falling)
        {
            StartCoroutine(waitDeath());
        }

        // navMap marks cells the player may not stand on; the player is moved straight to the
        // nearest walkable one.
        if (navMap.HasTile(playerGridPosition))
        {
            Vector3Int targetCoords = GridFunctions.Instance.getNearestWalkableTile(playerGridPosition);
            Vector3 targetWorld = groundMap.CellToWorld(targetCoords);
            transform.position = targetWorld;
            
        }

        // A 0.1 margin avoids jitter at the end point; the path is followed one point at a time,
        // stopping within 0.2 of each.
        bool isMoving = (Vector3.Distance(transform.position, destination) > .1f);//will be true until we reach the mouse location
        if (isMoving)                                              //we are walking towards a location
        {
            if (pathfinder.IsGenerated())                                        //pathfinder is generating pathing
            {
                if (isStationary)                                               //we are not moving
                {
                    if (pathfinder.GetNextPoint(ref nextPoint) == true)     //if there is a next point available
                    {
                        rb.velocity = nextPoint - transform.position;           //point to next point
                        rb.velocity = rb.velocity.normalized;                   //normalize
                        rb.velocity *= movementSpeed;                                 //speed of sprite
                        isStationary = false;                                   //start moving
                    }
                    else
                    {
                        haveReachedDestination = true;  //There was no points available - we have reached our destination!
                        rb.velocity = Vector3.zero;
                        isStationary = true; // stop moving
                    }

                }
                else if ((nextPoint - transform.position).magnitude <= 0.2f)                //if we are moving and we are within the stop boundaries of the next point
                {
                    rb.velocity = Vector3.zero;                                         //stop moving - animation should stop as well.
                    isStationary = true;                                                //we are not moving anymore
                }


            }
            else                                                                    //pathfinder is not generating pathing
            {
                rb.velocity = Vector3.zero;                                         //stop moving - animation should stop as well.
                isStationary = true;                                                //we are not moving anymore
            }
        }

        bool isWalking = isMoving && !isStationary && !falling;

        // Only start or stop the loop when the state changes, so it is not restarted every step;
        // carrying lowers the pitch.
        if (footstepAudioSource.isPlaying != isWalking)
        {
            if (isWalking)
            {
                if (hasBlock)
                {
                    footstepAudioSource.pitch = 0.6f;
                }
                else
                {
                    footstepAudioSource.pitch = 1f;
                }
                footstepAudioSource.Play();
            }
            else
            {
                footstepAudioSource.Stop();
            }
        }

    }
}
