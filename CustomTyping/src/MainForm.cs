/*
 * Builds the main window: a single PictureBox named "pictureBox", docked to fill the whole form.
 */
using System.Windows.Forms;

namespace CustomTyping {
    /* メインウィンドウ: 全画面を描画するpictureBoxを1つだけ持つ */
    class MainForm : Form {
        public MainForm() {
            PictureBox picture_box = new PictureBox();
            picture_box.Name = "pictureBox";
            picture_box.Dock = DockStyle.Fill;
            Controls.Add(picture_box);
        }
    }
}
