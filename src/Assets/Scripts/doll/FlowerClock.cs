/*
 * Shows the device's local time on a clock decoration. Every fifth frame, Update calls
 * _UpdateClock, which turns the hour, minute and second into hand angles. It then applies rotation
 * and size to each Clock's pair of hand sprites. Rotations are built by _CalculateHandRotate from
 * the fixed X tilt prepared in Start, so Start must run before the first update. At each new hour,
 * a coroutine plays the chime once per hour on a twelve-hour dial.
 */
using UnityEngine;
using System.Collections;

public class FlowerClock : DecopartsManager
{
    [SerializeField]
    private Clock[] clocks;
    [SerializeField]
    private float m_MaxScale;
    [SerializeField]
    private float m_MinScale;

    [SerializeField]
    SoundManager.SE timeSignalSE;
    [SerializeField]
    float timeSignalInterval;
    /// <summary>
    /// Minute seen on the previous update. It is -1 until the first update, so no chime can fire on
    /// startup.
    /// </summary>
    int beforeMinute = -1;

    Quaternion eyeRotateLeft;
    Quaternion eyeRotateRight;

    void Start(){
        // Both stored rotations are a 30-degree tilt about X. The hand's own spin is multiplied on
        // after it in _CalculateHandRotate.
        eyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 0f, 0f);
        eyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 0f, 0f);
    }

    Quaternion _CalculateHandRotate(float angle, bool left)
    {
        Quaternion rotate = left ? eyeRotateLeft : eyeRotateRight;

        return (rotate * Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)));
    }

    void _UpdateClockAngle(float hAngle, float mAngle, Clock clock)
    {
        bool left = true;

        clock.hourHand.transform.localPosition = Vector3.zero;
        // Angles are negated before the Z spin, so a growing clock angle turns the hand the
        // opposite way to a positive Z rotation. Position is reset to the clock's origin on every
        // update.
        clock.hourHand.transform.localRotation = _CalculateHandRotate (-hAngle, left);

        clock.minuteHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localRotation = _CalculateHandRotate (-mAngle, left);
    }
 
    void _UpdateClockScale(int hour, int minute, Clock clock)
    {
        // Minutes past twelve on a twelve-hour dial, from 0 to 719. For example, 15:20 gives
        // 3*60+20 = 200.
        int allMinute = (hour % 12) * 60 + minute;

        //長針（短針）
        if (allMinute == 0)
        {
            clock.hourHand.scale = new Vector2(m_MinScale, m_MinScale);
        }
        else if (allMinute == 360 )
        {
            clock.hourHand.scale = new Vector2(m_MaxScale, m_MaxScale);
        }
        else if (allMinute < 360)
        {
            // The hour hand is smallest at 0 and largest at 360 (six o'clock). For 200, the factor
            // is 160/360 ≈ 0.44, giving a size 44% of the way from max back toward min.
            float scale = (360f - allMinute) / 360f;
            float result = Mathf.Lerp(m_MaxScale, m_MinScale, scale);
            clock.hourHand.scale = new Vector2(result, result);
        }
        else
        {
            // Past six the factor climbs again. For example, 540 (nine o'clock) gives 0.5, halfway
            // between the two sizes.
            float scale = (allMinute - 360f) / 360f;
            float result = Mathf.Lerp(m_MaxScale, m_MinScale, scale);
            clock.hourHand.scale = new Vector2(result, result);
        }

        //短針（長針）
        if (minute == 0)
        {
            clock.minuteHand.scale = new Vector2(m_MinScale, m_MinScale);
        }
        else if(minute == 30)
        {
            clock.minuteHand.scale = new Vector2(m_MaxScale, m_MaxScale);
        }
        else if (minute < 30)
        {
            // The minute hand follows the same shape over one hour, peaking at half past. Minute
            // 15 gives a factor of 0.5.
            float scale = (30f - minute) / 30f;
            float result = Mathf.Lerp(m_MaxScale, m_MinScale, scale);
            clock.minuteHand.scale = new Vector2(result, result);
        }
        else
        {
            float scale = (minute - 30f) / 30f;
            float result = Mathf.Lerp(m_MaxScale, m_MinScale, scale);
            clock.minuteHand.scale = new Vector2(result, result);
        }
        
    }
    
    IEnumerator _PlaySE(int count)
    {
        // Hour 0 after hour % 12 (midnight or noon) chimes twelve times.
        if(count == 0 )
        {
            count = 12;
        }

        for (int i = 0; i < count; i++)
        {
            SoundManager.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
            // Chimes are spaced timeSignalInterval seconds apart.
            yield return new WaitForSeconds(timeSignalInterval);
        }
    }

    void _UpdateClock()
    {
        System.DateTimeOffset now = System.DateTime.Now;
        int hour = now.Hour;
        int minute = now.Minute;
        int second = now.Second;

        // 時針を動かす（60×hour（現在の「時」）＋minute（現在の「分）」）／2 度
        float hourAngle = ((hour * 60) + minute) / 2;
        
        // 分針を動かす（minute（現在の「分」）×6 ＋second（現在の「秒」）／10） 度
        float minuteAngle = minute * 6 + second / 10f;

        // Chimes only on the change from minute 59 to minute 0, so each hour is announced once
        // even though this runs many times per minute.
        if(beforeMinute == 59 && minute == 0)
        {
            StartCoroutine(_PlaySE(hour % 12));
        }

        beforeMinute = minute;

        foreach (Clock clock in clocks)
        {
            _UpdateClockAngle(hourAngle, minuteAngle, clock);
            _UpdateClockScale(hour, minute, clock);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Clock state is refreshed only every fifth frame, while base.Update still runs every
        // frame.
        if (Time.frameCount % 5 != 0)
            return;

        _UpdateClock();
    }

    /// <summary>
    /// One dial: the two hand sprites that receive rotation and scale.
    /// </summary>
    [System.Serializable]
    private class Clock
    {
        public exSprite minuteHand;
        public exSprite hourHand;
    }
}
