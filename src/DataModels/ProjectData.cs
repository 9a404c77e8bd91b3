/*
 * MonoBehaviour holding the project that is being edited or played. SetFromJson copies a
 * ProjectDataJson into it, DataToJson builds one back, and Save writes that result to the save
 * slot named by OpenSlot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
	public class ProjectData : MonoBehaviour
	{
		// -----------
		// プロジェクトデータ
		// -----------
		public string ProjectName;
		public string CreateDate;
		public int OpenSlot;
		public CharacterModel Character;
		public List<DungeonModel> Dungeon;
		public List<MonsterModel> Monster;
		public List<ItemModel> Item;
		public List<StateModel> State;
		public SystemModel System;
		public TownModel Town;
		public SceneModel Scene;

		public bool DownloadedPlay;

		/// <summary>
		/// Copies references, not contents, so the lists and models stay shared with d;
		/// DownloadedPlay comes only from the argument and defaults to false.
		/// </summary>
		public void SetFromJson (ProjectDataJson d, bool downloadedPlay = false)
		{
			ProjectName = d.ProjectName;
			CreateDate = d.CreateDate;
			OpenSlot = d.OpenSlot;
			Character = d.Character;
			Dungeon = d.Dungeon;
			Monster = d.Monster;
			Item = d.Item;
			State = d.State;
			System=d.System;
			Town = d.Town;
			Scene = d.Scene;
			DownloadedPlay = downloadedPlay;
		}

		public void Save ()
		{
			var json = this.DataToJson ();
			SaveFunction.Write (json, OpenSlot);
		}

		/// <summary>
		/// DownloadedPlay is not among the copied fields, so a project written by Save does not
		/// keep it.
		/// </summary>
		public ProjectDataJson DataToJson ()
		{
			return new ProjectDataJson () {
				ProjectName = ProjectName,
				CreateDate = CreateDate,
				OpenSlot = OpenSlot,
				Character = Character,
				Dungeon = Dungeon,
				Monster = Monster,
				Item = Item,
				State = State,
				System = System,
				Town = Town,
				Scene = Scene
			};
		}


	}
}
