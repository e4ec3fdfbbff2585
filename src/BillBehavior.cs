/*
 * Shows an overdue-payment notice and dismisses notices on click. WriteBill locks input, blocks
 * the obelisk's domain, writes the notice text, animates the letter in and pauses the event timer.
 * Each click lowers MessageManager's billsUp count. Once no bills are left, input unlocks, the
 * timer resumes and every object tagged "Bills" is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;  
using UnityEngine.EventSystems;
public class BillBehavior : MonoBehaviour, IPointerClickHandler
{
    public Animator billAnimator;
    public string billString;
    private bool billed = false;
    public GameObject billText;

    //audio 
    public AudioSource billAudio;
    public AudioClip billSound;
    public GameObject[] billObjects;
    // Start is called before the first frame update

    void Start()
    {
       billText = GameObject.Find("BillText");
    }
     public void WriteBill(ObeliskController thisObelisk){
        PlayerController.Instance.inputLock = true;
        // Passing true blocks the domain until the debt is settled, as the notice text says.
        thisObelisk.BlockDomainToggle(thisObelisk.obID, true);
         billString = "This notice is to inform you that by the date of this letter, we have not yet received your daily payment to the great obelisk " + thisObelisk.obName + ". Access to the territory of the obelisk will be denied until your work agreement is once again fulfilled with the stones that you legally owe.";
        billText.GetComponent<UnityEngine.UI.Text>().text = billString;
        billAnimator.SetTrigger("letterIn");
        billAudio.PlayOneShot(billSound);
        Debug.Log(thisObelisk.obName + " wrote you a bill!");
        Timer.Instance.useEventTimer = false;
    }

     public void cleanupBills(){
         billObjects = GameObject.FindGameObjectsWithTag("Bills");
         foreach (GameObject bill in billObjects)
         {
             Destroy(bill);
         }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        print ("I was clicked");
        billAnimator.SetTrigger("letterOut");
        // With two bills open, the first click leaves 1 and changes nothing else. The second click
        // leaves 0 and runs both blocks below.
        MessageManager.Instance.billsUp--;
        if(MessageManager.Instance.billsUp < 1){
            PlayerController.Instance.inputLock = false;
        }
        if(MessageManager.Instance.billsUp < 1){
            Timer.Instance.useEventTimer = true;
            cleanupBills();
           
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
}
