/*
 * Checks MyNavigation as a browser-like history: Previous and Next move a cursor, Get reads it,
 * Add after going back drops the forward entries, and the history and future lists are split
 * around the cursor.
 */
using Xunit;

namespace FenteTro.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Each path becomes one OneFolder node, and the cursor ends on the last one added.
        /// </summary>
        static MyNavigation History(params string[] paths)
        {
            MyNavigation navigation = new MyNavigation();
            foreach (string path in paths)
                navigation.Add(new MyNavigationNode(path, MyNavigationNode.DisplayState.OneFolder));
            return navigation;
        }

        [Fact]
        public void BackAndForwardWalkTheHistory()
        {
            MyNavigation navigation = History("a", "b", "c");
            Assert.False(navigation.HasNext());
            // At the newest entry Next returns null.
            Assert.Null(navigation.Next());

            Assert.Equal("b", navigation.Previous().Path);
            Assert.Equal("a", navigation.Previous().Path);
            Assert.False(navigation.HasPrevious());
            // At the oldest entry Previous returns null and leaves the cursor on "a", so Next then
            // gives "b".
            Assert.Null(navigation.Previous());
            Assert.Equal("b", navigation.Next().Path);
            // Get reads the current node without moving the cursor.
            Assert.Equal("b", navigation.Get().Path);
        }

        [Fact]
        public void NewEntryAfterGoingBackDropsTheForwardEntries()
        {
            MyNavigation navigation = History("a", "b", "c", "d", "e");
            // The cursor goes from "e" back to "c".
            navigation.Previous();
            navigation.Previous();

            navigation.Add(new MyNavigationNode("x", MyNavigationNode.DisplayState.Home));

            // "d" and "e" were ahead of the cursor and are gone, and the new node becomes the last
            // entry.
            Assert.Equal(new[] { "a", "b", "c", "x" }, navigation.ToString());
            Assert.Equal("x", navigation.Get().Path);
            Assert.False(navigation.HasNext());
        }

        [Fact]
        public void HistoryListsEveryEntryBeforeTheCursorAndFutureEveryOneAfter()
        {
            MyNavigation navigation = History("a", "b", "c", "d", "e");
            // The cursor is on "d", which appears in neither list.
            navigation.Previous();

            Assert.Equal(new[] { "a", "b", "c" }, navigation.ToHistoryString());
            Assert.Equal(new[] { "e" }, navigation.ToFutureString());
        }
    }
}
