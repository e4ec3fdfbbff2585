/*
 * Holds a single global message scroll. ShowMessage replaces the text and fires the animator's
 * "messageScrollIn" trigger, so a newer message overwrites one still on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageManager : MonoBehaviour
{
    public static MessageManager Instance { get; private set; }
    public int billsUp;
    public GameObject messageScroll;
    public Text scrollText;

    public Animator messageScrollAnimator;

    void Awake() {
        Instance = this; 
    }

    void Start()
    {
        messageScrollAnimator = messageScroll.GetComponent<Animator>();
        billsUp = 0; 
    }

    public void ShowMessage(string message) {
        scrollText.text = message;
        messageScrollAnimator.SetTrigger("messageScrollIn");
    }

 

    // Update is called once per frame
    void Update()
    {

    }
}
