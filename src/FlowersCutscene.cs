using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Ending cutscene for the flowers outcome; it hides the HUD, silences ambient audio and returns to
/// the previous scene.
/// </summary>
public class FlowersCutscene : MonoBehaviour
{
    public Texture2D watchCursor;
    public CursorMode cursorMode;
    public GameObject hud;
    public GameObject logo;
    private AudioSource ambientAudio;

    // Start is called before the first frame update
    void Start()
    {
        // Ambient audio lives on the GameController object.
        ambientAudio = GameController.Instance.GetComponent<AudioSource>();
    }

    public void DeactivateHUD(){
        hud.active = false;
        PlayerController.Instance.inputLock = true;
        Timer.Instance.useEventTimer = false;
        ambientAudio.enabled = false;
    }



    void Update()
    {
        
    }

    public void FlowersMessage(){
        // Turning the logo off then on restarts whatever it runs in OnEnable.
        logo.SetActive(false);
        logo.SetActive(true);
    }

        public void GameOverMessage(){
        MessageManager.Instance.ShowMessage("Thank you for Playing");
    }


    IEnumerator floppyLoad(){
        Cursor.SetCursor(watchCursor, Vector2.zero, cursorMode);
        yield return new WaitForSeconds(3);
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }

    public void FlowersEnd(){
        StartCoroutine(floppyLoad());
        Debug.Log("advancing to the next scene...");
        // The previous build index is loaded at once, so the watch cursor coroutine ends with the
        // scene; OnDestroy puts the cursor back.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex-1);
    }

    void OnDestroy(){
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }
}
