/*
 * On click, opens ChatUI at depth z and sends CloseCampaign to the UI root.
 */
using UnityEngine;

public class ChatHints : MonoBehaviour {
    public float z = -100f;
	void OnClick () {
        ChatUI.Instance.Open(z);
        UISystem.Instance.Root.SendMessage("CloseCampaign", SendMessageOptions.DontRequireReceiver);
	}
	
}
