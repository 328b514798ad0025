/*
 * Every handler here, whether for a speed, memory or time detection or for an event write that
 * failed or succeeded, simply quits the application.
 */
using UnityEngine;
using PlayFab;



public class CheatDetector : MonoBehaviour
{

	
	public void OnSpeedCheatDetect()
	{
		Application.Quit();
	}


	public void OnMemoryCheatDetect()
	{
		Application.Quit();
	}

	public void OnTimeCheatDetect()
	{
		Application.Quit();
	}

	private void OnEventError(PlayFabError obj)
	{
		Application.Quit();
	}

	private void OnEventComplete(PlayFab.ClientModels.WriteEventResponse obj)
	{
		Application.Quit();
	}



}
