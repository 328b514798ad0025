/*
 * Shows gacha results with a Spine reveal animation: one result plays the "one time" clip and
 * fills the detail panel, while more than one plays "ten time" and fills a grid of result cards.
 * During the ten clip each "star" animation event moves the detail panel to the next result, and a
 * "card ui" event switches to the grid. When the clip completes, or when the player skips, the
 * animation hides, the base node appears and the level-up popup shows if flagged. The skip flag
 * keeps a later completion callback from redoing that layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class GatchaResultUI : MonoBehaviour 
{
	public GameObject nodeOne;
	public SkillInfoItem skillInfoItem;
	public Text textName;
	public Text textTP;
	public Text textAttack;
	public Text textAC;
	public Text textMR;
	public Text textHP;
	public Image imageCard;
	public Image imageAD;
	public Image imageMD;
	public Image imageAD2;
	public Image imageMD2;
	public Image imageJob;
	public Text textGrowthPower;

	public List<GatchaResultItem> resultList = new List<GatchaResultItem>();
	public GameObject node10;

	int currentIndex = 0;

	public SkeletonAnimation anim;
	public SkeletonAnimation animStar;

	public GameObject baseNode;

	bool show10 = false;
	bool tenAnimation = false;
	bool skip = false;

	public PopupGatchaLevelUp gatchaLevelUpPopup;
	bool isGameblelevelup = false;

	/// <summary>
	/// Single-result entry point; plays the one-result clip through InitCoroutine and keeps the
	/// panels hidden until the star event or completion shows them.
	/// </summary>
	public void Initialize(CharacterInfo info, bool gamebleLevelUp)
	{
		isGameblelevelup = gamebleLevelUp;
		skip = false;
		tenAnimation = false;

		node10.gameObject.SetActive (false);
		nodeOne.gameObject.SetActive (false);
		baseNode.SetActive (false);

		StartCoroutine (InitCoroutine(info));

		textGrowthPower.text = TextManager.Instance.GetText ("Ares_263");
	}

	IEnumerator InitCoroutine(CharacterInfo info)
	{
		// Handlers are removed before they are added so that repeated calls register each one only
		// once on the shared animation state.
		anim.state.Event -= HandleEvent;
		anim.state.Complete -= this.AnimationEndCallback;

		anim.state.Event += HandleEvent;
		anim.state.Complete += this.AnimationEndCallback;

		animStar.gameObject.SetActive (false);
		anim.gameObject.SetActive (true);
		TrackEntry entry = anim.state.SetAnimation(0, "one time", false);

		SetCharacter (info);
		yield return null;
	}

	public void AnimationEndCallback(TrackEntry entry)
	{
		Debug.Log ("AnimationEnd Skip : " + skip);
		if (skip) {
			return;
		}
		anim.gameObject.SetActive (false);
		animStar.gameObject.SetActive (false);
		if (tenAnimation) {
			node10.gameObject.SetActive (true);
			nodeOne.gameObject.SetActive (false);
		}

		baseNode.SetActive (true);
		ShowGambleLevelup ();
	}

	public void ShowGambleLevelup()
	{
		if (isGameblelevelup) {
			gatchaLevelUpPopup.ShowPopup ();
		}
	}

	void HandleEvent (Spine.TrackEntry entry, Spine.Event e)
	{
		if (e.Data.Name == "star") {
			Debug.Log("Play a footstep sound!");

			nodeOne.gameObject.SetActive (true);
			animStar.gameObject.SetActive (true);
			baseNode.SetActive (true);
			animStar.state.SetAnimation(0, "click", false);

			if (tenAnimation) {
				nodeOne.gameObject.SetActive (true);
				// The list Initialize resets currentIndex to 0, and each star event raises it by
				// one; this check stops after ten results.
				if (currentIndex <= 9) {
					SetCharacter (resultList[currentIndex].info);
					currentIndex++;
				}
			}
		} else if (e.data.Name == "card ui") {
			if (tenAnimation) {
				node10.gameObject.SetActive (true);
				nodeOne.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// resultList must hold at least as many cards as the list has entries, since each entry fills
	/// the card at the same index.
	/// </summary>
	public void Initialize(List<CharacterInfo> list, bool gamebleLevelUp)
	{
		isGameblelevelup = gamebleLevelUp;
		skip = false;
		node10.gameObject.SetActive (true);
		nodeOne.gameObject.SetActive (false);
		baseNode.SetActive (false);

		for (int i = 0; i < list.Count; ++i) {
			resultList [i].Initialize (list [i], this);
		}

		// Exactly one result takes the single-result path; any other count, including zero, plays
		// the ten clip.
		if (list.Count == 1) {
			tenAnimation = false;
			node10.gameObject.SetActive (false);
			anim.gameObject.SetActive (true);

			anim.state.Event -= HandleEvent;
			anim.state.Complete -= this.AnimationEndCallback;

			anim.state.Event += HandleEvent;
			anim.state.Complete += this.AnimationEndCallback;

			animStar.gameObject.SetActive (false);
			anim.gameObject.SetActive (true);
			TrackEntry entry = anim.state.SetAnimation(0, "one time", false);
			SetCharacter (list [0]);
		} else {
			tenAnimation = true;

			currentIndex = 0;
			nodeOne.gameObject.SetActive (false);
			node10.gameObject.SetActive (false);
			anim.gameObject.SetActive (true);

			anim.state.Event -= HandleEvent;
			anim.state.Complete -= this.AnimationEndCallback;

			anim.state.Event += HandleEvent;
			anim.state.Complete += this.AnimationEndCallback;

			animStar.gameObject.SetActive (false);
			anim.gameObject.SetActive (true);
			TrackEntry entry = anim.state.SetAnimation(0, "ten time", false);

		}

		StartCoroutine (Hide ());
	}

	IEnumerator Hide()
	{
		yield return null;
	}

	public void SetCharacter(CharacterInfo info)
	{
		CHARACTER_DATA cData = DataManager.Instance.GetCharacterData (info.dbNum);
		SKILL_DATA sData = DataManager.Instance.GetSkillData (info.activeSkill);

		skillInfoItem.Initialize (sData.num, true, info);

		imageJob.sprite = ImageSupport.GetJobSprite (cData.job);

		textName.text = cData.name;
		// Ratios are shown times ten and truncated, so a tap ratio of 1.25 shows as 12; HP is only
		// truncated.
		textTP.text = ((int)(cData.tapRatio * 10f)).ToString ();
		textAttack.text = ((int)(cData.attackRatio * 10)).ToString ();
		textAC.text = ((int)(cData.acRatio * 10)).ToString ();
		textMR.text = ((int)(cData.mrRatio * 10)).ToString ();
		textHP.text = ((int)cData.hpRatio).ToString ();

		if (cData.attackType == EAttackType.AD) {
			imageAD.gameObject.SetActive (true);
			imageMD.gameObject.SetActive (false);

			imageAD2.gameObject.SetActive (true);
			imageMD2.gameObject.SetActive (false);
			textName.color = Defines.COLOR_AD;
		} else {
			imageAD.gameObject.SetActive (false);
			imageMD.gameObject.SetActive (true);

			imageAD2.gameObject.SetActive (false);
			imageMD2.gameObject.SetActive (true);
			textName.color = Defines.COLOR_MD;
		}
		imageCard.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", cData.cardImage, false);
	}

	/// <summary>
	/// Opened from a grid card; show10 makes the next close return to the grid instead of hiding
	/// the whole screen.
	/// </summary>
	public void ShowCharacterInfo(CharacterInfo info)
	{
		show10 = true;
		node10.gameObject.SetActive (false);
		nodeOne.gameObject.SetActive (true);

		SetCharacter (info);
	}

	public void OnBtnClose()
	{
		if (show10) {
			node10.gameObject.SetActive (true);
			nodeOne.gameObject.SetActive (false);
			show10 = false;
		} else {
			this.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets skip before resetting the animation so that AnimationEndCallback ignores any completion
	/// that follows, then lays out the grid or the single panel as a completion would.
	/// </summary>
	public void OnBtnSkip()
	{
		skip = true;
		StopAllCoroutines ();

		anim.Initialize (true);
		anim.gameObject.SetActive (false);
		animStar.gameObject.SetActive (false);

		if (tenAnimation) {
			node10.gameObject.SetActive (true);
			nodeOne.gameObject.SetActive (false);
		} else {
			node10.gameObject.SetActive (false);
			nodeOne.gameObject.SetActive (true);
		}
		ShowGambleLevelup ();
		baseNode.SetActive (true);
	}
}
