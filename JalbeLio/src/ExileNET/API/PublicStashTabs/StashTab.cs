namespace ExileNET.API.PublicStashTabs {
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Reflection;
    using global::System.Text;
    using global::System.Linq;
    using global::Newtonsoft.Json;
    using global::Newtonsoft.Json.Linq;
    using global::ExileNET.API.Items;
    using global::ExileNET.API;
    using global::ExileNET.Extensions;

    /// <summary>
    /// Represents an object that constains a single stashtab 
    /// inside of the PublicStash object
    /// </summary>
    public class StashTab {
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isPublic;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string accountName;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string lastCharacterName;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string stashName;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StashType stashType;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string league;
        /// <summary>stashtab</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Item> items;

        /// <summary>
        /// Constructs a new stash tab from an API response object
        /// and reads its items, each as the most specific item type
        /// that accepts it
        /// </summary>
        /// <param name="a">response object</param>
        public StashTab(JObject a) {
            JToken itemsToken;
            // A missing "items" key leaves the token null, so the tab ends up with an empty list,
            // never null.
            a.TryGetValue("items", out itemsToken);
            List<Item> list = new List<Item>();
            if (itemsToken != null) {
                // Collects every concrete subclass of Item in all assemblies loaded right now.
                // Item itself is left out and serves only as the fallback below. This scan runs
                // again for every tab.
                Type[] types = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly => assembly.GetTypes())
                    .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(Item)))
                    .ToArray();
                foreach (JToken token in itemsToken) {
                    Item item = null;
                    // The first type whose check accepts the token wins, so the order of
                    // assemblies and types decides between types that both accept it.
                    foreach (Type type in types) {
                        // Types with no public IsOfType are skipped. A found one is invoked with
                        // no instance, so it must be static, take the token and return bool.
                        MethodInfo isOfType = type.GetMethod("IsOfType");
                        if (isOfType != null && (bool)isOfType.Invoke(null, new object[] { token })) {
                            // The chosen type needs a public constructor that accepts the token.
                            item = (Item)Activator.CreateInstance(type, new object[] { token });
                            break;
                        }
                    }
                    // Every token yields exactly one entry, and the list keeps the feed's order.
                    list.Add(item ?? new Item(token));
                }
            }
            this.Items = list;
        }
        /// <summary>Gets the id of the stash tab</summary>
        public string Id {
            get => this.id;
            internal set => this.id = value;
        }
        /// <summary>Gets whether the stash tab is public</summary>
        public bool Public {
            get => this.isPublic;
            internal set => this.isPublic = value;
        }
        /// <summary>Gets the account name of the owner</summary>
        public string AccountName {
            get => this.accountName;
            internal set => this.accountName = value;
        }
        /// <summary>Gets the last character name of the owner</summary>
        public string LastCharacterName {
            get => this.lastCharacterName;
            internal set => this.lastCharacterName = value;
        }
        /// <summary>Gets the name of the stash tab</summary>
        public string StashName {
            get => this.stashName;
            internal set => this.stashName = value;
        }
        /// <summary>Gets the type of the stash tab</summary>
        public StashType StashType {
            get => this.stashType;
            internal set => this.stashType = value;
        }
        /// <summary>Gets the league of the stash tab</summary>
        public string League {
            get => this.league;
            internal set => this.league = value;
        }
        /// <summary>Gets the items inside the stash tab</summary>
        public List<Item> Items {
            get => this.items;
            internal set => this.items = value;
        }
    }
}
