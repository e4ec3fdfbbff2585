/*
 * Eases a float toward a target value. Speed ramps toward a signed max speed at a fixed
 * acceleration, then the value steps by that speed without overshooting.
 */
using System;
using UnityEngine;

[Serializable]
public class XUMovingValue
{
    public float value;
    public float targetValue;
    public float speed;

    public float maxSpeed = 5;
    float acceleration = 16;
    float decelerateDistance = 3;

    float pauseDuration;

    public void Update()
    {
        Update(Time.deltaTime);
    }

    public void pause(float pauseDur)
    {
        pauseDuration = pauseDur;
    }

    public void Update(float dt)
    {
        // While paused, time is only counted down; the value and speed stay frozen.
        if (pauseDuration > 0)
        {
            pauseDuration -= dt;
            return;
        }

        float nTargetSpeed = 0;

        if (value == targetValue)
        {
            value = targetValue;
            nTargetSpeed = 0;
        }
        else if (value > targetValue)
        {
            nTargetSpeed = -maxSpeed;
        }
        else if (value < targetValue)
        {
            nTargetSpeed = maxSpeed;
        }

        if (acceleration == 0)
            speed = nTargetSpeed;
        else
        {
            // With decelerateDistance 3 and a gap of 1.5, InverseLerp gives 0.5 and Lerp gives
            // 0.6. The target speed then becomes 0.6·maxSpeed, with a floor of 0.2·maxSpeed near
            // the target.
            float decelerateness = Mathf.Lerp(0.2f, 1, Mathf.InverseLerp(0, decelerateDistance, Mathf.Abs(value - targetValue)));
            speed = Mathf.MoveTowards(speed, decelerateness * nTargetSpeed, dt * acceleration);
        }
        // Direction comes from the target, not from speed's sign, so a reversed speed still moves
        // the value toward the target.
        value = Mathf.MoveTowards(value, targetValue, Mathf.Abs(speed) * dt);
    }
}
