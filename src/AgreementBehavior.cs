/*
 * Shows a loan letter for an obelisk and applies the player's answer to it. WriteAgreement fills
 * the title, a randomly chosen body and a random splash image with the obelisk's name and a debt
 * of ten times its height. It also stores the obelisk ID, plays the letter sound and pauses the
 * event timer. AcceptAgreement then adds that debt to the obelisk, records the ID in the player's
 * agreements and due lists, opens the domain and resumes the timer. DeclineAgreement closes the
 * letter and keeps the domain blocked. Both read thisObeliskID, so WriteAgreement must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;  
public class AgreementBehavior : MonoBehaviour
{
    private Animator letterAnimator;
    private string[] letterStrings;
    private string letterText;
    public GameObject bodyText;
    public GameObject titleText;
    public List<Sprite> splashImages;  
    public Image letterImage;
    public Animator billAnimator;
    public string billString;
    private bool billed = false;
    public GameObject billText;
    public GameObject playerObject;
    public int thisObeliskID;

    //audio 
    public AudioSource agreementAudio;
    public AudioClip letterSound;
    public AudioClip agreementSound;
    // Start is called before the first frame update

    void Start()
    {
        letterAnimator = GetComponent<Animator>();
        playerObject = GameObject.FindWithTag("Player");

    }

    public void WriteAgreement(string obeliskName,int obeliskHeight, int obeliskID){

        // The figure is only printed in the letter; for a height of 12 it reads 120.
        // AcceptAgreement recomputes the same product from obHeight, so the amount shown and the
        // amount added agree.
        int debt = obeliskHeight * 10;
        thisObeliskID = obeliskID;
        letterStrings = new string[] {"A loan agreement with the benevolent Obelisk " + obeliskName + " means unrestricted travel throughout it's expansive lands, and a feeling of security that comes from being backed by the authority of an obelisk " + debt + " feet high.  Enjoy convenient payment terms and exclusive member benefits. A new life begins today.  Take the pledge and join the domain of " + obeliskName + " right now while these unprecidented rates are available.", "Explore a world of possibilities as a valued member of the " + obeliskName + " family.  The time is now. Access power that is only limited by your imagination. Welcome home.",
        "Congratulations! You have been selected from hundreds of applicants to join the autonomous zone of " + obeliskName + ". As a respected member of the elite, you will enjoy the kind of comfort and security that can only come under the shadow of an obelisk that is " + debt + " feet high.  This is an opportunity like no other. An agreement with " + obeliskName + " means unparalleled access to territory and materials. This offer will not last- join today!"};
        // The integer Random.Range excludes its upper bound, so this picks index 0, 1 or 2 of the
        // three texts.
        letterText = letterStrings[Random.Range(0, letterStrings.Length)]; 
        bodyText.GetComponent<Text>().text = letterText;
        titleText.GetComponent<Text>().text = "Join "+ obeliskName;
       // An empty splashImages list makes Random.Range return 0, and indexing the empty list then
       // throws.
       letterImage.GetComponent<Image>().sprite = splashImages[Random.Range(0, splashImages.Count)];
        agreementAudio.PlayOneShot(letterSound);
        // The event timer is paused while the letter is open and resumed on accept or decline.
        Timer.Instance.useEventTimer = false;
    }

    public void AcceptAgreement(){
        ObeliskController obeliskController = ObeliskManager.GetByID(thisObeliskID);
        // The debt adds to any debt already owed to this obelisk, so accepting twice stacks it.
        obeliskController.playerDebt = obeliskController.playerDebt + (obeliskController.obHeight * 10);
        playerObject.GetComponent<PlayerController>().agreements.Add(thisObeliskID);
        letterAnimator.SetTrigger("letterOut");
        playerObject.GetComponent<PlayerController>().ToggleInputLock();
        PlayerController.Instance.due.Add(thisObeliskID);
        // Passing false opens the domain to the player, while DeclineAgreement passes true.
        // SetObstacles runs after it, once the domain state has changed.
        obeliskController.BlockDomainToggle(thisObeliskID, false);
        GameController.Instance.SetObstacles();
        agreementAudio.PlayOneShot(agreementSound);
        Timer.Instance.useEventTimer = true;
    }
    public void DeclineAgreement(){
        letterAnimator.SetTrigger("letterOut");
        playerObject.GetComponent<PlayerController>().ToggleInputLock();
        // Declining unlocks input, keeps the domain blocked and resumes the event timer.
        ObeliskManager.GetByID(thisObeliskID).BlockDomainToggle(thisObeliskID, true);
        Timer.Instance.useEventTimer = true;
    }
    // Update is called once per frame
    void Update()
    {
    }
}
