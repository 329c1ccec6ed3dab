/*
 * Fills the player profile labels from UserData.Instance.Info, using write-only properties that
 * turn numbers into label text. updateUserInfo shows the general stats and the head texture.
 * updateAck shows the default card group's number, attack and energy. Both pick the server name
 * source from GameClient.Instance.isSpp.
 */
using UnityEngine;

public class UICardUserInfo : MonoBehaviour
{
	public UILabel m_uilabHeroName;
	public UILabel m_uilabExpNum;
	public UILabel m_uilabHP;
	public UILabel m_uilabCost;
	public UILabel m_uilabGroupID;
	public UILabel m_uilabAck;
	public UILabel m_uilabEnergy;
	public UILabel m_uilabServerName;
    public UILabel m_uilabLevel;
	
	public UITexture m_uitexHeadImg;
	
	// Use this for initialization
	void Awake()
	{
	}
	public void updateUserInfo()
	{
		UserInfo userInfo = UserData.Instance.Info;
	
		HeroName = userInfo.NickName;
		// Shows the experience still needed. For example, NextExp 500 and Exp 320 show "180".
		ExpNum = userInfo.NextExp - userInfo.Exp;
		Hp = userInfo.HP;
		Cost = userInfo.LeaderShip;
        // updateAck writes this same label with the group's energy, so whichever method runs last
        // decides what is shown.
        Energy = userInfo.Energy;
        Level = userInfo.Level;
        if (GameClient.Instance.isSpp)
        {
            ServerName = Renbemex.SPP.ServerName;
        }
        else
        {
            ServerName = UserPassportData.ServerName;
        }

		// Male maps to sex index 0 and anything else to 1, which is passed as text into the head
		// path.
		HeadTexID(userInfo.Avatar, userInfo.isMale?0:1);
	}
	
	public void updateAck()
	{
		UserInfo userInfo = UserData.Instance.Info;
		
		// The group number is the 1-based position of the default group in this list. If the group
		// is not found, the group, attack and energy labels stay unchanged.
		string[] asCardGroupIDs = UserData.Instance.CardGroup.GetUserCardGroupIDs();
		for (int i = 0; i < asCardGroupIDs.Length; ++i)
		{
			if (asCardGroupIDs[i] == userInfo.DefaultGroup)
			{
				GroupID = i + 1;
		        Attack = UserData.Instance.CardGroup.GetAttack(asCardGroupIDs[i]);
				Energy = UserData.Instance.CardGroup.GetEnergy(asCardGroupIDs[i]);
				break;
			}
		}
        if (GameClient.Instance.isSpp)
        {
            ServerName = Renbemex.SPP.ServerName;
        }
        else
        {
            ServerName = UserPassportData.ServerName;
        }
    }
    public string HeroName
	{
		set {
			m_uilabHeroName.text = value;
		}
	}
	
	public int ExpNum
	{
		set {
			 m_uilabExpNum.text = value.ToString();
		}
	}
	
	public int Hp
	{
		set {
			 m_uilabHP.text = value.ToString();
		}
	}
	
	public int Cost
	{
		set {
			 m_uilabCost.text = value.ToString();
		}
	}
	
	public int GroupID
	{
		set {
			 m_uilabGroupID.text = value.ToString();
		}
	}
	
	public int Attack
	{
		set {
			 m_uilabAck.text = value.ToString();
		}
	}
	
	public int Energy
	{
		set {
			 m_uilabEnergy.text = value.ToString();
		}
	}
	
	public int Level
	{
		set {
			 m_uilabLevel.text = value.ToString();
		}
	}
	
	public string ServerName
	{
		set {
			 m_uilabServerName.text = value;
		}
	}
	
	/// <summary>
	/// The texture is assigned when the load callback runs. If the asset is not a Texture, the cast
	/// assigns null.
	/// </summary>
	public void HeadTexID(string id, int sex)
	{
		ResourceSystem.Load(Common.GetCardHeadPath(id, sex.ToString()), delegate(Object asset)
		{ 
			m_uitexHeadImg.mainTexture = asset as Texture;
		});
	}
}
