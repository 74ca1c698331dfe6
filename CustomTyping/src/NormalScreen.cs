/*
 * A menu-style screen that draws a background and a list of sentences read from its own setup XML,
 * highlighting the sentence whose index equals the selection. Up and Down move the selection, and
 * Return raises the transition flag that ApplicationManager checks each frame to move to the
 * linked screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace CustomTyping {
    class NormalScreen : Screen {
        public NormalScreen(int width, int height) : base(width, height) {}

        /* 設定ファイルを元に初期化するメソッド */
        public override bool ReadSetupFile(string filename, Hashtable config) {
            // The base setup runs first; if it fails, the sentences are not read.
            if(!base.ReadSetupFile(filename, config)) return false;

            XmlDocument doc = null;
            XmlNodeList sentences;
            Sentence data;

            try {
                /* 設定ファイルを開く */
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filename);
                
                /* 表示字列を初期化 */
                sentences = doc.GetElementsByTagName("sentence");
                if(sentences.Count != 0) {
                    sentence_list = new List<Sentence>();
                    foreach (XmlNode element in sentences) {
                        data = new Sentence(element);
                        sentence_list.Add(data);
                        
                        /* 最大・最小インデックスを更新 */
                        if(data.Index >= 0 && data.Index < min_index) min_index = data.Index;
                        // Negative indexes are kept for drawing but never become the starting
                        // selection. Example: indexes -1, 1 and 3 give a minimum of 1 and a
                        // maximum of 3, so selection starts at 1, provided the base's initial
                        // range lies outside them. If no sentence narrows that range, selection
                        // falls back to 0.
                        if(data.Index > max_index) max_index = data.Index;
                    }
                }

                /* 選択位置の初期化 */
                if(min_index > max_index) select_index = 0; /* デフォルトのSelectIndexを設定 */
                else select_index = min_index;
            } catch {
                return false;
            }

            return true;
        }

        /* キー入力メソッド */
        public override void InputKey(Keys key_code) {
            // Only Up, Down and Return are handled; all other keys are ignored.
            switch(key_code) {
            case Keys.Up: SelectIndex--; break;
            case Keys.Down: SelectIndex++; break;
            case Keys.Return: transition_flag = true; break;
            }
        }

        /* 描画メソッド */
        public override void Draw(Graphics graphics) {
            // The background is stretched to the screen size, then every sentence is drawn on top,
            // the selected one in its selection colour.
            if(bgimage != null) graphics.DrawImage(bgimage, 0, 0, screen_width, screen_height);
            if(sentence_list != null) {
                foreach (Sentence element in sentence_list) {
                    graphics.DrawString(element.Text, element.Font, select_index == element.Index ? element.SelectFontColor : element.FontColor, element.Point);
                }
            }
        }

        /* リソース解放メソッド */
        public override void Dispose() {
            // Releases the background image and each sentence.
            if(bgimage != null) bgimage.Dispose();
            if(sentence_list != null) {
                foreach (Sentence element in sentence_list) {
                    element.Dispose();
                }
            }
        }

        /* 内部データ */
        private List<Sentence> sentence_list;
    }
}
