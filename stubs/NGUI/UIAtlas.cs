// Stand-in for UIAtlas (NGUI 2.x): an atlas known by its name; sprite pixels are not kept.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    private static UIAtlas s_pobjBlank;

    internal static UIAtlas blank
    {
        get
        {
            if (s_pobjBlank == null)
            {
                GameObject go = new GameObject("Atlas");
                DontDestroyOnLoad(go);
                s_pobjBlank = go.AddComponent<UIAtlas>();
            }
            return s_pobjBlank;
        }
    }
}
