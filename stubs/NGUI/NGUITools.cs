// Stand-in for NGUITools (NGUI 2.x): helpers over game objects.
using UnityEngine;

public static class NGUITools
{
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T[] found = t.GetComponents<T>();
            if (found.Length > 0)
            {
                return found[0];
            }
        }
        return null;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
        {
            if ((cam.cullingMask & (1 << layer)) != 0)
            {
                return cam;
            }
        }
        return null;
    }

    // Gives the object a box collider covering its widgets.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = bounds.center;
        box.size = new Vector3(bounds.size.x, bounds.size.y, 0f);
        return box;
    }

    // Nothing is heard in the stand-in, and a sound played once leaves no state behind.
    public static void PlaySound(AudioClip clip)
    {
    }
}
