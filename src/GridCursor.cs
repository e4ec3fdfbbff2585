/*
 * Drives the on-screen grid cursor each frame. It turns the mouse position into a grid cell and
 * asks every registered cursor interactable whether it claims that point. It then picks an icon
 * and sends left clicks either to the claiming interactable or to PlayerController, to walk, take
 * or place. Right click or space switches between walk and work mode through the static workMode
 * flag. A left click while GameController.gameOver is set reloads the active scene. The cursor
 * registers itself, so its own base-class answers also take part in the interactable pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.InputSystem;

using UnityEngine.SceneManagement;

public class GridCursor : CursorInteractableMB
{
    // grid cursor movement
    public GameObject playerObject;
    Vector2 playerPosition;
    Vector3Int playerGridPosition;
    public Tilemap groundMap;
    public Tilemap stackMap;
    public Tilemap navMap; // for adjacent detection when walking
    MouseInput mouseInput;

    /// <summary>
    /// Static, so it keeps its value across reloads and can be read anywhere. When true, clicks
    /// take or place stones instead of walking.
    /// </summary>
    public static bool workMode = false;
    /// <summary>
    /// True only for a frame in which some interactable claimed the mouse position. It is cleared
    /// at the top of each Update and when the cursor is disabled.
    /// </summary>
    public static bool OverridingWalk { get; private set; }


    // cursor type sprites
    public GameObject cursorIcon;
    SpriteRenderer spriteRenderer;
    public Sprite walkSprite;
    public Sprite grabSprite;
    public Sprite buildSprite;
    public Sprite questionSprite;
    public Sprite notAllowedSprite;

    [SerializeField] SpriteRenderer tileHighlight;




    /// <summary>
    /// The list is static, so it outlives a scene reload; Update drops the destroyed entries.
    /// </summary>
    private static List<CursorInteractableMB> AllInteractables = new List<CursorInteractableMB>();
    /// <summary>
    /// Indexed by (int)CursorType, so the order must follow the enum. Arrow maps to no sprite, and
    /// Null has no entry at all.
    /// </summary>
    private Sprite[] cursorSpritesOrdered;

    public enum CursorType {
        Arrow,
        Walk,
        Grab,
        Build,
        Question,
        NotAllowed,
        Null
    }

    private void Awake() {
        mouseInput = new MouseInput();

        cursorSpritesOrdered = new Sprite[] {
            null,
            walkSprite,
            grabSprite,
            buildSprite,
            questionSprite,
            notAllowedSprite
        };

       
        // Detached so that moving this transform each frame no longer carries the highlight along.
        tileHighlight.transform.parent = null;
        tileHighlight.gameObject.SetActive(false); 
        // The static list is not cleared on reload, so each scene load adds fresh entries; Update
        // removes the destroyed ones.
        RegisterInteractable(this); 
    }




    private void OnEnable() {
 
        mouseInput.Enable();
    }

    private void OnDisable() {
        // Cleared so other scripts don't see a stale claim while the cursor is off.
        OverridingWalk = false;
        mouseInput.Disable();
    }

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = cursorIcon.GetComponent<SpriteRenderer>();
    }

    void SetCursorType(CursorType cursorType) {
        spriteRenderer.sprite = cursorSpritesOrdered[(int)cursorType];
        // Arrow hides the sprite, leaving only the system cursor that GameController set.
        spriteRenderer.enabled = (cursorType != CursorType.Arrow);
    }

    void hardRestartGame() {
        // Reloading runs Awake and Start again on the scene's objects, but static fields such as
        // workMode keep their values.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        
    }

    // Update is called once per frame
    void Update(){


        playerPosition = playerObject.transform.position;
        playerGridPosition = groundMap.WorldToCell(playerPosition);

        Vector2 mousePos = mouseInput.Mouse.MousePosition.ReadValue<Vector2>();
        Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3Int mouseOverGridPos = groundMap.WorldToCell(mouseWorldPos);

        bool left = Mouse.current.leftButton.wasPressedThisFrame;
        bool right = Mouse.current.rightButton.wasPressedThisFrame;

        // Arrow is the default when nothing else applies. Later checks overwrite it in order, so
        // the last assignment wins.
        CursorType cursorToUse = CursorType.Arrow;

        // Placed at the raw mouse point first, then snapped to the cell at the end of Update.
        transform.position = mouseWorldPos;

        CursorInteractableMB overridingWalkInteractable = null;
        OverridingWalk = false;

        // Interactables of an unloaded scene, or destroyed since, compare equal to null.
        AllInteractables.RemoveAll(interactable => interactable == null);


        bool takingAllowed = true;
        bool placingAllowed = true;

        // Every interactable is asked each frame. When several claim the point, the last one in
        // the list becomes the one that gets the click. A claim with no sprite of its own shows
        // Question. An interactable may also supply a sprite without claiming, which changes only
        // the icon.
        foreach (CursorInteractableMB interactable in AllInteractables) {
            CursorType overrideCursorSprite = CursorType.Null;
            if (interactable.hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref overrideCursorSprite)) {
                overridingWalkInteractable = interactable;
                OverridingWalk = true;

                if (overrideCursorSprite == CursorType.Null) {
                    cursorToUse = CursorType.Question;
                }
                  
            }

            if (overrideCursorSprite != CursorType.Null) {
                cursorToUse = overrideCursorSprite;
            }

            // Each call overwrites both flags, so the values used below come from the last
            // interactable in the list.
            interactable.workAllowedAtMousePos(out takingAllowed, out placingAllowed); 
        }

        bool walkable = !workMode;
        

        tileHighlight.gameObject.SetActive(false);
 
        // While input is locked, the icon stays as the interactable pass left it and no click is
        // sent.
        if (!PlayerController.Instance.inputLock) {

            // A claiming interactable takes priority over both walk mode and work mode.
            if (overridingWalkInteractable != null) {
                if (left) {
                    overridingWalkInteractable.doInteraction();
                }
            }
            else if (walkable) {

                Tile clickedTile = groundMap.GetTile<Tile>(mouseOverGridPos);
                Tile clickedNavUnit = navMap.GetTile<Tile>(mouseOverGridPos);

                // The nav map holds a tile on blocked cells, so Walk is offered only on ground
                // cells that have no nav tile.
                if (clickedTile != null && clickedNavUnit == null) {
                    cursorToUse = CursorType.Walk;
                    spriteRenderer.enabled = true;

                    if (left) {
                        PlayerController.Instance.MouseLeftClick();
                    }
                }
            }
            else {

                // Refused when the interactables' flags forbid the action the player would
                // perform: placing while holding a block, or taking while empty-handed.
                if ((PlayerController.Instance.hasBlock && !placingAllowed) || ((!PlayerController.Instance.hasBlock) && !takingAllowed)) {
                    cursorToUse = CursorType.NotAllowed;
                }
                else {

                    



                    // Holding a block: a ground cell with nothing at stack level 1 shows Build,
                    // and an occupied one shows NotAllowed. A cell without ground shows Build only
                    // when at least two of its four orthogonal neighbours have ground.
                    if (playerObject.GetComponent<PlayerController>().hasBlock) {
                        Tile posTile = groundMap.GetTile<Tile>(mouseOverGridPos);
                        Vector3Int checkStack = new Vector3Int(mouseOverGridPos.x, mouseOverGridPos.y, 1);
                        Tile stackTile = stackMap.GetTile<Tile>(checkStack);

                        bool enoughNeighborsToBuild =  GridFunctions.Instance.hasAtLeastTwoNeighbors(mouseOverGridPos);
 
                        if (posTile != null) {
                            if (stackTile == null) {
                                cursorToUse = CursorType.Build;
                            }
                            else {
                                cursorToUse = CursorType.NotAllowed;
                            }
                        }
                        else if (enoughNeighborsToBuild) {
                            cursorToUse = CursorType.Build;
                        }
                        else {
                            cursorToUse = CursorType.NotAllowed;
                        }
                        
                    }
                    else {
                        Tile posTile = groundMap.GetTile<Tile>(mouseOverGridPos);

                        // Empty-handed: Grab is shown while stack level 2 is empty. A column
                        // reaching z 2 or higher, such as an obelisk, shows NotAllowed.
                        Vector3Int checkStack = new Vector3Int(mouseOverGridPos.x, mouseOverGridPos.y, 2);
                        Tile stackTile = stackMap.GetTile<Tile>(checkStack);

                        if (stackTile == null) {
                            cursorToUse = CursorType.Grab;

                        }
                        else {
                            cursorToUse = CursorType.NotAllowed;
                        }

                    }

                    // The click is sent whichever of Build, Grab or NotAllowed was chosen above.
                    // An adjacent cell is acted on at once; for a farther cell, the player walks
                    // toward the clicked world point first.
                    if (left) {
                        if (PlayerController.Instance.isAdjacent(mouseOverGridPos)) {

                    

                            PlayerController.Instance.takeOrPlaceStone(mouseOverGridPos);
                        }
                        else {

                            // for not overriding, we walk to a PLACE and do that action when we arrive
                            PlayerController.Instance.walkToAndTakeSpace(mouseWorldPos);
                        }
                    }
                }
            }
        }

        SetCursorType(cursorToUse);

        // Snaps the cursor to the hovered cell's CellToWorld position.
        transform.position = groundMap.CellToWorld(mouseOverGridPos);

        // The mode switches after this frame's clicks are handled, so the new mode takes effect
        // from the next frame.
        if (right || Keyboard.current.spaceKey.wasPressedThisFrame) { // put || here for another key input
            workMode = !workMode;
        }

        if (left) {
            // Checked even while input is locked, so a restart always works after game over.
            if (GameController.gameOver) {
                hardRestartGame();
            }
        }



    }

    /// <summary>
    /// Same hover conversion as Update, but it tests only for a ground tile. It also snaps the
    /// transform as a side effect.
    /// </summary>
    bool walkableSquareHovered() {

        Vector2 mousePos = mouseInput.Mouse.MousePosition.ReadValue<Vector2>();
        Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3Int mouseOverGridPos = groundMap.WorldToCell(mouseWorldPos);

        bool walkableSquareHovered = false;

        if (groundMap.GetTile<Tile>(mouseOverGridPos) != null) {
            walkableSquareHovered = true;
        }
        else {
            walkableSquareHovered = false;
        }

        transform.position = groundMap.CellToWorld(mouseOverGridPos);

        return walkableSquareHovered; 
    }

    //========================= OTHER GRID CURSOR INTERACTABLES

    public static void RegisterInteractable(CursorInteractableMB ci) {
        // There is no duplicate check: an interactable registered twice is asked twice each frame.
        AllInteractables.Add(ci);
    }
}
