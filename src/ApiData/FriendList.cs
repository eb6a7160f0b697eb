/*
 * Holds one friend's record as settable properties: identity, level, high score, and the front and
 * support character ids with their evolution values. It can also write that record to the Unity
 * log for debugging.
 */
using UnityEngine;

namespace ApiData
{
    public class FriendList
    {
        public FriendList()
        {
        }

        public int user_id
        {
            get; set;
        }

        public string name
        {
            get; set;
        }

        public string crypted_user_id
        {
            get; set;
        }

        public int level
        {
            get; set;
        }

        public int high_score
        {
            get; set;
        }

        public int front_chara_id
        {
            get; set;
        }

        public int front_evolution
        {
            get; set;
        }

        public int support_chara_id
        {
            get; set;
        }

        public int support_evolution
        {
            get; set;
        }

        public bool is_each
        {
            get; set;
        }

        public int is_heart
        {
            get; set;
        }

        /// <summary>
        /// Logs the fields as one line joined by " : ", leaving out crypted_user_id. For example,
        /// user 5 named Ann at level 3 with high score 900 starts as "5 : Ann : 3 : 900 : ...".
        /// </summary>
        public void Dump()
        {
            Debug.Log(user_id + " : " + name + " : " + level + " : " + high_score + " : " + front_chara_id + " : " +
                                  front_evolution + " : " + support_chara_id + " : " + support_evolution + " : " + is_each + " : " +
                                  is_heart);
        }
    }
}
