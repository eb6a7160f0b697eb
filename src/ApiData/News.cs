/*
 * Data holders for news entries and for a user's news bundle. Dump methods write every field to
 * the Unity console on one line. UserNews pairs an unread count with a list of News items and
 * dumps each item in turn.
 */
using System.Collections.Generic;
using MasterData;

namespace ApiData
{
    public class News
    {
        public News()
        {

        }
        public int id { get; set; }
        public int category_id { get; set; }
        public int type { get; set; }
        public int display { get; set; } //表示モード
        public string from_date { get; set; } //表示開始日時
        public string to_date { get; set; } //表示終了日時
        public string article_url { get; set; }
        public string jump_url { get; set; } //飛び先
        public string title { get; set; }
        public string article { get; set; } //ニュースアーティクル
        public string priority { get; set; } //優先度
        public int read { get; set; }

        public void Dump()
        {
            UnityEngine.Debug.Log(id + " : " + category_id + " : " + type + " : " + display + " : " + from_date + " : " + to_date + " : " + article_url + " : " + jump_url + " : " + title + " : " + article + " : " + priority + " : " + read);
        }

        /// <summary>
        /// Any positive read value counts as read. Zero or a negative value means unread.
        /// </summary>
        public bool IsRead()
        {
            return read > 0;
        }
    }

    public class UserNews
    {
        public UserNews()
        {

        }
        public int unread { get; set; }
        public List<News> news { get; set; }

        /// <summary>
        /// Logs the unread count first, then one line per item. A null news list logs only the
        /// count.
        /// </summary>
        public void Dump()
        {
            UnityEngine.Debug.Log(unread);
            if (news != null)
            {
                foreach (var item in news)
                {
                    item.Dump();
                }
            }
        }
    }
}
