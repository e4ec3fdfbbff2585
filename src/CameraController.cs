/*
 * Moves the camera to follow the player at a fixed offset, or to glide toward an override target.
 * The offset is captured once in Start and added to the player's position every LateUpdate.
 * SetTarget switches the camera to an override that it eases toward.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    // Private variables.
    private Vector3 offsetFromPlayer;

    // Public variables.
    public GameObject transformTarget;
    public Transform overrideFollowTarget;

    public static CameraController Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // PlayerController.Instance must already exist here, which its Awake gives it before any
        // Start runs.
        offsetFromPlayer = transform.position - PlayerController.Instance.transform.position;
    }

    public void SetTarget(Transform t){
        transformTarget.transform.position = new Vector3(t.position.x,t.position.y/2f,t.position.z);
        overrideFollowTarget = transformTarget.transform;
        overrideFollowTarget = t;
    }

    // This is called after all of the Update functions.
    void LateUpdate()
    {
        if(overrideFollowTarget==null) {
            transform.position = PlayerController.Instance.transform.position + offsetFromPlayer;
        } else {
            // The camera keeps its own z so it stays at the same depth in front of the scene.
            Vector3 pos = new Vector3(overrideFollowTarget.position.x,overrideFollowTarget.position.y,transform.position.z);
            // The factor is a fraction of the remaining distance per frame; at 60 fps it is about
            // 0.083, so the camera slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position,pos, Time.deltaTime * 5f);
    }

    }
}
