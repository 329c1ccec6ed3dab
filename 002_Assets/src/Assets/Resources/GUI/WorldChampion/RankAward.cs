/*
 * Shows the table of rank awards. OnLoad requests the awards, and OnGetRank passes their count to
 * ListCycle, which calls Callback with an index and a row object. Callback fills that row from the
 * stored JSON array.
 */
using UnityEngine;
using LitJson;

public class RankAward : MonoBehaviour {
	public UIGrid m_objGrids;
	public ListCycle m_Cycle;
	public UILabel m_labelCurFoor;
	private JsonData	m_JsData;

	public GameObject buttonTag;
	
	void OnLoad(UISystem.LoadOperation op)
	{
		// With the English language the button label gets a fixed 40x40 font size.
		if(GameClient.Instance.m_strLanguage=="en")
		{
			StringIDLabel label=buttonTag.GetComponent<StringIDLabel>();
			label.FontSize=new Vector2(40,40);
		}
		op.bInLoading = true;
		HttpClient.Instance.Request("dungeon.php?do=Award", null, OnGetRank);
	}
	
	void OnGetRank (Response res)
	{
		// Loading ends before the error check; a failed or network-broken request closes the
		// screen.
		UISystem.Instance.OnLoadOK(gameObject);
		if( false == res.Success || res.NetError )
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		// Kept so that Callback can index into it whenever ListCycle asks for a row.
		m_JsData = res.Data["Awards"];
		m_Cycle.Init( res.Data["Awards"].Count, Callback );
	}
	
	void Callback( int index, GameObject obj )
	{
		obj.GetComponent<RankAwardTarget>().Init( m_JsData[index] );
		
	}
	
	void OnClickBack ()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
