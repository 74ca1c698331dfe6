/*
 * Shows a finished play's counts and rates on top of NormalScreen's own drawing. The public
 * properties must be set before Draw, which only formats them into five lines. Space ends the
 * screen with Replay raised, and every other key goes to NormalScreen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CustomTyping {
    /* プレイの成績を表示するリザルトスクリーン */
    class ResultScreen : NormalScreen {
        public ResultScreen(int width, int height) : base(width, height) {}

        /* タイピングスクリーンから移される成績 */
        public int Quantity { get; set; }
        public string PreviousScreenPath { get; set; }
        public int MistakeCount { get; set; }
        public int SuccessCount { get; set; }
        public double MistakePerMinutes { get; set; }
        public double SuccessPerMinutes { get; set; }
        public double MistakePerSeconds { get; set; }
        public double SuccessPerSeconds { get; set; }
        public double MistakePerInput { get; set; }
        public double SuccessPerInput { get; set; }

        /* Spaceキーで同じプレイスクリーンをもう一度 */
        public bool Replay { get { return replay; } }

        /* キー入力メソッド */
        public override void InputKey(Keys key_code) {
            // Space sets both flags together, so this transition can be told apart from one made
            // by Return in NormalScreen, which leaves Replay false.
            if(key_code == Keys.Space) {
                replay = true;
                transition_flag = true;
            } else base.InputKey(key_code);
        }

        /* 描画メソッド */
        public override void Draw(Graphics graphics) {
            // The base draws first, so the lines land on top of it. Lines are 32 px apart from y
            // 90 (90, 122 … 218). "0.0%" multiplies by 100, so 5/6 shows as 83.3%.
            base.Draw(graphics);
            string[] lines = {
                "問題数: " + Quantity,
                "正解数: " + SuccessCount + "  ミス数: " + MistakeCount,
                "1分あたり  正解: " + SuccessPerMinutes.ToString("0.0") + "  ミス: " + MistakePerMinutes.ToString("0.0"),
                "1秒あたり  正解: " + SuccessPerSeconds.ToString("0.00") + "  ミス: " + MistakePerSeconds.ToString("0.00"),
                "入力あたり 正解: " + SuccessPerInput.ToString("0.0%") + "  ミス: " + MistakePerInput.ToString("0.0%"),
            };
            for(int i = 0; i < lines.Length; i++) {
                graphics.DrawString(lines[i], font, Brushes.Black, 40, 90 + i * 32);
            }
        }

        /* リソース解放メソッド */
        public override void Dispose() {
            base.Dispose();
            font.Dispose();
        }

        /* 内部データ */
        private bool replay = false;
        private Font font = new Font("IPAGothic", 16F);
    }
}
