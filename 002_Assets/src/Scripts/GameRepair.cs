/*
 * Draws a row of debug buttons. Each click posts a form with a different FreshStep value to
 * user.php?do=EditFresh through HttpClient and logs whether the response succeeded.
 */
using UnityEngine;

public class RepairGuide : MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.BeginHorizontal();
        // OnGUI runs for several events per frame, but GUILayout.Button returns true only on the
        // click, so each click sends one request.
        if (GUILayout.Button("修复战斗"))
        {
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", "1_21");  
            // The callback only logs ret.Success, and no local state changes on either outcome.
            HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response ret)
            {

                DebugLog.Log(ret.Success);

            });
        }

        if (GUILayout.Button("修复卡组"))
        {
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", "2_17");  
            HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response ret)
            {

                DebugLog.Log(ret.Success);

            });
        }

        if (GUILayout.Button("修复强化"))
        {
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", "3_17");  
            HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response ret)
            {

                DebugLog.Log(ret.Success);

            });
        }
        
        if (GUILayout.Button("修复迷宫"))
        {
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", "7_7");
            HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response ret)
            {

                DebugLog.Log(ret.Success);

            });
        }
        GUILayout.EndHorizontal();
    }
}
