// Stand-in for the GLink community-site SDK: nothing opens; each call only logs what would have.
using UnityEngine;

public class GLink
{
	static readonly GLink instance = new GLink();

	public static GLink sharedInstance() => instance;
	public void setShowWidgetWhenUnloadSDK(bool show) { Debug.Log("GLink: show widget when SDK unloads = " + show); }
	public void executeHome() { Debug.Log("GLink: would open the community home"); }
}
