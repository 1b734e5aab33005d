/*
 * Pairs an ID string with a Name string; the constructor sets both, and either can be changed
 * afterward.
 */
namespace JalbeLio {
    public class FilterEntrie {
        public string ID {
            get;
            set;
        }
        public string Name {
            get;
            set;
        }
        public FilterEntrie(string id, string name) {
            ID = id;
            Name = name;
        }
    }
}
