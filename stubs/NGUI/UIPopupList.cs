// Stand-in for UIPopupList (NGUI 2.x): a list of choices and the chosen one (the first, until another is chosen).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public string selection;

    void Start()
    {
        if (string.IsNullOrEmpty(selection) && items.Count > 0)
        {
            selection = items[0];
        }
    }
}
