/*
 * Every m_Time seconds sets all target objects to the opposite of the first target's active state,
 * so the set switches on and off together.
 */
using UnityEngine;

public class ObjectActiveTimer : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_TargetObject;
    [SerializeField]
    private float m_Time;

    private float m_DeltTime;

    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        m_DeltTime += Time.deltaTime;

        if (m_DeltTime > m_Time)
        {
            // Element 0 decides the state for all and is read without a null check, so it must be
            // assigned.
            TargetObjectActiveSelf(!m_TargetObject[0].activeSelf);

            m_DeltTime = 0;
        }
	}

    private void TargetObjectActiveSelf(bool active)
    {
        for (int i = 0; i < m_TargetObject.Length; i++)
        {
            if (m_TargetObject[i] != null)
            {
                m_TargetObject[i].SetActive(active);
            }
        }
    }
}
