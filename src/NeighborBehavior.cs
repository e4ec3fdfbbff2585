using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using System;
using UnityEngine.UI;

public class NeighborBehavior : CursorInteractableMB
{
    public Tilemap groundMap; // The tilemap for the ground

    private Rigidbody2D rb; // The neighbor's rigidbody
    private Vector3Int neighborGridPosition; // The neighbor's grid position
    private SpriteRenderer spriteRenderer; // The neighbor's sprite renderer
    public GameObject shadow; // The neighbor's shadow
    private SpriteRenderer shadowRenderer; // The neighbor's shadow sprite renderer
    private bool falling; // Whether the neighbor is falling

    public string message; // The message the neighbor says when the player gets close
    public GameObject wordBubble; // The word bubble GameObject
    public GameObject bubbleMessage; // The bubble message GameObject
    public Animator bubbleAnimator; // The word bubble's animator
    public AudioSource audioSource;
    public AudioClip lamentSound;
    public ObeliskController obelisk;

    public int debt;

    // The start method will handle the initilization of the variables
    IEnumerator Start()
    {
        // Start is a coroutine, so none of the fields set below exist until this wait ends; Update
        // runs during the wait and reads groundMap and transform only.
        yield return new WaitForSeconds(0.1f); // Wait for a short time to get the correct transform

        rb = GetComponent<Rigidbody2D>(); // Get the neighbor's rigidbody
        falling = false; // The neighbor is not falling
        spriteRenderer = GetComponent<SpriteRenderer>(); // Get the neighbor's sprite renderer
        shadowRenderer = shadow.GetComponent<SpriteRenderer>(); // Get the neighbor's shadow sprite renderer
        bubbleAnimator = wordBubble.GetComponent<Animator>(); // Get the word bubble's animator
        GridCursor.RegisterInteractable(this); // registere the neighbor as an interactable object

        audioSource = GetComponent<AudioSource>();
        // The ID is taken from a registered obelisk, as IDs start at 1 and not at list positions.
        var randomObeliskID = ObeliskManager.AllObelisks[UnityEngine.Random.Range(0, ObeliskManager.AllObelisks.Count)].obID;
        obelisk = ObeliskManager.GetByID(randomObeliskID);
        // Debt is drawn from 20 to 999, because the int upper bound is exclusive.
        debt = UnityEngine.Random.Range(20, 1000);
    }

    // The Update method will handle the neighbor's movement and falling logic
    void Update()
    {
        neighborGridPosition = groundMap.WorldToCell(transform.position); // Get the neighbor's grid position
        Debug.Log("The neighbor thinks it's at location " + neighborGridPosition);
        // The z is reset to 0 so that the tile lookup ignores the cell depth that WorldToCell
        // derives from the transform's z.
        var location = new Vector3Int(neighborGridPosition.x, neighborGridPosition.y, 0);
        // The falling flag makes fall() run once, even though the neighbor keeps standing over an
        // empty cell on each frame while it drops.
        if (!groundMap.HasTile(location) && !falling)
        {
            Debug.Log("There's no ground at location " + location);
            fall();
        }

        // A neighbor that has dropped below y -100 is taken to be gone: its debt passes to the
        // obelisk and the object is destroyed, so this block runs at most once.
        if (transform.position.y < -100)
        {
            if (obelisk != null)
            {
                obelisk.playerDebt = debt;
                Debug.Log("You have inherited the pawn's " + debt + " stone debt");
                MessageManager.Instance.ShowMessage("You inhereted the pawn's debt");
            }
            Destroy(gameObject);
        }

    }

    void OnTriggerEnter2D(Collider2D target)
    {
        Debug.Log("Neighbor met something");
        // Check if the player has entered the bubble's zone
        if (target.GetComponent<PlayerController>() != null)
        {

            Debug.Log("Neighbor met the player!");
            wordBubble.transform.position = new Vector3(transform.position.x, transform.position.y + 1, 1f); // Set the bubble's position
            audioSource.pitch = UnityEngine.Random.Range(0.6f, 0.9f);
            audioSource.PlayOneShot(lamentSound);
            bubbleAnimator.SetTrigger("bubbleIn"); // Play the "bubbleIn" animation
            wordBubble.SetActive(true); //Activate the bubble gameobject
            bubbleMessage.SetActive(true); //Activate the text gameobject
            bubbleMessage.GetComponent<Text>().text = message; //Set the text message to the neighbor message
            bubbleMessage.GetComponent<Text>().enabled = true; // enable the text
        }
    }

    void OnTriggerExit2D(Collider2D target)
    {
        // Check if the player has left the bubble's zone
        if (target.GetComponent<PlayerController>() != null)
        {
            bubbleAnimator.SetTrigger("bubbleOut"); // Play the "bubbleOut" animation
            // The bubble itself stays active here; the bubbleOut animation is left to hide it.
            bubbleMessage.GetComponent<Text>().text = " "; //Clear the text message
        }
    }

    void fall()
    {
        // Disabling the collider keeps the falling body from hitting anything and from firing the
        // player trigger again.
        gameObject.GetComponent<Collider2D>().enabled = false;
        spriteRenderer.flipY = true; // Flip the neighbor's sprite vertically
        rb.gravityScale = 15f; // Set the gravity scale of the Rigidbody2D to 15
        rb.mass = 2;
        spriteRenderer.sortingOrder = -1; // Set the sorting order of the Sprite Renderer to -1
        // Setting z to 0 keeps the sprite in a plane that draws behind the ground together with
        // the sorting order above.
        this.transform.position = new Vector3(transform.position.x, transform.position.y, 0); // Set the z position of the Transform to 0
        this.shadowRenderer.enabled = false; // Hide the shadow
        falling = true; // The neighbor is falling
    }

    /// <summary>
    /// Clicking the neighbor takes over the walk or work cursor only outside work mode.
    /// </summary>
    public override bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite) {
        if(interactionCollidersHovered() && !GridCursor.workMode) {
            return true;
        }

        return false;
    }

    public override void doInteraction() {
        Vector3Int interactPosition = PlayerController.Instance.groundMap.WorldToCell(transform.position);
        // The player walks to the cell directly below the neighbor, not onto its cell.
        interactPosition.y--;
        PlayerController.Instance.walkToLocation(interactPosition);
    }
}
