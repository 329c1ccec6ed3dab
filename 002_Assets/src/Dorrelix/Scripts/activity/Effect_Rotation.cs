/*
 * Spins the object about its local z axis by m_fSpeed degrees every frame, clockwise by decreasing
 * the angle.
 */
using UnityEngine;

public class Effect_Rotation : MonoBehaviour
{
    /// <summary>
    /// 是否顺时针旋转
    /// </summary>
	public bool m_bClockwise = true;
    /// <summary>
    /// 旋转速度
    /// </summary>
	public float m_fSpeed = 1.0f;

    private Vector3 m_vec3Rotation;
    private float m_fAngle = 0.0f;
    void Start()
    {
        m_vec3Rotation = new Vector3(gameObject.transform.localRotation.x,gameObject.transform.localRotation.y,gameObject.transform.localRotation.z);
    }
	// Update is called once per frame
	void Update ()
    {
        // Speed is applied per frame rather than per second, so the spin rate follows the frame
        // rate.
        if (m_bClockwise)
		{
			m_fAngle -= m_fSpeed;
			// Wraps the angle back inside ±360, e.g. -361 becomes -1.
			if (m_fAngle < -360.0f)
			{
				m_fAngle += 360.0f;
			}
		}
		else
		{
			m_fAngle += m_fSpeed;
			if (m_fAngle > 360.0f)
			{
				m_fAngle -= 360.0f;
			}
		}
		m_vec3Rotation.z = m_fAngle;
		gameObject.transform.localRotation = Quaternion.Euler(m_vec3Rotation);
	}
}
