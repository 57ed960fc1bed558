/*
 * Parameterless void callback type; any matching method can be assigned to it.
 */
using UnityEngine;

public delegate void UIButtonResponse();
