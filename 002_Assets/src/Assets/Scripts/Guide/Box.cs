/*
 * Sizes four colliders around m_objTarget so they cover the screen except the target's rectangle,
 * blocking input outside it. Init measures each gap from a collider's position to the target's
 * edge, using the target's localScale as its size. Update reruns Init every frame, so the gap
 * follows the target.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    public GameObject m_objTarget;
    public BoxCollider m_BoxLeft;
    public BoxCollider m_BoxRight;
    public BoxCollider m_BoxUp;
    public BoxCollider m_BoxBottom;
    private Camera m_objCamera;
    private UIRoot m_objRoot;
    public void Init()
    {
        this.m_objCamera = UISystem.Instance.uiCamera.camera;
        this.m_objRoot = UISystem.Instance.uiRoot;
        // The gap is the horizontal distance from the left box to the target centre (target plus
        // parent local x), minus half the target width. Example: box at -480 and target at 100
        // with width 200 gives |100+480| - 100 = 480. The collider is centred at +240, so it
        // reaches the target's left edge.
        float num = Mathf.Abs(this.m_objTarget.transform.localPosition.x + this.m_objTarget.gameObject.transform.parent.transform.localPosition.x - this.m_BoxLeft.transform.localPosition.x) - this.m_objTarget.transform.localScale.x / 2f;
        this.m_BoxLeft.size = new Vector3(num, 640f, -1f);
        this.m_BoxLeft.center = new Vector3(num / 2f, 0f, -1f);
        num = Mathf.Abs(this.m_objTarget.transform.localPosition.x + this.m_objTarget.gameObject.transform.parent.transform.localPosition.x - this.m_BoxRight.transform.localPosition.x) - this.m_objTarget.transform.localScale.x / 2f;
        this.m_BoxRight.size = new Vector3(num, 640f, -1f);
        this.m_BoxRight.center = new Vector3(-num / 2f, 0f, -1f);
        Rect pixelRect = this.m_objCamera.pixelRect;
        float num2 = this.m_objRoot.pixelSizeAdjustment;
        float num3 = pixelRect.width;
        float num4 = pixelRect.height;
        // When UIRoot adjusts pixel size, the screen width is rescaled to UI units; for example, a
        // height of 1280 with activeHeight 640 halves both sizes.
        if (num2 != 1f && num4 > 1f)
        {
            float num5 = (float)this.m_objRoot.activeHeight / num4;
            num3 *= num5;
            num4 *= num5;
        }
        // The vertical gaps use the same edge rule on y; each spans the full rescaled screen
        // width.
        float num6 = Mathf.Abs(this.m_objTarget.transform.localPosition.y + this.m_objTarget.gameObject.transform.parent.transform.localPosition.y - this.m_BoxUp.transform.localPosition.y) - this.m_objTarget.transform.localScale.y / 2f;
        this.m_BoxUp.size = new Vector3(num3, num6, -1f);
        this.m_BoxUp.center = new Vector3(0f, -num6 / 2f, -1f);
        num6 = Mathf.Abs(this.m_objTarget.transform.localPosition.y + this.m_objTarget.gameObject.transform.parent.transform.localPosition.y - this.m_BoxBottom.transform.localPosition.y) - this.m_objTarget.transform.localScale.y / 2f;
        this.m_BoxBottom.size = new Vector3(num3, num6, -1f);
        this.m_BoxBottom.center = new Vector3(0f, num6 / 2f, -1f);
    }
    private void Update()
    {
        this.Init();
    }
}
