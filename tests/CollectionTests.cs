/*
 * Checks three SELBERIX collections: a string collection that compares ignoring case, a
 * synchronized generic list used through its generic and non-generic interfaces, and a name/object
 * collection filled from a hashtable. Each fact builds its own instances, so the facts share no
 * state and can run in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Link.SELBERIX.Collections;
using Link.SELBERIX.Collections.Generic;
using Xunit;

namespace Link.EFAM.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void StringCollectionIgnoresCase()
        {
            var strings = new StringCollection();
            strings.Add("Abc");
            // The expected array holds "ABC", so adding a string that is equal ignoring case keeps
            // one entry, spelled as the later add.
            strings.Add("ABC");
            Assert.Equal(new[] { "ABC" }, strings.ToArray());

            // AddRange skips the null, while Add(null) below throws.
            strings.AddRange(new[] { "x", null, "Y" });
            Assert.Equal(new[] { "ABC", "x", "Y" }, strings.ToArray());
            // Lookup ignores case: "y" finds "Y" at index 2, after ABC and x.
            Assert.Equal(2, strings.IndexOf("y"));
            bool found = strings.Contains("X");
            Assert.True(found);
            Assert.True(strings.Remove("abc"));
            Assert.False(strings.Remove("abc"));
            Assert.Equal(new[] { "x", "Y" }, strings.ToArray());
            Assert.Throws<ArgumentNullException>(() => strings.Add(null));
        }

        [Fact]
        public void SynchronizedCollectionWorksAsList()
        {
            var list = new SynchronizedCollection<string>();
            list.Add("a");
            list.Add("c");
            list.Insert(1, "b");
            Assert.Equal(new[] { "a", "b", "c" }, list.ToArray());
            Assert.Equal(2, list.IndexOf("c"));
            Assert.True(list.Remove("a"));
            // Once "a" is removed the list is b, c; RemoveAt(0) drops b, and the indexer then
            // replaces c with z.
            list.RemoveAt(0);
            list[0] = "z";
            Assert.Equal(new[] { "z" }, list.ToArray());
            Assert.Equal(new object[] { "z" }, ((IEnumerable)list).Cast<object>().ToArray());
            Assert.Throws<ArgumentException>(() => ((IList)list).Add(5));
            list.Clear();
            Assert.Empty(list);
        }

        [Fact]
        public void NameObjectCollectionCopiesStringKeys()
        {
            var source = new Hashtable { { "one", 1 }, { 2, "two" }, { "three", 3 } };
            var names = new NameObjectCollection(source, false);
            // Only string keys are copied: of the three entries the integer key 2 is skipped, so
            // Count is 2.
            Assert.Equal(2, names.Count);
            Assert.Equal(1, names["ONE"]);
            Assert.Null(names["two"]);

            var e = Assert.Throws<ArgumentException>(() => names.Add("one", 9));
            Assert.StartsWith("같은 이름의 항목이 이미 컬렉션에 있습니다.", e.Message);
            names.Set("one", 9);
            Assert.Equal(9, names.Get("one"));

            var readOnly = new NameObjectCollection(source, true);
            Assert.Throws<NotSupportedException>(() => readOnly.Add("four", 4));
        }
    }
}
