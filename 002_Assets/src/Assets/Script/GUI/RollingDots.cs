/*
 * Animates a loading indicator: each interval it shows one more of the grid's children, then hides
 * them all and starts again. Start caches the children and hides them. StartRoll and StopRoll turn
 * the animation on and off.
 */
using UnityEngine;

public class RollingDots : MonoBehaviour 
{
	public float m_fInterval = 0.5f;
	private float m_fStartTime = 0;

	private UIGrid m_pobjGrid;
	private Transform[] m_szChildren;
	private int index = 0;

	private bool m_bRolling = false;

	// Use this for initialization
	void Start () 
	{
		m_pobjGrid = GetComponentInChildren<UIGrid>();
		if (m_pobjGrid != null)
		{
			m_szChildren = new Transform[m_pobjGrid.transform.childCount];
			for (int i = 0; i < m_szChildren.Length; ++ i)
			{
				m_szChildren[i] = m_pobjGrid.transform.GetChild(i);
			}
		}

		StopRoll();

		m_fStartTime = Time.realtimeSinceStartup;
	}

	public void StartRoll()
	{
		m_bRolling = true;
		// The timer is not reset here, so the first dot can appear on the next frame if an
		// interval has already passed.
		index = 0;
	}

	public void StopRoll()
	{
		m_bRolling = false;
		index = 0;
		if (m_szChildren != null)
		{
			foreach(Transform obj in m_szChildren)
			{
				obj.gameObject.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!m_bRolling)
			return;

		if (m_szChildren == null || m_szChildren.Length == 0)
			return;

		if (Time.realtimeSinceStartup - m_fStartTime >= m_fInterval)
		{
			m_fStartTime = Time.realtimeSinceStartup;
			// Example: with 3 dots, the ticks show one, two, then three dots, then a tick hides
			// them all and the cycle repeats.
			if (index >= m_szChildren.Length)
			{
				foreach(Transform obj in m_szChildren)
				{
					obj.gameObject.SetActive(false);
				}
				index = 0;
				return;
			}

			m_szChildren[index].gameObject.SetActive(true);
			++ index;
		}
	}
}
