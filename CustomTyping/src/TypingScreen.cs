/*
 * Runs one timed typing round. ReadSetupFile loads the countdown settings and gathers questions
 * from every XML file in the data directory, keeping only those whose reading PossibleCreateTree
 * accepts. It then draws up to the configured number at random and starts the stopwatch. After the
 * countdown, each typed character goes to the shared checker, and a finished reading advances to
 * the next question. After the last question, typing_seconds is fixed and the transition flag
 * raised; the rate properties divide by that value, which is set only then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml;

namespace CustomTyping {
    /* タイピングを行うプレイスクリーン */
    class TypingScreen : Screen {
        public TypingScreen(int width, int height) : base(width, height) {}

        /* 結果スクリーンへ渡す成績 */
        public int Quantity { get { return question_list.Count; } }
        public int SuccessCount { get { return success_count; } }
        public int MistakeCount { get { return mistake_count; } }
        /// <summary>
        /// typing_seconds is a double, so the integer counts divide exactly: 120 correct keys in 40
        /// s give 3 per second and 180 per minute.
        /// </summary>
        public double SuccessPerMinutes { get { return success_count / typing_seconds * 60; } }
        public double MistakePerMinutes { get { return mistake_count / typing_seconds * 60; } }
        public double SuccessPerSeconds { get { return success_count / typing_seconds; } }
        public double MistakePerSeconds { get { return mistake_count / typing_seconds; } }
        /// <summary>
        /// These are shares of all keys pressed: 5 correct and 1 wrong give 5/6, about 0.833.
        /// </summary>
        public double SuccessPerInput { get { return (double)success_count / (success_count + mistake_count); } }
        public double MistakePerInput { get { return (double)mistake_count / (success_count + mistake_count); } }

        /* 設定ファイルを元に初期化するメソッド */
        public override bool ReadSetupFile(string filename, Hashtable config) {
            if(!base.ReadSetupFile(filename, config)) return false;

            try {
                /* 設定ファイルを開く */
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps Load from fetching any external DTD or entity the file
                // refers to.
                doc.XmlResolver = null;
                doc.Load(filename);
                // Only the first quantity and countdown elements count; a missing one throws, and
                // the catch turns that into false.
                int quantity = Convert.ToInt32(doc.GetElementsByTagName("quantity")[0].InnerText);
                countdown = new Countdown(doc.GetElementsByTagName("countdown")[0]);
                text_font = new Font(countdown.Font.FontFamily, 24F);
                small_font = new Font(countdown.Font.FontFamily, 16F);

                /* 問題データを読み込む(入力できない読みの問題は除く) */
                RomanLetterChecker checker = RomanLetterChecker.GetInstance();
                List<string[]> all = new List<string[]>();
                foreach (string file in Directory.GetFiles((string)config["data_directory"], "*.xml")) {
                    XmlDocument data = new XmlDocument();
                    data.XmlResolver = null;
                    data.Load(file);
                    foreach (XmlNode question in data.GetElementsByTagName("question")) {
                        // Each question needs text and kana children; one without them throws and
                        // fails the whole read.
                        string[] item = { question["text"].InnerText, question["kana"].InnerText };
                        if(checker.PossibleCreateTree(item[1])) all.Add(item);
                    }
                }

                /* ランダムに出題数だけ選ぶ */
                Random random = new Random();
                question_list = new List<string[]>();
                while(all.Count > 0 && question_list.Count < quantity) {
                    // Questions are drawn without replacement: each pick is removed, so none
                    // repeats, and a pool smaller than quantity yields all of it.
                    int i = random.Next(all.Count);
                    question_list.Add(all[i]);
                    all.RemoveAt(i);
                }
                if(question_list.Count == 0) return false;
            } catch {
                return false;
            }

            // This runs only on success, so the countdown is timed from the end of a good read.
            SetQuestion(0);
            stopwatch.Start();
            return true;
        }

        /* 出題を切り替える */
        private void SetQuestion(int index) {
            question_index = index;
            typed_string = "";
            // An index equal to the count marks the end: typed_string is cleared, but the guide
            // and the checker's string are left unchanged.
            if(index >= question_list.Count) return;
            RomanLetterChecker checker = RomanLetterChecker.GetInstance();
            guide_string = checker.GetRomanStringList(question_list[index][1])[0];
            // The checker is one shared instance, so this replaces whatever string it was checking
            // before.
            checker.SetCheckString(question_list[index][1]);
        }

        /* カウントダウン中か */
        private bool Counting {
            get { return stopwatch.ElapsedMilliseconds < countdown.Count * 1000; }
        }

        /* キー入力メソッド */
        public override void InputKey(char key_char) {
            if(Counting || question_index >= question_list.Count) return;

            RomanLetterChecker checker = RomanLetterChecker.GetInstance();
            if(checker.CheckRomanLetter(key_char)) {
                success_count++;
                typed_string += key_char;
                last_input_time = stopwatch.ElapsedMilliseconds;
            } else {
                mistake_count++;
            }

            // This is checked after both hits and misses; once the checker reports the reading
            // done, the next question is set.
            if(!checker.IsChecking()) {
                SetQuestion(question_index + 1);
                if(question_index >= question_list.Count) {
                    /* 入力時間はカウントダウン終了から最後の1文字まで */
                    typing_seconds = Math.Max(last_input_time - countdown.Count * 1000, 1) / 1000.0;
                    transition_flag = true;
                }
            }
        }

        /* 描画メソッド */
        public override void Draw(Graphics graphics) {
            if(bgimage != null) graphics.DrawImage(bgimage, 0, 0, screen_width, screen_height);
            if(Counting) {
                // This shows whole seconds left: a count of 3 with 1200 ms elapsed shows 3 - 1 =
                // 2.
                long rest = countdown.Count - stopwatch.ElapsedMilliseconds / 1000;
                graphics.DrawString(rest.ToString(), countdown.Font, countdown.FontColor, countdown.Point);
            } else if(question_index < question_list.Count) {
                graphics.DrawString(question_list[question_index][0], text_font, countdown.FontColor, 40, 100);
                graphics.DrawString(question_list[question_index][1], small_font, countdown.FontColor, 40, 150);
                graphics.DrawString(guide_string, small_font, Brushes.Gray, 40, 190);
                graphics.DrawString(typed_string, small_font, countdown.FontColor, 40, 230);
                graphics.DrawString((question_index + 1) + " / " + Quantity, small_font, countdown.FontColor, 40, 30);
            }
        }

        /* リソース解放メソッド */
        public override void Dispose() {
            base.Dispose();
            if(countdown != null) countdown.Dispose();
            if(text_font != null) text_font.Dispose();
            if(small_font != null) small_font.Dispose();
        }

        /* 内部データ */
        private Countdown countdown;
        private Font text_font;
        private Font small_font;
        private List<string[]> question_list; /* {問題文, 読み} */
        private int question_index;
        private string guide_string;
        private string typed_string;
        private int success_count;
        private int mistake_count;
        private long last_input_time;
        private double typing_seconds;
        private Stopwatch stopwatch = new Stopwatch();
    }
}
