/*
 * Plays the sweep animation of the tower. Each frame it raises m_objFloors by m_fSpeed times the
 * real time since the previous frame. When the next anchor in m_pos rises to m_fThreashold in
 * world height, m_objperson moves onto that anchor. Once the floors reach local height 1920, it
 * destroys its own object and calls AniOver on the DungeonMain two levels up.
 */
using UnityEngine;

public class AniFloor : MonoBehaviour
{
    public GameObject m_objFloors;
    public GameObject m_objperson;
    public float m_fThreashold;
    /// <summary>
    /// Real time of the previous frame, so the scroll does not follow Time.timeScale.
    /// </summary>
    float m_fSTime = 0f;

    
    public GameObject[] m_pos = new GameObject[19];
    public float m_fSpeed = 160f;

    /// <summary>
    /// Next anchor to take the person; it starts at 1 because Start already placed the person on
    /// m_pos[0].
    /// </summary>
    int index = 1;

    bool m_bFinish = false;

    // Use this for initialization
    void Start ()
    {
        m_fSTime = Time.realtimeSinceStartup;
        m_objperson.transform.parent = m_pos[0].transform;
        m_objperson.transform.localScale = Vector3.one;
        m_objperson.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
	
	// Update is called once per frame
	void Update ()
    {
        float fTime = Time.realtimeSinceStartup - m_fSTime;
        m_fSTime = Time.realtimeSinceStartup;

        if(m_bFinish)
        {
            return;
        }

        if(index < m_pos.Length)
        {
            if(m_pos[index].transform.position.y >= m_fThreashold)
            {
                m_objperson.transform.parent = m_pos[index].transform;
                m_objperson.transform.localScale = Vector3.one;
                m_objperson.transform.localPosition = new Vector3(0f, 0f, 0f);

                // On odd anchors, every Effect under the person is destroyed after the handover.
                if(index % 2 != 0)
                {
                    Effect[] obj = m_objperson.transform.GetComponentsInChildren<Effect>();
                    foreach(Effect effect in obj)
                    {
                        GameObject.Destroy(effect.transform.gameObject);
                    }
                }
                index++;
            }
        }

        // The rise is speed times frame time: at 160 and a 0.5 s frame, the floors go up 80 units.
        m_objFloors.transform.localPosition = new Vector3(m_objFloors.transform.localPosition.x, m_objFloors.transform.localPosition.y + (m_fSpeed * fTime), m_objFloors.transform.localPosition.z);
        if(m_objFloors.transform.localPosition.y >= 1920f)
        {
            m_bFinish = true;
            GameObject.Destroy(this.gameObject);
            // Destroy only takes effect at the end of the frame, so the parent chain can still be
            // read here.
            transform.parent.transform.parent.GetComponent<DungeonMain>().AniOver();
        }
	}
}
