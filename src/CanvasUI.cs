/*
 * Runs the work-mode toggle button on the HUD canvas and reports to GridCursor when the pointer is
 * over canvas UI. Awake registers with GridCursor and wires pointer events to the button through
 * an EventTrigger. Pointer down shows the pressed sprite, and pointer up flips
 * GridCursor.workMode. Hover entries go into allHovered, which the override check reads. Update
 * drops hovered elements that have gone inactive and keeps the button sprite in step with
 * workMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasUI : CursorInteractableMB
{
    [SerializeField] Sprite workingModeOnBtnSprite = null;
    [SerializeField] Sprite workingModeOffBtnSprite = null;
    [SerializeField] Sprite workingModeBtnPressedSprite = null;
    [SerializeField] Image workingButton = null;

    /// <summary>
    /// This list holds the UI elements under the pointer, filled by PointerEnter and emptied by
    /// PointerExit or by Update.
    /// </summary>
    public List<UIBehaviour> allHovered = new List<UIBehaviour>();
    public int nUiElementsHovered = 0;

    void Awake()
    {
        GridCursor.RegisterInteractable(this);
        setUpWorkToggleButton();
    }

    private void setUpWorkToggleButton()
    {
        workingButton.gameObject.GetOrAddComponent<EventTrigger>().AddEntry(EventTriggerType.PointerDown,
            e => workingButton.sprite = workingModeBtnPressedSprite);

        // The release toggles the static workMode, and refreshing replaces the pressed sprite so
        // Update's check resumes syncing.
        workingButton.gameObject.GetOrAddComponent<EventTrigger>().AddEntry(EventTriggerType.PointerUp, e => {
            GridCursor.workMode = !GridCursor.workMode;
            refreshWorkingButtonVisuals();
        });

        addHoverEvents(workingButton);
    }

    /// <summary>
    /// The method returns true whenever at least one tracked element is hovered. The ref parameter
    /// is left unchanged.
    /// </summary>
    override public bool hasInteractionThatOverridesWalkOrWorkAtCurrentMousePos(ref GridCursor.CursorType overrideCursorSprite)
    {
        return allHovered.Count > 0;
    }

    override public void doInteraction()
    {
    }

 
    private void refreshWorkingButtonVisuals()
    {
        workingButton.sprite = (GridCursor.workMode ? workingModeOnBtnSprite : workingModeOffBtnSprite);

    }

    private void addHoverEvents(UIBehaviour btn)
    {
        EventTrigger trigger = btn.gameObject.GetOrAddComponent<EventTrigger>();
        // The Contains check keeps an element from being added twice if it gets a second
        // PointerEnter without an exit.
        trigger.AddEntry(EventTriggerType.PointerEnter, e => { if (!allHovered.Contains(btn)) allHovered.Add(btn); });
        trigger.AddEntry(EventTriggerType.PointerExit, e => allHovered.Remove(btn));
    }

    private void pointerEnterUiElement(BaseEventData e)
    {
        nUiElementsHovered++;
    }

    private void pointerExitUiElement(BaseEventData e)
    {
        nUiElementsHovered--;
    }

    void Update() // Check for removed objects.
    {
        // The list is walked backward so RemoveAt does not shift unvisited items, and hidden
        // elements stop counting as hovered.
        for (int i = allHovered.Count - 1; i >= 0; i--) if (!allHovered[i].gameObject.activeInHierarchy) allHovered.RemoveAt(i);
        // Refreshed every frame so the sprite matches workMode even when it is changed elsewhere,
        // except while the button is held down and shows its pressed sprite.
        if (workingButton.sprite != workingModeBtnPressedSprite) refreshWorkingButtonVisuals();
    }
}
