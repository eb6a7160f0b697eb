/*
 * Delegate type for callbacks that take one Vector3 position and return nothing.
 */
using UnityEngine;

public delegate void Vector3ParameterDel(Vector3 pos);
