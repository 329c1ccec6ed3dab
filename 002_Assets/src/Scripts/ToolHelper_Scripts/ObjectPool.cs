/*
 * Declares a handler delegate that receives a PoolableObject.
 */
using UnityEngine;

namespace HTMLEngine
{
    internal delegate void ObjectPoolHandler(PoolableObject obj);
}
