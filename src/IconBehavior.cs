/*
 * Drives a desktop-style icon. Pointer down selects the icon, and a static field keeps only one
 * icon highlighted at a time. Dragging moves it across the canvas, and a double click invokes
 * doubleClickEvent. startGame loads the next scene while a watch cursor and a sound play, and
 * openPanel or closePanel shows or hides the linked panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class IconBehavior : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler,IPointerClickHandler
{    
    private RectTransform rectTransform;

    [SerializeField] private Canvas canvas = null;

    public UnityEvent doubleClickEvent;
    
    public Sprite defaultSprite;
    public Sprite selectedSprite;
	public GameObject icon;
	private Image iconSprite;
	public Text text;
	private bool selected = false;
    private Color32 black;
    private Color32 white;
	public GameObject panel;
	/// <summary>
	/// This field is static, so it is shared by all icons and marks the single highlighted one.
	/// </summary>
	private static IconBehavior currentHighlighticon;
    public Texture2D watchCursor;
    public CursorMode cursorMode;

     void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        GUIController.Register(this);
    }


    void Start()
    {
		iconSprite = icon.GetComponent<Image>();

        // The colors are set in Start, so a selection made before Start would assign default zero
        // colors.
        white = new Color32(255, 255, 255,255);
        black = new Color32(0, 0, 0,255);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
        Debug.Log("OnPointerDown");
            selectIcon();

    }

    public void OnDrag(PointerEventData eventData)
    {
        Debug.Log("OnDrag");
        // Dividing by scaleFactor turns screen-pixel movement into canvas units; with scale 2, a
        // 10-pixel drag moves the icon 5 units.
        rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("OnBeginDrag");
    }

    public void OnEndDrag(PointerEventData eventData)
    {
            Debug.Log("OnEndDrag");
    }
        
    public void OnPointerClick(PointerEventData eventData)
    {
        // clickCount above 1 treats the second click of a quick pair, and any further ones, as a
        // double click.
        if(eventData.clickCount > 1){
            activateIcon();
        }
    }

    void activateIcon()
    {
        
        Debug.Log("DoubleClick!");
		doubleClickEvent.Invoke();
    }

	public void selectIcon()
	{
		// Reselecting the current icon deselects it first and then selects it again, so it stays
		// highlighted.
		if(currentHighlighticon != null){
			currentHighlighticon.deselectIcon();
		}
		
		currentHighlighticon = this;
		iconSprite.sprite = selectedSprite;
		selected = true;
        GetComponent<UnityEngine.UI.Image>().color = black;
		text.color = white;
	}

	public void deselectIcon()
	{
		iconSprite.sprite = defaultSprite;
		selected = false;
        GetComponent<UnityEngine.UI.Image>().color = white;
		text.color = black;
	}
    IEnumerator floppyLoad(){
        Cursor.SetCursor(watchCursor, Vector2.zero, cursorMode);
        GUIController.Instance.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(3);
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }

    public void startGame(){
        StartCoroutine(floppyLoad());
        Debug.Log("advancing to the next scene...");
        int newScene = SceneManager.GetActiveScene().buildIndex + 1;
        // The load runs only when the next index exists. With three scenes, index 2 asks for 3,
        // which fails the check, so nothing loads.
        if(SceneManager.sceneCountInBuildSettings > newScene){
        SceneManager.LoadScene(newScene);
        }
    }

    public void openPanel()
    {
		panel.active = true;
    }

    public void closePanel()
    {
		panel.active = false;
    }


}
