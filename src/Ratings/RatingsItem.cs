using System;

namespace SolriLix.Ratings
{
    /// <summary>
    /// The stored rating or quiz score of a word (App.DicScores).
    /// </summary>
    public class RatingsItem
    {
        /// <summary>
        /// 1 known or correct, 2 unsure, 3 wrong, 0 new.
        /// </summary>
        public int S { get; set; }

        /// <summary>
        /// Times tested.
        /// </summary>
        public int N { get; set; }

        /// <summary>
        /// Last test.
        /// </summary>
        public DateTime T { get; set; }

        public override string ToString()
        {
            return S.ToString();
        }
    }
}
