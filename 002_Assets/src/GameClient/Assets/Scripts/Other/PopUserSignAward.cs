/*
 * Decides whether to request the sign-in award info and, after a successful reply, opens the
 * sign-in award box with the returned data. The decision reads two per-user PlayerPrefs keys: the
 * last user-info fetch time and the stored login count. A request is sent only when both keys
 * exist.
 */
using UnityEngine;

public class PopUserSignAward : MonoBehaviour {

    public static void SignAward(UserInfo old)
    {
        // A request goes out when the stored login count differs from the current one, when the
        // stored time cannot be parsed, or when it falls on a different calendar day from now.
        // Year, month and day are compared and the time of day is ignored.
        if (PlayerPrefs.HasKey(UserData.Instance.Info.UID + "_LastGetUserInfo") && PlayerPrefs.HasKey(UserData.Instance.Info.UID + "LoginTimes"))
        {
            if (PlayerPrefs.GetString(UserData.Instance.Info.UID + "LoginTimes") != UserData.Instance.Info.LoginTimes.ToString())
            {
                SendRequest();
                return;
            }

            string str = PlayerPrefs.GetString(UserData.Instance.Info.UID + "_LastGetUserInfo");
            System.DateTime dt;
            if (!System.DateTime.TryParse(str, out dt))
            {
                SendRequest();
                return;
            }
            if (dt.Year != System.DateTime.Now.Year || dt.Month != System.DateTime.Now.Month || dt.Day != System.DateTime.Now.Day)
            {
                SendRequest();
                return;
            }
        }
    }

    private static void SendRequest()
    {
        WWWForm from = new WWWForm();
        from.AddField("OpenCardChip", "1");
        // OnAckGetUserAward handles the reply.
        HttpClient.Instance.Request("activity.php?do=SigninAwardinfo", from, OnAckGetUserAward);
    }

    private static void OnAckGetUserAward(Response res)
    {
        // A network error or an unsuccessful reply opens nothing.
        if (res.NetError)
        {
            return;
        }
        if (!res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("Activity/UserSignAwardInterface",
            delegate(GameObject layer)
            {
                UserSignAwardInterface ui = layer.GetComponent<UserSignAwardInterface>();
                ui.Init(res.Data,"Auto");
            });
    }
}
