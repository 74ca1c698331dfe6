/*
 * Turns kana text into a graph of romaji keystroke choices, then either lists every full spelling
 * or checks typed letters one at a time against it. CreateRomanTree reads the input in one- or
 * two-character chunks, calls the table delegate for each chunk to get a HeadAndTail fragment, and
 * joins the fragments in order onto a start node. GetRomanStringList walks that graph depth first.
 * SetCheckString instead stores the start node in prev_check_node, and each CheckRomanLetter call
 * moves that position forward. Reflesh clears the position, and xl_counter keeps counting
 * consecutive x or l keystrokes across calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CustomTyping
{
	partial class RomanLetterChecker
	{
		//ローマ字テーブルに使われるメソッドのデレゲート
		private delegate HeadAndTail GetCharacterNode ();


		//インスタンスを返すだけのメソッド
		//ここでシングルトンパターンを実装
		public static RomanLetterChecker GetInstance ()
		{
			// The instance is created on the first call, and every later call returns that same
			// instance.
			if (instance == null) {
				instance = new RomanLetterChecker ();
			}
			return instance;
		}

		//入力文字列から入力可能なローマ字文字列の一覧を作る
		//それぞれの文字が見つからなければnullを返す
		public List<string> GetRomanStringList (string input_string)
		{
			//ローマ字の文字候補を生成
			CharacterNode start_node = CreateRomanTree (input_string);
			// Null means the input was null or held a chunk with no table entry; an empty string
			// gives a start node with no children, so the list then holds one empty string.
			if (start_node == null) {
				return null;
			}
			//格納変数
			List<string> roman_string_list = new List<string> ();

			//タスク[行く場所と現在の文字列を含む]
			Stack<SearchTaskNode> task_stack = new Stack<SearchTaskNode> ();
			task_stack.Push (new SearchTaskNode (start_node, ""));

			// Depth-first walk in which each task carries its own prefix, so nodes that several
			// branches share are spelled out once per path.
			while (task_stack.Count != 0) {
				SearchTaskNode task = task_stack.Pop ();
				if (task.CharacterNode.Next == null) {
					// A leaf ends a spelling; spellings with three x or three l in a row are
					// dropped.
					if (!Regex.IsMatch (task.CurrentString, "xxx") && !Regex.IsMatch (task.CurrentString, "lll")) {
						//終点であれば文字列登録
						roman_string_list.Add (task.CurrentString);
					}
				} else {
					string current_string;
					foreach (CharacterNode node in task.CharacterNode.Next) {
						//現在の文字列を複製する
						current_string = task.CurrentString;

						// Nodes with a null Value are markers and add no letter to the prefix.
						if (node.Value == null) {
							task_stack.Push (new SearchTaskNode (node, current_string));
						} else {
							task_stack.Push (new SearchTaskNode (node, current_string + node.Value));
						}
					}
				}
			}
			return roman_string_list;
		}

		//入力文字列をローマ字ツリーに変換する
		//それぞれの文字が見つからなければnullを返す
		private CharacterNode CreateRomanTree (string input_string)
		{
			if (input_string == null) {
				return null;
			}

			int i = 0;
			int length = input_string.Length;

			//スタート地点
			CharacterNode start_node = new CharacterNode (null);

			//直前のローマ字に接続させるため
			HeadAndTail prev_htnode;
			// head と tail を事前に作成
			prev_htnode = new HeadAndTail (null, start_node);

			while (i < length) {
				// Two-character chunks are tried first, so a two-kana key such as しゃ wins over し
				// followed by ゃ when the table has it; at the last character only one character is
				// left to try.
				int step = (length - i < 2) ? 1 : 2;
				HeadAndTail htnode = null;

				if (step == 2) {
					//2文字だったときに判定できるかチェック
					var string_2char = input_string.Substring (i, step);
					if (table.ContainsKey (string_2char)) {
						htnode = ((GetCharacterNode)table [string_2char]) ();
					} else {
						step = 1;
					}
				}
				//1文字ローマ字か調べる
				if (htnode == null) {
					// step is 1 here either because only one character remained or because the
					// two-character key was not in the table.
					var string_1char = input_string.Substring (i, step);
					if (table.ContainsKey (string_1char)) {
						htnode = ((GetCharacterNode)table [string_1char]) ();
					}
				}

				//2文字調べたけど，見つからなかった場合は，エラーと判定する
				if (htnode == null) {
					// One character the table cannot read makes the whole input unconvertible.
					return null;
				}

				if (i > 0) {
					// _prev is the last character of the previous chunk, even when that chunk was
					// two characters long.
					string _prev = input_string.Substring (i - 1, 1);
					string _next = input_string.Substring (i, 1);
					//もし“ん”の次に子音が来たとき，n単体優先になるように制限する．
					//小さい“っ”の次に子音が来た時も．

					//現在の文字が英数字や記号以外であるなら
					if (!IsASCIICharactor (Convert.ToChar (_next))) {
						// After っ and before a kana, each consonant that can start the current
						// chunk becomes an extra letter under the っ fragment's head, leading into
						// this chunk; so if た can start with t, った also accepts tta. Chunk starts
						// that are vowels are skipped.
						if (_prev.Equals ("っ") || _prev.Equals ("ッ")) {
							//現在の文字の先頭パターンそれぞれについて
							foreach (CharacterNode tmp_tail in htnode.Head.Next) {
								//もし、先頭パターンが母音（a,i,u,e,o）でなければ、同じ子音のノードを直前の先頭に接続する
								if (!tmp_tail.Value.Equals ("a")
								    && !tmp_tail.Value.Equals ("i")
								    && !tmp_tail.Value.Equals ("u")
								    && !tmp_tail.Value.Equals ("e")
								    && !tmp_tail.Value.Equals ("o")) {
									CharacterNode new_head_node = null;
									// A child that already has the same letter is reused, not
									// duplicated.
									foreach (CharacterNode _tmp_head in prev_htnode.Head.Next) {
										if (_tmp_head.Value != null && _tmp_head.Value.Equals (tmp_tail.Value)) {
											new_head_node = _tmp_head;
											break;
										}
									}
									if (new_head_node == null) {
										//もし、先頭パターンがないなら、新しく次の文字だけの登録を行う
										new_head_node = new CharacterNode (tmp_tail.Value);
										prev_htnode.Head.Join (new_head_node);
									}
									new_head_node.Join (tmp_tail);
								}
							}
						}
					}
					//前の文字が“ん”であるなら
					if (_prev.Equals ("ん") || _prev.Equals ("ン")) {
						// After ん, an n under the ん fragment's head is joined to every start of
						// the current chunk other than n, so if か starts with k, んか also accepts n
						// then k. This rule runs whatever the current character is.
						foreach (CharacterNode tmp_tail in htnode.Head.Next) {
							//もし nがローマ字読みで変換可能であれば、優先するようにする
							if (!tmp_tail.Value.Equals ("n")) {
								CharacterNode new_head_node = null;
								foreach (CharacterNode _tmp_head in prev_htnode.Head.Next) {
									if (_tmp_head.Value != null && _tmp_head.Value.Equals ("n")) {
										new_head_node = _tmp_head;
										break;
									}
								}
								if (new_head_node == null) {
									new_head_node = new CharacterNode ("n");
									prev_htnode.Head.Join (new_head_node);
								}
								new_head_node.Join (tmp_tail);
							}
						}
					}
				}

				// The previous tail now leads into this chunk's first letters. This fragment then
				// becomes prev_htnode, so its head is what the っ and ん rules change on the next
				// pass.
				prev_htnode.Tail.Next = htnode.Head.Next;
				prev_htnode.Head = htnode.Head;
				prev_htnode.Tail = htnode.Tail;

				i += step;
			}

			return start_node;
		}

		/// <summary>
		/// This call must succeed before CheckRomanLetter can accept any letter; on failure the
		/// position is null and checking_flag is false.
		/// </summary>
		public bool SetCheckString (string check_string)
		{
			prev_check_node = CreateRomanTree (check_string);
			if (prev_check_node == null) {
				checking_flag = false;
				return false;
			}
			checking_flag = true;
			return true;
		}

		//1文字の入力がローマ字として正しいかを調べる
		public bool CheckRomanLetter (char letter)
		{
			// The position is null when no string was set, the last string could not be converted,
			// or the string was already finished.
			if (prev_check_node == null) {
				return false;
			}
			//格納変数
			Stack<CharacterNode> next_whether_checking_node = new Stack<CharacterNode> ();

			// The candidates are the children of the last matched node. They come off the stack
			// last-pushed first, and the first one whose letter matches becomes the new position.
			foreach (CharacterNode node in prev_check_node.Next) {
				next_whether_checking_node.Push (node);
			}
			while (next_whether_checking_node.Count != 0) {
				// 来た文字が一致するかを調べる
				CharacterNode node = next_whether_checking_node.Pop ();
				//もし，SpecialTagだったら
				if (node.Value == null && node.Next != null) {
					//SpecialTag以外の次の文字を代わりにcheckする
					foreach (CharacterNode next in node.Next) {
						next_whether_checking_node.Push (next);
					}
				} else {
					//xが3回つながったらxがもう使われない
					//これは文法的にxだけだと入力できないけど見づらいので対策
					if (xl_counter >= 2) {
						// After two x or l keystrokes in a row, a third x or l is rejected
						// whatever the tree allows.
						if (letter.Equals ('x') || letter.Equals ('l')) {
							return false;
						}
					}
					//もし文字が一致したら
					if (node.Value.Equals (Convert.ToString (letter))) {

						//次回の検索に使うツリー
						prev_check_node = node;

						//終点に到達したらカウントするのを止める
						if (node.Next == null || prev_check_node.Next [0].Value == null && prev_check_node.Next [0].Next == null) {
							// A node with no children, or whose first child is a marker leaf, ends
							// the string. Reflesh clears the position and the flag, but xl_counter
							// is still updated below because Reflesh does not clear it.
							Reflesh ();
						}

						//xが連続しているか調べるための処理
						if (letter.Equals ('x') || letter.Equals ('l')) {
							xl_counter++;
						} else {
							xl_counter = 0;
						}

						//成功したことを返す
						return true;
					}
				}
			}
			//誰とも一致しなかったら入力が外れたものとして判定
			return false;
		}

		public bool IsChecking ()
		{
			return checking_flag;
		}

		//結果を確定してチェックが完投していない状態に戻すメソッド
		public void Reflesh ()
		{
			// After this, CheckRomanLetter returns false until SetCheckString is called again.
			prev_check_node = null;
			checking_flag = false;
		}

		public bool PossibleCreateTree (string text)
		{
			// Builds a whole tree only to test that every chunk is in the table; the tree is then
			// dropped.
			return (CreateRomanTree (text) != null);
		}

		/// <summary>
		/// A graph node whose Value is the typed letter, or null for a marker, and whose Next is
		/// null at a leaf. A node can have several parents because fragments join back together.
		/// </summary>
		private class CharacterNode
		{
			public String Value { get; set; }

			public List<CharacterNode> Next { get; set; }

			public CharacterNode (string value)
			{
				Value = value;
			}

			/// <summary>
			/// Creates the child list on first use, skips a node that is already present by
			/// equality, and returns this node so calls can be chained.
			/// </summary>
			public CharacterNode Join (CharacterNode next_node)
			{
				if (Next == null) {
					Next = new List<RomanLetterChecker.CharacterNode> ();
				}

				if (!Next.Contains (next_node)) {
					Next.Add (next_node);
				}
				return this;
			}
		}

		/// <summary>
		/// One table fragment: the children of Head are the letters that may begin the chunk, and
		/// Tail is the node whose Next receives the following chunk's first letters.
		/// </summary>
		private class HeadAndTail
		{
			public CharacterNode Head { get; set; }

			public CharacterNode Tail { get; set; }

			public HeadAndTail ()
			{
			}

			public HeadAndTail (CharacterNode head, CharacterNode tail)
			{
				Head = head;
				Tail = tail;
			}
		}

		//入力を検索する際に使われるクラス
		private class SearchTaskNode
		{
			public CharacterNode CharacterNode { get; set; }

			public String CurrentString { get; set; }

			public SearchTaskNode ()
			{
			}
			/// <summary>
			/// Strings are immutable, so each task keeps its own prefix without any copying.
			/// </summary>
			public SearchTaskNode (CharacterNode node, string current_string)
			{
				CharacterNode = node;
				CurrentString = current_string;
			}
		}

		/// <summary>
		/// Returns true for lowercase Latin letters, digits, their full-width forms in the two
		/// numeric ranges, and the listed half- and full-width symbols; uppercase letters are not
		/// matched. CreateRomanTree uses it to skip the っ doubling when the next character is one
		/// of these.
		/// </summary>
		private static bool IsASCIICharactor (char charactor)
		{
			if ('a' <= charactor && charactor <= 'z' || 65345 <= charactor && charactor <= 65370
			    || '0' <= charactor && charactor <= '9' || 65296 <= charactor && charactor <= 65305
			    || charactor == '！' || charactor == '!'//全角・半角ビックリ
			    || charactor == '”' || charactor == '"'//全角・半角ダブルクォーテーション
			    || charactor == '＃' || charactor == '#'//全角・半角シャープ
			    || charactor == '＄' || charactor == '$'//全角・半角ドルマーク
			    || charactor == '’' || charactor == '\''//全角・半角アポストロフィ
			    || charactor == '（' || charactor == '('//全角・半角左カッコ
			    || charactor == '）' || charactor == ')'//全角・半角右カッコ
			    || charactor == '＊' || charactor == '*'//全角・半角アスタリスク
			    || charactor == '＋' || charactor == '+'//		全角プラス
			    || charactor == '、' || charactor == ','//		全角カンマ
			    || charactor == 'ー' || charactor == '-'//		全角ハイフン
			    || charactor == '・' || charactor == '/'//		全角中点・半角スラッシュ
			    || charactor == '：' || charactor == ':'//		半角コロン
			    || charactor == '；' || charactor == ';'//		半角セミコロン
			    || charactor == '＜' || charactor == '<'//		半角小なり

			    || charactor == '＞' || charactor == '>'//		半角大なり
			    || charactor == '？' || charactor == '?'//		半角クエッション前後
			    || charactor == '＠' || charactor == '@'//		半角アットマーク前後

			    || charactor == '「' || charactor == '['//		半角左大カッコ
			    || charactor == '」' || charactor == ']'//		半角右大カッコ
			    || charactor == '￥' || charactor == '\\'//		半角バックスラッシュ
			    || charactor == '＾' || charactor == '^'//		半角ハット
			    || charactor == '＿' || charactor == '_'//		半角アンダーバー

			    || charactor == '｛' || charactor == '{'//		半角左中カッコ
			    || charactor == '｝' || charactor == '}'//		半角右中カッコ
			    || charactor == '｜' || charactor == '|'//		半角縦線
			    || charactor == '～' || charactor == '~')//		全角にょろ線前後
				return true;
			return false;
		}
	}
}
