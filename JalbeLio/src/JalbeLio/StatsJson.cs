/*
 * Defines two nested data shapes as plain mutable classes with no logic of their own. StatsJson
 * holds a list of labeled groups, and each group's entries carry an id, text, type and an optional
 * list of choices. ItemsJson holds a list of groups with an id and label, and each group's entries
 * carry a name, type, text, flags and disc. Each nested class is scoped inside its outer class, so
 * StatsJson.Entry and ItemsJson.Entry are distinct types even though they share a name.
 */
using System.Collections.Generic;
namespace JalbeLio {
    public class StatsJson {
        public List<Result> result {
            get;
            set;
        }
        public class Option2 {
            /// <summary>
            /// Typed as object, so an option id can hold any kind of value, such as a number or a
            /// string, and callers must check or convert it before use.
            /// </summary>
            public object id {
                get;
                set;
            }
            public string text {
                get;
                set;
            }
        }
        public class Option {
            public List<Option2> options {
                get;
                set;
            }
        }
        public class Entry {
            public string id {
                get;
                set;
            }
            public string text {
                get;
                set;
            }
            public string type {
                get;
                set;
            }
            public Option option {
                get;
                set;
            }
        }
        public class Result {
            public string label {
                get;
                set;
            }
            public List<Entry> entries {
                get;
                set;
            }
        }
    }
    public class ItemsJson {
        public List<Result> result {
            get;
            set;
        }
        public class Flags {
            public bool unique {
                get;
                set;
            }
            /// <summary>
            /// Nullable, unlike unique, so a value that is never assigned stays null instead of
            /// reading as false.
            /// </summary>
            public bool? prophecy {
                get;
                set;
            }
        }
        public class Entry {
            public string name {
                get;
                set;
            }
            public string type {
                get;
                set;
            }
            public string text {
                get;
                set;
            }
            public Flags flags {
                get;
                set;
            }
            public string disc {
                get;
                set;
            }
        }
        public class Result {
            public string id {
                get;
                set;
            }
            public string label {
                get;
                set;
            }
            public List<Entry> entries {
                get;
                set;
            }
        }
    }
}
