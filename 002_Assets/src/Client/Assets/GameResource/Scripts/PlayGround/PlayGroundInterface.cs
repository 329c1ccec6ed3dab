/*
 * Logs in to the playground server while the layer loads, sending the passport data, device id and
 * origin. On success it stores the hall's exchange value, token count and suid in PlayGroundData,
 * which the exchange screen reads, and shows the tokens.
 */
using UnityEngine;

// Playground hall (layer "PlayGround/PlayGroundInterface", opened by MainInterface.OnClickGame): logs in to the
// playground server, shows the tokens and opens the roulette and the token rank.
public class PlayGroundInterface : MonoBehaviour
{
    public UILabel m_pobjTokens = null;

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;

        WWWForm args = new WWWForm();

        args.AddField("server", UserPassportData.GameServerIP);
        args.AddField("UserName", UserPassportData.UserName);
        // The Password field is filled with the passport Uid.
        args.AddField("Password", UserPassportData.Uid);

        args.AddField("Udid", GameClient.Instance.UDID);
        args.AddField("Devicetoken", string.Empty);
        args.AddField("time", UserPassportData.Timestamp);
        args.AddField("key", UserPassportData.Key);
        args.AddField("Origin", GameClient.Instance.m_strOrigin);

        HttpClient.Instance.Request2("login.php?do=verifyAccount", args, delegate(Response2 ret)
        {
            // User info is requested whether the login succeeded or not.
            UserData.Instance.RequestUserInfo();

            UISystem.Instance.OnLoadOK(gameObject);

            if (!ret.Success)
            {
                UISystem.Instance.Backward(gameObject);
                return;
            }

            // int.Parse throws if exchange or tokens is not a whole number.
            Singleton<PlayGroundData>.Instance.m_n32Exchange = int.Parse(ret.Data["hall"]["exchange"].ToString());
            Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(ret.Data["hall"]["tokens"].ToString());
            Singleton<PlayGroundData>.Instance.m_strSuid = ret.Data["hall"]["suid"].ToString();

            OnRefresh();
        });
    }

    void OnRefresh()
    {
        // Reads the shared PlayGroundData, so a token change made by another screen shows once
        // this runs.
        m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
    }

    void OnClickRoulette()
    {
        UISystem.Instance.CreateLayer("PlayGround/Roulette/RouletteInterface");
    }

    void OnClickTokenRank()
    {
        UISystem.Instance.CreateLayer("PlayGround/TokenRankInterface");
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
