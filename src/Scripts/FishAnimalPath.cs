/*
 * Builds a random fish route from precomputed inner points, repeating the loop enough times to
 * cover a requested distance, then offsetting each point and sometimes reversing the result.
 */
using UnityEngine;
using System;

public class FishAnimalPath : MonoBehaviour
{
#region    Definition
#endregion

#region    Serialize Private Members
    [SerializeField]
    public Vector3[] paths;
    [SerializeField]
    private float amplitude;
#endregion

#region    Public Members
    [HideInInspector]
    public Vector3[] innerPaths;
    [HideInInspector]
    public float pathLength;
    [HideInInspector]
    public Vector3[] fromCenter;
#endregion

#region    Private Members
#endregion

#region    Public Methods
    public Vector3[] GetPath(float moveLength)
    {
        // The extra 0.2 adds margin: for example, moveLength 10 and pathLength 4 give ceil(2.7) =
        // 3 loops.
        int n = Mathf.CeilToInt(moveLength / pathLength + 0.2f);
        Vector3[] tmpPath = new Vector3[paths.Length * n];
        int randomStartIndex = UnityEngine.Random.Range(0, paths.Length);
        for(int t = 0; t < tmpPath.Length;t++){
            int index = (t + randomStartIndex) % paths.Length;
            // Each point shifts along its fromCenter direction by a random amount between
            // -amplitude and amplitude.
            tmpPath[t] = _GetPoint(index) + fromCenter[index]  * UnityEngine.Random.Range(-amplitude, amplitude);
        }
        // The integer Range excludes its maximum, so this is a fifty-fifty reversal.
        if (UnityEngine.Random.Range(0, 2) < 1) {
            Array.Reverse(tmpPath);
        }
        return tmpPath;
    }
#endregion

#region    Private Members
    Vector3 _GetPoint(int i)
    {
        return innerPaths[i];
    }
    Vector3 _FromCenter(int i)
    {
        return fromCenter[i];
    }
#endregion
}
