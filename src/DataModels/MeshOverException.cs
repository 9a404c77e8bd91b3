using System;

namespace GALTETOR.DataModels
{
	/// <summary>
	/// 最大メッシュ数による例外クラス
	/// </summary>
	class MeshOverException : Exception{};
}
