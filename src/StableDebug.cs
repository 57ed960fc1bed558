using UnityEngine;

// - StableDebug -
public class StableDebug : MonoBehaviour
{
	
}
