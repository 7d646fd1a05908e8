/*
 * Entry point that asks for confirmation, runs the reset once and reports the outcome by message
 * box and process exit code. The language is fixed to Japanese before any text is fetched. A
 * -silent argument suppresses all three dialogs and runs as if OK had been pressed.
 */
using System;
using System.Windows.Forms;

namespace CloningTool
{
    static class Program
    {
        /// <summary>
        /// Set only by ParseCommandLine, which must run before the first dialog check.
        /// </summary>
        static private bool _silent = false;
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] inArgv)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            StringResources.Language = StringResources.LanguageEnum.Japanese;

            ParseCommandLine(inArgv);

            // Defaults to OK so that silent mode goes straight to the reset; in interactive mode
            // Cancel skips it and leaves ExitCode unset.
            DialogResult iResult = DialogResult.OK;
            var resTitle = StringResources.Get(StringResources.RES_TITLE);
            if (!_silent)
            {
                iResult = MessageBox.Show(StringResources.Get(StringResources.MSG_START), resTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            }
            if (iResult == DialogResult.OK)
            {
                var cloning = new Cloning();
                // Any set flag means success: only the client file found gives Client, so the exit
                // code is 0; Nothing gives 1.
                if (cloning.Start() != Cloning.Result.Nothing)
                {
                    Environment.ExitCode = 0;
                    if (!_silent)
                    {
                        MessageBox.Show(StringResources.Get(StringResources.MSG_COMPLETED), resTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }else
                {
                    Environment.ExitCode = 1;
                    if (!_silent)
                    {
                        MessageBox.Show(StringResources.Get(StringResources.MSG_NOTFOUND), resTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// コマンドラインを解析する
        /// </summary>
        /// <param name="inArgv">[in] コマンドライン</param>
        static private void ParseCommandLine(string[] inArgv)
        {
            for (int index = 0; index < inArgv.Length; index++)
            {
                // Lower-casing makes the match case-insensitive, so "-SILENT" also works; every
                // other argument is ignored.
                var argv = inArgv[index].ToLower();
                if (argv == "-silent")
                {
                    _silent = true;
                }
            }
        }
    }
}
