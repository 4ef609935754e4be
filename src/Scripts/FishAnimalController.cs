/*
 * Gathers the FishAnimalPath components on this object and its children when it wakes, and hands
 * each path request to the first one found.
 */
using UnityEngine;

public class FishAnimalController : MonoBehaviour
{
#region    Definitions
    public const float anchorOffsetZ = -0.1f;
#endregion

#region    Serialize Private Members
#endregion

#region    Private Members
    FishAnimalPath[] paths;
#endregion

#region    Private Members
    void Awake()
    {
        paths = GetComponentsInChildren<FishAnimalPath>();
    }
#endregion

#region    Public Methods
    public Vector3[] GetPath(float moveLength)
    {
        return paths[0].GetPath(moveLength);
    }
#endregion
}
