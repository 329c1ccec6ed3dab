// Stand-in for UIStretch (NGUI 2.x): marks an object stretched to the screen; the game only looks it up.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
}
