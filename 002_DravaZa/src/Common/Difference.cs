/*
 * Pairs an ID with an old and a new list of strings; the constructor keeps the given list
 * references without copying them.
 */
using System.Collections.Generic;

namespace DravaZa.Common
{
    public class Difference
    {
        public string ID { get; set; }

        public List<string> Old { get; set; }

        public List<string> New { get; set; }

        public Difference(string ID, List<string> old, List<string> New)
        {
            this.ID = ID;
            this.Old = old;
            this.New = New;
        }

    }
}
