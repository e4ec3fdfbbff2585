/*
 * Drives a soldier that carries a debt tied to one randomly picked obelisk and chases a victim
 * through a PathFinderMover. Start waits briefly, caches components, builds a looping footstep
 * source and picks the obelisk and the debt. Update re-issues a move whenever the victim drifts
 * from the last path target. FixedUpdate makes the soldier fall when no ground is under it, hands
 * its debt to the obelisk and destroys it below y -100, and turns it on the player while that
 * obelisk is delinquent.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System;
using System.Linq;
using SimplePF2D;
using System.Collections;
using System.Collections.Generic;
using DoodleStudio95;

public class SoldierController : CursorInteractableMB
{
    public Tilemap stackMap;
    public Tilemap navMap;
    public Tilemap groundMap;
    public AudioClip windSound;
    public AudioClip nopeSound;
    public AudioClip footstepSound;

    private AudioSource footstepAudioSource;

    public ObeliskController obelisk;
    public int debt;
    public GameObject victim;
    private Vector3 target;
    private bool isStationary = true;
    private Rigidbody2D rb;

    private Path pathfinder;
    private Vector3 currentPathDestination;
    private Vector3Int soldierGridPosition;
    public DoodleAnimationFile animFrontRight;
    public DoodleAnimationFile animBackRight;
    private DoodleAnimator animator;
    public GameObject pivotObject;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer blockSpriteRenderer;
    public GameObject shadow;
    private SpriteRenderer shadowRenderer;
    public AudioSource audioSource;
    public bool falling;
    [SerializeField] private float movementSpeed;
    // I should prolly remove the below
    public bool haveReachedDestination { get; private set; } = false;
    private PathFinderMover mover;
    private void Awake()
    {
        // setChaseTarget and Update both call the mover, so it must be cached here; registering
        // with GridCursor lets the cursor ask this soldier about hover overrides.
        mover = GetComponent<PathFinderMover>();
        animator = pivotObject.GetComponent<DoodleAnimator>();

        GridCursor.RegisterInteractable(this);
    }

    /// <summary>
    /// Tests the soldier's own 2D collider against the mouse position converted to world space by
    /// the main camera; returns false when no collider is found.
    /// </summary>
    public bool isMouseHovered()
    {
        Collider2D soldierCollider;
        try
        {
            soldierCollider = GetComponent<Collider2D>();
        }
        catch
        {
            return false;
        }

        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (soldierCollider != null)
        {
            return soldierCollider.OverlapPoint(mousePos);
        }

        return false;
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        victim = null;
        //This needs to happen after the RNG is seeded - because... reasons
        yield return new WaitForSeconds(.1f); 
        spriteRenderer = pivotObject.GetComponent<SpriteRenderer>();
        blockSpriteRenderer = GetComponent<SpriteRenderer>();
        shadowRenderer = shadow.GetComponent<SpriteRenderer>();




        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        falling = false;
        soldierGridPosition = groundMap.WorldToCell(transform.position);

        footstepAudioSource = gameObject.AddComponent<AudioSource>();
        footstepAudioSource.playOnAwake = false;
        footstepAudioSource.clip = footstepSound;
        footstepAudioSource.loop = true;
        footstepAudioSource.Stop();




        // The ID is taken from a registered obelisk, as IDs start at 1. Random.Range with ints
        // excludes the upper bound, so debts run 20 to 999.
        int randomObeliskID = ObeliskManager.AllObelisks[UnityEngine.Random.Range(0, ObeliskManager.AllObelisks.Count)].obID;
        obelisk = ObeliskManager.GetByID(randomObeliskID);
        debt = UnityEngine.Random.Range(20, 1000);


    }

    /// <summary>
    /// Claims the click only while the mouse is over the soldier and GridCursor is not in work
    /// mode; the cursor type passed by reference is left unchanged.
    /// </summary>
    public override bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite)
    {
        if (isMouseHovered() && !GridCursor.workMode)
        {
            return true;
        }

        return false;//default...
    }

    public override void doInteraction()
    {
        GridCursor.CursorType newCursorType = GridCursor.CursorType.Null;
        bool overrideOccured = hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref newCursorType);

        if (overrideOccured)
            newCursorType = GridCursor.CursorType.NotAllowed;
    }


    // Update is called once per frame
    void Update()
    {
        
            //Below statements are hardcode overrides for debugging.
        if (Input.GetKeyDown(KeyCode.P))
        {
            setChaseTarget(PlayerController.Instance.gameObject);
        }

        if (victim != null)
        {
            // The z difference is dropped so only planar drift counts; e.g. a victim moving from
            // (0,0) to (0.4,0.3) is exactly 0.5 away, not above .5, so no new path is requested.
            if (XUExtensions.withZ(victim.transform.position - currentPathDestination, 0).magnitude > .5f)
            {
                currentPathDestination = victim.transform.position;
                mover.moveToWorldPosition(currentPathDestination);
            }

        }
        
    }

    public void setChaseTarget(GameObject suspect)
    {
        // Paths to the suspect's position at once; Update then keeps the route current as the
        // suspect moves.
        victim = suspect;
        currentPathDestination = victim.transform.position;
        mover.moveToWorldPosition(currentPathDestination);
    }

    private void OnTriggerEnter2D(Collider2D target)
    {
        Debug.Log("Soldier met something");
    }

    private void OnTriggerExit2D(Collider2D target)
    {
        Debug.Log("Goodbye!");
    }

    private void fall()
    {   //Depending on how implementation for Health and Death work this needs to be adjusted accordingly.
        // The collider is turned off, gravity raised and the sprite drawn at sorting order -1, so
        // the soldier drops off the map until FixedUpdate destroys it.
        GetComponent<Collider2D>().enabled = false;
        spriteRenderer.flipY = true;
        rb.gravityScale = 40;
        rb.mass = 2;
        spriteRenderer.sortingOrder = -1;
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        shadowRenderer.enabled = false;

        falling = true;
    }

    void FixedUpdate()
    {
        soldierGridPosition = groundMap.WorldToCell(transform.position);
        var soldierPositionZ = new Vector3Int(soldierGridPosition.x, soldierGridPosition.y, 0);

        if(victim != null)
        {
            target = victim.transform.position;
        }
        
        // rb stays null until Start has waited its 0.1 seconds, so the ground test is skipped in
        // that window; the falling flag keeps fall from running twice.
        if (groundMap.HasTile(soldierPositionZ) == false && !falling && rb != null)
        {
            Debug.Log("There's no ground at location " + soldierPositionZ);
            fall();
        }

        if (transform.position.y < -100) // just Destroy ourselves if we're too low
        {
            if (obelisk != null)
            {
                // The debt is written to the obelisk before Destroy, so it outlives the soldier.
                obelisk.playerDebt = debt;
                Debug.Log("You have inherited the soldier's " + debt + " stone debt");

                MessageManager.Instance.ShowMessage("You inhereted the soldier's debt");
            }

            Destroy(this.gameObject);
        }

        // Checked every physics step, so while the obelisk stays delinquent the victim is reset to
        // the player even after setChaseTarget picks someone else.
        if (obelisk != null && obelisk.delinquent)
        {
            victim = PlayerController.Instance.gameObject;
        }

        soldierGridPosition = groundMap.WorldToCell(transform.position);
    }
}
