/*
 * Drives an autonomous worker that walks a tile grid through a PathFinderMover, alternating
 * between finding a ground tile to take and wandering while carrying it. Update runs the decision
 * loop: without a block it picks a random cell within 4, walks to the nearest walkable tile, and
 * on arrival takes the block if orthogonally adjacent. With a block it keeps choosing random
 * targets within 10. FixedUpdate refreshes workerGridPosition, starts a fall when no ground tile
 * lies beneath, and destroys the worker below y -100. Start is a coroutine that finds the maps,
 * waits 0.1 s, caches renderers and the rigidbody, and picks a random obelisk and debt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using DoodleStudio95;

public class WorkerBehavior : CursorInteractableMB
{

    /// <summary>
    /// Set by getBlock to the removed ground tile; ToggleCarryBlock shows its sprite, or
    /// flowerBlock when it is not a Tile.
    /// </summary>
    public TileBase carriedTile;

    public bool hasBlock;
    /// <summary>
    /// Clearing this makes the next Update pick a fresh target in whichever mode the worker is in.
    /// </summary>
    public bool hasMoveDestination;

    
    public Tilemap stackMap;    // This is the level where peoples workspaces are placed
    public Tilemap groundMap;   // Workers can only traverse ground
    public Tilemap navMap;      // This is where walkable tiles are

    public Tilemap domainMap;
    

    public AudioClip stoneGetSound;
    public AudioClip stonePutSound;
    public AudioClip footstepSound;
    public AudioClip agreementSound;
    private AudioSource footstepAudioSource;

    

    public bool haveReachedDestination { get; private set; }

    public ObeliskController obelisk;
    public int debt;
    [SerializeField]
    private float movementSpeed;

    private Rigidbody2D rb;

    // Distance Based Throw
    private Vector3 currentPathDestination;
    /// <summary>
    /// Refreshed in Start and every FixedUpdate; Update and isAdjacent read this cached cell rather
    /// than the live transform.
    /// </summary>
    private Vector3Int workerGridPosition;

    // Animation

    public DoodleAnimationFile animFrontRight;
    public DoodleAnimationFile animBackRight;
    private DoodleAnimator animator;

    public GameObject pivotObject;
    public GameObject carriedBlockObject;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer blockSpriteRenderer;
    public Sprite flowerBlock;

    public GameObject shadow;
    private SpriteRenderer shadowRenderer;

    public AudioSource audioSource;

    public bool falling;
    private PathFinderMover mover;

    private void Awake()
    {
        mover = gameObject.GetComponent<PathFinderMover>();
        animator = pivotObject.GetComponent<DoodleStudio95.DoodleAnimator>();
        // Register interactable
        GridCursor.RegisterInteractable(this);
    }

    /// <summary>
    /// Converts the mouse to world space and tests it against this object's Collider2D; returns
    /// false when there is no collider.
    /// </summary>
    public bool isMouseHovered()
    {
        Collider2D col;
        try
        {
            col = gameObject.GetComponent<Collider2D>();
        }
        catch
        {
            return false;
        }
        Vector2 mousepos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (col != null)
        {
            return col.OverlapPoint(mousepos);
        }
        return false;
    }

    /// <summary>
    /// rb is only assigned after the 0.1 s wait, and FixedUpdate checks rb before calling fall,
    /// which needs the renderers cached here.
    /// </summary>
    IEnumerator Start()
    {
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        navMap = GameObject.Find("Nav").GetComponent<Tilemap>();
        
        hasBlock = false;
        hasMoveDestination = false;
        yield return new WaitForSeconds(0.1f);

        spriteRenderer = pivotObject.GetComponent<SpriteRenderer>();
        blockSpriteRenderer = carriedBlockObject.GetComponent<SpriteRenderer>();
        shadowRenderer = shadow.GetComponent<SpriteRenderer>();

        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        falling = false;

        workerGridPosition = groundMap.WorldToCell(this.transform.position);

        // Setup Footsteps

        footstepAudioSource = gameObject.AddComponent<AudioSource>();
        footstepAudioSource.playOnAwake = false;
        footstepAudioSource.clip = footstepSound;
        footstepAudioSource.loop = true;
        footstepAudioSource.Stop();

        // Pick an obelisk territory
        int choice = UnityEngine.Random.Range(0,ObeliskManager.AllObelisks.Count);
        // The integer Range excludes its upper bound, so choice is a valid index whenever the list
        // is not empty; debt likewise falls in 20 to 999.
        obelisk = ObeliskManager.AllObelisks[choice];
        domainMap = obelisk.obTilemap;

        // Set a debt amount
        debt = UnityEngine.Random.Range(20, 1000);
    }

    /// <summary>
    /// True only when the cursor is over this worker and GridCursor is not in work mode; the ref
    /// argument is not changed here.
    /// </summary>
    public override bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite)
    {
        // if mouse is hovered and not in work mode
        if (isMouseHovered() && !GridCursor.workMode)
        {
            return true;
        }
        return false;
    }

    //CursorInteractableMB
    public override void doInteraction()
    {
        GridCursor.CursorType overrideCursorSprite = GridCursor.CursorType.Null;
        if(hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref overrideCursorSprite))
        {
            overrideCursorSprite = GridCursor.CursorType.NotAllowed;

        }
    }

    // Indirect player-driven interactions
    public void ToggleCarryBlock()
    {
        // Carrying slows the worker to 2.1, and dropping the block restores it to 3.
        if (!hasBlock)
        {
            hasBlock = true;
            Tile tile = carriedTile as Tile;
            if (tile == null)
            {
                // Use Custom
                blockSpriteRenderer.sprite = flowerBlock;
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
            blockSpriteRenderer.enabled = false;
            movementSpeed = 3f;
        }
    }
    [ContextMenu("restartFindBlock")]
    public void restartFindBlock()
    {
        hasBlock = false;
        blockSpriteRenderer.enabled = false;
        hasMoveDestination = false;
    }
    Vector3Int SearchForBlock()
    {
        // Find a random block close to you
        Vector3Int currentTile = groundMap.WorldToCell(this.transform.position);
        // Candidates are the cells GridFunctions returns for radius 4 around the current cell; one
        // is chosen uniformly.
        List<Vector3Int> allRange = GridFunctions.Instance.getRange(currentTile, 4);
        int randomTile = UnityEngine.Random.Range(0, allRange.Count);
        return allRange[randomTile];
    }

    public void getBlock(Vector3Int gridPosition)
    {
        if (!hasBlock)
        {
            Vector3Int stackGridPosition = new Vector3Int(gridPosition.x, gridPosition.y, 1);
            // The tile is taken only if the cell above it on level 1 is empty in both stackMap and
            // the obelisk's domainMap; otherwise the destination is dropped so a new search
            // starts.
            if (!stackMap.HasTile(stackGridPosition) && !(domainMap.HasTile(stackGridPosition)))
            {
                carriedTile = groundMap.GetTile(gridPosition);
                // Removing the ground tile also marks that cell as blocked in the mover's
                // pathfinding grid.
                groundMap.SetTile(gridPosition, null);
                audioSource.PlayOneShot(stoneGetSound);
                mover.pathfindingGrid.SetNavTileBlocked(gridPosition, true);
                ToggleCarryBlock();
            } else
            {
                hasMoveDestination = false;
            }
        }
    }

    public bool isAdjacent( Vector3Int targetGridPosition)
    {
        // A Vector3Int magnitude is Euclidean, so only orthogonal neighbours give exactly 1: (1,0)
        // passes, while the diagonal (1,1) at about 1.41 and the same cell at 0 fail.
        Vector3Int dif = workerGridPosition - targetGridPosition;
        dif.z = 0;
        return (dif.magnitude == 1);
    }


    public void putBlock(Vector3Int gridPosition)
    {
        gridPosition.z = 1;

        if (hasBlock)
        {
            audioSource.PlayOneShot(stonePutSound);
        }
    }

    private void Update()
    {
        // Stuck Prevention
        if (navMap.HasTile(workerGridPosition) && !falling)
        {
            // Cast Ray to find a free space
            Vector3Int correctPosition = GridFunctions.Instance.getNearestWalkableTile(workerGridPosition);
            // A nav tile under the worker counts as stuck, so the worker is snapped to the nearest
            // walkable cell and its target is dropped; this is skipped once falling.
            Vector3 correctWorldPosition = groundMap.CellToWorld(correctPosition);
            this.transform.position = correctWorldPosition;
            hasMoveDestination = false;
        }
        // Movement Controls
        if (hasBlock)
        {
            // Finding a place to put your block
            if (!hasMoveDestination)
            {
                // Select random
                Vector3Int randomTile = GridFunctions.Instance.GetRandomTileinRange(workerGridPosition, 10);
                // The flag is set before calling the mover, so only one random target within
                // radius 10 is issued until it is cleared.
                hasMoveDestination = true;

                mover.moveToGridPosition(randomTile);

            }
            // Clearing on arrival, or when the mover has no path, makes the carrying worker keep
            // wandering to new random cells.
            if(mover.haveReachedDestination || !mover.hasDestination)
            {
                hasMoveDestination = false; 
            }
        }else
        {
            // Searching for a Block
            if (!hasMoveDestination)
            {
                // Select block
                blockCellTarget = SearchForBlock();
                // The chosen cell may not be walkable, so the worker heads for the nearest
                // walkable tile and relies on the adjacency check on arrival.
                Vector3Int walkableTarget = GridFunctions.Instance.getNearestWalkableTile(blockCellTarget);
                Vector3 blockWorldTarget = groundMap.CellToWorld(walkableTarget);
                // Move towards this block
                mover.moveToWorldPosition(blockWorldTarget);
                hasMoveDestination = true;
            }
        }
        if(!hasBlock && hasMoveDestination)
        {
            if(mover.haveReachedDestination || !mover.hasDestination)
            {
                hasMoveDestination = false;
                
                // If the worker stopped short of an orthogonal neighbour, nothing is taken and the
                // cleared flag starts a new search next frame.
                if (isAdjacent(blockCellTarget))
                {
                    getBlock(blockCellTarget);
                }
            }
        }
    }
    private bool isStationary = true;
    private void OnTriggerEnter2D(Collider2D target)
    {
        // Nothing here (use nav tilemap instead)
    }
    private void OnTriggerExit2D(Collider2D target)
    {  
    }
    private void fall()
    {
        // Disabling the collider and raising gravity lets the body drop through the scene; the
        // sprite flip, lower sorting order and hidden shadow draw it as falling.
        this.GetComponent<Collider2D>().enabled = false;
        spriteRenderer.flipY = true;
        rb.gravityScale = 40;
        rb.mass = 2;
       
        spriteRenderer.sortingOrder = -1;
        this.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        shadowRenderer.enabled = false;
       
        // Setting falling keeps FixedUpdate from calling fall again and turns off the stuck check
        // in Update.
        falling = true;
    }
    void FixedUpdate()
    {
        // Update our position
        workerGridPosition = groundMap.WorldToCell(this.transform.position);

        // Check if we're falling

        Vector3Int down = new Vector3Int(workerGridPosition.x, workerGridPosition.y, 0);
        // The falling flag makes fall run only once; rb is null until Start has assigned it and the
        // renderers that fall needs.
        if (!groundMap.HasTile(down) && !falling && rb != null)
        {
            fall();
        }

        // Check if the fall is over
        if (transform.position.y < -100)
        {
            // Y -100 is the cut-off after which a fallen worker is removed.
            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// Keeps the chosen block cell between frames, from the search that sets it to the arrival
    /// check that reads it.
    /// </summary>
    private Vector3Int blockCellTarget = new Vector3Int(0, 0, 0);
}
