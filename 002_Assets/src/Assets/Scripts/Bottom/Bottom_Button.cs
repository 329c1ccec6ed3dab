using UnityEngine;
using UISystem;

public class Bottom_Button : MonoBehaviour {
}
