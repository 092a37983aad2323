// Stand-in for the accounts package's SData client library: the feed base that the feeds of
// Feeds.cs share. Only what sdatainvoice.cs uses.
using System.Collections.Generic;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A feed: the list of entries that is sent inside its parent entry.
    /// </summary>
    public class Feed<T>
    {
        public List<T> Entries { get; set; }

        public Feed()
        {
            Entries = new List<T>();
        }
    }
}
