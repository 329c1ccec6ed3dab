// Stand-in for UnityEngine.SerializeField (Unity engine): a private field kept in prefabs and copies.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
