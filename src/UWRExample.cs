using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Loads the text field from a server at start and posts its contents back when saved.
/// </summary>
public class UWRExample : MonoBehaviour
{
    public InputField _inputField;
    public Button saveButton;
    [Multiline(8)]
    public string defaultText;
    public string saveUrl = "https://savehost.example/save.php";

    [ContextMenu("get")]
    void Start()
    { // jumps to "get()"
        get();
    }

    void get()
    { // call "getRoutine()"
        StartCoroutine(getRoutine());
    }

    // get routine
    IEnumerator getRoutine()
    {
        string toPop = defaultText;

        UnityWebRequest www = UnityWebRequest.Get("http://localhost/save-readme/get-readme.php");
        yield return www.SendWebRequest();
        // isNetworkError is false for HTTP error codes, so an error page body would still be put
        // into the field.
        if (www.isNetworkError) Debug.LogError("failed to get text");
        else
        {
            Debug.Log(www.downloadHandler.text);
            toPop = www.downloadHandler.text;
        }

        www.Dispose();

        // If the request fails, the field shows defaultText.
        _inputField.text = toPop;
    }

    public void saveContents()
    {
        StartCoroutine(setRoutine(_inputField.text));

    }

    public string message = "";

    [ContextMenu("set")]
    void set()
    { // call "setRoutine" coroutine
        StartCoroutine(setRoutine(message));
    }

    // set(i.e. "save") routine assigning data 
    IEnumerator setRoutine(string toWrite)
    {
        WWWForm form = new WWWForm(); // form to data-write for input
        // The text travels in a form field with this name, so the server must read that key.
        form.AddField("shouldntMatter", toWrite);

        // The save button is hidden while the request runs so saves cannot overlap.
        saveButton?.gameObject.SetActive(false); // hide/show the "button" for saving
        UnityWebRequest www = UnityWebRequest.Post(saveUrl, form); // data-write to server
        yield return www.SendWebRequest(); // for this web call
        if (www.isNetworkError) Debug.LogError("failed to get text");
        else
        {
            Debug.Log(www.downloadHandler.text);
        }
        www.Dispose();
        saveButton?.gameObject.SetActive(true); // "showing" the save button on initializing the input-field for the user/player
    }

}
