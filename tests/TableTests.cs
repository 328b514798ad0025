/*
 * Loads the game tables by the same start path a player takes, then checks DataManager lookups and
 * the field arithmetic in DataCalculator.Common. Load boots, taps start and waits until
 * DataManager reports Initialized, failing on any engine exception, and every test begins with it.
 * The checks cover 1-based numbering, -1 for empty or "None" cells, null for absent items and job
 * skills, and ten stages to a field, capped at the last.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using Xunit;

public class TableTests
{
	// The start's own path: splash, title, the start tap, SystemInitializerGameSpark's DataManager.Initialize.
	static DataManager Load()
	{
		Program.Boot();
		Engine.RunFrames(2);
		// The start tap is expected to return null from Program.Execute.
		Assert.Null(Program.Execute("TitleUI.OnBtnStart"));
		// Up to 120 frames are allowed for the tables to load.
		Assert.True(Engine.RunUntil(() => MonoSingleton<DataManager>.Instance.Initialized, 120));
		Assert.Empty(Engine.Exceptions);
		return MonoSingleton<DataManager>.Instance;
	}

	[Fact]
	public void LookupsAreOneBased()
	{
		var dm = Load();
		Assert.Equal(1, dm.GetCharacterData(1).num);
		Assert.Equal(1, dm.GetFieldData(1).num);
		// The last field number also maps back to a row with that number.
		Assert.Equal(dm.GetMaxFieldNum(), dm.GetFieldData(dm.GetMaxFieldNum()).num);
		// Number 0 lies outside the 1-based range and throws instead of returning a row.
		Assert.Throws<ArgumentOutOfRangeException>(() => dm.GetCharacterData(0));
		Assert.Throws<ArgumentOutOfRangeException>(() => dm.GetFieldData(0));
	}

	[Fact]
	public void EmptyAndNoneCellsGiveMinusOne()
	{
		var dm = Load();
		Assert.Equal(-1, dm.GetPassiveData(1).ccNum);	// P_Skill's Cc cell is empty
		Assert.Equal(1, dm.GetSkillData(4).ccNum);
		// A single hand-built row gives "None" for Cc and an empty Value, both of which must
		// become -1.
		var rows = JsonReader.Deserialize<Dictionary<string, object>[]>("[{\"Num\":1,\"Skill_Id\":1,\"Skill_Level\":1,\"Image_Icon\":\"p\",\"Cc\":\"None\",\"Type\":\"Attack\",\"Value\":\"\",\"Target\":1,\"Name\":\"n\",\"Ex\":\"e\"}]");
		var passive = new PassiveData();
		passive.InitData(rows);
		Assert.Equal(-1, passive.GetData(1).ccNum);
		Assert.Equal(-1, passive.GetData(1).value);
	}

	[Fact]
	public void AbsentItemsAndJobSkillsAreNull()
	{
		var dm = Load();
		Assert.Equal("UpStone", dm.GetItemData(1).index);
		Assert.Equal(10, dm.GetItemData("Potion3").num);
		Assert.Null(dm.GetItemData(-1));
		Assert.Null(dm.GetItemData("Potion4"));	// PopupBuyPotion's last-potion check
		Assert.Equal(3, dm.GetJobSkillData(EJob.Warrior, 3).level);
		Assert.Null(dm.GetJobSkillData(EJob.Warrior, 0));	// PopupPassiveOpen at level 1
	}

	[Fact]
	public void TenStagesMakeAFieldUpToTheLast()
	{
		var dm = Load();
		int last = dm.GetMaxFieldNum();
		// The tables have five fields.
		Assert.Equal(5, last);
		// Each field holds ten stages: 1 and 10 are field 1, 11 is field 2, 21 is field 3.
		Assert.Equal(1, DataCalculator.Common.GetFieldNum(1));
		Assert.Equal(1, DataCalculator.Common.GetFieldNum(10));
		Assert.Equal(2, DataCalculator.Common.GetFieldNum(11));
		Assert.Equal(3, DataCalculator.Common.GetFieldNum(21));
		Assert.Equal(last, DataCalculator.Common.GetFieldNum(last * 10));
		Assert.Equal(last, DataCalculator.Common.GetFieldNum(last * 10 + 1));	// no wrap: stays on the last field
		Assert.Equal(2, dm.GetFieldData(DataCalculator.Common.GetFieldNum(20)).num);
	}
}
