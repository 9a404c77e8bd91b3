/*
 * Serializable store entries, each with a display name, key, tier, image, description and
 * consumable flag, plus a wrapper holding the list of them.
 */
using System;
using System.Collections.Generic;

namespace GALTETOR.DataModels
{
	[Serializable]
	public class StoreLineupModel
	{
		public string DisplayName;
		public string Key;
		public int Tier;
		public string ImageName;
		public string Description;
		public bool Consumable;
	}

	[Serializable]
	public class StoreLineup
	{
		public List<StoreLineupModel> Lineup;
	}
}
