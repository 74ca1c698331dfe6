/*
 * Plays TypingScreen against files written to a fresh temporary folder, so the test controls the
 * question set and the countdown length.
 */
using System.Collections;
using System.IO;
using Xunit;

namespace CustomTyping.Tests {
    public class TypingTests {
        static TypingScreen Play(int count, string questions, out bool read) {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // Quantity is 5, more than any test supplies, so Quantity reports how many questions
            // survived the filter.
            File.WriteAllText(Path.Combine(dir, "play.xml"), "<screen><quantity>5</quantity><countdown><count>" + count + "</count></countdown></screen>");
            if(questions != null) File.WriteAllText(Path.Combine(dir, "data", "q.xml"), "<questions>" + questions + "</questions>");
            Hashtable config = new Hashtable();
            config["data_directory"] = Path.Combine(dir, "data");
            TypingScreen screen = new TypingScreen(640, 480);
            read = screen.ReadSetupFile(Path.Combine(dir, "play.xml"), config);
            return screen;
        }

        [Fact]
        public void PlayCountsKeysAndEndsAfterTheLastQuestion() {
            bool read;
            TypingScreen screen = Play(0, "<question><text>切手</text><kana>きって</kana></question>"
                + "<question><text>漢字</text><kana>漢字</kana></question>", out read);
            Assert.True(read);
            Assert.Equal(1, screen.Quantity); /* 入力できない問題は除かれる */
            // k and i match き, q is the one miss, and tte finishes って, giving 5 hits, 1 miss and
            // the end of the only question.
            foreach (char c in "kiqtte") screen.InputKey(c);
            Assert.True(screen.TransitionFlag);
            // TypingScreen sets no selection range, so SelectIndex stays at 0.
            Assert.Equal(0, screen.SelectIndex);
            Assert.Equal(5, screen.SuccessCount);
            Assert.Equal(1, screen.MistakeCount);
            Assert.Equal(5 / 6.0, screen.SuccessPerInput, 6);

            TypingScreen counting = Play(3, "<question><text>切手</text><kana>きって</kana></question>", out read);
            // With a 3 s countdown, the key arrives while Counting is true and is not counted.
            counting.InputKey('k');
            Assert.Equal(0, counting.SuccessCount + counting.MistakeCount);

            // No data file means no questions, so the read fails.
            Play(0, null, out read);
            Assert.False(read);
        }
    }
}
