using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Animation-driven ending that hides the HUD, locks input and returns to the previous scene.
/// </summary>
public class ConscriptionCutscene : MonoBehaviour
{
    public Texture2D watchCursor;
    public CursorMode cursorMode;
    public GameObject hud;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void DeactivateHUD(){
        // Input and the event timer are stopped so no bills or agreements fire during the
        // cutscene.
        hud.active = false;
        PlayerController.Instance.inputLock = true;
        Timer.Instance.useEventTimer = false;
    }



    void Update()
    {
        
    }

    public void ConscriptionMessage(){
        MessageManager.Instance.ShowMessage("You have been conscripted");
    }

        public void GameOverMessage(){
        MessageManager.Instance.ShowMessage("Game Over");
    }


    IEnumerator floppyLoad(){
        Cursor.SetCursor(watchCursor, Vector2.zero, cursorMode);
        yield return new WaitForSeconds(3);
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }

    public void ConscriptionEnd(){
        StartCoroutine(floppyLoad());
        Debug.Log("advancing to the next scene...");
        // LoadScene runs right away, so the three-second watch cursor coroutine stops with this
        // object when the scene unloads; OnDestroy puts the cursor back.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex-1);
    }

    void OnDestroy(){
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }
}
