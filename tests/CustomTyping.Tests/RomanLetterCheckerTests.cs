/*
 * Drives the shared checker with whole romaji strings to see which spellings complete a reading
 * and what the lookups return.
 */
using Xunit;

namespace CustomTyping.Tests {
    public class RomanLetterCheckerTests {
        /// <summary>
        /// Each key must arrive while the checker is still checking. The result is false on the
        /// first rejected key, and true only when the last key ends the reading exactly.
        /// </summary>
        static bool Types(string kana, string romaji) {
            RomanLetterChecker checker = RomanLetterChecker.GetInstance();
            Assert.True(checker.SetCheckString(kana));
            for(int i = 0; i < romaji.Length; i++) {
                Assert.True(checker.IsChecking());
                if(!checker.CheckRomanLetter(romaji[i])) return false;
            }
            return !checker.IsChecking();
        }

        [Fact]
        public void AnyStandardSpellingIsAcceptedToTheEnd() {
            Assert.True(Types("しんぶん", "shinbunn"));
            Assert.True(Types("しんぶん", "sinnbunn"));
            Assert.True(Types("っか", "kka"));
            Assert.True(Types("っか", "xtuka"));
            Assert.True(Types("しゃしん", "shashinn"));
            // This is si + lya + ci + nn: single-letter spellings combine freely inside a two-kana
            // pair.
            Assert.True(Types("しゃしん", "silyacinn"));
            // ー comes from the symbol pairs and is typed as -.
            Assert.True(Types("コーヒー", "ko-hi-"));
            Assert.False(Types("しんぶん", "shim"));
            Assert.False(Types("しんぶん", "shinbun")); /* 最後の「ん」は nn */
        }

        [Fact]
        public void SpellingListAndTypeability() {
            RomanLetterChecker checker = RomanLetterChecker.GetInstance();
            Assert.Equal(new[] { "si", "shi", "ci" }, checker.GetRomanStringList("し"));
            Assert.True(checker.PossibleCreateTree("きょう、ａ１！"));
            Assert.False(checker.PossibleCreateTree("漢字"));
            Assert.Null(checker.GetRomanStringList("漢字"));
        }
    }
}
