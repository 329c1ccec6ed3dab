/*
 * One clickable entry in the update-record list: Init copies a record's Title into the label and
 * keeps its Content, and a click sends both to UpdateRecordInterface for display.
 */
using UnityEngine;
using LitJson;

public class Record : MonoBehaviour {

    //
    //初始化
    //
    public void Init(JsonData data, GameObject obj)
    {
        m_objInterface = obj;
        m_objRecordName.text = data["Title"].ToString();
        m_strContent = data["Content"].ToString();
    }
    //
    // 内部数据
    //
    public UILabel m_objRecordName;           // 更新记录标题
    string m_strContent;                      // 更新记录内容
    GameObject m_objInterface;                // 对应界面UpdateInterface

    void OnClickRecord()
    {
        // If Init was never called, the interface is null and the click is ignored.
        if (m_objInterface == null)
        {
            return;
        }
        m_objInterface.GetComponent<UpdateRecordInterface>().ShowContent(m_strContent,m_objRecordName.text);
    }
}
