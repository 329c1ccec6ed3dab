/*
 * Fills a salary award list from the server and lets the player claim all of it at once. OnLoad
 * starts the request. OnAckGetAwards builds one row per entry and adds up coin, gem and ticket
 * totals in three counters. After a successful claim, OnAckReceive adds those totals to the local
 * user data. The confirmation box's callback then closes the layer.
 */
using UnityEngine;
using LitJson;

public class AwardInterface : MonoBehaviour 
{
	
	public UIGrid		   		m_objGrids;
	public GameObject      		m_objAwardRecordPrefab;
	public UILabel         		m_labelCount;
	private string         		m_strCash;
	
	private GameObject[]   		m_objRecords;
	
	private int					m_n32Coins;
	private int					m_n32Gem;
	private int					m_n32Ticket;

	void OnLoad(UISystem.LoadOperation op)
	{
		// Keeps the layer marked as loading until OnAckGetAwards calls OnLoadOK.
		op.bInLoading = true;
		HttpClient.Instance.Request("user.php?do=GetUserSalary", null, OnAckGetAwards);
	}
	
	private void OnAckGetAwards(Response res)
	{
		// Load completion is reported before the error check, so a failed request still clears the
		// loading state before Backward closes the layer.
		UISystem.Instance.OnLoadOK(gameObject);
		if((res.NetError) || (!res.Success))
		{
			UISystem.Instance.Backward(this.gameObject);
			return ;
		}

		m_objRecords = new GameObject[res.Data["SalaryInfos"].Count];
		for(int i=0;i<res.Data["SalaryInfos"].Count;i++)
		{
			m_objRecords[i]=Object.Instantiate(m_objAwardRecordPrefab) as GameObject;
			m_objRecords[i].transform.parent=m_objGrids.transform;
			m_objRecords[i].transform.localPosition = new Vector3(0f,0f,0f);
			m_objRecords[i].transform.localScale = Vector3.one;
			// Rows are named by index padded to five digits, for example 7 becomes "00007".
			m_objRecords[i].name = i.ToString("00000");
			//标注奖励金币数
			if(res.Data["SalaryInfos"][i]["AwardType"].ToString() == "1")
			{
				m_n32Coins += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
			}
			//标注奖励钻石数
			else if(res.Data["SalaryInfos"][i]["AwardType"].ToString() == "2")
			{
				m_n32Gem += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
			}
			//标注奖励奖券数
			else if(res.Data["SalaryInfos"][i]["AwardType"].ToString() == "3")
			{
				m_n32Ticket += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
			}
			
			m_objRecords[i].GetComponent<AwardPrefab>().Init(res.Data["SalaryInfos"][i]);
		}	
		
		m_objGrids.Reposition();	
		// Shows the entry count against a fixed 50, for example 12 entries gives "12/50".
		m_labelCount.text = res.Data["SalaryInfos"].Count.ToString()+"/50";
	}
	
	
	//领取奖励
	private void OnClickReceive()
	{
		HttpClient.Instance.Request("user.php?do=AwardSalary", null, OnAckReceive);
		UISystem.Instance.ShowLoading(gameObject);
	}
	
	//领取奖励回调
	private void OnAckReceive(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if((res.NetError) || (!res.Success))
		{
			return ;
		}
		
		UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
		{
			Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
			//领取奖励成功
	        msgbox.Init("award_success", "dialog_sclose");
			msgbox.SetCallback(click);

		});
		
		// The totals added here are the ones gathered in OnAckGetAwards, so this relies on the
		// list having loaded first. A zero total leaves that field untouched.
		UserData.Instance.Info.SalaryCount = 0;
		
		//更新用户数据
		if(m_n32Coins != 0){
			UserData.Instance.Info.Coins += m_n32Coins;
		}
		
		if(m_n32Gem != 0){
			UserData.Instance.Info.Cash += m_n32Gem;
		}
		
		if(m_n32Ticket != 0){
			UserData.Instance.Info.Ticket += m_n32Ticket;
		}
	}
	
	/// <summary>
	/// The message box result code is ignored, and any button closes the award layer.
	/// </summary>
	private void click(int ret)
	{
		OnClickBack();
	}
	
	private void OnClickBack()
	{
		UISystem.Instance.Backward(this.gameObject);	
	}
}
