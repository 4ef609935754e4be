/*
 * Spins a weather vane around its y axis in bursts of simulated wind. The RandomRotation
 * coroutine, started in Start, repeatedly picks a wind type and adds a per-frame yaw from
 * GetWindVelocity for that type's duration. It then rests without rotating for between half and
 * all of DEFAULT_WAIT_TIME.
 */
using UnityEngine;
using System.Collections;

public class WeatherCock : MonoBehaviour
{              
    public enum WindVelocity
    {
        NONE = 1, 	//風無し
        FLIP,		//風弱い
        SOFT,		//風弱い
        TYPHOON,	//台風  						
    }
    
    /// <summary>
    /// Current wind type; it is set to NONE during the rest phase.
    /// </summary>
    private WindVelocity type;
    
    
    [SerializeField] float DEFAULT_WAIT_TIME = 20.0f;
    private float freq;
    
    [SerializeField] float SOFT_BREEZE_TIME = 10f;
    
    [SerializeField] float FLIP_TIME = 8f;
    
    [SerializeField] float TYPHOON_TIME = 4f;
    
    [SerializeField] float m_dTheta = 0.5f;
    
    [SerializeField] float F_flip = 1.0f;
    [SerializeField] float F_soft = 3.0f;
    [SerializeField] float F_typhoon = 6.0f;
    
    void Start ()
    {
        StartCoroutine("RandomRotation");
    }

    void Update () 
    {
    }
    
    IEnumerator RandomRotation()
    {                                       
        float t = 0;        
        while(true)
        {
            type = GetWindType();
            float WAIT_TIME = GetWaitTime(type);
            
            t = 0;
            while (t < WAIT_TIME)
            {
                // freq holds this frame's yaw in degrees, not a frequency.
                freq = GetWindVelocity(type, t, Time.deltaTime);               
                Vector3 rot = transform.rotation.eulerAngles;
                rot.y += freq;                                  
                transform.rotation = Quaternion.Euler(rot);
                            
                t += Time.deltaTime;
                yield return null;
            }                   
            t = 0;
            type = WindVelocity.NONE;
            while (t < Random.Range(DEFAULT_WAIT_TIME * 0.5f, DEFAULT_WAIT_TIME))
            {
                t += Time.deltaTime;
                yield return null;
            }                
            yield return null;                                                
        }
    }  
    
    private WindVelocity GetWindType()
    {
        // The integer Random.Range yields 0 to 98: SOFT covers 50 values, FLIP 30 and TYPHOON 19.
        int rate = Random.Range(0, 99);
        if(rate < 50)	return WindVelocity.SOFT;
        else if(rate < 80)	return WindVelocity.FLIP;
        return WindVelocity.TYPHOON;        
    }
    
    private float GetWaitTime(WindVelocity type)
    {
        if(type == WindVelocity.FLIP)	return FLIP_TIME;
        if(type == WindVelocity.SOFT)	return SOFT_BREEZE_TIME;
        // Any other type, TYPHOON included, uses TYPHOON_TIME.
        return TYPHOON_TIME;
    }
    
    private float GetWindVelocity(WindVelocity type,float time,float dt)
    {
        float vel = 0;
        switch(type)
        {
            case WindVelocity.NONE:
                return 0;
                
            case WindVelocity.SOFT:
            // Rises from 0 at t = 0 to F_soft at half of SOFT_BREEZE_TIME, then falls back to 0.
            // With the defaults, the peak is 360 * 0.5 * 3 = 540 degrees per second.
            vel = 360 * m_dTheta * dt * calcQuadraticFunction(F_soft,SOFT_BREEZE_TIME/2, time);
                break;
            
            case WindVelocity.FLIP:
                // Swings back and forth at F_flip cycles per second, peaking at 180 degrees per
                // second with the defaults.
                vel = 360 * m_dTheta * dt * Mathf.Sin(2*Mathf.PI*F_flip*time);
                break;
            
            case WindVelocity.TYPHOON:
                // A parabola of height 10 over TYPHOON_TIME, clipped at F_typhoon, so the rate
                // holds at its cap through the middle of the gust.
                vel = vel = 360 * m_dTheta * dt * calcQuadraticFunction(10, TYPHOON_TIME/2, time, true, F_typhoon);
                break;
        }
        return vel;
    }

    
    //正規分布関数
    float Gaussian(float a, float t, float T, bool Normalize = false)
    {         
        if(a<=0 || t<0 || T<=0)
        {
            return 0;
        }
        float b = 3.0f;
        float c = 1.0f;
        if(Normalize)
        {
            a *= 3.0f; //T=5秒での正規化　0.5で風弱　A=6で台風　A=3　が平均
        }        
        // Maps t in [0, T] onto [0, 6], so the exponential term peaks at t = T / 2, where x equals
        // b.
        float x = (t/T) * 6;
        return a / Mathf.Sqrt(2*Mathf.PI * c) + Mathf.Exp(-Mathf.Pow(x-b, 2)/c);
    }
    float getHalfSin(float a, float t, float T)
    {
        // Half a sine wave: 0 at t = 0 and t = T, and a at t = T / 2.
        return a * Mathf.Sin(Mathf.PI * t / T);
    }
    
    //q:振幅 p:周期 
    float calcQuadraticFunction(float q, float p, float t, bool compress = false,float threshould = 0)
    {
        if(p<=0 || q<=0) return 0;
        // A downward parabola through (0, 0) and (2p, 0) with its top q at t = p. For q = 10, p =
        // 2 and t = 1, a = 2.5 and v = 7.5, which compress with threshould 6 clips to 6.
        float a = q / Mathf.Pow(p, 2);
        float v = -a * Mathf.Pow(t - p,2) + q;
        if(compress)	//調節
        {
            if(threshould < v) return threshould;
        }
        if(v<0) return 0;
        return v;
    }
    float FM_omega(float Fc, float Fs, float m, float t)
    {
        //角振動数 = 2PI*Fc*T + mcos(2PIFs * T)
        return 2*Mathf.PI * Fc * t + m * Mathf.Cos(2*Mathf.PI*Fs*t); 
    }
    float FM_freq(float Fc, float Fs, float m, float t)
    {
        // FM_Omega(Fc, Fs, m, T) * 180(degree) / π
        return FM_omega(Fc, Fs, m, t) * 180 / Mathf.PI;
    }
}
