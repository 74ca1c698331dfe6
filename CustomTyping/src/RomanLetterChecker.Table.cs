/*
 * Builds the singleton checker's lookup table, which maps each typeable character or two-kana pair
 * to a factory that builds a fresh spelling tree. The constructor reads kana_table into a
 * kana-to-spellings map. It extends each two-kana entry with every pairing of its two letters'
 * spellings and registers both the hiragana key and its katakana form. ASCII letters, digits and
 * the symbol pairs, plus their full-width forms, are then added with their single key as the only
 * spelling. AddEntry stores a delegate rather than a tree, so each call gets new nodes of its own.
 */
using System.Collections;
using System.Collections.Generic;

namespace CustomTyping
{
	partial class RomanLetterChecker
	{
		//ひらがな1文字・2文字とそのローマ字綴り（カタカナはここから作る）
		private static readonly string[] kana_table = {
			"あ a", "い i yi", "う u wu whu", "え e", "お o",
			"ぁ xa la", "ぃ xi li xyi lyi", "ぅ xu lu", "ぇ xe le xye lye", "ぉ xo lo",
			"か ka ca", "き ki", "く ku cu qu", "け ke", "こ ko co",
			"が ga", "ぎ gi", "ぐ gu", "げ ge", "ご go",
			"さ sa", "し si shi ci", "す su", "せ se ce", "そ so",
			"ざ za", "じ zi ji", "ず zu", "ぜ ze", "ぞ zo",
			"た ta", "ち ti chi", "つ tu tsu", "て te", "と to",
			"だ da", "ぢ di", "づ du", "で de", "ど do",
			"っ xtu ltu xtsu ltsu",
			"な na", "に ni", "ぬ nu", "ね ne", "の no",
			"は ha", "ひ hi", "ふ hu fu", "へ he", "ほ ho",
			"ば ba", "び bi", "ぶ bu", "べ be", "ぼ bo",
			"ぱ pa", "ぴ pi", "ぷ pu", "ぺ pe", "ぽ po",
			"ま ma", "み mi", "む mu", "め me", "も mo",
			"や ya", "ゆ yu", "よ yo", "ゃ xya lya", "ゅ xyu lyu", "ょ xyo lyo",
			"ら ra", "り ri", "る ru", "れ re", "ろ ro",
			"わ wa", "ゐ wi", "ゑ we", "を wo", "ん nn xn",
			"ゎ xwa lwa", "ゔ vu", "ゕ xka lka", "ゖ xke lke", "。 .",
			"きゃ kya", "きぃ kyi", "きゅ kyu", "きぇ kye", "きょ kyo",
			"ぎゃ gya", "ぎぃ gyi", "ぎゅ gyu", "ぎぇ gye", "ぎょ gyo",
			"しゃ sya sha", "しぃ syi", "しゅ syu shu", "しぇ sye she", "しょ syo sho",
			"じゃ zya ja jya", "じぃ zyi jyi", "じゅ zyu ju jyu", "じぇ zye je jye", "じょ zyo jo jyo",
			"ちゃ tya cha cya", "ちぃ tyi cyi", "ちゅ tyu chu cyu", "ちぇ tye che cye", "ちょ tyo cho cyo",
			"ぢゃ dya", "ぢぃ dyi", "ぢゅ dyu", "ぢぇ dye", "ぢょ dyo",
			"にゃ nya", "にぃ nyi", "にゅ nyu", "にぇ nye", "にょ nyo",
			"ひゃ hya", "ひぃ hyi", "ひゅ hyu", "ひぇ hye", "ひょ hyo",
			"びゃ bya", "びぃ byi", "びゅ byu", "びぇ bye", "びょ byo",
			"ぴゃ pya", "ぴぃ pyi", "ぴゅ pyu", "ぴぇ pye", "ぴょ pyo",
			"みゃ mya", "みぃ myi", "みゅ myu", "みぇ mye", "みょ myo",
			"りゃ rya", "りぃ ryi", "りゅ ryu", "りぇ rye", "りょ ryo",
			"ふぁ fa fwa", "ふぃ fi fwi fyi", "ふぅ fwu", "ふぇ fe fwe fye", "ふぉ fo fwo",
			"ふゃ fya", "ふゅ fyu", "ふょ fyo",
			"ゔぁ va", "ゔぃ vi", "ゔぇ ve", "ゔぉ vo", "ゔゅ vyu",
			"つぁ tsa", "つぃ tsi", "つぇ tse", "つぉ tso",
			"てぃ thi", "てゅ thu", "でぃ dhi", "でゅ dhu", "とぅ twu", "どぅ dwu",
			"うぁ wha", "うぃ wi whi", "うぇ we whe", "うぉ who", "いぇ ye",
			"くぁ qa kwa", "くぃ qi", "くぇ qe", "くぉ qo", "ぐぁ gwa",
		};

		//IsASCIICharactorが挙げる全角記号と、それを打つ半角のキー（同じ位置どうしが対）
		private const string wide_symbols = "！”＃＄’（）＊＋、ー・：；＜＞？＠「」￥＾＿｛｝｜～";
		/// <summary>
		/// Both strings must keep the same length and order, because the constructor indexes
		/// wide_symbols by narrow_symbols positions. That pairing makes ー typed as - and 「 as [.
		/// </summary>
		private const string narrow_symbols = "!\"#$'()*+,-/:;<>?@[]\\^_{}|~";

		//唯一のインスタンスを作る際にローマ字テーブルを埋める
		private RomanLetterChecker ()
		{
			table = new Hashtable ();
			Dictionary<string, List<string>> spellings = new Dictionary<string, List<string>> ();
			foreach (string entry in kana_table) {
				List<string> words = new List<string> (entry.Split (' '));
				// The first word is the key and the rest are its spellings in table order; a
				// repeated key would overwrite the earlier spellings.
				spellings [words [0]] = words.GetRange (1, words.Count - 1);
			}
			foreach (KeyValuePair<string, List<string>> pair in spellings) {
				List<string> list = new List<string> (pair.Value);
				if (pair.Key.Length == 2) {
					//2文字の仮名は1文字ずつ打つ綴りも受け付ける（例: きゃ = ki + xya）
					foreach (string first in spellings [pair.Key.Substring (0, 1)]) {
						foreach (string second in spellings [pair.Key.Substring (1, 1)]) {
							list.Add (first + second);
						}
					}
				}
				AddEntry (pair.Key, list.ToArray ());
				AddEntry (ToKatakana (pair.Key), list.ToArray ());
			}
			for (char c = 'a'; c <= 'z'; c++) {
				AddEntry (c.ToString (), new string[] { c.ToString () });
				// 'a' (97) + 65248 = 65345, the full-width 'ａ', which is typed as plain a; digits
				// get the same offset.
				AddEntry (((char)(c + 65248)).ToString (), new string[] { c.ToString () });
			}
			for (char c = '0'; c <= '9'; c++) {
				AddEntry (c.ToString (), new string[] { c.ToString () });
				AddEntry (((char)(c + 65248)).ToString (), new string[] { c.ToString () });
			}
			for (int i = 0; i < narrow_symbols.Length; i++) {
				AddEntry (narrow_symbols [i].ToString (), new string[] { narrow_symbols [i].ToString () });
				AddEntry (wide_symbols [i].ToString (), new string[] { narrow_symbols [i].ToString () });
			}
		}

		private static string ToKatakana (string hiragana)
		{
			char[] buf = hiragana.ToCharArray ();
			for (int i = 0; i < buf.Length; i++) {
				// Only the hiragana run from ぁ to ゖ shifts: 'か' + 0x60 is 'カ', while 。 and ー stay
				// as they are.
				if ('ぁ' <= buf [i] && buf [i] <= 'ゖ') {
					buf [i] = (char)(buf [i] + 0x60);
				}
			}
			return new string (buf);
		}

		//呼ばれるたびに新しいノードでHeadからTailまでの木を作る
		//同じ文字で始まる綴りはノードを共有する
		//逆順に登録して、表の最初の綴りがGetRomanStringListの先頭に来るようにする
		private void AddEntry (string kana, string[] spellings)
		{
			table [kana] = (GetCharacterNode)(() => {
				HeadAndTail htnode = new HeadAndTail (new CharacterNode (null), new CharacterNode (null));
				// Prefixes are shared: for し (si, shi, ci), one s node holds children h and i, and
				// each spelling's last letter joins the common Tail.
				for (int i = spellings.Length - 1; i >= 0; i--) {
					CharacterNode node = htnode.Head;
					foreach (char letter in spellings [i]) {
						CharacterNode next = (node.Next == null) ? null : node.Next.Find (n => letter.ToString ().Equals (n.Value));
						if (next == null) {
							next = new CharacterNode (letter.ToString ());
							node.Join (next);
						}
						node = next;
					}
					node.Join (htnode.Tail);
				}
				return htnode;
			});
		}
	}
}
