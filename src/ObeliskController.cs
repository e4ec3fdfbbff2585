/*
 * Each instance is one obelisk on a shared tile grid. It builds its own trigger tilemap marking a
 * square domain around its cell, draws a stone column and a shadow on shared tilemaps, and blocks
 * pathfinding over the domain. While the mouse is over the domain, the cursor system asks it which
 * cursor to show and whether taking or placing blocks is allowed. doInteraction then either opens
 * the agreement letter or moves one block between the player and the column, adjusting playerDebt.
 * Awake registers the instance with ObeliskManager, which Start relies on because drawing looks
 * obelisks up by ID, and Update fades the obelisk's audio with the player's distance.
 */
using DoodleStudio95;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using SimplePF2D;
using UnityEngine.EventSystems;


public class ObeliskController : CursorInteractableMB
{
    SimplePathFinding2D pathfindingGrid;
    GameObject playerObject;
    public GameObject letterObject;

    /// <summary>
    /// Key used by ObeliskManager.GetByID and stored in the player's agreements; redrawObelisk and
    /// BlockDomainToggle look the obelisk up by it.
    /// </summary>
    public int obID;
    /// <summary>
    /// Number of stacked blocks; drives the column drawing, the domain radius (obHeight / 2) and
    /// the shadow length, and doInteraction never lets the player take it below 1.
    /// </summary>
    public int obHeight;
    /// <summary>
    /// Blocks the player has taken here minus blocks returned here; ObeliskManager.AggregateDebt
    /// sums it over all obelisks.
    /// </summary>
    public int playerDebt;

    public string obName;
    public string obSubstance;

    /// <summary>
    /// Cell of the obelisk; its x and y anchor the column, domain and shadow, and its z is added to
    /// when placing the base block.
    /// </summary>
    public Vector3Int obCoords;
    public Tile domainTile;
    public Tile blockShadow;
    public Tile capShadow;
    public Tile block;
    public Tile stackBlock;
    public Tile capStone;
    Grid grid;

    public Tilemap groundMap;
    public Tilemap navMap;
    public Tilemap stacksMap;
    public Tilemap obTilemap;
    public Tilemap overlayTilemap;
    Tile ground;
    public AudioSource obAudio;
    public AudioClip pageflip;
    Animator letterAnimator;
    /// <summary>
    /// Set by ObeliskManager.SendBills; while true the player may still place blocks here but may
    /// not take them.
    /// </summary>
    public bool delinquent;
    public bool playerHasAgreement => PlayerController.Instance.agreements.Contains(obID);
    /// <summary>
    /// Despite the names, maxVolumeDistance is the distance at or below which volume is full and
    /// minVolumeDistance the distance at or beyond which it is zero; see Update.
    /// </summary>
    public float maxVolumeDistance = 2;
    public float minVolumeDistance = 8;

    /// <summary>
    /// Tests the mouse's world position against the composite collider built by CreateTilemap; if
    /// reading the collider throws, such as while obTilemap is still unassigned before Start, the
    /// obelisk counts as not hovered.
    /// </summary>
    public bool isMouseHovered()
    {
        Collider2D domainCollider;

        try
        {
            domainCollider = obTilemap.GetComponent<CompositeCollider2D>();
        }
        catch
        {
            return false;   
        }
        
        Vector2 mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if(domainCollider != null)
        {
            return domainCollider.OverlapPoint(mouseWorldPosition);
        }
        return false;
    }

    /// <summary>
    /// Only answers while the mouse is over the domain. In work mode it always claims the click and
    /// picks the cursor in this order: no agreement gives NotAllowed, a carried block gives Build,
    /// delinquency gives NotAllowed, otherwise Grab. In walk mode it claims the click without
    /// changing the cursor when there is no agreement, so the click offers the agreement; a
    /// delinquent player with an agreement is shown NotAllowed but false is returned, so the click
    /// is not claimed.
    /// </summary>
    public override bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite)
    {
        if(isMouseHovered())
        {
            if(GridCursor.workMode)
            {
                if(!playerHasAgreement)
                {
                    overrideCursorSprite = GridCursor.CursorType.NotAllowed;
                }
                else if(PlayerController.Instance.hasBlock)
                {
                    overrideCursorSprite = GridCursor.CursorType.Build;
                }
                else if(delinquent)
                {
                    overrideCursorSprite = GridCursor.CursorType.NotAllowed;
                }else{
                    overrideCursorSprite = GridCursor.CursorType.Grab;
                }
                
                return true;
            }
            else if(walkingInNonAgreedObeliskZone())
            {
                return true;
            }
            else if (walkingDelinquentInAgreedObeliskZone())
            {
                overrideCursorSprite = GridCursor.CursorType.NotAllowed;
            }
        }

        return false;
    }

    bool workingInAgreedObeliskZone()
    {
        return GridCursor.workMode && playerHasAgreement;
    }

    bool walkingInNonAgreedObeliskZone()
    {
        return !GridCursor.workMode && !playerHasAgreement;
    }

    bool walkingDelinquentInAgreedObeliskZone()
    {
        return !GridCursor.workMode && playerHasAgreement && delinquent;
    }

    /// <summary>
    /// Both start allowed so an obelisk only restricts its own domain; inside it, placing needs an
    /// agreement and taking also needs the obelisk not to be delinquent.
    /// </summary>
    public override void workAllowedAtMousePos(out bool takingAllowed, out bool placingAllowed)
    {
        // These will be false only if we are specifically not allowing that.  Otherwise we allow all.
        takingAllowed = true;
        placingAllowed = true;

        // Check if our logic for allowing or not needs to dig in:
        if (isMouseHovered())
        {
            takingAllowed = playerHasAgreement && !delinquent;
            placingAllowed = playerHasAgreement;
        }
    }

    /// <summary>
    /// Repeats the hover and mode checks so nothing happens when the click lands outside the
    /// domain, then branches on mode and agreement.
    /// </summary>
    public override void doInteraction()
    {
        GridCursor.CursorType overrideCursorSprite = GridCursor.CursorType.Null;
        if (hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref overrideCursorSprite))
        {
            if(walkingInNonAgreedObeliskZone())
            {
                // A falling player cannot start an agreement; otherwise input is locked while the
                // letter, filled with this obelisk's name, height and ID, animates in.
                bool isCurrentlyFalling = playerObject.GetComponent<PlayerController>().falling;

                if(!playerHasAgreement && !isCurrentlyFalling)
                {
                    playerObject.GetComponent<PlayerController>().ToggleInputLock();
                    letterObject.GetComponent<AgreementBehavior>().WriteAgreement(obName, obHeight, obID);
                    letterAnimator.SetTrigger("letterIn");
                }
            }
            else if(workingInAgreedObeliskZone())
            {
                // Placing a carried block grows the column by one and lowers this obelisk's debt
                // by one; toggleUIBlock runs on both placing and taking.
                if (PlayerController.Instance.hasBlock)
                {
                    redrawObelisk(obID, 1);
                    playerDebt--;
                    PlayerController.Instance.MakePayment(obID);
                    obTilemap.GetComponent<DomainBehavior>().UpdateDebtUI();

                    PlayerController.Instance.toggleUIBlock();
                    PlayerController.Instance.audioSource.PlayOneShot(PlayerController.Instance.stonePutSound);
                }
                else if (!PlayerController.Instance.hasBlock && !delinquent)
                {
                    // Taking needs at least two blocks, so a column of height 1 answers with the
                    // nope sound and the height never drops below 1 through this path; a
                    // successful take raises debt by one.
                    if (obHeight > 1)
                    {
                        redrawObelisk(obID, -1);
                        playerDebt++;
                        obTilemap.GetComponent<DomainBehavior>().UpdateDebtUI();
                        PlayerController.Instance.toggleUIBlock();
                        PlayerController.Instance.audioSource.PlayOneShot(PlayerController.Instance.stoneGetSound);
                    }
                    else
                    {
                        PlayerController.Instance.audioSource.PlayOneShot(PlayerController.Instance.nopeSound);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Registration happens in Awake so every obelisk is findable by ID before any Start runs
    /// BlockDomainToggle, which looks the obelisk up through ObeliskManager.
    /// </summary>
    void Awake ()
    {
        ObeliskManager.Register(this);
        GridCursor.RegisterInteractable(this);
    }

    /// <summary>
    /// Order matters: grid is found before CreateTilemap parents the new tilemap to it, and
    /// groundMap, overlayTilemap and pathfindingGrid are set before InitializeObelisk draws and
    /// blocks the domain.
    /// </summary>
    private void Start()
    {
        grid = GameObject.Find("Grid").GetComponent<Grid>();
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        navMap = GameObject.Find("Grid").transform.Find("Nav").GetComponent<Tilemap>();
        stacksMap = GameObject.Find("Stacks").GetComponent<Tilemap>();
        obTilemap = CreateTilemap("obelisk" + obID.ToString());
        obTilemap.tag = "ObeliskTilemap";
        overlayTilemap = GameObject.Find("Overlays").GetComponent<Tilemap>();
        playerObject = GameObject.FindWithTag("Player");
        pathfindingGrid = GameObject.Find("Grid").GetComponent<SimplePathFinding2D>();
        letterObject = GameObject.Find("Letter");
        letterAnimator = letterObject.GetComponent<Animator>();
        InitializeObelisk();
        obAudio = GetComponent<AudioSource>();
        interactionColliders.Add(obTilemap.GetComponent<CompositeCollider2D>());
    }

    /// <summary>
    /// Builds a per-obelisk GameObject whose tiles form the domain. The tile collider feeds a
    /// composite collider, which needs the Rigidbody2D, frozen so physics never moves the domain.
    /// The composite is a trigger so it stops nothing physically, and uses polygon geometry so
    /// OverlapPoint hits anywhere inside the domain, not only its outline. DomainBehavior receives
    /// the ID, name and height as they are when Start runs.
    /// </summary>
    private Tilemap CreateTilemap(string tilemapName)
    {
        GameObject tilemapGameObject = new GameObject(tilemapName);

        Tilemap tilemap = tilemapGameObject.AddComponent<Tilemap>();
        TilemapRenderer tilemapRenderer = tilemapGameObject.AddComponent<TilemapRenderer>();
        TilemapCollider2D tilemapCollider = tilemapGameObject.AddComponent<TilemapCollider2D>();
        Rigidbody2D rb = tilemapGameObject.AddComponent<Rigidbody2D>();
        CompositeCollider2D compositeCollider = tilemapGameObject.AddComponent<CompositeCollider2D>();
        DomainBehavior domainBehavior = tilemapGameObject.AddComponent<DomainBehavior>();

        domainBehavior.obeliskID = obID;
        domainBehavior.obeliskName = obName;
        domainBehavior.obeliskHeight = obHeight;
        tilemap.tileAnchor = new Vector3(0f, 0f, 1f);
        tilemapGameObject.transform.SetParent(grid.transform);
        tilemapRenderer.sortingLayerName = "Default";
        tilemap.orientation = Tilemap.Orientation.XY;
        tilemapRenderer.mode = TilemapRenderer.Mode.Individual;
        tilemapRenderer.sortingOrder = 0;
        tilemapCollider.usedByComposite = true;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        compositeCollider.isTrigger = true;
        compositeCollider.geometryType = CompositeCollider2D.GeometryType.Polygons;

        return tilemap;
    }

    /// <summary>
    /// Draws a shadow at z 1 running south from the obelisk's cell for height / 2 cells, then puts
    /// the cap shadow on the last one; cells without ground at z 0 are skipped. For height 5, j is
    /// 2: block shadows go on y, y-1 and y-2, and the cap shadow replaces the one on y-2; for
    /// height 1 only the cap shadow at y is drawn.
    /// </summary>
    private void AddShadow(Tilemap thisTilemap, Vector3Int coords, int height)
    {
        int j = height / 2;
        for (int i = 0; i <= j; i++)
        {
            Vector3Int posA = new Vector3Int(coords.x, coords.y - i, 1);
            Vector3Int posB = new Vector3Int(coords.x, coords.y - i, 0);
            ground = groundMap.GetTile<Tile>(posB);
            if (ground != null)
            {
                thisTilemap.SetTile(posA, blockShadow);
            }
        }
        ground = groundMap.GetTile<Tile>(new Vector3Int(coords.x, coords.y - j, 0));
        if (ground != null)
        {
            thisTilemap.SetTile(new Vector3Int(coords.x, coords.y - j, 1), capShadow);
        }
    }

    /// <summary>
    /// Puts domainTile at z 1 on each cell with ground at z 0 in the square whose x runs from
    /// coords.x - radius to coords.x + radius - 1, y likewise. Height 4 gives radius 2, raised to
    /// 3, so a 6 by 6 square; height 1 gives radius 0, raised to 1, so a 2 by 2 square. Odd radii,
    /// such as 1 from height 2 or 3, are kept.
    /// </summary>
    private void AddDomain(Tilemap thisTilemap, Vector3Int coords, int height)
    {
        Vector3Int domainPosition = coords;
        int radius = height / 2;

        // If the value is even, round it up to the nearest odd value
        if (radius % 2 == 0)
        {
            radius++;
        }

        domainPosition.z = 1;
        for (int i = coords.x - radius; i < coords.x + radius; i++)
        {
            for (int j = coords.y - radius; j < coords.y + radius; j++)
            {
                domainPosition.x = i;
                domainPosition.y = j;
                Vector3Int groundPosition = new Vector3Int(i, j, 0);
                ground = groundMap.GetTile<Tile>(groundPosition);
                if (ground != null)
                {
                    Debug.Log("I found ground for a domain");
                    thisTilemap.SetTile(domainPosition, domainTile);
                }
            }
        }
    }

    /// <summary>
    /// Changes the obelisk's height by heightMod and redraws everything derived from it; a result
    /// of zero or below leaves the obelisk unchanged and plays the nope sound. The old column,
    /// shadow area and domain square are erased using oldHeight before the new ones are drawn,
    /// because each covers an area sized by the height. After rebuilding the domain, navigation
    /// across it is blocked again only when the player has no agreement with this obelisk.
    /// </summary>
    public void redrawObelisk(int id, int heightMod)
    {
        ObeliskController obelisk = ObeliskManager.GetByID(id); 
        int oldHeight = obelisk.obHeight;
        int newHeight = obelisk.obHeight + heightMod;
        if(newHeight > 0)
        { 
            obelisk.obHeight = newHeight;
            //Remove the old stacks array
            Vector3Int blockCoords = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y, obelisk.obCoords.z + 1);

            //remove stone
            stacksMap.SetTile(blockCoords, null);
            // Erases stack blocks at z 2 through oldHeight, then the cap at oldHeight + 1; for
            // oldHeight 3 that clears z 2 and 3 and the cap at z 4.
            for (int i = 1; i <= oldHeight - 1; i++)
            {
                Vector3Int position = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y, i + 1);
                stacksMap.SetTile(position, null);
            }
            Vector3Int capCoords = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y, oldHeight + 1);
            stacksMap.SetTile(capCoords, null);

            stacksMap.SetTile(blockCoords, block);
            //Add a new stacks array
            for (int i = 1; i <= newHeight - 1; i++)
            {
                Vector3Int position = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y, i + 1);
                stacksMap.SetTile(position, stackBlock);
            }

            // The cap sits one above the top stack block: growing from 3 to 4 draws stack blocks
            // at z 2 to 4 and the cap at z 5.
            capCoords = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y, obelisk.obHeight + 1);
            stacksMap.SetTile(capCoords, capStone);

            // Clears overlay cells at z 1 from y down to y - oldHeight, which covers the whole old
            // shadow because AddShadow only reaches y - oldHeight / 2.
            for (int i = 0; i <= oldHeight; i++)
            {
                Vector3Int posA = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y - i, 1);
                Vector3Int posB = new Vector3Int(obelisk.obCoords.x, obelisk.obCoords.y - i, 0);
                ground = groundMap.GetTile<Tile>(posB);
                overlayTilemap.SetTile(posA, null);
            }
            overlayTilemap.SetTile(new Vector3Int(obCoords.x, obCoords.y - oldHeight, 1), null);

            Vector3Int domainPosition = obelisk.obCoords;
            // Recomputes the old radius the same way AddDomain does, so the erase covers the whole
            // square that was filled, including cells without ground.
            int radius = oldHeight / 2;
            // If the value is even, round it up to the nearest odd value
            if (radius % 2 == 0)
            {
                radius++;
            }
            
            domainPosition.z = 1;
            for (int i = obelisk.obCoords.x - radius; i < obelisk.obCoords.x + radius; i++)
            {
                for (int j = obelisk.obCoords.y - radius; j < obelisk.obCoords.y + radius; j++)
                {
                    domainPosition.x = i;
                    domainPosition.y = j;
                    obTilemap.SetTile(domainPosition, null);
                }
            }
            AddDomain(obTilemap, obCoords, obHeight);
            if(!checkAgreement(obID))
                BlockDomainToggle(obID, true);
            AddShadow(overlayTilemap, obCoords, obHeight);
        }else{
            PlayerController.Instance.audioSource.PlayOneShot(PlayerController.Instance.nopeSound);
            return;
        }
        
    }

    /// <summary>
    /// Same test as playerHasAgreement, but reads the PlayerController on the object found by the
    /// Player tag in Start.
    /// </summary>
    public bool checkAgreement(int obID)
    {
        if(playerObject.GetComponent<PlayerController>().agreements.Contains(obID))
            return true;
        return false;
    }

    /// <summary>
    /// Sets pathfinding blocking on the ground cells of a square one cell smaller per side than the
    /// domain. Height 4 gives radius 3, then 2, so x runs from coords.x - 2 to coords.x + 1; height
    /// 1 gives radius 0 and no cells at all. Unlocking also clears the nav tilemap cell.
    /// </summary>
    public void BlockDomainToggle(int id, bool isLocked)
    {
        ObeliskController obelisk = ObeliskManager.GetByID(id);
        
        Vector3Int domainPosition = obelisk.obCoords;

        int radius = obelisk.obHeight / 2;
        // If the value is even, round it up to the nearest odd value
        if (radius % 2 == 0)
        {
            radius++;
        }
        
        domainPosition.z = 1;
        radius--;
        
        for (int i = obelisk.obCoords.x - radius; i < obelisk.obCoords.x + radius; i++)
        {
            for (int j = obelisk.obCoords.y - radius; j < obelisk.obCoords.y + radius; j++)
            {
                domainPosition.x = i;
                domainPosition.y = j;
                Vector3Int groundPosition = new Vector3Int(i, j, 0);
                ground = groundMap.GetTile<Tile>(groundPosition);
                if (ground != null)
                {
                    if (isLocked)
                    {
                        pathfindingGrid.SetNavTileBlocked(groundPosition, true);
                    }
                    else
                    {
                        pathfindingGrid.SetNavTileBlocked(groundPosition, false);
                        navMap.SetTile(groundPosition, null);
                    }
                }
            }
        }
        // The obelisk's own cell is blocked whether the domain is being locked or unlocked.
        pathfindingGrid.SetNavTileBlocked(obelisk.obCoords, true);
    }
    void Update()
    {
        var distance = transform.position - PlayerController.Instance.transform.position;
        // Only the x and y offset counts toward the distance.
        distance.z = 0;
        // Volume is full within maxVolumeDistance and silent beyond minVolumeDistance.
        float playerDistance = distance.magnitude;
        // InverseLerp clamps to 0..1 and runs from 8 down to 2 with the default values, so a
        // distance of 5 gives volume 0.5.
        obAudio.volume = Mathf.InverseLerp(minVolumeDistance, maxVolumeDistance, playerDistance);

        // The source is paused whenever it would be silent and played again once volume rises
        // above zero.
        bool shouldBePlaying = obAudio.volume > 0;
        if (obAudio.isPlaying != shouldBePlaying)
        {
            if (shouldBePlaying)
            {
                obAudio.Play();
            }
            else
            {
                obAudio.Pause();
            }
        }
    } 

    /// <summary>
    /// Called once from Start after obTilemap exists; the domain starts with navigation blocked
    /// whatever the player's agreements are.
    /// </summary>
    void InitializeObelisk()
    {
        AddDomain(obTilemap, obCoords, obHeight);
        BlockDomainToggle(obID, true);
        AddShadow(overlayTilemap, obCoords, obHeight);
    }

    void TaxSubject()
    {

    }

    void BillSubject()
    {

    }
    
    /// <summary>
    /// Draws a full column without erasing anything first: base block at coords.z + 1, stack blocks
    /// at z 2 through height, cap at height + 1; height 3 gives stack blocks at z 2 and 3 and the
    /// cap at z 4.
    /// </summary>
    void GrowObelisk(Vector3Int coords, int height, int obeliskNumber)
    {
        Vector3Int blockCoords = new Vector3Int(coords.x, coords.y, coords.z + 1);
        stacksMap.SetTile(blockCoords, block);
        for (int i = 1; i <= height - 1; i++)
        {
            Vector3Int position = new Vector3Int(coords.x, coords.y, i + 1);
            stacksMap.SetTile(position, stackBlock);
        }

        Vector3Int capCoords = new Vector3Int(coords.x, coords.y, height + 1);
        stacksMap.SetTile(capCoords, capStone);
    }
}
