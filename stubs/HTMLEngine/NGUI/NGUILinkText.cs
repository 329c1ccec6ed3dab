// Stand-in for HTMLEngine.NGUI.NGUILinkText (HTML Engine for NGUI): the href of a link label; a tap reports it upwards.
using UnityEngine;

namespace HTMLEngine.NGUI
{
    public class NGUILinkText : MonoBehaviour
    {
        public string linkText;

        void OnClick()
        {
            gameObject.SendMessageUpwards("onLinkClicked", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
