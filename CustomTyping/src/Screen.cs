/*
 * Base for every screen: it holds the size, an optional background image and a transition flag
 * that subclasses raise. ReadSetupFile records the path and loads the image. Subclasses open a
 * selection range by setting min_index and max_index, and SelectIndex wraps within that range.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CustomTyping {
    /* 全スクリーンの基底クラス */
    abstract class Screen {
        public Screen(int width, int height) {
            screen_width = width;
            screen_height = height;
        }

        public bool TransitionFlag {
            get { return transition_flag; }
            set { transition_flag = value; }
        }

        public string ScreenPath {
            get { return screen_path; }
        }

        /* 選択位置: 範囲の外に出たら反対側へ回り込む */
        public int SelectIndex {
            get { return select_index; }
            set {
                if(min_index > max_index) return; /* 選択できる文が無い */
                // Wrapping is one step only: with range 0..2, -1 becomes 2 and 3 becomes 0, and
                // any value past an end lands on the other end.
                if(value < min_index) select_index = max_index;
                else if(value > max_index) select_index = min_index;
                else select_index = value;
            }
        }

        /* 設定ファイルを元に初期化するメソッド */
        public virtual bool ReadSetupFile(string filename, Hashtable config) {
            screen_path = filename;
            try {
                // With no config or no backgroundimage key, the screen has no image and still
                // succeeds. An unreadable image returns false, although screen_path is already
                // set.
                if(config != null && config["backgroundimage"] != null) bgimage = Image.FromFile((string)config["backgroundimage"]);
            } catch {
                return false;
            }
            return true;
        }

        /* キー入力メソッド */
        public virtual void InputKey(char key_char) {}
        public virtual void InputKey(Keys key_code) {}

        /* 描画メソッド */
        public abstract void Draw(Graphics graphics);

        /* リソース解放メソッド */
        public virtual void Dispose() {
            if(bgimage != null) bgimage.Dispose();
        }

        /* 内部データ */
        protected int screen_width;
        protected int screen_height;
        protected Image bgimage;
        protected int select_index = 0;
        /// <summary>
        /// The range starts reversed, with min above max, so SelectIndex ignores every set until a
        /// subclass assigns a real range.
        /// </summary>
        protected int min_index = int.MaxValue;
        protected int max_index = int.MinValue;
        protected bool transition_flag = false;
        private string screen_path;
    }
}
