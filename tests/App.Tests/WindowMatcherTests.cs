/*
 * Tests WindowMatcher.Match, which turns a window handle into its application sign, the handle to
 * follow and a border width, using desktop lines written by Desktop.Use. The tests cover each
 * application's rule and the order in which overlapping rules win. They also cover the size limit
 * for the catch-all sign, the side window of one application, and the skipping of signs switched
 * off in the settings store when onlyEnabled is true.
 */
using FindWindow;
using WindowLookup;
using WindowSignSettings;
using Xunit;

namespace App.Tests
{
    public class WindowMatcherTests
    {
        /// <summary>
        /// All three result fields are compared; a matched window can still report -1 as its follow
        /// handle.
        /// </summary>
        private static void AssertMatch(int handle, windowSign sign, int follow, int border, bool onlyEnabled = false)
        {
            DataFollowWindowResult result = WindowMatcher.Match(handle, onlyEnabled);
            Assert.NotNull(result);
            Assert.Equal(sign, result.sign);
            Assert.Equal(follow, result.handle);
            Assert.Equal(border, result.border);
        }

        [Fact]
        public void EachApplicationsWindowGivesItsSignHandleAndBorder()
        {
            // Each line gives handle, parent, class and caption, with the window placed at 10,20
            // and sized by width and height, 800 by 600 by default.
            Desktop.Use(
                Desktop.Window(101, "[2764]", "[2764]"),
                Desktop.Window(102, "[2798]", "[2764]"),
                Desktop.Window(103, "", "[2764]"),
                Desktop.Window(104, "Chat", "a [3156] b"),
                Desktop.Window(105, "Chat", "[3974]"),
                Desktop.Window(106, "Chat", "[3908]"),
                Desktop.Window(107, "[4012]", "[3994]"));

            AssertMatch(101, windowSign.QQ, 101, 7);
            // The same caption under a different class or an empty class still gives QQ with
            // border 7, but the follow handle is -1.
            AssertMatch(102, windowSign.QQ, -1, 7);
            AssertMatch(103, windowSign.QQ, -1, 7);
            AssertMatch(104, windowSign.微信, 104, 0);
            AssertMatch(105, windowSign._53客服, 105, 3);
            AssertMatch(106, windowSign.用户自家_语音助手, 106, 8);
            AssertMatch(107, windowSign.CC客服, 107, 0);
        }

        [Fact]
        public void TheChainsOrderSettlesWindowsThatSeveralApplicationsWouldTake()
        {
            // These windows carry captions or classes that more than one rule would accept, so
            // each expected sign shows which rule is tried first.
            Desktop.Use(
                Desktop.Window(201, "[4172]", "[3812]"),
                Desktop.Window(202, "[3852]", "[3812]"),
                Desktop.Window(203, "Chrome", "[3812]"),
                Desktop.Window(204, "[3026]", "[2764]"),
                Desktop.Window(205, "[4250][4264]", "x[3038]"),
                Desktop.Window(206, "[4264]", "x[3038]"),
                Desktop.Window(207, "[3078]", "[3038]"));

            AssertMatch(201, windowSign.Skype, 201, 0);
            AssertMatch(202, windowSign.WhatsApp, 202, 0);
            AssertMatch(203, windowSign.谷歌浏览器, 203, 0);
            AssertMatch(204, windowSign.QQ企点, 204, 7);
            AssertMatch(205, windowSign.乐信, 205, 0);
            AssertMatch(206, windowSign.Dou聊, 206, 0);
            AssertMatch(207, windowSign.飞鸽客服工作台, 207, 0);
        }

        /// <summary>
        /// Width is right minus left and height is bottom minus top, so Window(…, 300, 500) gives
        /// exactly 300 by 500.
        /// </summary>
        [Fact]
        public void AnyOtherWindowIsTakenOnlyWhenItsUnscaledSizeIsOver300By200()
        {
            Desktop.Use(
                Desktop.Window(301, "Other", "Other", 300, 500),
                Desktop.Window(302, "Other", "Other", 301, 201),
                Desktop.Window(303, "Other", "Other", 500, 200));

            // Window 301 is 300 wide and window 303 is 200 high, and both limits are strict, so
            // only 302 at 301 by 201 passes. Handle 999 is not on the desktop and gives null.
            Assert.Null(WindowMatcher.Match(301));
            AssertMatch(302, windowSign.万能, 302, 0);
            Assert.Null(WindowMatcher.Match(303));
            Assert.Null(WindowMatcher.Match(999));

            // The "dpi\t192" line sets twice the 96 baseline, so sizes are halved: 602 by 402
            // becomes 301 by 201 and passes, while 600 by 500 becomes 300 by 250 and fails on
            // width.
            Desktop.Use(
                Desktop.Window(304, "Other", "Other", 602, 402),
                Desktop.Window(305, "Other", "Other", 600, 500),
                "dpi\t192");
            AssertMatch(304, windowSign.万能, 304, 0);
            Assert.Null(WindowMatcher.Match(305));
        }

        [Fact]
        public void DuoduoManagersSideWindowKeepsItsOwnHandleWhenNoMainProcessRuns()
        {
            // With no main process running, each side window, matched by either class, follows its
            // own handle.
            Desktop.Use(Desktop.Window(401, "[4044]", "Any"), Desktop.Window(402, "x[4024]x", "Any"));

            AssertMatch(401, windowSign.多多管家, 401, 0);
            AssertMatch(402, windowSign.多多管家, 402, 0);
        }

        [Fact]
        public void ASignSwitchedOffIsPassedOverWhenOnlyEnabledSignsCount()
        {
            Desktop.Use(Desktop.Window(501, "[4172]", "[3812]"));
            // These flags stay in the shared settings file after the test, so Skype remains off
            // for any later test that passes onlyEnabled.
            SignSettingsStore.SetSignState(windowSign.Skype, false);
            SignSettingsStore.SetSignState(windowSign.谷歌浏览器, true);

            // With onlyEnabled true the disabled Skype rule is skipped and the browser rule takes
            // the window; without it the flags are ignored and Skype wins.
            AssertMatch(501, windowSign.谷歌浏览器, 501, 0, true);
            AssertMatch(501, windowSign.Skype, 501, 0);
        }
    }
}
