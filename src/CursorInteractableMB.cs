using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Base class for objects that can take over cursor clicks. The defaults override nothing and allow
/// both work actions.
/// </summary>
public class CursorInteractableMB : MonoBehaviour
{
    [SerializeField] protected List<Collider2D> interactionColliders = new List<Collider2D>();
      
    protected bool interactionCollidersHovered() {
        
        Vector2 mousePosInput = Mouse.current.position.ReadValue();

        Vector2 mousePos = Camera.main.ScreenToWorldPoint(mousePosInput);

        foreach (Collider2D collider in interactionColliders) {
            // A null entry is skipped, and the colliders listed after it are still tested.
            if (collider == null) {
                continue;
            }

            else if (collider.OverlapPoint(mousePos)) {
                return true; 
            }
        }

        return false;
        
    }

    /// <summary>
    /// Overrides return true to take the click away from walk or work. They may set a sprite, and
    /// keeping Null makes the cursor show Question.
    /// </summary>
    public virtual bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite) { // this will be set by default to "GridCursor.CursorType.Null", meaning that nothing is overriding grid cursor control
        overrideCursorSprite = GridCursor.CursorType.Null;
        return false; 
    }

    public virtual void doInteraction() { 
        
    }

    public virtual void workAllowedAtMousePos(out bool takingAllowed, out bool placingAllowed) {  
        takingAllowed = true; 
        placingAllowed = true; 
    }
}
