/*
 * Debug button that sets Time.timeScale to m_fSpeed, creates the named effect, and in its callback
 * parents the effect to the UI camera at local origin.
 */
using UnityEngine;

public class TestEffect : MonoBehaviour
{
    public string m_strEffectName;
    public float m_fSpeed = 1.0f;
	void OnGUI()
    {
        if (GUILayout.Button("Create"))
        {
            Time.timeScale = m_fSpeed;
            Effect.Create(m_strEffectName, delegate(Effect effect) {
                effect.transform.parent = UISystem.Instance.uiCamera.transform;
                effect.transform.localPosition = Vector3.zero;
            });
        }
    }
}
