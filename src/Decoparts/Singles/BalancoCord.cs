/*
 * Stretches a cord sprite between two points. SetPoint centres it at their midpoint, turns it to
 * run from begin to end and scales its height to the distance between them, keeping the z depth it
 * had at start. The scaling is relative to the sprite's first height and scale, which _Initialize
 * records.
 */
using UnityEngine;

public class BalancoCord : MonoBehaviour
{
    #region SerializeField

    #region Unity Inspector

    [SerializeField]
    bool isVFlipEnable;

    #endregion

    #endregion

    #region Hide Fields

    #region Unity Inspector

    [SerializeField]
    float revision = 1f;

    #endregion

    public bool isEnable = true;

    #endregion

    exSprite cordSprite;

    float zPosition;

    float baseY;
    float baseScaleY;

    #region MonoBehaviour methods

    void Awake()
    {
        this._Initialize();
    }
    #endregion

    void _Initialize()
    {
        this.cordSprite = this.GetComponent<exSprite>();
        this.zPosition = this.transform.localPosition.z;

        this.baseScaleY = this.cordSprite.scale.y;
        // Drawn length at the first scale; SetPoint divides by it, so with height 10 and scale 1 a
        // span of 20 gives scale.y of 2 before revision.
        this.baseY = this.cordSprite.height * this.baseScaleY;
    }

    public void SetPoint(Vector3 begin, Vector3 end)
    {
        if(!this.isEnable)
        {
            return;
        }
        // Covers a SetPoint call made before Awake has run.
        if(this.cordSprite == null)
        {
            this._Initialize();
        }

        begin.z = this.zPosition;
        end.z = this.zPosition;

        var middle = (begin + end) * 0.5f;
        this.transform.localPosition = middle;

        var direction = end - begin;
        // Subtracting 90 degrees lines up the sprite's local Y axis, not its X axis, with the
        // direction from begin to end.
        this.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f);

        var scale = this.cordSprite.scale;
        scale.y = direction.magnitude / this.baseY * this.baseScaleY * this.revision;
        
        if(this.isVFlipEnable)
        {
            scale.y *= -1f;
        }

        this.cordSprite.scale = scale;
    }
}
