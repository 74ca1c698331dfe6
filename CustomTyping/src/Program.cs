/*
 * Starts the application: sets up Windows Forms rendering, initializes the single manager with a
 * new main form and runs its loop, or shows a message and exits if initialization fails.
 */
using System;
using System.Windows.Forms;

namespace CustomTyping {
    /* エントリーポイント */
    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            /* 初期化 */
            ApplicationManager manager = ApplicationManager.GetInstance();
            if(!manager.Initialize(new MainForm())) {
                MessageBox.Show("アプリケーションの初期化に失敗しました");
                return;
            }

            /* 実行 */
            manager.Run();
        }
    }
}
