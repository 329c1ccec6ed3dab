// Stand-in for the web-view plug-in.
using UnityEngine;

public class WebviewBehavior : MonoBehaviour
{
}
