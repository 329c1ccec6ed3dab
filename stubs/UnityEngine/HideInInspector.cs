// Stand-in for UnityEngine.HideInInspector (Unity engine): editor-only, no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
