namespace GALTETOR.Views
{
    /// <summary>
    /// Web投稿リクエストのデータ構造
    /// </summary>
    public class PostRequest
    {
        /// <summary>
        /// 暗号化したプロジェクトデータ
        /// </summary>
        public string Binary;

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title;

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description;

        /// <summary>
        /// 作者名
        /// </summary>
        public string Author;

        /// <summary>
        /// スクリーンショット1
        /// </summary>
        public string ScreenShot1;

        /// <summary>
        /// スクリーンショット2
        /// </summary>
        public string ScreenShot2;

        /// <summary>
        /// スクリーンショット3
        /// </summary>
        public string ScreenShot3;
    }
}
