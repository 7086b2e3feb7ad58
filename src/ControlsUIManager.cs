/*
 * Holds empty Start and Update callbacks, so it does no work.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlsUIManager : MonoBehaviour
{
	void Start()
	{
			
	}
	void Update()
	{
	}
}
