/*
 * Holds game-wide settings as plain fields. They cover the inventory cap, window theme, title and
 * town music and several sound choices as ints, the title background strings, and the gold label,
 * which defaults to G.
 */
using GALTETOR.Views;
using GALTETOR.Pages;

namespace GALTETOR.DataModels {
	public class SystemModel
	{
		public int MaxInventory;
		
		public int WindowTheme;
		
		public int Bgm_Title;
		
		public int Bgm_Town;
		
		public int Se_Decide;
		
		public int Se_Cancel;
		
		public int Se_UseItem;
		
		public int Se_Level;
		
		public int Se_GameOver;

		public string TitleBackground;

		public string CustomTitleImageBase64;
		
		public string Gold = "G";
	}
}
