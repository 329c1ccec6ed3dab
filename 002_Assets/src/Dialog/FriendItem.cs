/*
 * Fills one friend row from a JSON entry and collects that friend's contribution points when the
 * row is clicked. Init stores the entry and the owning list object. OnClickPoint sends the friend
 * id. OnAckGetPoint queues the point bonus and any reached point levels, then refreshes the owning
 * FriendContribution once BonusShow is closed.
 */
using UnityEngine;
using LitJson;

public class FriendItem : MonoBehaviour
{

	GameObject m_objParent;
	JsonData m_Jsdata;
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelCurPoint;
	public UILabel m_labelContributePoitn;
	public UITexture m_tex;

	/// <summary>
	/// For English, indices 0 to 2 must carry a StringIDLabel and indices 3 and up a UILabel, as
	/// Init reads.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[5];

	public GameObject m_objUIBackground;
	
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;

	public void Init(JsonData data,GameObject obj){
		// English layout is applied on every Init, including each time a row is recycled while
		// scrolling.
		if (GameClient.Instance.m_strLanguage == "en") {

			for(int i = 0;i<buttonTag.Length;i++){
				if(i<3){

					StringIDLabel scaleLabel = buttonTag[i].GetComponent<StringIDLabel>();
					scaleLabel.FontSize = new Vector2(24,24);
					if(i==0)
					{
						scaleLabel.FontSize = new Vector2(28,28);
					}

				}
				else{
				
					UILabel scaleLabel = buttonTag[i].GetComponent<UILabel>();
					scaleLabel.transform.localScale = new Vector3(24,24,1);
					if(i==3){
						scaleLabel.transform.localPosition = new Vector3(280,-33,0);
					}
					if(i==4){
						scaleLabel.transform.localPosition = new Vector3(415,-33,0);
					}
				}
			}
		}
		m_Jsdata = data;
		// Must be the object holding FriendContribution, because OnAckGetPoint calls Refresh on
		// it.
		m_objParent=obj;
		m_labelName.text=data["nickName"].ToString();
		m_labelContributePoitn.text=data["totalPoint"].ToString();
		m_labelCurPoint.text=data["contributePoint"].ToString();
		m_labelLevel.text="Level."+data["level"].ToString();

		ResourceSystem.Load( Common.GetCardHeadPath(data["avatar"].ToString()), 
		                    (UnityEngine.Object asset) => { 
			m_tex.mainTexture = asset as Texture;

		});


	}

	void Update(){
		// Keeps both colliders matched to the background's current scale. The big one is 20 taller
		// and centred at y=10; for a width of 500 the centre x is 250.
		m_objBigCollider.size = new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y+20, m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objUIBackground.transform.localScale.x/2, 10, m_objBigCollider.center.z);
		
		m_objSmallCollider.size= new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y, m_objSmallCollider.size.z);
		m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x/2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
	}

	void OnClickPoint()
	{
		WWWForm form=new WWWForm();
		form.AddField("friendUid",m_Jsdata["friendId"].ToString());
		HttpClient.Instance.Request("Journey.php?do=GetContributePoints", form, OnAckGetPoint);
		UISystem.Instance.ShowLoading();
	}

	void OnAckGetPoint(Response res)
	{
		UISystem.Instance.OnLoadOK();
		// On failure no bonus is shown and the list is not refreshed.
		if(res.NetError||!res.Success) {
			return;
		}
		BonusShow.AddBonus("JourneyPoint_"+res.Data["point"].ToString());
		if(res.Data.Contains("achievedPointsTarget")){
			string score = string.Empty;
			// Joins the reached targets with "_" and then splits them again. For example [3,5]
			// gives "3_5", which adds JourneyPointLevel_3 and JourneyPointLevel_5. An empty array
			// is skipped.
			for(int i=0;i<res.Data["achievedPointsTarget"].Count-1;i++){
				score+=res.Data["achievedPointsTarget"][i].ToString()+"_";
			}
			if(res.Data["achievedPointsTarget"].Count!=0){
				score +=res.Data["achievedPointsTarget"][res.Data["achievedPointsTarget"].Count-1].ToString();
			}
			if(!string.IsNullOrEmpty(score)){
				string[] arr = score.Split('_');
				for(int i=0;i<arr.Length;i++){
					BonusShow.AddBonus("JourneyPointLevel_"+arr[i]);
				}
			}
		}
		// The list is refreshed only from the BonusShow callback, after the bonuses have been
		// displayed.
		BonusShow.Show((int callback) => {
			m_objParent.GetComponent<FriendContribution>().Refresh();
		});
	}
}
