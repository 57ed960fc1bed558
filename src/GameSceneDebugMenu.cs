/*
 * Empty subclass of GUIDebugMenu with no members of its own.
 */
using UnityEngine;

public class GameSceneDebugMenu : GUIDebugMenu
{
}
