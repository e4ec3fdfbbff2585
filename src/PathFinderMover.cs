/*
 * Moves a Rigidbody2D across the ground tilemap along paths from the SimplePF2D grid. A target
 * cell becomes a world destination and a path request; FixedUpdate then walks the path one
 * waypoint at a time, fetching a point, heading at it at movementSpeed, and stopping near it
 * before fetching the next. Update cancels any generated path longer than 15 units unless
 * unlimitedDistanceAllowed is set. Public flags and sprite direction fields report this state to
 * other components.
 */
using UnityEngine;
using SimplePF2D;
using UnityEngine.Tilemaps;

public class PathFinderMover : MonoBehaviour
{
    public SimplePathFinding2D pathfindingGrid;
    Vector3Int moverGridPosition;
    public Tilemap groundMap;

    private Rigidbody2D rb;

    private Vector3 destination;
    private Vector3 nextPoint;
    public SimplePF2D.Path pathfinder;

    public bool unlimitedDistanceAllowed;
    /// <summary>
    /// Also set when a path is cancelled for length in Update.
    /// </summary>
    public bool haveReachedDestination { get; private set; }
    /// <summary>
    /// Cleared on a length cancel or when path creation fails.
    /// </summary>
    public bool hasDestination { get; private set; }
    public bool isMoving;

    public enum SpriteDirection
    {
        BackRight, FrontRight
    }

    private bool isStationary = true;
    /// <summary>
    /// World units per second, applied to the Rigidbody2D velocity.
    /// </summary>
    [SerializeField]private float movementSpeed = 2f;
    public Vector3 moveVelocity;
    public bool dbgMoveToMouseClicks;

    public bool falling;
    
    public SpriteDirection spriteAnimDirection;
    public bool flipSpriteX;

    void Start()
    {
        groundMap = GameObject.Find("Ground").GetComponent<Tilemap>();
        destination = transform.position;  // it will be overwritten with real destination goal as soon as one is created.
        if (pathfindingGrid == null)
        {
            pathfindingGrid = GameObject.Find("Grid").GetComponent<SimplePathFinding2D>();
        }
        // One Path object, bound to the grid, is reused for every request.
        pathfinder = new SimplePF2D.Path(pathfindingGrid);
        rb = GetComponent<Rigidbody2D>();
        nextPoint = Vector3.zero;
        falling = false;
    }

    //check full path not just next node

    private float getTotalPathLength()
    {
        // Sums the straight segments between consecutive waypoints: (0,0), (3,0), (3,4) gives 3 +
        // 4 = 7; an empty or single-point path gives 0.
        float totalPathLength = 0;
        var vectorWaypointList = pathfinder.GetPathPointList();

        for (int waypointIndex = 0; waypointIndex + 1 < vectorWaypointList.Count; waypointIndex++)
        {
            totalPathLength += (vectorWaypointList[waypointIndex + 1] - vectorWaypointList[waypointIndex]).magnitude;
        }
        return totalPathLength;
    }

    void Update()
    {
        if (dbgMoveToMouseClicks && Input.GetMouseButtonDown(0))
            MouseLeftClick();

        // Checked each frame once a path is generated and the destination is not yet reached.
        if (!haveReachedDestination && pathfinder.IsGenerated())
        {
            var tooFar = getTotalPathLength() > 15;
            if (tooFar && unlimitedDistanceAllowed == false)
            {
                //If true, we will haveReachedDestination because we stopped the path request because it was too far away.
                Debug.Log("Path request too far!!!");
                hasDestination = false;
                pathfinder.Reset();
                haveReachedDestination = true;
            }
        }
    }

    /// <summary>
    /// Only clicks on a ground cell start a move, and not while the cursor is overriding walking,
    /// as over an obelisk that claims the click.
    /// </summary>
    public void MouseLeftClick()
    {
        Vector2 screenPosition = Input.mousePosition;
        Vector2 mouseWorldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
        Vector3Int gridPosition = groundMap.WorldToCell(mouseWorldPosition);
        moverGridPosition = groundMap.WorldToCell(transform.position);
        if(groundMap.HasTile(gridPosition) && !GridCursor.OverridingWalk)
            moveToWorldPosition(mouseWorldPosition);
    }

    public void moveToWorldPosition(Vector2 mouseWorldPosition)
    {
        Vector3Int gridPosition = groundMap.WorldToCell(mouseWorldPosition);
        moveToGridPosition(gridPosition);
    }

    public void moveToGridPosition(Vector3Int mouseGridPosition)
    {
        // CellToWorld gives the cell's origin position on the ground tilemap, not its centre.
        destination = groundMap.CellToWorld(mouseGridPosition);
        haveReachedDestination = false;
        hasDestination = true;
        // Facing uses the straight line to the target: a higher target gives BackRight, otherwise
        // FrontRight, and a target to the left sets flipSpriteX.
        if (this.transform.position.y < destination.y)
        {
            spriteAnimDirection = SpriteDirection.BackRight; 
        }
        else
        {
            spriteAnimDirection = SpriteDirection.FrontRight;
        }
        if (this.transform.position.x > destination.x)
        {
            flipSpriteX = true;
        }
        else
        {
            flipSpriteX = false;
        }

        // Blocked nav tiles, such as those set by BlockDomainToggle, are not treated as walkable;
        // on failure both flags are cleared.
        if (!pathfinder.CreatePath(transform.position, destination, isAddBlockedNodesAsWalkable: false, isMaxDistance: true))
        {
            Debug.LogError("Failed to create path on " + this.gameObject.name, this);
            pathfinder.Reset();
            haveReachedDestination = false;
            hasDestination = false;
        }
    }

    void FixedUpdate()
    {
        isMoving = false;
        moverGridPosition = groundMap.WorldToCell(transform.position);

        // Logs when the mover's cell has no ground and it is not flagged as falling.
        if(!groundMap.HasTile(moverGridPosition) && !falling)
        {
            Debug.LogError("FELL OFF???");
        }
        // Steering only runs while more than 0.1 units from the destination.
        if (Vector3.Distance(transform.position, destination) > 0.1f)
        {
            if (pathfinder.IsGenerated())
            {
                if (isStationary)
                {
                    // need the next step point
                    if (pathfinder.GetNextPoint(ref nextPoint))
                    {
                        // Velocity points straight at the waypoint at movementSpeed: a waypoint 3
                        // right and 4 up gives direction (0.6, 0.8) and, at speed 2, velocity
                        // (1.2, 1.6).
                        moveVelocity = nextPoint - transform.position;
                        moveVelocity = moveVelocity.normalized;
                        moveVelocity *= movementSpeed;
                        isStationary = false;
                    }
                    else  // no points left in path means we made it!!!...
                    {
                        haveReachedDestination = true;
                        moveVelocity = Vector3.zero; // needed in case another MoveTo triggers before we get to that point!
                        isStationary = true;
                    }
                }
                else
                {
                    // Coming within 0.2 units of the waypoint stops the mover and marks it
                    // stationary, so the next FixedUpdate fetches the following waypoint.
                    if ((nextPoint - transform.position).magnitude <= 0.2f)
                    {
                        moveVelocity = Vector3.zero;
                        isStationary = true;
                    }
                }
            }
            else
            {
                // Without a generated path, for example after a cancel or a failed request, the
                // mover holds still.
                moveVelocity = Vector3.zero;
                isStationary = true;

            }
        }

        // Only x and y are written, and only when they differ from the current velocity.
        if (moveVelocity.x != rb.velocity.x || moveVelocity.y != rb.velocity.y)
        {
            Vector3 tmp = rb.velocity;
            tmp.x = moveVelocity.x;
            tmp.y = moveVelocity.y; 
            rb.velocity = tmp;
        }

        // True only while still away from the destination, heading to a waypoint and not falling.
        isMoving = (Vector3.Distance(transform.position, destination) > 0.1f) && !isStationary && !falling;
    }
}
