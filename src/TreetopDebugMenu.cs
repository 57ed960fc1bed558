/*
 * Empty GUIDebugMenu subclass that adds no fields or behaviour.
 */
using UnityEngine;

public class TreetopDebugMenu : GUIDebugMenu
{
}
