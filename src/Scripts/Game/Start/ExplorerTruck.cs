/*
 * Runs the truck at the start of a game and the sandbag it throws. Setup must run first: it stores
 * the character, the start position, the sprite components and their default texture names.
 * ResetParam uses those to put the truck back and restore its sprites. The cave animations play
 * clip 0 for going in and clip 1 for coming out, on the truck itself and on each child that has a
 * sprite animation. The sandbag helpers restart or stop its animation from the same local
 * position.
 */
using UnityEngine;

public class ExplorerTruck : MonoBehaviour
{
    [SerializeField] public Vector3 targetPoint;
    [SerializeField] public Vector3 middlePoint;
    [SerializeField] public Vector3 charaOffset;
    [SerializeField] public Vector3 sandbagPoint;
    [SerializeField] public float truckSpeed;
    [SerializeField] public float charaMaxRotate;
    [SerializeField] public float charaRotateCoefficient;
    [SerializeField] public float roundTime;
    [SerializeField] public GameObject sandbag;

    /// <summary>
    /// Setup records this from the local position, and ResetParam moves the truck back to it.
    /// </summary>
    public Vector3 startPoint;

    private Character chara;
    private Vector3 charaPoint;
    private Animation sandbagAnim;
    private exSpriteAnimation truckParentAnim;
    private exSprite truckBack;
    private exSprite truckFront;
    private exSprite truckWheel;
    /// <summary>
    /// Setup saves the texture names so that ResetParam can restore the sprites after they have
    /// been changed.
    /// </summary>
    private string defaultTruckBackName;
    private string defaultTruckFrontName;
    private string defaultTruckWheelName;

    public void Setup(Character chara, Vector3 pos)
    {
        this.chara = chara;
        charaPoint = pos;
        startPoint = this.transform.localPosition;
        sandbagAnim = sandbag.GetComponent<Animation>();
        truckParentAnim = this.transform.GetComponent<exSpriteAnimation>();
        truckBack = this.transform.GetComponent<exSprite>();
        // The truck must have children named truck_front and truck_wheel with exSprite components.
        truckFront = this.transform.FindChild("truck_front").GetComponent<exSprite>();
        truckWheel = this.transform.FindChild("truck_wheel").GetComponent<exSprite>();
        defaultTruckBackName = truckBack.textureName;
        defaultTruckFrontName = truckFront.textureName;
        defaultTruckWheelName = truckWheel.textureName;
    }

    public void ResetParam()
    {
        transform.localPosition = startPoint;
        chara = null;
        charaPoint = Vector3.zero;
        SpriteUtility.SetSpriteFromName(truckBack, defaultTruckBackName, ItemMaterialType.Default);
        SpriteUtility.SetSpriteFromName(truckFront, defaultTruckFrontName, ItemMaterialType.Default);
        SpriteUtility.SetSpriteFromName(truckWheel, defaultTruckWheelName, ItemMaterialType.Default);
    }

    public void PlayIntoCaveAnimation()
    {
        if (truckParentAnim != null)
        {
            // Clip 0 is used for going into the cave, and clip 1 in PlayOutOfCaveAnimation is used
            // for coming out.
            truckParentAnim.Play(truckParentAnim.animations[0].name);
        }
        // Iterating a Transform visits only its direct children, not grandchildren.
        foreach (Transform child in this.transform)
        {
            exSpriteAnimation childAnim = child.GetComponent<exSpriteAnimation>();
            if (childAnim != null)
            {
                childAnim.Play(childAnim.animations[0].name);
            }
        }
    }

    public void PlayOutOfCaveAnimation()
    {
        if (truckParentAnim != null)
        {
            truckParentAnim.Play(truckParentAnim.animations[1].name);
        }
        foreach (Transform child in this.transform)
        {
            exSpriteAnimation childAnim = child.GetComponent<exSpriteAnimation>();
            if (childAnim != null)
            {
                childAnim.Play(childAnim.animations[1].name);
            }
        }
    }

    public void PlayThrowSandbagAnimation()
    {
        // A running throw is stopped and the sandbag put back first, so each throw starts from
        // sandbagPoint.
        if (sandbagAnim.isPlaying)
        {
            sandbagAnim.Stop();
            sandbag.transform.localPosition = sandbagPoint;
        }
        // The clip name is the sandbag object's name followed by "_animation".
        sandbagAnim.Play(sandbag.name + "_animation");
    }

    public void ResetSandbag()
    {
        sandbagAnim.Stop();
        sandbag.transform.localPosition = sandbagPoint;
    }

    public void SetActiveSandbag(bool active)
    {
        if (active)
        {
            // Resetting before activation makes the sandbag appear at sandbagPoint rather than
            // partway through an old throw.
            this.ResetSandbag();
        }
        this.sandbag.SetActive(active);
    }

    public bool IsSandbagAnimation()
    {
        return sandbagAnim.isPlaying;
    }
}
