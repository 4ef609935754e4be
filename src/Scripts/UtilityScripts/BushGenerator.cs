using UnityEngine;
using System.Collections.Generic;
using System;

public class BushGenerator : MonoBehaviour {

	/// <summary>
	/// Selects which weeds prefab a BushWeeds entry instantiates.
	/// </summary>
	public enum Type
	{
		WEEDS4,
		WEEDS5,
	}

	/// <summary>
	/// Weeds layout for one line, edited in the inspector. type, position and rotation are parallel
	/// lists read with the same index k, so position and rotation need at least as many entries as
	/// type.
	/// </summary>
	[System.Serializable]
	public class BushWeeds
	{
		public List<Type> type;
		public List<Vector3> position;
		public List<Vector3> rotation;
	}

	static string PREFAB_NAME     = "BushGenerator";
	/// <summary>
	/// The left side builds five lines and the right side four. m_BushWeeds is read at 0–4 for the
	/// left lines and 5–8 for the right, so it needs at least nine entries.
	/// </summary>
	static int    LEFT_LINE_COUNT = 5;
	static int    RIGHT_LINE_COUNT = 4;

	/// <summary>
	/// Grid steps in local units: moving along a row adds two to x and one to y.
	/// </summary>
	static int HEIGHT_OFFSET = 1;
	static int WIDTH_OFFSET = 2;

	[SerializeField] private GameObject m_Bush1;
	[SerializeField] private GameObject m_Bush2;
	[SerializeField] private GameObject m_Bush3;
	[SerializeField] private GameObject m_FieldRock;
	[SerializeField] private GameObject m_FieldTree1;
	[SerializeField] private GameObject m_FieldTree2;
	[SerializeField] private GameObject m_FieldTree3;
	[SerializeField] private GameObject m_Collider;
	[SerializeField] private BoxCollider m_ColliderBox;

	/// <summary>
	/// End pieces that go only into the last line of each side, at these local positions.
	/// </summary>
	[SerializeField] private GameObject m_BushListLastLeft;
	[SerializeField] private Vector3    m_BushListLastLeftPos;
	[SerializeField] private GameObject m_BushListLastRight;
	[SerializeField] private Vector3    m_BushListLastRightPos;

	[SerializeField] private GameObject m_BushWeeds4;
	[SerializeField] private GameObject m_BushWeeds5;

	/// <summary>
	/// Number of items in each row; it also scales the collider's position and width.
	/// </summary>
	[SerializeField] private int m_Height = 24;

	[SerializeField] private int m_LeftStartIndex = 25;
	[SerializeField] private int m_RightStartIndex = 30;

	/// <summary>
	/// Local origin of each side's grid.
	/// </summary>
	[SerializeField] private Vector2 m_StartPosLeft = Vector2.zero;
	[SerializeField] private Vector2 m_StartPosRight = Vector2.zero;

	[SerializeField] private List<BushWeeds> m_BushWeeds = new List<BushWeeds>();

	/// <summary>
	/// Cell indices drawn as a rock instead of a bush. This list is checked before TREE1, TREE2 and
	/// TREE3, so an index that sits in more than one list takes the first match.
	/// </summary>
	static List<int> ROCK = new List<int> {
		963, 969, 991, 994, 1025, 1088, 1116, 1171, 1179, 1266, 1299, 1353, 1380, 1384, 1387, 1471, 1503, 1506, 1530, 1534, 1562, 1599, 1625, 1651, 1658,
		1009, 1032, 1124, 1187, 1190, 1211, 1271, 1309, 1362, 1395, 1399, 1451, 1458, 1513, 1575, 1632, 1637,
		980, 986, 1014, 1048, 1102, 1135, 1138, 1164, 1227, 1281, 1314, 1348, 1376, 1402, 1434, 1438, 1496, 1522, 1527, 1554, 1585, 1588, 1641, 1644, 1677
	};

	static List<int> TREE1 = new List<int> {
		984, 999, 1011, 1018, 1038, 1055, 1104, 1108, 1165, 1204, 1206, 1389, 1391, 1397, 1436, 1459, 1462, 1528, 1551, 1569, 1572, 1610, 1634, 1636, 1650, 1661, 1671, 1676
	};

	static List<int> TREE2 = new List<int> {
		961, 972, 993, 995, 1016, 1027, 1061, 1110, 1143, 1156, 1160, 1192, 1197, 1249, 1310, 1378, 1382, 1385, 1404, 1424, 1507, 1524, 1535, 1548, 1556, 1617, 1652
	};

	static List<int> TREE3 = new List<int> {
		1072, 1082, 1094, 1117, 1149, 1209, 1231, 1245, 1254, 1258, 1272, 1335, 1350, 1357, 1372, 1470, 1473, 1482, 1509, 1515, 1561, 1595, 1614, 1657
	};

	/// <summary>
	/// The left containers are created first, so they come before the right ones among the
	/// children.
	/// </summary>
	public void GenerateBush()
	{
		GenerateLeft();
		GenerateRight();
	}

	private void GenerateLeft()
	{
		// bush / field group
		for( int i = 0; i < LEFT_LINE_COUNT; i++ )
		{
			// Empty container that holds every object in this line, placed at this object's
			// origin.
			GameObject backet = new GameObject();
			backet.name = "BushList" + (i + m_LeftStartIndex).ToString();
			backet.transform.parent = this.transform;
			backet.transform.localPosition = Vector3.zero;

			for( int j = 0; j < m_Height; j++ )
			{
				GameObject bush;
				// The cell index steps by 30 along the row and by -2 per line. For example, i=0,
				// j=0 gives 969, which is in ROCK, so that cell becomes a rock; i=1, j=0 gives
				// 967, which is in no list, so it becomes a random bush.
				int currentIndex = 969 + i * -2 + j * 30;
				if( ROCK.Contains(currentIndex) )
				{
					bush = _GenerateFieldRock(i);
				}
				else if( TREE1.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree1(i);
				}
				else if( TREE2.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree2(i);
				}
				else if( TREE3.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree3(i);
				}
				else
				{
					bush = _GenerateBush(i);
				}

				bush.transform.parent = backet.transform;

				// Each item moves +2 x and +1 y along the row, and each line shifts by -4 x and +2
				// y. For example, i=1, j=2 lands exactly 4 units above the start.
				float x = m_StartPosLeft.x + i * -2 * WIDTH_OFFSET + j * WIDTH_OFFSET;
				float y = m_StartPosLeft.y + i * 2 * HEIGHT_OFFSET + j * HEIGHT_OFFSET;
				// z is y plus one, so depth grows with height on screen.
				float z = y + 1.0f;

				bush.transform.localPosition = new Vector3(x, y, z);
				// Removes the "(Clone)" suffix that Instantiate adds, so the hierarchy shows
				// prefab names.
				bush.name = bush.name.Replace("(Clone)", string.Empty);
			}

			// The second row sits half a line step away: two units left and one up, with base
			// index 968 instead of 969.
			for( int j = 0; j < m_Height; j++ )
			{
				GameObject bush;
				int currentIndex = 968 + i * -2 + j * 30;
				if( ROCK.Contains(currentIndex) )
				{
					bush = _GenerateFieldRock(i);
				}
				else if( TREE1.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree1(i);
				}
				else if( TREE2.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree2(i);
				}
				else if( TREE3.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree3(i);
				}
				else
				{
					bush = _GenerateBush(i);
				}

				bush.transform.parent = backet.transform;

				float x = m_StartPosLeft.x + (i * -2 - 1) * WIDTH_OFFSET + j * WIDTH_OFFSET;
				float y = m_StartPosLeft.y + (i * 2 + 1) * HEIGHT_OFFSET + j * HEIGHT_OFFSET;
				float z = y + 1.0f;

				bush.transform.localPosition = new Vector3(x, y, z);
				bush.name = bush.name.Replace("(Clone)", string.Empty);
			}

			GameObject collider = (GameObject)Instantiate(m_Collider);
			collider.transform.parent = backet.transform;
			float xC = m_StartPosLeft.x + m_Height + i * -2 * WIDTH_OFFSET;
			float yC = m_StartPosLeft.y + (m_Height / 2 + HEIGHT_OFFSET* 2) + i * 2 * HEIGHT_OFFSET;
			collider.transform.localPosition = new Vector3(xC, yC, 0.0f);
			collider.name = collider.name.Replace("(Clone)", string.Empty);
			BoxCollider boxCollider = collider.GetComponent<BoxCollider>();
			// The width grows with the row length: 24 items give 24 × 2.33 = 55.92.
			boxCollider.size = new Vector3( m_Height * 2.33f, 4.0f, 10.0f );

			// Only the last left line (i == 4) gets the end piece, named "BushListLast".
			if( i == LEFT_LINE_COUNT - 1 )
			{
				GameObject goLast = (GameObject)Instantiate(m_BushListLastLeft);
				goLast.transform.parent = backet.transform;
				goLast.transform.localPosition = m_BushListLastLeftPos;
				goLast.name = "BushListLast";
			}

			// Each entry k places one weeds prefab at position[k] with Euler rotation[k], and
			// every one is named "BushWeeds".
			BushWeeds data = m_BushWeeds[i];

			for( int k = 0; k < data.type.Count; k++ )
			{
				GameObject go = null;
				switch(data.type[k])
				{
					case Type.WEEDS4:	go = (GameObject)Instantiate(m_BushWeeds4); break;
					case Type.WEEDS5:	go = (GameObject)Instantiate(m_BushWeeds5); break;
				}
				go.transform.parent = backet.transform;
				go.transform.localPosition = data.position[k];
				go.transform.localRotation = Quaternion.Euler(data.rotation[k]);
				go.transform.name = "BushWeeds";
			}
		}
	}

	/// <summary>
	/// Mirrors GenerateLeft. Lines advance by +4 x and -2 y, base indices 981 and 982 step +2 per
	/// line, and the second row shifts right and down instead of left and up.
	/// </summary>
	private void GenerateRight()
	{
		// bush / field group
		for( int i = 0; i < RIGHT_LINE_COUNT; i++ )
		{
			GameObject backet = new GameObject();
			backet.name = "BushList" + (i + m_RightStartIndex).ToString();
			backet.transform.parent = this.transform;
			backet.transform.localPosition = Vector3.zero;

			for( int j = 0; j < m_Height; j++ )
			{
				GameObject bush;
				// For example, i=0, j=0 gives 981, which is in no list, so it becomes a bush; i=0,
				// j=1 gives 1011, which is in TREE1.
				int currentIndex = 981 + i * 2 + j * 30;
				if( ROCK.Contains(currentIndex) )
				{
					bush = _GenerateFieldRock(i);
				}
				else if( TREE1.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree1(i);
				}
				else if( TREE2.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree2(i);
				}
				else if( TREE3.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree3(i);
				}
				else
				{
					bush = _GenerateBush(i);
				}

				bush.transform.parent = backet.transform;

				float x = m_StartPosRight.x + i * 2 * WIDTH_OFFSET + j * WIDTH_OFFSET;
				float y = m_StartPosRight.y + i * -2 * HEIGHT_OFFSET + j * HEIGHT_OFFSET;
				float z = y + 1.0f;

				bush.transform.localPosition = new Vector3(x, y, z);
				bush.name = bush.name.Replace("(Clone)", string.Empty);
			}

			for( int j = 0; j < m_Height; j++ )
			{
				GameObject bush;
				int currentIndex = 982 + i * 2 + j * 30;
				if( ROCK.Contains(currentIndex) )
				{
					bush = _GenerateFieldRock(i);
				}
				else if( TREE1.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree1(i);
				}
				else if( TREE2.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree2(i);
				}
				else if( TREE3.Contains(currentIndex) )
				{
					bush = _GenerateFieldTree3(i);
				}
				else
				{
					bush = _GenerateBush(i);
				}

				bush.transform.parent = backet.transform;

				float x = m_StartPosRight.x + (i * 2 + 1) * WIDTH_OFFSET + j * WIDTH_OFFSET;
				float y = m_StartPosRight.y + (i * -2 - 1) * HEIGHT_OFFSET + j * HEIGHT_OFFSET;
				float z = y + 1.0f;

				// Writes each second-row position to the console.
				Debug.Log( x + " " + y );

				bush.transform.localPosition = new Vector3(x, y, z);
				bush.name = bush.name.Replace("(Clone)", string.Empty);
			}

			GameObject collider = (GameObject)Instantiate(m_Collider);
			collider.transform.parent = backet.transform;
			float xC = m_StartPosRight.x + m_Height + i * 2 * WIDTH_OFFSET + WIDTH_OFFSET;
			float yC = m_StartPosRight.y + (m_Height / 2 + HEIGHT_OFFSET * 2) + i * -2 * HEIGHT_OFFSET - HEIGHT_OFFSET;
			collider.transform.localPosition = new Vector3(xC, yC, 0.0f);
			collider.name = collider.name.Replace("(Clone)", string.Empty);
			BoxCollider boxCollider = collider.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3( m_Height * 2.33f, 4.0f, 10.0f );

			if( i == RIGHT_LINE_COUNT - 1 )
			{
				GameObject goLast = (GameObject)Instantiate(m_BushListLastRight);
				goLast.transform.parent = backet.transform;
				goLast.transform.localPosition = m_BushListLastRightPos;
				goLast.name = "BushListLast";
			}

			BushWeeds data = m_BushWeeds[i + LEFT_LINE_COUNT];

			for( int k = 0; k < data.type.Count; k++ )
			{
				GameObject go = null;
				switch(data.type[k])
				{
					case Type.WEEDS4:	go = (GameObject)Instantiate(m_BushWeeds4); break;
					case Type.WEEDS5:	go = (GameObject)Instantiate(m_BushWeeds5); break;
				}
				go.transform.parent = backet.transform;
				go.transform.localPosition = data.position[k];
				go.transform.localRotation = Quaternion.Euler(data.rotation[k]);
				go.transform.name = "BushWeeds";
			}
		}
	}


	private GameObject _GenerateBush( int index )
	{
		GameObject retValue = null;
		switch(UnityEngine.Random.Range(0, 3))
		{
			case 0:	retValue = (GameObject)Instantiate(m_Bush1); break;
			case 1: retValue = (GameObject)Instantiate(m_Bush2); break;
			case 2:	retValue = (GameObject)Instantiate(m_Bush3); break;
		}
		if( index == 0 )
		{
			exSprite sprite = retValue.GetComponent<exSprite>();
			sprite.color = Color.white;
		}

		return retValue;
	}

	/// <summary>
	/// Returns one of the three tree prefabs, chosen uniformly at random, with no tint applied.
	/// </summary>
	private GameObject GenerateTree()
	{
		GameObject retValue = null;
		switch(UnityEngine.Random.Range(0, 3))
		{
			case 0:	retValue = (GameObject)Instantiate(m_FieldTree1); break;
			case 1: retValue = (GameObject)Instantiate(m_FieldTree2); break;
			case 2:	retValue = (GameObject)Instantiate(m_FieldTree3); break;
		}
		return retValue;
	}

	private GameObject _GenerateFieldRock(int index)
	{
		GameObject go = (GameObject)Instantiate(m_FieldRock);
		if( index == 0 )
		{
			foreach (Transform child in go.transform) {
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = Color.white;
			}
		}
		return go;
	}

	/// <summary>
	/// Same as _GenerateFieldRock, using the first tree prefab.
	/// </summary>
	private GameObject _GenerateFieldTree1(int index)
	{
		GameObject go = (GameObject)Instantiate(m_FieldTree1);
		if( index == 0 )
		{
			foreach (Transform child in go.transform) {
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = Color.white;
			}
		}
		return go;
	}

	/// <summary>
	/// Same as _GenerateFieldRock, using the second tree prefab.
	/// </summary>
	private GameObject _GenerateFieldTree2(int index)
	{
		GameObject go = (GameObject)Instantiate(m_FieldTree2);
		if( index == 0 )
		{
			foreach (Transform child in go.transform) {
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = Color.white;
			}
		}
		return go;
	}

	/// <summary>
	/// Same as _GenerateFieldRock, using the third tree prefab.
	/// </summary>
	private GameObject _GenerateFieldTree3(int index)
	{
		GameObject go = (GameObject)Instantiate(m_FieldTree3);
		if( index == 0 )
		{
			foreach (Transform child in go.transform) {
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = Color.white;
			}
		}
		return go;
	}
}
