/*
 * Serializable town settings that group general, shop, blacksmith and storage settings; the
 * general part defaults its background to town1.
 */
using UnityEngine;
using System;

namespace GALTETOR.DataModels
{
	[Serializable]
	public class TownModel
	{
		public GeneralSettings General;
		public ShopSettings Shop;
		public BlacksmithSettings Blacksmith;
		public StorageSettings Storage;
	}

	[Serializable]
	public class GeneralSettings
	{
		public string Background = "town1";
		public string CustomTitleImageBase64;
	}
}
