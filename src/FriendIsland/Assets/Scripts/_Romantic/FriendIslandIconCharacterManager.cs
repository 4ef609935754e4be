/*
 * Spawns CatCount cat characters on an island icon. They walk among shared move points and are
 * paused or resumed as the object is disabled or enabled.
 */
using UnityEngine;

public class FriendIslandIconCharacterManager : MonoBehaviour {
    [SerializeField]
    private GameObject nyankoPrefab;
    [SerializeField]
    private int CatCount;
    [SerializeField]
    public Vector3[] MovePoint;
    [SerializeField]
    private Vector3 MovePointOffset;
    [SerializeField]
    private Vector3 CatScale = Vector3.one;

    private Character[] characters;

	// Use this for initialization
	void Start () {
        // The offset is added into the serialized array in place, and every cat's RoutineParam
        // references this same array.
        for (int i = 0; i < MovePoint.Length; i++)
        {
            MovePoint[i] += MovePointOffset;
        }

        characters = new Character[this.CatCount];
        for (int i = 0; i < this.CatCount; i++)
        {
            GameObject nyankoObj = (GameObject)Instantiate(nyankoPrefab);
            Character chara = nyankoObj.GetComponent<Character>();

            CharacterState_IslandIcon.RoutineParam param = new CharacterState_IslandIcon.RoutineParam();
            param.MovePoint = this.MovePoint;
            // Integer Random.Range excludes the upper bound, so each cat starts at an index from 0
            // to Length-1.
            param.BeginPointIndex = Random.Range(0, this.MovePoint.Length);

            chara.transform.parent = this.transform;
            // A base scale of 0.3 is multiplied per axis by CatScale. Walk and run speeds are
            // multiplied by CatScale.x so motion keeps pace with size.
            chara.transform.localScale = Vector3.Scale(new Vector3(0.3f, 0.3f, 1f),CatScale);
            chara.transform.localPosition = Vector3.zero;
            chara.WalkSpeed *= CatScale.x;
            chara.RunningSpeed *= CatScale.x;

            chara.SetStartState(CharacterState.IslandIcon, param);
            characters[i] = chara;
        }
	}

    private void _SetActive(bool enable)
    {
        // On first activation OnEnable runs before Start, while characters is still null, so this
        // returns; Start then spawns the cats already running.
        if (characters == null)
        {
            return;
        }

        foreach (Character chara in characters)
        {
            if (enable)
            {
                chara.Restart();
            }
            else
            {
                chara.Stop();
            }
        }
    }
    void OnEnable()
    {
        _SetActive(true);
    }
    void OnDisable()
    {
        _SetActive(false);
    }

}
