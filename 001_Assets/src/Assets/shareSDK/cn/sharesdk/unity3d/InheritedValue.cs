/*
 * Exposes one shared instance, VALUE, so every use refers to the same object.
 */
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	public class InheritedValue
	{
		public static readonly InheritedValue VALUE = new InheritedValue();
	}
}
