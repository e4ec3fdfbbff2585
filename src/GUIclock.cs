/*
 * Shows the local time as a 12-hour "hh:mm" clock, refreshed each frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIclock : MonoBehaviour
{
    Text clockText;

    void Awake()
    {
        clockText = GetComponent<Text>(); 
    }


    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        DateTime time = DateTime.Now; 
        // Midnight gives 0 % 12 = 0, shown as 12. Hour 13 gives 1, padded to "01".
        string hour = LeadingZero( time.Hour % 12 == 0 ? 12 : time.Hour % 12 );
        string minute = LeadingZero( time.Minute );
        string second = LeadingZero( time.Second );

        clockText.text = hour + ":" + minute; 
    }

    string LeadingZero( int n )
    {
        return n.ToString().PadLeft(2, '0');
    }
}
