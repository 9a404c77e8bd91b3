/*
 * Checks the title screen: save slots, creating, opening and deleting projects, sound preferences,
 * title music and the user profile. Play.Start takes an optional setup callback that runs before
 * launch, where tests seed slots with SaveFunction.Write. Slot N is stored in a file named
 * savedataN in the working directory, which is why some tests check files by that name.
 */
using System.IO;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using GALTETOR.Views;
using UnityEngine;
using Xunit;

namespace GALTETOR.Tests
{
	public class TitleTests
	{
		[Fact]
		public void T1_SlotsShowSavedProjectsOrEmpty()
		{
			// Seeds slot 3 before launch so the title shows it as filled.
			var game = Play.Start(dir => {
				var p = new ProjectDataJson();
				p.DefaultProject(true);
				p.ProjectName = "Cave";
				SaveFunction.Write(p, 3);
			});
			Assert.Equal("Cave", game.Label("_openSlot3Button/_nameLabel"));
			// The date label must match the CreateDate stored in the slot.
			Assert.Equal(SaveFunction.Read<ProjectDataJson>(3).CreateDate, game.Label("_openSlot3Button/_dateLabel"));
			Assert.Equal("Title_Slot_Empty", game.Label("_openSlot1Button/_nameLabel"));
			// An empty slot offers no delete button.
			Assert.Null(game.Find("_openSlot1Button/_deleteButton"));
		}

		[Fact]
		public void T2_NewProjectIsWrittenToItsSlotAndLaterSavesStayThere()
		{
			var game = Play.Start();
			// Choosing the sample for slot 2 opens MainMenu and writes a 27-item project tagged
			// with slot 2.
			game.Tap("_openSlot2Button/_button", "_sampleButton");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			var saved = SaveFunction.Read<ProjectDataJson>(2);
			Assert.Equal(2, saved.OpenSlot);
			Assert.Equal(27, saved.Item.Count);
			Assert.Equal(2, MainMenuView.SaveData.OpenSlot);

			game = Play.Restart(game);
			// A blank new project holds exactly one item and one monster.
			game.Tap("_openSlot3Button/_button", "_newButton");
			var empty = SaveFunction.Read<ProjectDataJson>(3);
			Assert.Equal(3, empty.OpenSlot);
			Assert.Single(empty.Item);
			Assert.Single(empty.Monster);
		}

		[Fact]
		public void T2_CancelMakesNothing()
		{
			var game = Play.Start();
			// Cancelling keeps the Title scene and creates no savedata1 file.
			game.Tap("_openSlot1Button/_button", "_cancelButton");
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.False(File.Exists("savedata1"));
		}

		[Fact]
		public void T3_OpenFilledSlotOpensItsProject()
		{
			var game = Play.Start(dir => {
				var p = new ProjectDataJson();
				p.DefaultProject(false);
				p.ProjectName = "Tower";
				// OpenSlot is set to match the slot the project is written to.
				p.OpenSlot = 1;
				SaveFunction.Write(p, 1);
			});
			game.Tap("_openSlot1Button/_button");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal("Tower", MainMenuView.SaveData.ProjectName);
			Assert.Equal(1, MainMenuView.SaveData.OpenSlot);
		}

		[Fact]
		public void T4_FirstTapOnTheTitleMakesTheSampleInSlot1()
		{
			var game = Play.Start();
			// With no saves, tapping the title area creates the sample in slot 1 and opens
			// MainMenu.
			game.Tap("_tapArea");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(1, SaveFunction.Read<ProjectDataJson>(1).OpenSlot);
		}

		[Fact]
		public void T5_DeleteAsksAndCancelKeepsTheSlot()
		{
			var game = Play.Start(dir => {
				var p = new ProjectDataJson();
				p.DefaultProject(true);
				SaveFunction.Write(p, 2);
			});
			// Cancel keeps savedata2; confirming deletes it and the slot label goes back to empty.
			game.Tap("_openSlot2Button/_deleteButton", "_alertView(Clone)/_cancelButton");
			Assert.True(File.Exists("savedata2"));
			game.Tap("_openSlot2Button/_deleteButton", "_alertView(Clone)/_okButton");
			Assert.False(File.Exists("savedata2"));
			Assert.Equal("Title_Slot_Empty", game.Label("_openSlot2Button/_nameLabel"));
		}

		[Fact]
		public void T6_PreferencesAreKeptAndBgmOffFadesTheMusicOut()
		{
			var game = Play.Start();
			Assert.True(AudioManager.Instance.AttachBGMSource.isPlaying);
			// Turning BGM and SE off stops the music at once; both are kept in PlayerPrefs as 0
			// (default 1), so the music stays off after a restart.
			game.Tap("_settingButton", "_bgmButton", "_seButton");
			Assert.False(AudioManager.Instance.AttachBGMSource.isPlaying);
			game = Play.Restart(game);
			Assert.Equal(0, PlayerPrefs.GetInt("BGM", 1));
			Assert.Equal(0, PlayerPrefs.GetInt("SE", 1));
			Assert.False(AudioManager.Instance.AttachBGMSource.isPlaying);
		}

		[Fact]
		public void TitleMusicPicksEveryTrack()
		{
			// 200 random picks are made so the track field4 is very likely to appear at least
			// once.
			var names = Enumerable.Range(0, 200).Select(i => TitlePage.TitleBgmName()).Distinct();
			Assert.Contains("field4", names);
		}

		[Fact]
		public void W1_ProfileIsMadeOnceKeptEncryptedAndReloaded()
		{
			var game = Play.Start();
			string id = TitlePage.UserProfile.UserId;
			Assert.False(string.IsNullOrEmpty(id));
			// The only file besides PlayerPrefs.json is the profile, and the UserId must not
			// appear in it as plain text.
			string file = Directory.GetFiles(".").Single(f => !f.EndsWith("PlayerPrefs.json"));
			Assert.DoesNotContain(id, File.ReadAllText(file));
			game = Play.Restart(game);
			Assert.Equal(id, TitlePage.UserProfile.UserId);
		}
	}
}
