/*
 * Drives a screen-based typing game window. It keeps one current screen, passes the form's key and
 * paint events to it, and replaces it with the next screen when that screen raises its transition
 * flag. Initialize must run before Run: it wires the events and reads config.xml into two
 * path-keyed tables, screen_type (normal, first, play or result) and screen_config (each screen's
 * transition data). Each frame, Run checks the current screen's flag, and TransitionScreen looks
 * up the destination path in those tables and asks CreateNextScreen to build and set up the new
 * screen. A single instance exists, reached through GetInstance.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace CustomTyping {
    class ApplicationManager {
        /* シングルトンクラス */
        private ApplicationManager() {}
        /// <summary>
        /// Releases the screen that is still current when the manager is collected; a null screen
        /// means no first screen was ever read.
        /// </summary>
        ~ApplicationManager() {
            if(current_screen != null) current_screen.Dispose();
        }

        /* 初期化メソッド(アプリケーションのエントリーポイントから呼び出す) */
        public bool Initialize(Form main_form) {
            // Every exception during setup, such as a failed cast or a null picture box, becomes a
            // false result, which Main turns into its failure message and exit.
            try {
                this.main_form = main_form;
                // If no control has this name, null comes back and the Paint registration below
                // throws; the catch then makes Initialize fail.
                main_picture_box = (PictureBox)FindControl(this.main_form, "pictureBox");

                /* 子コントロールのイベントを拾う設定 */
                this.main_form.KeyPreview = true;

                /* フィールドの初期化 */
                screen_config = new Hashtable();
                // Both tables must exist before ReadConfigFile fills them and before any handler
                // can start a transition.
                screen_type = new Hashtable();

                /* フォームのイベントハンドラ登録 */
                this.main_form.KeyPress += new KeyPressEventHandler(KeyPress);
                // KeyPress delivers typed characters and KeyDown delivers raw key codes, so the
                // current screen receives both forms of the same keystroke.
                this.main_form.KeyDown  += new KeyEventHandler(KeyDown);

                /* pictureBoxのイベント処理設定 */
                main_picture_box.Paint += new PaintEventHandler(Paint);
                // Resize only invalidates the picture box, which then repaints through Paint with
                // the current screen's Draw.
                main_picture_box.Resize += new EventHandler(Resize);

                /* 設定ファイルの読み込み */
                if (!ReadConfigFile(config_file_path)) {
                    // ReadConfigFile fails on a missing or malformed file, a non-numeric value, a
                    // duplicate Hashtable key or a missing first screen; this message appears
                    // before Main's general one.
                    MessageBox.Show("設定ファイルの読み込みに失敗しました");
                    return false;
                }
            } catch {
                return false;
            }

            return true;
        }

        /* 表示処理 */
        public void Run() {
            // Guards against Run being called when Initialize never stored a form.
            if(main_form == null) return;
            main_form.Show();

            /* フォームが閉じられるまでループ */
            while (main_form.Created) {
                /* 画面の再描画 */
                if(current_screen.TransitionFlag)
                {
                    // TransitionScreen returns false when the current screen has no destination
                    // for its SelectIndex or the next screen cannot be built; clearing the flag
                    // stops the same failed attempt and message from repeating every frame.
                    if(!TransitionScreen()) {
                        current_screen.TransitionFlag = false;
                        MessageBox.Show("画面遷移に失敗しました");
                    }
                }

                // Invalidating on every pass redraws the current screen each frame, even without
                // input.
                main_picture_box.Invalidate();
                
                // DoEvents processes pending messages, and that is where the key, paint and close
                // events fire; Sleep(1) yields the CPU between passes. The loop ends once the form
                // is closed and Created turns false.
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        #region イベント処理

        void KeyPress(object sender, KeyPressEventArgs e) {
            current_screen.InputKey(e.KeyChar);
            e.Handled = true; /* 決定ボタンのビープ音が鳴らないように */
        }
        void KeyDown(object sender, KeyEventArgs e) {
            current_screen.InputKey(e.KeyCode);
        }
        /// <summary>
        /// Drawing uses the Graphics supplied by the event, so it happens only when the picture box
        /// is invalidated, as Run and Resize do.
        /// </summary>
        void Paint(object sender, PaintEventArgs e) {
            current_screen.Draw(e.Graphics);
        }
        void Resize(object sender, EventArgs e) {
            ((PictureBox)(sender)).Invalidate();
        }

        #endregion

        /* config.xmlデータ読み込み */
        private bool ReadConfigFile(string filename) {
            // Reads the window title, the window size and every screen element; any exception,
            // such as a load failure, bad number or duplicate key in Hashtable.Add, makes the
            // whole read return false.
            XmlDocument doc = null;
            XmlNodeList title_node, screen_width_node, screen_height_node, screen_node;
            Hashtable data;
            string path;
            int index;

            try {
                doc = new XmlDocument();
                // A null XmlResolver stops Load from resolving external resources such as DTDs or
                // external entities.
                doc.XmlResolver = null;
                doc.Load(filename);

                /* ウィンドウタイトルを読み込み */
                title_node = doc.GetElementsByTagName("title");
                // Only the first matching element counts; if the element is missing, the form
                // keeps its current value.
                if(title_node.Count != 0) main_form.Text = title_node[0].InnerText;

                /* ウィンドウの横幅サイズを読み込み */
                screen_width_node = doc.GetElementsByTagName("screen_width");
                // Convert.ToInt32 throws on non-numeric text and so fails the whole read. The
                // width and height set here are the sizes every screen is later created with.
                if(screen_width_node.Count != 0) main_form.Width = Convert.ToInt32(screen_width_node[0].InnerText);

                /* ウィンドウの縦幅サイズを読み込み */
                screen_height_node = doc.GetElementsByTagName("screen_height");
                if(screen_height_node.Count != 0) main_form.Height = Convert.ToInt32(screen_height_node[0].InnerText);

                /* スクリーンを読み込み */
                screen_node = doc.GetElementsByTagName("screen");
                if(screen_node.Count != 0) {
                    foreach (XmlNode element in screen_node) {
                        data = new Hashtable();
                        path = null;

                        // Screen elements without a path attribute are skipped. The path is the
                        // key in both tables, so a repeated path makes Add throw and the read
                        // fail.
                        if(element.Attributes["path"] != null) {
                            // 処理の主な流れはscreen設定ファイルで与えられたpath属性を必須とし,
                            // それにtype属性が与えられている場合の処理をしていく.
                            path = element.Attributes["path"].InnerText;

                            // type属性が与えられていない場合も通常スクリーン
                            // type属性が"normal"の場合は当然通常スクリーン
                            if(element.Attributes["type"] == null || element.Attributes["type"].InnerText.Equals("normal")) {
                                // 通常スクリーンの場合
                                screen_type.Add(path, "normal");

                                /* ノードを確認していき決められた識別子にテキストを格納 */
                                foreach (XmlNode element_node in element.ChildNodes) {
                                    if(element_node.Name.Equals("backgroundimage")) {
                                        data.Add("backgroundimage", element_node.InnerText);
                                    } else if(element_node.Name.Equals("link") && element_node.Attributes["index"] != null) {
                                        // A link maps an integer index to a destination path, and
                                        // TransitionScreen later looks up the screen's SelectIndex
                                        // among these keys. Example: a link with index 2 and text
                                        // b.xml stores 2 mapped to b.xml, so confirming with
                                        // SelectIndex 2 opens b.xml.
                                        data.Add(Convert.ToInt32(element_node.Attributes["index"].InnerText), element_node.InnerText);
                                    }
                                }
                            } else if(current_screen == null && element.Attributes["type"].InnerText.Equals("first")) {
                                /* 最初のスクリーンの設定読み込み(1回限り) */
                                screen_type.Add(path, "first");

                                #region 通常スクリーン最初の設定読み込みの処理
                                // The first screen is built and set up at once and becomes
                                // current_screen. This branch requires current_screen to be null,
                                // so a later element of type first matches no branch and is left
                                // out of both tables. If the setup fails, the read returns false
                                // with current_screen already assigned.
                                current_screen = new NormalScreen(main_form.Width, main_form.Height);

                                /* ノードを確認していき決められた識別子にテキストを格納 */
                                foreach (XmlNode element_node in element.ChildNodes) {
                                    if(element_node.Name.Equals("backgroundimage")) {
                                        data.Add("backgroundimage", element_node.InnerText);
                                    } else if(element_node.Name.Equals("link") && element_node.Attributes["index"] != null) {
                                        index = Convert.ToInt32(element_node.Attributes["index"].InnerText);
                                        // Only this branch drops negative link indexes; the normal
                                        // and result branches store them as given.
                                        if(index >= 0) data.Add(index, element_node.InnerText);
                                    }
                                }

                                /* スクリーンを生成して設定ファイルで与えられたスクリーンのデータを格納 */
                                if(!current_screen.ReadSetupFile(path, data)) return false;
                                #endregion
                            } else if(element.Attributes["type"].InnerText.Equals("play")) {
                                // プレイスクリーンの場合
                                screen_type.Add(path, "play");

                                /* ノードを確認していき決められた識別子にテキストを格納 */
                                foreach (XmlNode element_node in element.ChildNodes) {
                                    if(element_node.Name.Equals("backgroundimage")) {
                                        data.Add("backgroundimage", element_node.InnerText);
                                    } else if(element_node.Name.Equals("result")) {
                                        data.Add("result", element_node.InnerText);
                                        /* スクリーンの作成でキーが0を指定して検索かけるので, ここでも指定しておく */
                                        data.Add(0, element_node.InnerText);
                                    } else if(element_node.Name.Equals("data_directory")) {
                                        data.Add("data_directory", element_node.InnerText);
                                    }
                                }
                            } else if(element.Attributes["type"].InnerText.Equals("result")) {
                                // 結果スクリーンの場合
                                screen_type.Add(path, "result");
                                
                                /* ノードを確認していき決められた識別子にテキストを格納 */
                                foreach (XmlNode element_node in element.ChildNodes) {
                                    if(element_node.Name.Equals("backgroundimage")) {
                                        data.Add("backgroundimage", element_node.InnerText);
                                    } else if(element_node.Name.Equals("link") && element_node.Attributes["index"] != null) {
                                        // Result screens keep index-to-path links like normal
                                        // screens; TransitionScreen uses them when the result
                                        // screen is not replaying.
                                        data.Add(Convert.ToInt32(element_node.Attributes["index"].InnerText), element_node.InnerText);
                                    }
                                }
                            }

                            /* 画面遷移のデータが入っていれば追加 */
                            if(data.Count != 0) {
                                // A screen that yielded no entries gets a type but no config
                                // entry. TransitionScreen's check then always fails from that
                                // screen, and CreateNextScreen passes a null table when building
                                // it.
                                screen_config.Add(path, data);
                            }
                        }
                    }
                }
            } catch {
                return false;
            }

            /* 最初のスクリーンが無ければ読み込み失敗 */
            return current_screen != null;
        }

        /// <summary>
        /// Picks the destination from the current screen's type and swaps screens. Any failure,
        /// including a bad cast or a null lookup inside CreateNextScreen, returns false and leaves
        /// the current screen in place.
        /// </summary>
        private bool TransitionScreen() {
            try {
                // The current screen needs a path whose config table contains its SelectIndex as a
                // key. For a play screen, the table holds the 0 key stored next to result, so only
                // index 0 passes.
                if(current_screen != null && current_screen.ScreenPath != null && screen_config[current_screen.ScreenPath] != null && ((Hashtable)screen_config[current_screen.ScreenPath]).ContainsKey(current_screen.SelectIndex)) {
                    Screen new_screen = null;

                    // 次にviewingさせる画面のpathを作る
                    if(((string)screen_type[current_screen.ScreenPath]).Equals("normal") || ((string)screen_type[current_screen.ScreenPath]).Equals("first")) {
                        // 通常スクリーン・ステージ選択スクリーンの場合

                        // 行き先のPathを取得する
                        string select_index_path = (string)((Hashtable)screen_config[current_screen.ScreenPath])[current_screen.SelectIndex];
                        // 次のスクリーンを作る
                        new_screen = CreateNextScreen(select_index_path);

                    } else if(((string)screen_type[current_screen.ScreenPath]).Equals("play")) {
                        // プレイスクリーンの場合
                        string path = (string)((Hashtable)screen_config[current_screen.ScreenPath])["result"];
                        // A play screen always goes to its result path, whatever its SelectIndex.
                        new_screen = CreateNextScreen(path);

                    } else if(((string)screen_type[current_screen.ScreenPath]).Equals("result")) {
                        // リザルトスクリーンの場合
                        string path = null;

                        // Replay returns to the play screen recorded in PreviousScreenPath;
                        // otherwise the result screen's own links are used with its SelectIndex.
                        // The check above still requires a link for SelectIndex even when
                        // replaying.
                        if(((ResultScreen)(current_screen)).Replay) path = ((ResultScreen)(current_screen)).PreviousScreenPath;
                        else path = ((string)((Hashtable)screen_config[current_screen.ScreenPath])[current_screen.SelectIndex]);
                        
                        // 次のスクリーンを作る
                        new_screen = CreateNextScreen(path);
                    }

                    // スクリーン切り替え
                    if(new_screen != null) {
                        // The old screen is disposed only after the new one is fully set up, so a
                        // failed build leaves the old screen usable.
                        current_screen.Dispose();
                        current_screen = new_screen;
                    } else return false;

                } else return false;
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the screen type recorded for path and runs its setup with that path's config
        /// table. An unknown path leaves screen_type[path] null and Equals throws; a null path
        /// makes the Hashtable lookup throw. A failed setup disposes the half-built screen and
        /// returns null.
        /// </summary>
        private Screen CreateNextScreen(string path) {
            Screen screen = null;

            // A path of type first is rebuilt as an ordinary NormalScreen, so going back to the
            // first screen works like any normal screen.
            if(screen_type[path].Equals("normal") || screen_type[path].Equals("first")) {
                // 通常スクリーンの時は生成して設定を初期化
                screen = new NormalScreen(main_form.Width, main_form.Height);
                if(!screen.ReadSetupFile(path, (Hashtable)screen_config[path])) {
                    screen.Dispose();
                    return null;
                }
            } else if(screen_type[path].Equals("play")) {
                // プレイスクリーンの時は部品の設定が変化するので
                screen = new TypingScreen(main_form.Width, main_form.Height);
                
                /* 設定をファイルから読み込んで初期化 */
                if(!screen.ReadSetupFile(path, (Hashtable)screen_config[path])) {
                    screen.Dispose();
                    return null;
                }
            } else if(screen_type[path].Equals("result")) {
                // リザルトスクリーンは作成時に生成する必要あり
                screen = new ResultScreen(main_form.Width, main_form.Height);
                
                /* タイピングスクリーンからデータ移植 */
                ((ResultScreen)(screen)).Quantity = ((TypingScreen)(current_screen)).Quantity;
                ((ResultScreen)(screen)).PreviousScreenPath = current_screen.ScreenPath;
                ((ResultScreen)(screen)).MistakeCount = ((TypingScreen)(current_screen)).MistakeCount;
                ((ResultScreen)(screen)).SuccessCount = ((TypingScreen)(current_screen)).SuccessCount;
                ((ResultScreen)(screen)).MistakePerMinutes = ((TypingScreen)(current_screen)).MistakePerMinutes;
                ((ResultScreen)(screen)).SuccessPerMinutes = ((TypingScreen)(current_screen)).SuccessPerMinutes;
                ((ResultScreen)(screen)).MistakePerSeconds = ((TypingScreen)(current_screen)).MistakePerSeconds;
                ((ResultScreen)(screen)).SuccessPerSeconds = ((TypingScreen)(current_screen)).SuccessPerSeconds;
                ((ResultScreen)(screen)).MistakePerInput = ((TypingScreen)(current_screen)).MistakePerInput;
                ((ResultScreen)(screen)).SuccessPerInput = ((TypingScreen)(current_screen)).SuccessPerInput;

                /* 設定をファイルから読み込んで初期化 */
                if(!screen.ReadSetupFile(path, (Hashtable)screen_config[path])) {
                    // Reached only after the statistics were copied in. That copy needs
                    // current_screen to be a TypingScreen; otherwise the cast throws and
                    // TransitionScreen reports failure.
                    screen.Dispose();
                    return null;
                }
            }

            return screen;
        }

        /* コントロール検索メソッド */
        private Control FindControl(Control parent, string control_name) {
            // The search is depth-first: a control's descendants are searched before its own name
            // is compared, and the first match wins. Null means no control in the tree has that
            // name.
            foreach (Control control in parent.Controls) {
                if(control.HasChildren) {
                    // 子コントロールがある場合は子コントロールも探す
                    Control find_control = FindControl(control, control_name);
                    if(find_control != null) return find_control;
                }

                if(control.Name == control_name) return control;
            }

            return null;
        }

        /* 設定ファイル名 */
        private const string config_file_path = "./config.xml";

        /* シングルトン */
        private static ApplicationManager instance;
        /* 内部データ */
        private Form main_form;
        private PictureBox main_picture_box;
        /// <summary>
        /// The one screen that receives input and draws. ReadConfigFile sets the first one, and
        /// after that only TransitionScreen replaces it.
        /// </summary>
        private Screen current_screen;
        private Hashtable screen_config; /* Key:path / Value:Hashtable{Key/Value} */
        /// <summary>
        /// Values are the strings normal, first, play or result, compared in TransitionScreen and
        /// CreateNextScreen.
        /// </summary>
        private Hashtable screen_type;   /* Key:path / Value:ScreenType */
        /* シングルトン */
        public static ApplicationManager GetInstance() {
            // The instance is created on the first call and reused after that.
            if(instance == null)
                instance = new ApplicationManager();
            return instance;
        }
    }
}
