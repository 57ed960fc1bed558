/*
 * Empty MonoBehaviour base type; the debug menus here derive from it.
 */
using UnityEngine;

public class GUIDebugMenu : MonoBehaviour
{  
}
