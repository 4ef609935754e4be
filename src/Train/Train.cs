/*
 * Runs one car of a ride whose shared settings come from a TrainMini on its grandparent. It tracks
 * up to four seats in a bitmask and advances its own angle each frame. It picks sprite images from
 * the parent's angle-ordered definitions. Assign and Release claim and free seats, while Enter and
 * Leave count the riders actually aboard and flatten the layer objects when none remain.
 * UpdateTransform places the car from the angle the caller passes in. GetSitPoint and GetCharaInfo
 * work out rider positions from the car's own angle plus each seat's offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Train : MonoBehaviour
{

    public float firstAngle;
    public exSprite[] sprites;
    [SerializeField]
    List<Transform> layerObjects;
    [SerializeField]
    public float velocity = 60f;
    Vector3 offset;

    Transform[] slideObjects;
    Vector3[] slideObjectPositions;


    /// <summary>
    /// Riders currently aboard. Layer sliding switches only when this set goes from empty to one
    /// rider or back to empty.
    /// </summary>
    HashSet<TrainMini.RoutineParam> counter = new HashSet<TrainMini.RoutineParam>();

    /// <summary>
    /// Bit i set means seat i is taken. allSitBits has the low Limits bits set, so Full is an
    /// equality test.
    /// </summary>
    int sitBits;
    int allSitBits;
    float sitAngleOffset;
    float sitAngleInc;
    Vector2[] defaultScales;
    TrainMini trainmini;

    public int Limits { get; private set; }

    public bool Assign(TrainMini.RoutineParam param)
    {
        if (Full)
            return false;
        param.train = this;
        // tmp is static and shared by every Train, so it is cleared before each use.
        tmp.Clear();
        for (int i = 0; i < Limits; ++i)
        {
            if ((sitBits & (1 << i)) == 0)
                tmp.Add(i);
        }
        // The Full check above guarantees at least one free seat is in tmp.
        var index = ArrayUtility_.RandomElement(tmp);
        sitBits |= (1 << (index & 0x1f));
        param.sitIndex = index;

        // With offset 100, inc 90 and index 3, this gives 370 % 360 = 10.
        param.sitAngleOffset = (sitAngleOffset + (sitAngleInc * index)) % 360;
        return true;
    }

    private static List<int> tmp = new List<int>();

    public void Release(TrainMini.RoutineParam param)
    {
        sitBits &=  ~(1 << (param.sitIndex & 0x1f));
    }
    
    public bool Full { get { return sitBits == allSitBits; } }
    public bool Empty { get { return sitBits == 0; } }

    public bool HandshakeEnable { get; private set; }

    public void ResetSitParam()
    {
        // The integer Range excludes its maximum, so Limits is 1 to 4.
        Limits = UnityEngine.Random.Range(1, 5);
        sitBits = 0;
        // With Limits 3, this gives (1<<3)-1 = 7, which is bits 0 to 2.
        allSitBits = (1 << Limits) - 1;
        sitAngleOffset = UnityEngine.Random.Range(0, 360);
        this.velocity = ArrayUtility_.RandomElement(trainmini.trainVelocity) * Util.SelectRandom(1, -1);
        this.HandshakeEnable = Mathf.Abs(velocity) <= 30f && Util.Percent(trainmini.handShakePersent1);
        if (Util.Percent(50))
        {
            // 360 / Limits is integer division. The two branches differ only for Limits 1 to 3;
            // for example, Limits 2 gives 90 here and 180 in the other branch.
            sitAngleInc = Mathf.Min(90f, 360 / Limits);
        }
        else
        {
            sitAngleInc = 360 / Limits;
        }
    }

    void Awake()
    {
         defaultScales = sprites.Select(sprite => sprite.scale).ToArray();
        // Requires trainmini before ResetSitParam or any angle method uses it.
        trainmini = transform.parent.parent.GetComponent<TrainMini>();

        // The radius vector, turned around Y by firstAngle, is the car's position at angle zero.
        offset = (Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(trainmini.trainMoveRadius, 0, 0));
        slideObjects = layerObjects.ToArray();
        slideObjectPositions = slideObjects.Select(trans => trans.localPosition).ToArray();

    }

    private void _Slide(bool enable)
    {
        // Squashing depth to 0.2 pulls the layers together along z.
        var scale = enable ? new Vector3(1f, 1f, 0.2f) : Vector3.one;
        for (var i = 0; i < slideObjects.Length; ++i)
            slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale);
    }

    public void StartWork()
    {
        _Slide(false);
        // A car with no seats taken runs at a fixed 30.
        if (sitBits == 0)
            velocity = 30f;
    }

    public void StopWork()
    {
        if (counter.Count == 0)
            _Slide(true);
    }
    public void Enter(TrainMini.RoutineParam param)
    {
        // Duplicate entries and later riders return early, so the slide happens only on the first
        // arrival.
        if (!counter.Add(param) || counter.Count > 1)
            return;

        _Slide(false);
    }
    public void Leave(TrainMini.RoutineParam param)
    {
        if (!counter.Remove(param) || counter.Count != 0)
            return;

        _Slide(true);
    }

    // Use this for initialization
    void Start()
    {
        _SetImage(0);
        _Slide(true);
    }
    private TrainMini.ImageDef _GetImageDef(float angle)
    {
        var ret = 0;
        var defs = trainmini.defs;
        // Assumes defs is sorted by ascending angle. Angles outside the range clamp to the first
        // or last entry.
        if (angle < defs[0].angle)
        {
            ret = ret;
        }
        else if (defs[defs.Length - 1].angle < angle)
        {
            ret = defs.Length - 1;
        }
        else
        {
            for (int i = 1; i < defs.Length; ++i)
            {
                var a = defs[i - 1].angle;
                var b = defs[i].angle;
                if (angle < a || b < angle)
                    continue;
                // This picks the nearer neighbour. With a=0, b=90 and angle 50, 90 < 100 selects
                // i.
                if (a + b < angle + angle)
                {
                    ret = i;
                }
                else
                {
                    ret = i - 1;
                }
                break;
            }
        }
        return defs[ret];
    }


    public Vector3 GetTrainCenter()
    {
        return this.transform.localPosition + trainmini.trainCenterOffset + trainmini.transform.localPosition;
    }

    public class CharaInfo
    {
        public Vector3 position;
        public CharaAnime anime;
    }



    public CharaInfo GetCharaInfo(TrainMini.RoutineParam param)
    {
        var ret = new CharaInfo();

        
        // Uses trainAngle from Update, not the angle last passed to UpdateTransform.
        var angle = (trainAngle + param.sitAngleOffset) % 360;
        var def = _GetImageDef(angle);
        var eye = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
        var sitOffset = Vector3.Scale(eye * trainmini.charaSitOffset, trainmini.charaPositionScale);
        var sitPoint = sitOffset + transform.localPosition + trainmini.charaPositonOffset + trainmini.transform.localPosition + def.charaOffset;

        ret.anime = def.charaAnime;
        ret.position = sitPoint;
        return ret;
    }

    public Vector3 GetSitPoint(TrainMini.RoutineParam param)
    {
        // rotate is whatever the most recent UpdateTransform stored.
        var sitRotate = rotate * offset;
        var eye = trainmini.eyeRotate * Quaternion.AngleAxis((trainAngle + param.sitAngleOffset) % 360, Vector3.up);
        var sitOffset = eye * trainmini.charaSitOffset;
        return Vector3.Scale((sitOffset + sitRotate), trainmini.trainPositionScale) + trainmini.rotateCenter;
    }

    Quaternion rotate = Quaternion.identity;
    float trainAngle = 0;
    public void UpdateTransform(float angle)
    {
        rotate = trainmini.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
        this.transform.localPosition = Vector3.Scale(rotate * offset, trainmini.trainPositionScale) + trainmini.rotateCenter + trainmini.trainOffset;

        // The image follows trainAngle, while the position follows the angle argument.
        _SetImage(trainAngle);
    }

    // Update is called once per frame
    void Update()
    {
        trainAngle += Time.deltaTime * velocity * trainmini.VelocityPersent;
        // C# % keeps the sign of negative values, so adding 360 wraps reverse motion back into 0
        // to 360. This holds while a single frame's step stays above -360.
        trainAngle = ((trainAngle + 360) % 360);
    }

    TrainMini.ImageDef beforeDef;
    private void _SetImage(float angle)
    {
        TrainMini.ImageDef def = _GetImageDef(angle);

        // Reference equality skips all sprite work until the chosen definition changes.
        if ((object)beforeDef == (object)def)
            return;
        beforeDef = def;

        // A turned definition mirrors every sprite horizontally against its scale captured in
        // Awake.
        var scale = def.turned ?  new Vector2(-1, 1) : new Vector2(1, 1);
        for (int i = 0; i < sprites.Length; ++i)
        {
            var sprite = sprites[i];
            // imageName and position are indexed in parallel with sprites. An empty name hides
            // that sprite.
            if (string.IsNullOrEmpty(def.imageName[i]))
            {
                sprite.renderer.enabled = false;
            }
            else
            {
                sprite.renderer.enabled = true;
                sprite.scale = Vector2.Scale(scale, defaultScales[i]);
                sprite.transform.localPosition = def.position[i];
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(def.imageName[i]), false);
            }
        }
    }
}
