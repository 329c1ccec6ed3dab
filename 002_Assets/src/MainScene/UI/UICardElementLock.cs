/*
 * Holds a level label for a locked card; its Start and Update are empty.
 */
using UnityEngine;
using LitJson;

public class UICardElementLock : MonoBehaviour
{
    public UILabel m_labelLevel;

    void Start()
    {
    }

    void Update()
    {

    }
}
