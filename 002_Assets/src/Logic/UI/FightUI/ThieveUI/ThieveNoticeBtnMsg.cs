/*
 * Forwards a click upward as OnClickThieveWar, with no arguments.
 */
using UnityEngine;

public class ThieveNoticeBtnMsg : MonoBehaviour
{
    void OnClick()
    {
        SendMessageUpwards("OnClickThieveWar");
    }
}
