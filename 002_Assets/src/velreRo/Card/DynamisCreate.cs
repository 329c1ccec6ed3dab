/*
 * Uses a pool of ten row objects to show a JSON list of any length inside a scrolling panel. Init
 * rebuilds the pool, sends Init to each row whose index falls inside the data, hides the rest, and
 * records the panel's starting height. Update compares the panel's height with the last recorded
 * one and moves rows from one end of the pool to the other. Each moved row gets a new index,
 * position and data, so only ten rows are ever kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamisCreate : MonoBehaviour {
	private float m_fOrignalY;
	private float m_fLastY;
	
	private UIPanel m_objPanel;
	private UIDraggablePanel m_objDraggablePanel;
	public GameObject m_objTarget;
	public UIGrid m_objGrids;
	
	/// <summary>
	/// Pairs a pooled row with the data index it shows. The list stays in index order, with
	/// consecutive indices from front to back.
	/// </summary>
	class Item
	{
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	}
	
	private List<Item> m_objRecords = new List<Item>();
	LitJson.JsonData m_JsData;
	
	public void Init( LitJson.JsonData data)
	{
		m_JsData = data;
		
		// The grid's parent must carry UIDraggablePanel and UIPanel, because the panel's position
		// drives the recycling.
		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
		
		if (m_objRecords.Count != 0)
		{
			for (int i = 0; i < m_objRecords.Count; ++i)
				GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
			m_objRecords.Clear();
			m_objGrids.gameObject.transform.DetachChildren();
		}
		
		for (int i = 0; i < 10; ++i)
		{
			GameObject obj = GameObject.Instantiate(m_objTarget) as GameObject;
			obj.name = i.ToString("000");
			obj.transform.parent = m_objGrids.gameObject.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3( 0,  0,  0);
			
			// Rows beyond the data count are still created but hidden, so the pool holds ten rows
			// even for short lists.
			if (i < data.Count)
			{
				obj.SendMessage("Init",data[i]);
			}
			else
			{
				obj.SetActive(false);
			}
			
			Item t = new Item();
			t.m_n32Index = i;
			t.m_pobjGameObject = obj;
			m_objRecords.Add(t);
		}
		
		m_objGrids.Reposition();
		
		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
	}
	
	void Update()
	{
		// Stops while the pool is still empty before Init.
		if (m_objRecords.Count < 2)
			return;
		
		int n32MinIndex;
		if (m_fLastY < m_objPanel.transform.localPosition.y)
		{
			// Scrolling up with cellHeight 100 and the panel 450 above its start gives first
			// visible index 4. Keeping two rows of margin makes that 2, so the rows with index 0
			// and 1 move to the back as 10 and 11.
			float fDist = m_objPanel.transform.localPosition.y - m_fOrignalY;
			
			n32MinIndex = ((int)(fDist / m_objGrids.cellHeight));
			
			m_fLastY = m_objPanel.transform.localPosition.y;
			n32MinIndex -= 2;
			
			while (m_objRecords[0].m_n32Index < n32MinIndex)
			{
				Item t;
				
				t = m_objRecords[0];
				m_objRecords.RemoveAt(0);
				
				t.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
				m_objRecords.Add(t);
				
				// Each row sits at minus index times cellHeight, so index 10 with cellHeight 100
				// lands at y -1000.
				t.m_pobjGameObject.transform.localPosition = new Vector3(0, -t.m_n32Index * m_objGrids.cellHeight, 0);
				
				// Indices outside the data, including negatives when scrolling back past the
				// start, are hidden instead of filled.
				if (t.m_n32Index >= m_JsData.Count || t.m_n32Index < 0)
				{
					t.m_pobjGameObject.SetActive(false);
				}
				else
				{
					t.m_pobjGameObject.SetActive(true);
					t.m_pobjGameObject.SendMessage("Init",m_JsData[t.m_n32Index]);
					runeInfoPanel item = t.m_pobjGameObject.GetComponent<runeInfoPanel>();
					
				}
			}
		}
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
		{
			
			// Scrolling down, the highest index kept is the first visible index minus two plus
			// ten. At 150, that is 1 - 2 + 10 = 9, so rows above 9 move to the front with indices
			// below the current first one.
			float fDist = m_objPanel.transform.localPosition.y - m_fOrignalY;
			
			n32MinIndex = ((int)(fDist / m_objGrids.cellHeight));
			
			m_fLastY = m_objPanel.transform.localPosition.y;
			n32MinIndex -= 2;
			n32MinIndex += 10;
			
			while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32MinIndex)
			{
				Item t;
				
				t = m_objRecords[m_objRecords.Count - 1];
				m_objRecords.RemoveAt(m_objRecords.Count - 1);
				
				t.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert(0, t);
				
				t.m_pobjGameObject.transform.localPosition = new Vector3(0, -t.m_n32Index * m_objGrids.cellHeight, 0);
				
				if (t.m_n32Index >= m_JsData.Count || t.m_n32Index < 0)
				{
					t.m_pobjGameObject.SetActive(false);
				}
				else
				{
					t.m_pobjGameObject.SetActive(true);
					t.m_pobjGameObject.SendMessage("Init",m_JsData[t.m_n32Index]);
					runeInfoPanel item = t.m_pobjGameObject.GetComponent<runeInfoPanel>();
				}
			}
		}
		
		// Records the position even when no row moved, so the next frame compares against it.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}
}
