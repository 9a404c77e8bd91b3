/*
 * Checks main-menu actions of the editor: save and returning to the title behind a confirmation,
 * test play, database reset, and database edits of the hero, items, monsters and system settings.
 * Tests start from Play.Editor, often on the sample project, and drive the UI by object paths.
 * Most results are read through Saved, which saves and reads slot 1, so they check what was
 * persisted. Some tests check the purchase prompts shown instead of additions, and the last one
 * checks that first-visit help is shown once.
 */
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Host;
using GALTETOR.Views;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class EditorTests
	{
		/// <summary>
		/// Taps save and reads slot 1 back; the save also raises the done alert later tests
		/// dismiss.
		/// </summary>
		static ProjectDataJson Saved(Game game)
		{
			game.Tap("_saveButton");
			return SaveFunction.Read<ProjectDataJson>(1);
		}

		[Fact]
		public void E1_E3_SaveAndBackToTitleAfterConfirm()
		{
			var game = Play.Editor();
			MainMenuView.SaveData.ProjectName = "Saved";
			Assert.Equal("Saved", Saved(game).ProjectName);
			Assert.Equal("Save_Done", game.Label("_alertView(Clone)/_textLabel"));
			// Cancelling the back-to-title confirmation must leave the main menu loaded.
			game.Tap("_alertView(Clone)/_oneButton", "_backTitleButton", "_alertView(Clone)/_cancelButton");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			game.Tap("_backTitleButton", "_alertView(Clone)/_okButton");
			Assert.Equal("Title", Application.loadedLevelName);
			// Leaving for the title must destroy the ProjectData object carried between scenes.
			Assert.Null(GameObject.Find("ProjectData"));
		}

		[Fact]
		public void E2_TestPlaySavesAndOpensThePlayScene()
		{
			var game = Play.Editor();
			MainMenuView.SaveData.ProjectName = "Played";
			// Test play must save first, so slot 1 holds the name set just before.
			game.Tap("_testPlayButton");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal("Played", SaveFunction.Read<ProjectDataJson>(1).ProjectName);
		}

		[Fact]
		public void E5_ResetLeavesOneDefaultItemAndMonster()
		{
			var game = Play.Editor();
			// The reset is confirmed with OK before the save reads the result.
			game.Tap("_settingButton", "_resetDatabaseButton", "_alertView(Clone)/_okButton");
			var saved = Saved(game);
			Assert.Single(saved.Item);
			Assert.Single(saved.Monster);
		}

		[Fact]
		public void E6_HeroEdits()
		{
			var game = Play.Editor();
			game.Tap("_editDatabaseButton");
			game.Type("_databaseCharacter/_nameInput", "Hero");
			game.Type("_databaseCharacter/_atkInput", "9");
			// The inventory field is stored in System.MaxInventory, not in the character.
			game.Type("_databaseCharacter/_inventoryInput", "12");
			game.Tap("_setGraphicButton", "_characterItemPrefab(Clone)#3/_button", "_characterSelectPrefab(Clone)/_okButton", "_databasePrefab(Clone)/_closeButton");
			var saved = Saved(game);
			Assert.Equal("Hero", saved.Character.Name);
			Assert.Equal(9, saved.Character.Atk);
			Assert.Equal(12, saved.System.MaxInventory);
			// Cell #3 in the graphic picker is the third default character image, index 2.
			Assert.Equal(ResourceProvider.DefaultPackageCharacterImage().ElementAt(2).SpriteKey, saved.Character.Graphic.SpriteKey);
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void E7_AddItemsWithTypeValueIconAndEffect()
		{
			// An empty project, whose one default item stays at index 0, hence Skip(1) below.
			var game = Play.Editor(sample: false);
			game.Tap("_editDatabaseButton", "_itemButton", "_newItemButton");
			game.Type("_databaseItem/_nameLabel", "Sword");
			game.Tap("_typeSelectButton/_btn", "_element(Clone)#1", "_closeColider", "_databaseItem/_imageSetButton");
			// Picks an icon by screen position; the saved IconId is checked below.
			game.Touch(220, 420);
			game.Tap("_itemIconSelectView/_okButton", "_effectSelectButton", "Effect3/Button", "_newItemButton");
			game.Type("_databaseItem/_nameLabel", "Herb");
			game.Tap("_typeSelectButton/_btn", "_element(Clone)#7", "_closeColider");
			game.Type("_databaseItem/_valueInput", "35");
			// Option2 of the value target saves ItemEffectTarget.Stamina.
			game.Tap("_valueTargetType/Option2/RadioButton", "_databasePrefab(Clone)/_closeButton");
			var items = Saved(game).Item;
			Assert.Equal(new[] { "Sword", "Herb" }, items.Skip(1).Select(i => i.Name));
			Assert.Equal(ItemType.Weapon, items[1].Type);
			Assert.Equal(18, items[1].IconId);
			Assert.Equal(3, items[1].EffectId);
			Assert.Equal(ItemType.Food, items[2].Type);
			Assert.Equal(35, items[2].Value);
			Assert.Equal(ItemEffectTarget.Stamina, items[2].ItemEffectTarget);
		}

		[Fact]
		public void E7_E8_WithoutProThe26thItemAnd11thMonsterOnlyOpenTheStorePrompt()
		{
			var game = Play.Editor();
			game.Tap("_editDatabaseButton", "_itemButton", "_newItemButton");
			Assert.Equal("Recommend_Purchase", game.Label("_databaseItem/AlertView(Clone)/_textLabel"));
			game.Tap("_databaseItem/AlertView(Clone)/_cancelButton", "_monsterButton", "_newMonsterButton");
			Assert.Equal("Recommend_Purchase", game.Label("_databaseMonster/AlertView(Clone)/_textLabel"));
			// Counts unchanged at 27 items and 10 monsters show the prompts blocked both
			// additions.
			Assert.Equal(27, MainMenuView.SaveData.Item.Count);
			Assert.Equal(10, MainMenuView.SaveData.Monster.Count);
		}

		[Fact]
		public void E8_AddMonsterAndPackGraphicsAreLocked()
		{
			var game = Play.Editor(sample: false);
			game.Tap("_editDatabaseButton", "_monsterButton", "_newMonsterButton");
			game.Type("_databaseMonster/_nameLabel", "Slime");
			game.Type("_databaseMonster/_hpInput", "30");
			game.Tap("_databaseMonster/_imageSetButton");
			// First cell after the default monster images, the start of the pack images.
			string packItem = "_monsterSelectPrefab(Clone)/_grid/_characterItemPrefab(Clone)#" + (ResourceProvider.DefaultPackageMonsterImage().Count() + 1);
			Assert.Equal("Monster_Pack1", game.Label(packItem + "/_packName"));
			game.Tap(packItem + "/_button");
			// A pack image asks for its pack and the monster still saves with two in the list.
			Assert.Equal("Recommend_Item", game.Label("AlertView(Clone)/_textLabel"));
			var monsters = Saved(game).Monster;
			Assert.Equal(2, monsters.Count);
			Assert.Equal("Slime", monsters[1].Name);
			Assert.Equal(30, monsters[1].HpMax);
		}

		[Fact]
		public void E9_SystemSettingsAndThePhotoNeedsPro()
		{
			var game = Play.Editor();
			// A BGM is already playing when the sound pickers are used.
			AudioManager.Instance.PlayBGM("town1");
			game.Tap("_editDatabaseButton", "_systemButton", "_windowThemeButton", "_system3Button");
			game.Tap("_decideSeButton/_btn", "_bgmTable/_cell(Clone)#5/CellTap", "_bgmSelectPrefab(Clone)/_okButton");
			game.Type("_projectNameInput", "My Quest");
			// Title background item #4 saves as "title4"; the picker then needs pro and only
			// prompts.
			game.Tap("_titleBackgroundButton", "_itemPrefab(Clone)#4", "_titlePickerButton");
			Assert.Equal("Recommend_Purchase", game.Label("_databaseSystem/AlertView(Clone)/_textLabel"));
			game.Tap("AlertView(Clone)/_cancelButton", "_databasePrefab(Clone)/_closeButton");
			var saved = Saved(game);
			Assert.Equal(2, saved.System.WindowTheme);
			Assert.Equal(4, saved.System.Se_Decide);
			Assert.Equal("My Quest", saved.ProjectName);
			Assert.Equal("title4", saved.System.TitleBackground);
			// No custom title image is stored when the picker was refused.
			Assert.Null(saved.System.CustomTitleImageBase64);
			Assert.Equal("", Play.Errors.ToString());
		}

		[Fact]
		public void E17_HelpPlaysOnTheFirstVisitOnly()
		{
			// A fresh start, so no help has been seen yet.
			var game = Play.Start();
			game.Tap("_tapArea");
			Assert.Equal("Simple_Help_MainMenu1", game.Label("_talkPrefab(Clone)/_messageLabel"));
			// One tap per help page; after the last the talk view is gone.
			for (int page = 0; page < SimpleHelpTalks; page++) game.Tap("_talkPrefab(Clone)/_tapRect");
			Assert.Null(game.Find("_talkPrefab(Clone)"));
			game.Tap("_editDatabaseButton");
			Assert.Equal("Simple_Help_Database1", game.Label("_talkPrefab(Clone)/_messageLabel"));
			// Restart keeps the visited flags, so opening slot 1 must not show the main-menu help
			// again.
			game = Play.Restart(game);
			game.Tap("_openSlot1Button/_button");
			Assert.NotEqual("Simple_Help_MainMenu1", game.Label("_talkPrefab(Clone)/_messageLabel"));
		}

		/// <summary>
		/// Number of pages in the main-menu help.
		/// </summary>
		const int SimpleHelpTalks = 4;
	}
}
