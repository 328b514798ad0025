/*
 * Runs the title screen. Awake initializes localized text and preloads data, then allows starting;
 * the start button swaps the title for the loading view and starts the system initializer, and
 * Update watches the coupon manager's server-check flag.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class TitleUI : MonoBehaviour
{
	public GameObject nodeTitle;
	public GameObject nodeLoading;
	public GameObject popupUpdate;
    public GameObject popupServerCheck;
    bool versionOK;

	public void Awake()
	{
		MonoSingleton<TextManager>.Instance.Initialize();
		MonoSingleton<DataManager>.Instance.PreLoading();

		versionOK = true;
	}

	public void OnBtnStart()
	{
		// Starting is refused while versionOK is false.
		if (!versionOK)
			return;

		nodeTitle.gameObject.SetActive(false);
		nodeLoading.gameObject.SetActive(true);

		MonoSingleton<SystemInitializerGameSpark>.Instance.Init();
	}

    public void Update()
	{
		// Polled every frame; the activeSelf check keeps the popup from being activated again each
		// frame once shown.
		if(MonoSingleton<CouponManager>.Instance.ServerCheck)
		{
			if(!popupServerCheck.gameObject.activeSelf ) popupServerCheck.gameObject.SetActive(true);
		}
			
	}
	IEnumerator checkAppVersion()
	{
		while (true)
		{
			//시작화면에서 버전확인
			var www = new WWW("https://play.google.com/store/apps/details?id=com.renradex.knightsofgod2&hl=ko");
			yield return www;

			// 마켓에서 버전 확인
			var reg = new Regex("itemprop=\"softwareVersion\">(?<version>.*?)</div> </div>");
			var m = reg.Match(www.text);
			var version = m.Groups["version"] + "";
			version = version.Trim();
			if (m.Success)
			{
				//버전 비교
				if (Application.version.Equals(version))
				{
					// 동일하면 게임으로
					versionOK = true;
					Debug.Log(Application.version);
					Debug.Log(version);
				}
				else
				{
					// 비동일이면 팝업 출력
					Debug.Log(Application.version);
					Debug.Log(version);
					popupUpdate.gameObject.SetActive(true);



				}
				nodeLoading.gameObject.SetActive(false);
				yield break;
			}

			Debug.Log(www.text);
			versionOK = true;
			nodeLoading.gameObject.SetActive(false);
			yield break;
		}
	}

	public void Test()
	{


	}


	public void OnBtnUpdate()
	{
		// Opens the store page so the user can install a newer build.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.renradex.knightsofgod_global");
	}
}
