/// <summary>
/// Component that holds one PresentDetailModel for its scene object.
/// </summary>
public class PresentDetail : UnityEngine.MonoBehaviour
{
    public PresentDetailModel m_PresentDetail;
}
