namespace ExileNET.API.PublicStashTabs {
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Text;
    using global::System.Linq;
    using global::Newtonsoft.Json;
    using global::Newtonsoft.Json.Linq;
    using global::ExileNET.API;
    using global::ExileNET.Extensions;

    /// <summary>
    /// Represents one page of the public stash tabs
    /// returned by the API
    /// </summary>
    public class Stash {
        /// <summary>api response</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string nextChangeId;
        /// <summary>api response</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<StashTab> entries;

        /// <summary>
        /// Constructs a new stash page from an API response object
        /// </summary>
        /// <param name="a">response object</param>
        public Stash(JObject a) {
            this.nextChangeId = a["next_change_id"]?.ToObject<string>();
            this.entries = a["stashes"]?.Select(i => global::ExileNET.Utilities.Parsers.JsonObjectParser.PublicStashParser(i)).ToList();
        }

        /// <summary>
        /// An empty page, filled through its properties.
        /// </summary>
        public Stash() {
        }
        /// <summary>
        /// Gets the id of the new next stashtab
        /// </summary>
        public string NextChangeId {
            // The id is read from this page and is meant to be used to request the following page
            // of the feed.
            get => this.nextChangeId;
            // Only code in this assembly can assign the id; outside callers can only read it.
            internal set => this.nextChangeId = value;
        }
        /// <summary>
        /// Gets the stash tabs of this page
        /// </summary>
        public List<StashTab> Entries {
            // Returns the stored list itself, not a copy, so a change a caller makes shows up for
            // every other holder of this page.
            get => this.entries;
            // Replaces the list reference; a list handed out earlier is not updated.
            internal set => this.entries = value;
        }
        /// <summary>
        /// The same list as Entries.
        /// </summary>
        public List<StashTab> Stashes {
            get => this.entries;
            internal set => this.entries = value;
        }
    }
}
