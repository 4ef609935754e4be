using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//
//  Tester.cs
//  大きなマップ作る時に使うやつ
//

public class Tester : MonoBehaviour {
	
	public static Tester sInstance;
	public int m_MapColumn;
	public int m_MapRow;
	public Vector2[] m_MapPoint;
	private GameObject[] m_BgList;
	public GameObject m_Bg;
	public GameObject m_MapDirectory;

	// Use this for initialization
	void Start () {
		Application.targetFrameRate =30;
		m_MapPoint = new Vector2[m_MapColumn * m_MapRow];
		m_BgList = new GameObject[m_MapColumn * m_MapRow];
		MapPointCreate ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void Awake()
	{
		sInstance = this;
	}
	
	public void MapPointCreate()
	{
		for (int i = 0; i < m_MapColumn; i++)
		{
			for (int j = 0; j < m_MapRow; j++) 
			{
				if(i == 1 || j == 1 || i == m_MapColumn - 2 || j == m_MapRow - 2)
				{
					float tmpPointX = (i + j) * Mathf.Sqrt(3) / 2;
					float tmpPointY = (i - j) * 0.5f;
					m_MapPoint[j + i * m_MapRow] = new Vector2(tmpPointX, tmpPointY);
					StartCoroutine(Test2(i, j));
				}
			}
		}
	}

	IEnumerator Test2(int i, int j)
	{
		yield return new WaitForSeconds(1f);
		m_BgList[j + i * m_MapRow] = Instantiate(m_Bg) as GameObject;
		m_BgList[j + i * m_MapRow].transform.localPosition = new Vector3(m_MapPoint[j + i * m_MapRow].x, m_MapPoint[j + i * m_MapRow].y, 0);
		m_BgList[j + i * m_MapRow].transform.parent = m_MapDirectory.transform;
		m_BgList[j + i * m_MapRow].transform.name = "MapChip" + (j + i * m_MapRow);
	}

	public static void CharaRandomWake()
	{

	}
}
