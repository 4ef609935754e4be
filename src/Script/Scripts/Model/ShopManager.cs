using UnityEngine;


//店のスキル管理
public class ShopManager : MonoBehaviour {

}
