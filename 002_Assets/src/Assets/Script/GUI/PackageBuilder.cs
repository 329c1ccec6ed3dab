/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using DateTime = System.DateTime;

public class PackageBuilder : MonoBehaviour {
}
