// Stand-in for UICamera (NGUI 2.x): delivers touches to the objects under them as messages (OnClick, OnSelect...).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static List<UICamera> s_listCameras = new List<UICamera>();
    private static GameObject s_pobjSelected;

    public static RaycastHit lastHit;
    public bool allowMultiTouch = true;

    public Camera cachedCamera
    {
        get { return camera; }
    }

    public static GameObject selectedObject
    {
        get { return s_pobjSelected; }
        set
        {
            if (s_pobjSelected == value)
            {
                return;
            }
            GameObject pobjOld = s_pobjSelected;
            s_pobjSelected = value;
            if (pobjOld != null)
            {
                Notify(pobjOld, "OnSelect", false);
            }
            if (value != null)
            {
                Notify(value, "OnSelect", true);
            }
        }
    }

    void Awake()
    {
        s_listCameras.Add(this);
    }

    void OnDestroy()
    {
        s_listCameras.Remove(this);
    }

    public static bool Raycast(Vector3 inPos, ref RaycastHit hit)
    {
        foreach (UICamera cam in s_listCameras)
        {
            Camera pobjCamera = cam.cachedCamera;
            if (!cam.enabled || !NGUITools.GetActive(cam.gameObject) || pobjCamera == null)
            {
                continue;
            }
            if (Physics.Raycast(pobjCamera.ScreenPointToRay(inPos), out hit))
            {
                return true;
            }
        }
        return false;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    // A tap on the object, for the host: as a touch that lands on it, it selects the object and sends it OnClick, and
    // mouse button 0 is down in the next frame. An inactive object or a disabled collider (a disabled UIButton) takes no
    // touch: returns false.
    public static bool Tap(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        if (!NGUITools.GetActive(go) || (col != null && !col.enabled))
        {
            return false;
        }
        EngineHost.PressKey(KeyCode.Mouse0);
        selectedObject = go;
        Notify(go, "OnClick", null);
        return true;
    }
}
