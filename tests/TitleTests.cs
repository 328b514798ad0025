using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TitleTests
{
	[Fact]
	public void TitleSceneLoadsTextsAndTips()
	{
		Program.Boot();
		Engine.RunFrames(2);

		Assert.Equal("TitleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.NotNull(Object.FindObjectOfType(typeof(TitleUI)));
		Assert.Equal("OK", MonoSingleton<TextManager>.Instance.GetText("Common_Ok"));
		// A missing key comes back as the key itself.
		Assert.Equal("No_Such_Key", MonoSingleton<TextManager>.Instance.GetText("No_Such_Key"));
		var tip = MonoSingleton<DataManager>.Instance.GetTipData();
		// The tip must be resolved text, not a raw Tip_ key, and must not be empty.
		Assert.DoesNotContain("Tip_", tip);
		Assert.NotEmpty(tip);
		Assert.Empty(Engine.Exceptions);
	}
}
