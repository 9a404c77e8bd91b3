using UnityEngine;

namespace GALTETOR.Views
{
    /// <summary>
    /// 巨大なモデルにアクセスしすぎるのはよくない、ここでプロダクト情報詳細ビューで扱うデータ構造を別途用意する
    /// ただし、データベース側がGameTitleのみアップデートされているため、変数名が整理しきれていない
    /// </summary>
    public class ProductDetailModel
    {
        /// <summary>
        /// ゲームタイトル
        /// </summary>
        public string GameTitle;

        /// <summary>
        /// 作者名
        /// </summary>
        public string Author;

        /// <summary>
        /// プロダクト投稿日（年/月/日　時分）
        /// </summary>
        public string Date;

        /// <summary>
        /// スクリーンショット
        /// </summary>
        public string Screenshot1;

        /// <summary>
        /// スクリーンショット
        /// </summary>
        public string Screenshot2;

        /// <summary>
        /// スクリーンショット
        /// </summary>
        public string Screenshot3;

        /// <summary>
        /// 説明文
        /// </summary>
        public string Desctiption;

        /// <summary>
        /// アクセスコード
        /// </summary>
        public string AccessCode;

        /// <summary>
        /// スター数
        /// </summary>
        public string Star;

        /// <summary>
        /// RPGはPK
        /// </summary>
        public int RpgId;
    }

}
