namespace GALTETOR.Views
{
    /// <summary>
    /// 自身が投稿したゲーム情報のデータ構造
    /// </summary>
    public class MyPostedProductModel
    {
        /// <summary>
        /// RPGのID
        /// </summary>
        public string rpg_id;

        /// <summary>
        /// 作者名
        /// </summary>
        public string author;

        /// <summary>
        /// ゲームタイトル
        /// </summary>
        public string title;

        /// <summary>
        /// 投稿日
        /// </summary>
        public string date;

        /// <summary>
        /// スター数
        /// </summary>
        public string star;

        /// <summary>
        /// 通報数
        /// </summary>
        public string report;

        /// <summary>
        /// ダウンロード数
        /// </summary>
        public string download;

        /// <summary>
        /// アクセスコード
        /// </summary>
        public string access_code;
    }
}
