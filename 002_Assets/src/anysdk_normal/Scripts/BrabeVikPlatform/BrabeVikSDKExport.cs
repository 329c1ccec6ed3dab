/*
 * Declares the passport callback delegate, which receives a CallbackData value.
 */
using UnityEngine;

namespace Renbemex
{
    #region Delegates

    public delegate void PassPortCallback(CallbackData data);
    
    #endregion
}
