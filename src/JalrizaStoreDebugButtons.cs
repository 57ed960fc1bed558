/*
 * Declares a MonoBehaviour with an empty body, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.UnityIAP;
using TelraTia.BelnoTra;
using TelraTia.BelnoTra.Views;
using JalriZa.Extensions;

public class JalrizaStoreDebugButtons : MonoBehaviour
{
    
}
