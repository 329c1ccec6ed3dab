/*
 * Shows the arena list of free-battle opponents. On load it requests the competitors, and each
 * reply rebuilds the grid from a row prefab, selects the first row and restarts the cooldown
 * countdown. Rows report clicks back through SelectRecord, which keeps a single selected row and
 * greys out the one before it. Fighting opens the battle layer with the selected row's uid. The
 * result callback restarts the countdown if it has run out, requests the list again and shows any
 * chip award. One reply handler serves both the first load and every refresh.
 */
using UnityEngine;
using System.Linq;
using LitJson;

public class FreeBattle : MonoBehaviour {

	// const
	const int Tick = 600;

	// UI
	public UIGrid m_objGrids;

	// Prefab
	public GameObject m_objFreeBattleTargetRecord;

	private FreeBattleTarget m_objSelectRecord;

	public TimeCountdown m_labelCDTime;
	
	private GameObject[] m_objFreeRecords;

	private UIDraggablePanel m_objDraggablePanel;


	void OnLoad(UISystem.LoadOperation op)
	{
		// The grid's parent must hold the draggable panel; ListRefresh uses it to reset the scroll
		// position after a rebuild.
		m_objDraggablePanel=m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
		// Leaves the screen in its loading state until OnAckGetCompetitor calls OnLoadOK.
		op.bInLoading = true;
		HttpClient.Instance.Request("arena.php?do=GetCompetitors", null, OnAckGetCompetitor );
	}

	void OnAckGetCompetitor( Response res )
	{
		// OnLoadOK runs before the error check so that loading also ends when the request fails;
		// on failure the screen is then closed.
		UISystem.Instance.OnLoadOK(gameObject);
		if( res.NetError || false == res.Success )
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}

		// Rows from an earlier reply are removed. Unity's Destroy takes effect only at the end of
		// the frame, so DetachChildren keeps the old rows out of the Reposition below.
		if( null != m_objFreeRecords )
		{
			for( int i = 0; i < m_objFreeRecords.Length; i++ )
			{
				Destroy( m_objFreeRecords[i] );
			}

			m_objGrids.gameObject.transform.DetachChildren();
			m_objFreeRecords = null;
		}

		m_objFreeRecords = new GameObject[res.Data["Competitors"].Count];

		for( int i = 0; i < res.Data["Competitors"].Count; i++ )
		{
			m_objFreeRecords[i] =  Instantiate(m_objFreeBattleTargetRecord) as GameObject;
			m_objFreeRecords[i].transform.parent = m_objGrids.transform;
			m_objFreeRecords[i].transform.localPosition = new Vector3 (0,0,0);
			m_objFreeRecords[i].transform.localScale = Vector3.one;
			// Zero-padded names keep alphabetical order equal to server order, e.g. "009" sorts
			// before "010".
			m_objFreeRecords[i].name=i.ToString("000");

			m_objFreeRecords[i].GetComponent<FreeBattleTarget>().Init( res.Data["Competitors"][i], this );

			// The first row selects itself, so Fight has a target as soon as the list is not
			// empty.
			if( i == 0 )
			{
				m_objFreeRecords[i].GetComponent<FreeBattleTarget>().OnClickRecord(); 
			}
		}

		m_objGrids.Reposition();

		//刷新了之后及时刷新倒计时
		int countdown = int.Parse(res.Data.Contains("Countdown")?res.Data["Countdown"].ToString():"0");
		m_labelCDTime.setTime(countdown);

		// Runs one more scroll reset and layout pass on the next tick, after this rebuild.
		GameClient.Instance.NextTick((Callback)ListRefresh);
	}

	/// <summary>
	/// Called by FreeBattleTarget.OnClickRecord after the row has already highlighted itself. A
	/// repeated click on the selected row changes nothing; otherwise the previous row is greyed
	/// through Cancel.
	/// </summary>
	public void SelectRecord( FreeBattleTarget obj )
	{
		if( obj == m_objSelectRecord )
		{
			return;
		}

		if( null != m_objSelectRecord )
		{
			m_objSelectRecord.Cancel();
		}

		m_objSelectRecord = obj;
	}

	private void ListRefresh()
	{
		m_objDraggablePanel.ResetPosition();
		m_objGrids.Reposition();
	}

	private void OnClickFight()
	{
		if( null == m_objSelectRecord )
		{
			return;
		}

		// Starts the battle against the selected uid, with OnBattleResult as the callback.
		UISystem.Instance.CreateLayer("Battle/BattleGround", delegate( GameObject layer ){
			BattleGround currLayerScript = layer.GetComponent<BattleGround>();
			currLayerScript.StartFreeBattle( new BattleGround.BattleCallback(OnBattleResult), m_objSelectRecord.GetUid(), true );
		});
	}

	private void OnBattleResult( bool bWin, JsonData result )
	{
		// A null result skips both the countdown update and the list refresh.
		if( null == result )
		{
			return;
		}

		// 刷新倒计时，刷新列表
		//刷新了之后及时刷新倒计时
		if( m_labelCDTime.NowTime <= 0 )
		{
			m_labelCDTime.setTime(Tick);
		}

		// Refreshes before the award checks, so an empty result still reloads the list.
		OnClickRefresh();

		if( 0  == result.Count )
		{
			return;
		}

		if( result.Contains( "Award" ) )
		{
			DebugLog.Log(result.ToJson());
			if( result["Award"].Contains( "Chip" ))
			{
				// The bonus key is "Chip_" followed by the server's chip value.
				BonusShow.AddBonus("Chip_"+result["Award"]["Chip"].ToString());
				BonusShow.Show (null);
			}
		}
	}

	/// <summary>
	/// Reuses OnAckGetCompetitor, which rebuilds the rows and calls OnLoadOK to end the loading
	/// display shown here.
	/// </summary>
	private void OnClickRefresh()
	{
		HttpClient.Instance.Request("arena.php?do=GetCompetitors", null, OnAckGetCompetitor );
		UISystem.Instance.ShowLoading (gameObject);
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward (gameObject);
	}

	private void OnClickHelp () 
	{
		ResourceSystem.Load( "GUI/CommonWindows/HelpInfoUI", delegate(Object prefab){
			GameObject layer = UnityEngine.Object.Instantiate(prefab) as GameObject;
			layer.GetComponent<HelpInfoUI>().Init(14);
			layer.transform.parent = this.gameObject.transform;
			layer.transform.localScale = Vector3.one;
			layer.transform.localPosition = new Vector3(0f,0f,-500f);
		});
	}

	/// <summary>
	/// 购买挑战剩余冷却时间
	/// </summary>
	private void OnBuyTime()
	{
		// Passes the countdown's current remaining time along with the cooldown type.
		UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.FreeBattle, m_labelCDTime.NowTime);
	}


	private void OnBuyFreeBattleTime(Response res)
	{
		if(res.Success)
		{
			m_labelCDTime.setTime(0);
			// Subtracts the "Cash" value from the reply from the local cash, after the countdown
			// is cleared.
			UserData.Instance.Info.Cash-=int.Parse(res.Data["Cash"].ToString());
		}
	}
}
