/*
 * Shows one character of a list (name coloured by attack type, soul level, portrait, grade and
 * active skill icons), reading the current user's character info and the data tables. Create
 * instantiates the prefab and calls Initialize, which can be called again to reuse the item and
 * hides it for id 0. UpdateUI shows the visual node only within a horizontal band and rewrites the
 * level text only when the cached value changes. ShowEffect plays the entry animation and
 * reparents the item, and ResetParent moves it back to a given parent one second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// 캐릭터 리스트의 캐릭터 하나의 정보를 담는 아이템.
/// </summary>
public class CharacterItem : MonoBehaviour
{
	public Text textName;
	public Text textUpgrade;
	public Image imageCharacter;
	public Image imageGrade;
	public Image imageSkill;

	public GameObject node;
	public SkeletonAnimation animSquadIn;
	/// <summary>
	/// Called by OnBtnSelect with the id and true; when null, selecting only plays the sound.
	/// </summary>
	OnSelectCharacter callback = null;
	uint characterID;


	int soulLevel;			///< 캐릭터 UI에 출력해줄 소울레벨 값. 출력해줄 텍스트를 변경할 필요가 있을때만 작업하기 위함.
	CharacterInfo characterInfo;

	public static CharacterItem Create(uint id, OnSelectCharacter callback_)
	{
		CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(id);
		GameObject gameObject = Instantiate(MonoSingleton<ResourceLoader>.Instance.LoadPrefab("CharacterItem"));
		CharacterItem characterItem = gameObject.GetComponent<CharacterItem>();
		characterItem.Initialize(id, callback_);

		return characterItem;
	}

	public void Initialize(uint id, OnSelectCharacter callback_)
	{
		// Cancels a pending ResetParentCoroutine, so a reused item is not reparented after being
		// initialized again.
		StopAllCoroutines();

		if (animSquadIn != null)
			animSquadIn.gameObject.SetActive(false);

		characterID = id;
		callback = callback_;

		// For an empty slot characterInfo keeps its earlier value, which UpdateUI still reads.
		if (id == 0)
		{
			// 빈 슬롯
			gameObject.SetActive(false);
			return;
		}

		characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(id);
		CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(characterInfo.dbNum);
		textName.text = data.name;
		if (data.attackType == EAttackType.AD)
			textName.color = Defines.COLOR_AD;
		else
			textName.color = Defines.COLOR_MD;
		
		// The cache holds the truncated int for UpdateUI's comparison, while the text shows the
		// full value.
		soulLevel = (int)characterInfo.soulLevelValue;
		textUpgrade.text = "Lv " + characterInfo.soulLevelValue;
		imageCharacter.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.iconImage, false);
		SKILL_DATA activeSkillData = MonoSingleton<DataManager>.Instance.GetSkillData(characterInfo.activeSkill);
		imageSkill.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", activeSkillData.iconImage, false);
		imageGrade.sprite = ImageSupport.GetGradeSprite((int)data.grade);

		gameObject.SetActive(true);
	}

	/// <summary>
	/// UI 갱신.
	/// </summary>
	public void UpdateUI()
	{
		// The x bounds are exclusive: x = 3 hides the node, while x = 2.9 shows it and refreshes
		// the level.
		if (transform.position.x > -4 && transform.position.x < 3)
		{
			if (!node.activeSelf)
				node.SetActive(true);

			if (soulLevel != (int)characterInfo.soulLevelValue)		// UI에 표시중인 값과 다를 때만 처리.
			{
				soulLevel = (int)characterInfo.soulLevelValue;
				textUpgrade.text = "Lv " + characterInfo.soulLevelValue;
			}
		}
		else
		{
			if (node.activeSelf)
				node.SetActive(false);
		}
	}

	/// <summary>
	/// 캐릭터 아이디 반환.
	/// </summary>
	/// <returns></returns>
	public uint GetID()
	{
		return characterID;
	}

	/// <summary>
	/// 캐릭터 등급 반환.
	/// </summary>
	/// <returns></returns>
	public int GetGrade()
	{
		// Looks the character up again on each call instead of using the cached field.
		CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
		return characterInfo.grade;
	}


	/// <summary>
	/// 캐릭터 선택.
	/// </summary>
	public void OnBtnSelect()
	{
		MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Button);

		if (callback != null)
			callback(characterID, true);
	}

	public void ShowEffect(Transform parent)
	{
		if (!animSquadIn.gameObject.activeSelf)
			animSquadIn.gameObject.SetActive(true);

		animSquadIn.state.SetAnimation(0, "animation", false);

		transform.SetParent(parent);
	}

	public void ResetParent(Transform parent)
	{
		StartCoroutine(ResetParentCoroutine(parent));
	}

	IEnumerator ResetParentCoroutine(Transform parent)
	{
		// Initialize or another StopAllCoroutines during this second cancels the reparenting.
		yield return new WaitForSeconds(1.0f);

		Debug.Log("ResetParent");
		transform.SetParent(parent);
	}
}
