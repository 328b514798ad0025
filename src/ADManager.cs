/// <summary>
/// Singleton reached through MonoSingleton that exposes InitializeAD, ShowAD taking a
/// CALLBACK_AD_RESULT, and handlers for rewarded-video events; as shown, every method body returns
/// without acting, and the stored callback stays null.
/// </summary>
public class ADManager : MonoSingleton<ADManager>
{
	CALLBACK_AD_RESULT callback = null;

	void Start()
	{
		
	}

	void OnApplicationPause(bool isPaused)
	{
		
	}

	public void InitializeAD()
	{
		
	}

	public void ShowAD(CALLBACK_AD_RESULT callback_)
	{
		
	}

	void RewardedVideoAdOpenedEvent()
	{
		
	}

	void RewardedVideoAdClosedEvent()
	{
		
	}

	void RewardedVideoAvailabilityChangedEvent(bool available) 
    {
		bool isAvailable = available;  
	}

	void RewardedVideoAdStartedEvent()
	{
		
	}

	void RewardedVideoAdEndedEvent()
	{
		
	}
}
