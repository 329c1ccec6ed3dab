/*
 * Shows the ChopShop ranking as a scrolling list that holds only ten reusable row objects. OnLoad,
 * OnClickTop and OnClickMyRank each request a ranking page, and OnAckGetRank rebuilds the ten rows
 * from the returned "rankList". Update then watches the panel's Y position and moves rows from one
 * end of the list to the other, giving each moved row a new index and new data, so the list can
 * scroll through more entries than there are rows.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ChopShopRankInterface : MonoBehaviour {

	public UIGrid m_objGrids;
	public GameObject m_objChopShopRankItem;
	/// <summary>
	/// Records in display order. Each record pairs a row object with the list index it shows, and
	/// the indices stay consecutive.
	/// </summary>
	private ChopShopRankItem m_objSelectRecord;
	
	private class Item {
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	};
	private List<Item> m_objRecords = new List<Item>();

	private UIDraggablePanel m_objDraggablePanel;
	private UIPanel m_objPanel;

	private JsonData m_JsData;
	
	/// <summary>
	/// Panel Y right after a rebuild, which is the origin for the scroll offset in Update.
	/// </summary>
	private float m_fOrignalY;
	/// <summary>
	/// Panel Y seen in the previous frame, which gives the scroll direction.
	/// </summary>
	private float m_fLastY;

	private string m_strSelectUdid;

	void OnLoad(UISystem.LoadOperation op) {
		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

		// Loading stays flagged until OnAckGetRank calls OnLoadOK, on success or on failure.
		op.bInLoading = true;
		WWWForm form = new WWWForm ();
		form.AddField ("Amount", "100");
		form.AddField ("StartRank", "1");
		HttpClient.Instance.Request ("devoteMazeActivity.php?do=GetRandList", form, OnAckGetRank);
	}

	void OnAckGetRank (Response res) {
		// A failed request ends the loading state and leaves this screen.
		if (res.NetError || !res.Success) {
			UISystem.Instance.OnLoadOK (gameObject);
			UISystem.Instance.Backward (gameObject);
			return;
		}
		DebugLog.Log (res.ToJson ());
		
		if (m_objRecords.Count != 0) {
			for (int i = 0; i < m_objRecords.Count; i++) {
				// Old rows come from an earlier request. Destroy removes them only at the end of
				// the frame, so they are detached here to keep Reposition below from laying them
				// out.
				Object.Destroy (m_objRecords [i].m_pobjGameObject);
			}
			m_objRecords.Clear ();
			m_objGrids.gameObject.transform.DetachChildren ();
		}
		m_strSelectUdid = null;
		m_JsData = res.Data ["rankList"];
		// Exactly ten rows are built whatever the list length. Rows past the end of the data are
		// hidden but kept so Update can reuse them.
		for (int i = 0; i < 10; i++) {
			GameObject temp = Object.Instantiate(m_objChopShopRankItem) as GameObject;
			temp.transform.parent = m_objGrids.transform;
			temp.transform.localPosition = new Vector3 (0, 0, 0);
			temp.transform.localScale = Vector3.one;
			temp.name = i.ToString ("000");
			if (i < res.Data["rankList"].Count) {
				temp.GetComponent<ChopShopRankItem>().Init(res.Data["rankList"][i], this.gameObject);
			}
			else {
				temp.SetActive(false);
			}

			Item item = new Item ();
			item.m_n32Index = i;
			item.m_pobjGameObject = temp;
			m_objRecords.Add (item);
		}
		m_objGrids.Reposition ();
		m_objDraggablePanel.transform.localPosition = new Vector3 (0, 70.3f, 0);
		// Resets the scroll position and clip offset to the top, so the stored Y values below
		// match a list that starts at index 0.
		m_objPanel.clipRange = new Vector4 (0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);

		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
		UISystem.Instance.OnLoadOK (gameObject);
	}

	void Update () {
		// Recycling needs at least two records, because each move reads the opposite end of the
		// list.
		if (m_objRecords.Count < 2) {
			return ;
		}
		int index = 0;

		if (m_fLastY < m_objPanel.transform.localPosition.y) {
			float y = m_objPanel.transform.localPosition.y - m_fOrignalY;
			// Example with a cell height of 100: scrolling 500 up gives 5, minus 2 gives 3. The
			// first rows move to the end until the first index is 3, so indices 0..9 become 3..12.
			index = (int)(y / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			index -= 2;
			while (m_objRecords[0].m_n32Index < index) {
				Item first = m_objRecords[0];
				m_objRecords.RemoveAt (0);
				first.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
				m_objRecords.Add (first);
				// Rows are placed by index, so row 12 goes to Y -1200. An index outside the data
				// hides the row instead of giving it data.
				first.m_pobjGameObject.transform.localPosition = new Vector3(0, -first.m_n32Index * m_objGrids.cellHeight, 0);
				if (first.m_n32Index >= m_JsData.Count || first.m_n32Index < 0) {
					first.m_pobjGameObject.SetActive(false);
				}
				else {
					first.m_pobjGameObject.SetActive(true);
					first.m_pobjGameObject.GetComponent<ChopShopRankItem>().Init(m_JsData[first.m_n32Index], gameObject);
				}
			}
		} else if (m_fLastY > m_objPanel.transform.localPosition.y) {
			float y = m_objPanel.transform.localPosition.y - m_fOrignalY;
			index = (int)(y / m_objGrids.cellHeight);
			m_fLastY = m_objPanel.transform.localPosition.y;
			index -= 2;
			// The ten-row window ends at the top index plus 10, and rows past it move back to the
			// front with the first index minus 1.
			index += 10;
			while (m_objRecords[m_objRecords.Count - 1].m_n32Index > index) {
				Item first = m_objRecords[m_objRecords.Count - 1];
				m_objRecords.RemoveAt (m_objRecords.Count - 1);
				first.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert (0, first);
				first.m_pobjGameObject.transform.localPosition = new Vector3(0, -first.m_n32Index * m_objGrids.cellHeight, 0);
				if (first.m_n32Index >= m_JsData.Count || first.m_n32Index < 0) {
					first.m_pobjGameObject.SetActive(false);
				}
				else {
					first.m_pobjGameObject.SetActive(true);
					first.m_pobjGameObject.GetComponent<ChopShopRankItem>().Init(m_JsData[first.m_n32Index], gameObject);
				}
			}
		}
		// Stored every frame, so the next frame compares against the current position.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}

	private void OnClickBack() {
		UISystem.Instance.Backward (gameObject);
	}

	private void OnClickTop() {
		WWWForm form = new WWWForm ();
		form.AddField ("Amount", "100");
		form.AddField ("StartRank", "1");
		HttpClient.Instance.Request ("devoteMazeActivity.php?do=GetRandList", form, OnAckGetRank);
		UISystem.Instance.ShowLoading(this.gameObject);
	}

	private void OnClickMyRank() {
		WWWForm form = new WWWForm ();
		form.AddField ("Amount", "100");
		// StartRank is not sent here, unlike OnClickTop; the reply is handled by the same rebuild.
		HttpClient.Instance.Request ("devoteMazeActivity.php?do=GetMyRandList", form, OnAckGetRank);
		UISystem.Instance.ShowLoading(this.gameObject);
	}

	private void OnClickAwards() {
		UISystem.Instance.CreateLayer("ChopShop/ChopShopRankAwardInterface", null);
	}
}
