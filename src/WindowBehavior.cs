/*
 * Lets a UI window be dragged and hidden. Each drag event moves its anchored position by the
 * pointer delta divided by the canvas scale factor, so at scale 2 a 10-pixel drag moves it 5
 * units. CloseSelf deactivates the whole GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindowBehavior : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler 
{
    static WindowBehavior activeWindow;

    RectTransform rectTransform;

    [SerializeField] 
    Canvas canvas; 

    public GameObject draghandle;

    string initialText; 

    void Start(){
        rectTransform = GetComponent<RectTransform>();
         
    }

    public void OnDrag(PointerEventData eventData) {
        Debug.Log("OnDrag");
        rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;

    }

    public void OnBeginDrag(PointerEventData eventData) {
        Debug.Log("OnBeginDrag");
    }

    public void OnEndDrag(PointerEventData eventData) {
        Debug.Log("OnEndDrag");
    }

    void Update() {
        

         
    }

    public void CloseSelf() {
        gameObject.active = false;  
    }
     
}
