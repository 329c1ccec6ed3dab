/*
 * Declares a callback that takes a Reader and returns a bool.
 */
using UnityEngine;

namespace HTMLEngine.Core
{
    internal delegate bool ReaderDelegate(Reader reader);   
}
