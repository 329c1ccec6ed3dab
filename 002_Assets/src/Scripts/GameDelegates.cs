/*
 * Declares callback types that take nothing, a JsonData object, or an int.
 */
using UnityEngine;
using LitJson;
using Renbemex;

public delegate void Callback();

public delegate void CallbackJsonData(JsonData info);

public delegate void CallbackInt(int ret);
