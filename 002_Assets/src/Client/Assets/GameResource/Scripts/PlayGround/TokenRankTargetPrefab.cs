/*
 * Fills one ranking row from a JSON rank record and loads its head texture. TokenRankInterface
 * calls Init again whenever it recycles the row for a different rank. Update resizes the row's two
 * colliders every frame.
 */
using UnityEngine;

public class TokenRankTargetPrefab : MonoBehaviour 
{
    public BoxCollider m_boxColliderBig;
    public UITexture m_Tex;

    public BoxCollider m_boxCollider;
    public StringIDLabel m_strlabelName;
    public UILabel m_labelRank;
    public UILabel m_labelTokens;

    private TokenRankInterface m_ParentScript = null;

    public void Init(TokenRankInterface script, LitJson.JsonData data)
    {
        m_ParentScript = script;
        // Records that carry a server name show it before the player name, separated by a dot and
        // a space.
        if (data.Contains("servername"))
        {
            m_strlabelName.text = data["servername"].ToString()+". "+data["name"].ToString();
        }
        else
        {
            m_strlabelName.text = data["name"].ToString();
        }
        m_labelRank.text = data["index"].ToString();
        m_labelTokens.text = data["tokens"].ToString();

        // The head image path is chosen from both the head ID and the sex field, and the texture
        // is set only when the load callback runs.
        ResourceSystem.Load(Common.GetCardHeadPath(data["head"].ToString(), data["sex"].ToString()),
                delegate(UnityEngine.Object texture)
                {
                    m_Tex.mainTexture = texture as Texture;
                }
            );
    }
    
    void Update()
    {   
        m_boxCollider.center = new Vector3(m_boxCollider.size.x / 2.0f, 0, -1);

        m_boxColliderBig.center = new Vector3(m_boxCollider.gameObject.transform.localScale.x / 2.0f, 0, 0);
        m_boxColliderBig.size = new Vector3(m_boxCollider.gameObject.transform.localScale.x, m_boxCollider.gameObject.transform.localScale.y+40, 1);
    }

    public void Cancel()
    {
        
    }

    public void Active()
    {
    }

    void OnClickItem()
    {
        DebugLog.Log("Click");
    }
}
