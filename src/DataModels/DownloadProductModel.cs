/*
 * Plain record of one downloaded game: title, author, screenshot, numeric id, access code and file
 * name.
 */
using UnityEngine;

namespace GALTETOR.DataModels
{
	public class DownloadProductModel
	{
		public string GameTitle;
		public string Author;
		public string Screenshot;
		public int RpgId;
		public string AccessCode;
		public string FileName;
	}
}
