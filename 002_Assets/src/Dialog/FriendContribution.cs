/*
 * Shows the player's friends with their contribution points in a scrolling list that reuses a
 * fixed pool of ten rows. OnLoad starts the list request, and OnAckGetFriendsContribute fills the
 * count label, builds the pool and stores the full list in m_JsData. As the panel is dragged,
 * Update moves rows that have left view to the other end of the pool and re-initialises them from
 * m_JsData. Refresh repeats the request, so the pool is rebuilt after points are collected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class FriendContribution : MonoBehaviour {

	public GameObject m_objFriendPanel;
	public UIGrid m_objGrids;
	public GameObject m_objLabelFriendCnt;
	/// <summary>
	/// Not assigned or read in this file.
	/// </summary>
	GameObject m_objNewFriendNoticeLabel;

	UIGrid m_ObjUIGrid;
	public GameObject buttonTag;

	/// <summary>
	/// Panel Y right after the pool is laid out. Update measures scroll distance from here.
	/// </summary>
	private float m_fOrignalY;
	/// <summary>
	/// Panel Y seen on the previous Update, used to tell which way the list moved.
	/// </summary>
	private float m_fLastY;
	private JsonData m_JsData;

	/// <summary>
	/// A pooled row and the list position it currently shows.
	/// </summary>
	private class Item
	{
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	}

	/// <summary>
	/// Pool in on-screen order, with ascending indices from first to last. Update relies on this
	/// order when it moves rows from one end to the other.
	/// </summary>
	List<Item> m_objRecords = new List<Item>();
	UIPanel m_objPanel;
	UIDraggablePanel m_objDraggablePanel;

	void OnLoad(UISystem.LoadOperation op)
	{
		if (GameClient.Instance.m_strLanguage == "en") {
			StringIDLabel scaleLabel = buttonTag.GetComponent<StringIDLabel>();
			scaleLabel.FontSize = new Vector2(40,40);
		
		}
		// Marks the dialog as still loading. OnAckGetFriendsContribute ends this with OnLoadOK,
		// whether or not the request succeeded.
		op.bInLoading = true;
		m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();
		HttpClient.Instance.Request ("Journey.php?do=GetFriendContributeList", null, OnAckGetFriendsContribute);
		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
	}

	void OnAckGetFriendsContribute(Response res){
		UISystem.Instance.OnLoadOK(gameObject);
		if(res.NetError||!res.Success) {
			UISystem.Instance.Backward(gameObject);
			return;
		}

		// On a refresh, old rows are destroyed and detached first. Destroy only takes effect later
		// in the frame, so detaching keeps them out of the grid's Reposition.
		if(m_objRecords.Count!=0){
			for(int i=0;i<m_objRecords.Count;i++){
				Destroy(m_objRecords[i].m_pobjGameObject);
			}
			m_objRecords.Clear();
			m_objGrids.gameObject.transform.DetachChildren();
		}

		UILabel label=m_objLabelFriendCnt.GetComponent<UILabel>();
		label.text=res.Data["friendNum"].ToString();
		int count=res.Data["friendPointsList"].Count;
		m_JsData=res.Data["friendPointsList"];
		// Always builds ten rows, however many friends there are. Rows past the data count are
		// created hidden, so Update can recycle them later.
		for(int i=0;i<10;i++)
		{
			GameObject playerItem = Instantiate(m_objFriendPanel) as GameObject;
			playerItem.transform.parent = m_objGrids.transform;
			playerItem.transform.localScale = Vector3.one;
			playerItem.transform.localPosition = new Vector3(0,0,-1);

			// Zero-padded so that name order matches index order, e.g. "00002" before "00010".
			playerItem.name=i.ToString("00000");

			if(i<count)
			{		
				FriendItem c=playerItem.GetComponent<FriendItem>();
				c.Init(res.Data["friendPointsList"][i],gameObject);
			}
			else
			{
				playerItem.SetActive(false);
			}

			Item item=new Item();
			item.m_n32Index=i;
			item.m_pobjGameObject=playerItem;	

			m_objRecords.Add(item);
		}
		m_ObjUIGrid.Reposition();
		// Resets the scroll position and clip offset so the new pool starts at the top. The
		// baselines below are then taken from that position.
		m_objDraggablePanel.transform.localPosition = Vector3.zero;
		m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
	}

	void Update()
	{
		// Does nothing until the response has built the pool.
		if(m_objRecords.Count<2)
		{
			return;
		}
		if(m_fLastY<m_objPanel.transform.localPosition.y)
		{
			// Example with cellHeight 100: scrolled 450 gives count 4, then 2. Rows 0 and 1 move
			// to the end as 10 and 11, so two rows always stay above view.
			float y=m_objPanel.transform.localPosition.y-m_fOrignalY;
			int count=(int)(y/m_objGrids.cellHeight);

			m_fLastY=m_objPanel.transform.localPosition.y;
			
			count-=2;
			while(m_objRecords[0].m_n32Index<count)
			{
				Item item=m_objRecords[0];
				m_objRecords.RemoveAt(0);
				item.m_n32Index=m_objRecords[m_objRecords.Count-1].m_n32Index+1;
				m_objRecords.Add(item);
				
				item.m_pobjGameObject.transform.localPosition=new Vector3(0,-item.m_n32Index*m_objGrids.cellHeight,0);
				// Indices outside the data, past its end or below zero, keep their slot but stay
				// hidden.
				if(item.m_n32Index>=m_JsData.Count || item.m_n32Index<0)
				{
					item.m_pobjGameObject.SetActive(false);
					continue;
				}	
				
				item.m_pobjGameObject.SetActive(true);
				FriendItem c=item.m_pobjGameObject.GetComponent<FriendItem>();
				c.Init(m_JsData[item.m_n32Index],gameObject);
			}
		}
		else if(m_fLastY>m_objPanel.transform.localPosition.y)
		{
			float y=m_objPanel.transform.localPosition.y-m_fOrignalY;
			int count=(int)(y/m_objGrids.cellHeight);
			
			m_fLastY=m_objPanel.transform.localPosition.y;
			
			count-=2;
			// The lower edge is the top edge plus the pool size. With cellHeight 100, scrolling
			// back to 150 gives 1-2+10=9, so rows 11 and 10 move to the front as 1 and 0.
			count+=10;
			while(m_objRecords[m_objRecords.Count-1].m_n32Index>count)
			{
				Item item=m_objRecords[m_objRecords.Count-1];
				m_objRecords.RemoveAt(m_objRecords.Count-1);
				item.m_n32Index=m_objRecords[0].m_n32Index-1;
				m_objRecords.Insert(0,item);
				
				item.m_pobjGameObject.transform.localPosition=new Vector3(0,-item.m_n32Index*m_objGrids.cellHeight,0);
				if(item.m_n32Index>=m_JsData.Count || item.m_n32Index<0)
				{
					item.m_pobjGameObject.SetActive(false);
					continue;
				}	
				
				item.m_pobjGameObject.SetActive(true);
				FriendItem c=item.m_pobjGameObject.GetComponent<FriendItem>();
				c.Init(m_JsData[item.m_n32Index],gameObject);
			}
		}
		m_fLastY=m_objPanel.transform.localPosition.y;
	}

	public void Refresh(){
		UISystem.Instance.ShowLoading(gameObject);
		HttpClient.Instance.Request("Journey.php?do=GetFriendContributeList", null, OnAckGetFriendsContribute); 
	}

	void OnClickBack() {
		UISystem.Instance.Backward (gameObject);
	}
}
