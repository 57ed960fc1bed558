/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using TMPro;
using TelraTia.UnityIAP.Managers;
using TelraTia.StoreFront;
using TelraTia.Extensions;

public class StoreDebugMenu : MonoBehaviour {
}
