/*
 * Handles the player and workers entering an obelisk's domain trigger. When the player enters
 * without an agreement and is not falling, input locks and the agreement letter opens. When the
 * player already has an agreement, the debt scroll appears above the obelisk. A worker entering is
 * bound to this obelisk, adds one to its drawing and lowers its own debt by one. Leaving takes the
 * scroll away. Start resolves every shared object by name or tag, and the trigger handlers depend
 * on those lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;  

public class DomainBehavior : MonoBehaviour
{
    public int obeliskID;
    public string obeliskName;
    public int obeliskHeight;

    // Variables for collisions with things we care about
    public GameObject playerObject;
    public GameObject obeliskObject;
    private ObeliskController obeliskController;
    public GameObject letterObject;// our letter object
    public GameObject scrollPopup; // scroll object 
    public GameObject scrollDebtText; //debt amount that appears on the scroll
    private bool hasAgreement;
    private bool hasDelinquency;
    public Tilemap obTilemap;
    private Animator letterAnimator;
    public Animator scrollAnimator;

    public AudioSource obeliskAudio;
    public List<Vector3Int> domainCells; // List of the cells in the domain

   /// <summary>
   /// Every collider that enters is appended here, including non-player ones, and nothing is
   /// removed on exit.
   /// </summary>
   public List<Collider2D> triggered = new List<Collider2D>();

   /// <summary>
   /// The text shows the debt in stones, for example "40 stones", with a second line "DELINQUENT"
   /// when the obelisk marks the player delinquent.
   /// </summary>
   public void UpdateDebtUI(){

            scrollDebtText.GetComponent<UnityEngine.UI.Text>().text = obeliskController.playerDebt + " stones";
            if(obeliskController.delinquent){
                scrollDebtText.GetComponent<UnityEngine.UI.Text>().text = obeliskController.playerDebt + " stones" + "\n" + "DELINQUENT";
            }
            scrollDebtText.GetComponent<UnityEngine.UI.Text>().enabled = true;
   }

    private void OnTriggerEnter2D(Collider2D target) {
       triggered.Add(target);
        // The player's falling flag is read before the tag check, so playerObject must be set even
        // when a worker enters.
        bool falling = playerObject.GetComponent<PlayerController>().falling;
        if (target.tag == "Player")
        {
            List<int> playerAgreements = playerObject.GetComponent<PlayerController>().agreements;
            hasAgreement = false;
            // Check if player has a signed agreement with this obelisk
            if (playerAgreements.Contains(obeliskID)) {
                hasAgreement = true;
            }

            // A falling player passes through without a letter, and an agreed player sees the
            // scroll instead.
            if(!hasAgreement && !falling){
                playerObject.GetComponent<PlayerController>().inputLock = true;
                letterObject.GetComponent<AgreementBehavior>().WriteAgreement(obeliskName, obeliskController.obHeight, obeliskID);
                letterAnimator.SetTrigger("letterIn");
            }
            
            if(hasAgreement){
                Vector3 goPosition = obeliskController.gameObject.transform.position;
                // The scroll sits half the obelisk's height above its base at z 1. For obHeight 12
                // at y 3, it sits at y 9.
                Vector3 newpos = new Vector3(goPosition.x, goPosition.y + (obeliskController.obHeight * 0.5f), 1);
                scrollPopup.transform.position = newpos;
                scrollPopup.SetActive(true);
                UpdateDebtUI();
                scrollAnimator.SetTrigger("scrollIn");
                obeliskAudio.PlayOneShot(obeliskController.pageflip);
            }
        }

        // Each worker entry counts as one delivered stone. The obelisk grows by 1 and the worker's
        // debt drops by 1, so repeated entries keep repeating this.
        if (target.tag == "Worker"){
            WorkerBehavior thisWorker =target.GetComponent<WorkerBehavior>();
            thisWorker.obelisk = obeliskController;
            thisWorker.ToggleCarryBlock();
            obeliskController.redrawObelisk(thisWorker.obelisk.obID, 1);
            thisWorker.debt -= 1;
        }
    }

    private void OnTriggerExit2D(Collider2D target) {
        if (target.tag == "Player")
        {

            scrollAnimator.SetTrigger("scrollOut");
            obeliskAudio.PlayOneShot(obeliskController.pageflip);
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        playerObject = GameObject.FindWithTag("Player");
        scrollPopup = GameObject.Find("Scroll");
        scrollDebtText = GameObject.Find("scrollText");
        letterObject = GameObject.Find("Letter");
        letterAnimator = letterObject.GetComponent<Animator>();
        scrollAnimator = scrollPopup.GetComponent<Animator>();
        // The lookup needs obeliskID already assigned. The next two lines depend on it, so the
        // order matters here.
        obeliskController = ObeliskManager.GetByID(obeliskID);
        obeliskObject = obeliskController.gameObject;
        obeliskAudio = obeliskObject.GetComponent<AudioSource>();
        obTilemap = this.GetComponent<Tilemap>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
