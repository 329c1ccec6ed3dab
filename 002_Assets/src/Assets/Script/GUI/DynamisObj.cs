/*
 * Recycles a pool of ten clones of a prefab row to show a JSON array in a scrolling grid. Init
 * destroys any earlier rows, scrolls back to the top, clones ten rows and fills each one through
 * the callback or hides it. Update compares the panel's y with its y on the last frame. On upward
 * movement it moves rows from the front of the list to the back; on downward movement it moves
 * them from the back to the front, then places and refills each moved row. Init must run first,
 * because Update reads the panel and the rows that Init sets up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class DynamisObj : MonoBehaviour {

	/// <summary>
	/// Fills one row from one array element; if it is not set, Init hides every row.
	/// </summary>
	public delegate void CreateObjCallback(GameObject obj, JsonData data);
	public CreateObjCallback m_CreateObjCallback;

	class Item
	{
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	}

	/// <summary>
	/// Panel y just after Init; the offset from it, divided by cellHeight, gives the top visible
	/// row.
	/// </summary>
	private float m_fOrignalY;
	private float m_fLastY;
	private UIPanel m_objPanel;
	private UIDraggablePanel m_objDraggablePanel;
	private List<Item> m_objRecords = new List<Item>();

	public GameObject m_objTarget;
	public UIGrid m_objGrids;
	private JsonData m_JsData;

	//--
	public void Init(JsonData data)
	{
		m_JsData = data;

		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

		if (m_objRecords.Count != 0)
		{
			for (int i = 0; i < m_objRecords.Count; ++ i)
			{
				GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
			}

			m_objGrids.transform.DetachChildren();
			m_objRecords.Clear();
			m_objGrids.gameObject.transform.DetachChildren();
		}

		// Shifts by minus its own y, so the scroll view is back at y zero before new rows are laid
		// out.
		m_objDraggablePanel.MoveRelative(new Vector3(0, -m_objDraggablePanel.transform.localPosition.y, 0));

		for (int i = 0; i < 10; ++ i)
		{
			GameObject obj = Instantiate(m_objTarget) as GameObject;
			obj.name = i.ToString("000");
			obj.transform.parent = m_objGrids.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0, 0, 0);

			// Rows past the end of the array, or rows for data that is not an array, are hidden.
			if (m_JsData != null && m_JsData.IsArray && i < m_JsData.Count && m_CreateObjCallback != null)
			{
				m_CreateObjCallback(obj, m_JsData[i]);
			}
			else
			{
				obj.SetActive(false);
			}

			Item item = new Item();
			item.m_n32Index = i;
			item.m_pobjGameObject = obj;
			m_objRecords.Add(item);
		}

		m_objGrids.Reposition();

		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY =  m_objPanel.transform.localPosition.y;
	}

	public void Clear()
	{
		if (m_objRecords.Count != 0)
		{
			for (int i = 0; i < m_objRecords.Count; ++i)
			{
				GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
			}

			m_objRecords.Clear();
			m_objGrids.gameObject.transform.DetachChildren();
		}
		m_objGrids.Reposition();
	}

	private void Update()
	{
		// Recycling reads both ends of the list, so it needs at least two rows.
		if (m_objRecords.Count < 2)
		{
			return;
		}

		int CurShowIndex;

		if (m_fLastY < m_objPanel.transform.localPosition.y)
		{
			float Delta = m_objPanel.transform.localPosition.y - m_fOrignalY;
			// For example, with cellHeight 100 and an offset of 450 this gives 4, then 2 after the
			// line below, so rows 0 and 1 become rows 10 and 11.
			CurShowIndex = (int)(Delta / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;

			CurShowIndex -= 2;
			while (m_objRecords[0].m_n32Index < CurShowIndex)
			{
				Item item = m_objRecords[0];
				m_objRecords.RemoveAt(0);

				item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
				m_objRecords.Add(item);

				// Places the row directly by its index rather than calling Reposition.
				item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);
				if (m_JsData == null || item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
				{
					item.m_pobjGameObject.SetActive(false);
				}
				else
				{
					item.m_pobjGameObject.SetActive(true);

					if (m_CreateObjCallback != null)
					{
						m_CreateObjCallback.Invoke(item.m_pobjGameObject, m_JsData[item.m_n32Index]);
					}

                    runeInfoPanel info = item.m_pobjGameObject.GetComponent<runeInfoPanel>();
				}
			}
		}
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
		{
			float Delta = m_objPanel.transform.localPosition.y - m_fOrignalY;
			CurShowIndex = (int)(Delta / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;

			CurShowIndex -= 2;
			// Plus 10 gives the highest index kept; each row above it gets the index one below the
			// first row and moves to the front.
			CurShowIndex += 10;
			while (m_objRecords[m_objRecords.Count-1].m_n32Index > CurShowIndex)
			{
				Item item = m_objRecords[m_objRecords.Count - 1];
				m_objRecords.RemoveAt(m_objRecords.Count - 1);

				item.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert(0, item);

				item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);

				if (m_JsData == null || item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
				{
					item.m_pobjGameObject.SetActive(false);
				}
				else
				{
					item.m_pobjGameObject.SetActive(true);

					if (m_CreateObjCallback != null)
					{
						m_CreateObjCallback.Invoke(item.m_pobjGameObject, m_JsData[item.m_n32Index]);
					}

                    runeInfoPanel info = item.m_pobjGameObject.GetComponent<runeInfoPanel>();
                }
			}
		}

		// Stores this frame's y so the next frame reacts only to new movement.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}



}
