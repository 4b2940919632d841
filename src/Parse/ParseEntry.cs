/*
 * List entry that adds an integer simplified rank to Lists.ListEntry.
 */
using System.Net.Http;

namespace SolriLix.Parse
{
    class ParseEntry : Lists.ListEntry
    {
        public int RankSimplified { get; set; }
    }
}
