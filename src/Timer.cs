/*
 * Counts cycleTime down every frame and writes it to timerText as whole minutes and seconds. When
 * useEventTimer is set, it invokes TimerTickEvent roughly once per second and TimerCycleEvent when
 * the shown time reaches 0 : 0, restoring cycleTime from the value captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Timer : MonoBehaviour
{
    public static Timer Instance
    {
        get; private set;
    }
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Holds the inspector cycleTime as read in Start, so each new cycle restarts from it.
    /// </summary>
    private float startingTime;
    public float cycleTime;
    private float tickTime;
    public Text timerText;

    private float minutes, seconds;


    [Header("--Event Timer--")]
    public bool useEventTimer;
    public UnityEvent TimerCycleEvent;
    public UnityEvent TimerTickEvent;


    // Start is called before the first frame update
    void Start()
    {
        startingTime = cycleTime;
        tickTime = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        cycleTime -= Time.deltaTime;
        tickTime -= Time.deltaTime;

        minutes = (int)(cycleTime / 60);
        seconds = (int)(cycleTime % 60);
        timerText.text = minutes.ToString() + " : " + seconds.ToString();
        if (useEventTimer)
        {
            if (tickTime <= 0f)
            {
                tickTime = 1f;
                TimerTickEvent.Invoke();
            }
            // The casts truncate, so this fires as soon as cycleTime drops below one second: 0.7
            // gives minutes 0 and seconds 0.
            if (minutes <= 0f && seconds <= 0f)
            {
                cycleTime = startingTime;
                TimerCycleEvent.Invoke();
            }
        }
    }
}
