/*
 * Drives the hero equipment screen through the handlers a player taps, then checks the requests
 * sent, the user data and the visible nodes. Each test boots afresh through OpenEquipment, whose
 * sign-in reply builds the geared player, and the optional callback can add to that user before
 * the battle loads. The taps must come in order. An EquipmentItem opens PopupEquipmentInfo, and
 * only then do its equip and upgrade buttons work. The upgrade popup must be opened before its own
 * buttons. Every test ends by requiring that no exception was recorded.
 */
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Equipment: equip and unequip, upgrade, and their refusals, from the hero screen of the geared player.</summary>
public class EquipmentTests
{

	/// <summary>To the battle as the host's geared player (weapon #1, armour #2 at +5, ring #3, three grade-1 stones), hero 1's equipment open.</summary>
	static CharacterEquipmentUI OpenEquipment(Action<UserData> more = null)
	{
		Program.Boot();
		// The reply is built when the sign-in request arrives; GearedPlayer runs before the
		// caller's extra setup, so `more` can add to or override the geared inventory.
		GSStandIn.SetReply("GooglePlayConnectRequest", r => Program.SignInReply(u => { Program.GearedPlayer(u); more?.Invoke(u); }));
		Engine.RunFrames(2);
		Program.Execute("TitleUI.OnBtnStart");
		// Waits up to 3000 frames for both the scene change and the manager reaching Battle, since
		// the hero screen is reached through the battle UI below.
		Assert.True(Engine.RunUntil(() => Play.Scene == "BattleScene" && Play.Find<BattleManager>().state == BattleState.Battle, 3000));
		Tap("BattleUI.OnSelectCharacterIcon 1");
		Tap("CharacterInfoUI.OnBtnEquipment");
		return Play.Find<CharacterEquipmentUI>();
	}

	[Fact]
	public void EquipAndUnequipChangeTheHerosStats()
	{
		// Equipment 7 at upgrade 0 joins the geared inventory; attack is read before any change so
		// the unequip can be compared exactly.
		var ui = OpenEquipment(u => u.AcquireEquipment(7, 0));
		double attack = DataCalculator.Character.GetAttack(1);
		// Only the first two slots are open for this hero; the last four show their lock nodes.
		Assert.Equal(new[] { false, false, true, true, true, true }, ui.nodeLimit.Select(n => n.activeSelf));

		Tap("EquipmentItem[3].OnBtn");
		Assert.Equal("Not for this hero's job", Play.Find<PopupEquipmentInfo>().textAvailable.text);
		Tap("EquipmentItem[0].OnBtn");
		var info = Play.Find<PopupEquipmentInfo>();
		Assert.Equal("Usable by this hero", info.textAvailable.text);
		Assert.Equal("Equip", info.textEquip.text);
		Tap("PopupEquipmentInfo.OnBtnEquip");

		// Single() also requires that exactly one equip request went out; the ids arrive as long,
		// hence 1L.
		var sent = Play.Sent("character_equip").Single();
		Assert.Equal(1L, sent.Attributes["character_id"]);
		Assert.Equal(1L, sent.Attributes["equipment_id"]);
		// Both sides of the link are set: slot 0 of hero 1 holds equipment 1, and equipment 1
		// records hero 1.
		Assert.Equal(1u, Play.User.GetCharacterInfo(1).equipment[0]);
		Assert.Equal(1u, Play.User.GetEquipmentInfo(1).equippedCharacter);
		Assert.False(info.gameObject.activeSelf);
		Assert.True(ui.imageEquipment[0].gameObject.activeSelf);
		// An equipped item leaves the inventory list.
		Assert.False(ui.equipmentList.Single(e => e.GetID() == 1).gameObject.activeSelf);
		Assert.True(DataCalculator.Character.GetAttack(1) > attack);

		// Tapping the filled slot reopens the same popup, now offering Unequip.
		Tap("CharacterEquipmentUI.OnBtnEquipment 0");
		Assert.Equal("Unequip", info.textEquip.text);
		Tap("PopupEquipmentInfo.OnBtnEquip");
		Assert.Equal(0u, Play.User.GetCharacterInfo(1).equipment[0]);
		Assert.False(ui.imageEquipment[0].gameObject.activeSelf);
		// Exact equality: unequipping gives back precisely the attack the item added.
		Assert.Equal(attack, DataCalculator.Character.GetAttack(1));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UpgradeWithProtectionSpendsAStoneAndTheRuby()
	{
		OpenEquipment();
		Tap("EquipmentItem[1].OnBtn");
		Tap("PopupEquipmentInfo.OnBtnUpgrade");
		var up = Play.Find<PopupEquipmentUpgrade>();
		// Read at +5: one stone needed of three held, protection costs 10 ruby, and the stat goes
		// from 23 to 29.
		Assert.Equal(new[] { "1/3", "10", "23", "29" }, new[] { up.textUpgradeItemCount.text, up.textPreventPrice.text, up.textStatPrev.text, up.textStatNext.text });

		// Protection is set on the toggle directly, so the request carries equipment_prevent 1.
		up.togglePrevent.isOn = true;
		Tap("PopupEquipmentUpgrade.OnBtnUpgrade");

		var sent = Play.Sent("character_equip_upgrade").Single();
		Assert.Equal(1L, sent.Attributes["equipment_prevent"]);
		Assert.Equal(2L, sent.Attributes["equipment_id"]);
		Assert.True(up.nodeResult.activeSelf);
		Assert.Equal("Upgrade succeeded!", up.textResult.text);
		Assert.False(up.textResultFailDescription.gameObject.activeSelf);
		// After success, +5 becomes 6, three stones become two, and the 10 ruby for protection is
		// taken, leaving 290.
		Assert.Equal(6, (int)Play.User.GetEquipmentInfo(2).upgradeValue);
		Assert.Equal(2, Play.User.GetItem(6).count);
		Assert.Equal(290, (int)Play.User.cashValue);

		// Closing the result refreshes the popup for the next step: one of two stones, and
		// protection at +6 costs 20.
		Tap("PopupEquipmentUpgrade.OnBtnResult");
		Assert.Equal(new[] { "1/2", "20" }, new[] { up.textUpgradeItemCount.text, up.textPreventPrice.text });
		Assert.Equal("+6", Play.Find<EquipmentItem>(1).textUpgrade.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DestroyedItemLeavesTheListAndClosesThePopups()
	{
		var ui = OpenEquipment();
		var stone = Play.User.GetItem(6).itemID;
		// The canned reply fails with destroy set; its equipmentList omits id 2, and it reuses the
		// player's stone id so the item update matches the held stack.
		GSStandIn.SetReply("character_equip_upgrade", "{\"success\":false,\"destroy\":true,\"cash\":300,\"item\":{\"itemDBNum\":6,\"count\":2,\"itemID\":" + stone
			+ "},\"equipmentList\":[{\"id\":1,\"dbnum\":1,\"upgrade\":0,\"equippedCharacter\":0},{\"id\":3,\"dbnum\":3,\"upgrade\":0,\"equippedCharacter\":0}]}");
		Tap("EquipmentItem[1].OnBtn");
		Tap("PopupEquipmentInfo.OnBtnUpgrade");
		Tap("PopupEquipmentUpgrade.OnBtnUpgrade");

		var up = Play.Find<PopupEquipmentUpgrade>();
		Assert.Equal("Upgrade failed", up.textResult.text);
		Assert.Equal("The item was destroyed.", up.textResultFailDescription.text);
		Assert.True(up.textResultFailDescription.gameObject.activeSelf);
		// The toggle was never set here, so the request goes out unprotected.
		Assert.Equal(0L, Play.Sent("character_equip_upgrade").Single().Attributes["equipment_prevent"]);

		// Once the result is closed, equipment 2 is gone, the info popup is closed and the list
		// keeps 1 and 3, sorted here because list order is not asserted.
		Tap("PopupEquipmentUpgrade.OnBtnResult");
		Assert.Null(Play.User.GetEquipmentInfo(2));
		Assert.False(ui.infoPopup.gameObject.activeSelf);
		Assert.Equal(new uint[] { 1, 3 }, ui.equipmentList.Select(e => e.GetID()).OrderBy(i => i));
		Assert.Equal(2, Play.User.GetItem(6).count);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LockedSlotMissingStoneShortRubyAndTopLevelAreRefused()
	{
		OpenEquipment();
		// Equipping the third listed item is refused locally with a toast; the end of the test
		// shows nothing was sent.
		Tap("EquipmentItem[2].OnBtn");
		Tap("PopupEquipmentInfo.OnBtnEquip");
		Assert.Equal("The soul level is too low for this slot.", Toast);

		Tap("EquipmentItem[1].OnBtn");
		Tap("PopupEquipmentInfo.OnBtnUpgrade");
		var up = Play.Find<PopupEquipmentUpgrade>();
		up.togglePrevent.isOn = true;
		// Ruby 9 is one short of the 10 protection price.
		Play.User.cashValue = 9;
		Tap("PopupEquipmentUpgrade.OnBtnUpgrade");
		Assert.Equal("Not enough ruby for protection.", Toast);

		// With no stones and ruby still short, the stone toast is the one shown, so the stone is
		// checked before the ruby.
		Play.User.GetItem(6).count = 0;
		Tap("PopupEquipmentUpgrade.OnBtnUpgrade");
		Assert.Equal("No upgrade stone.", Toast);
		Tap("PopupEquipmentUpgrade.OnBtnCancel");

		// At upgrade 9 the info popup refuses to open the upgrade popup and shows the top-level
		// toast instead.
		Play.User.GetEquipmentInfo(2).upgradeValue = 9;
		Tap("PopupEquipmentInfo.OnBtnUpgrade");
		Assert.Equal("This item is at its highest level.", Toast);
		Assert.False(up.gameObject.activeSelf);
		Assert.Empty(Play.Sent("character_equip"));
		Assert.Empty(Play.Sent("character_equip_upgrade"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ServerRefusalsReachTheErrorHandler()
	{
		var ui = OpenEquipment();
		// Both requests fail with server error codes, and the error handler turns them into the
		// same toasts the local checks show.
		GSStandIn.SetError("character_equip", "{\"error\":\"" + (int)ErrorCode.CODE_EQUIP_LIMIT_LEVEL + "\"}");
		GSStandIn.SetError("character_equip_upgrade", "{\"error\":\"" + (int)ErrorCode.CODE_NOT_ENOUGH_EQUIP_UPGRADE_ITEM + "\"}");
		Tap("EquipmentItem[0].OnBtn");
		Tap("PopupEquipmentInfo.OnBtnEquip");
		Assert.Equal("The soul level is too low for this slot.", Toast);
		Assert.Equal(0u, Play.User.GetCharacterInfo(1).equipment[0]);
		// A refused equip changes no data and leaves the info popup open.
		Assert.True(ui.infoPopup.gameObject.activeSelf);

		Tap("PopupEquipmentInfo.OnBtnUpgrade");
		Tap("PopupEquipmentUpgrade.OnBtnUpgrade");
		Assert.Equal("No upgrade stone.", Toast);
		Assert.Equal(0, (int)Play.User.GetEquipmentInfo(1).upgradeValue);
		Assert.False(Play.Find<PopupEquipmentUpgrade>().nodeResult.activeSelf);

		// The equip button still works after a refusal: a second request goes out.
		Tap("PopupEquipmentInfo.OnBtnEquip");
		Assert.Equal(2, Play.Sent("character_equip").Count);
		Assert.Empty(Engine.Exceptions);
	}
}
