/*
 * Wraps System.IO folder and file operations so that failures of the operations themselves come
 * back as a bool instead of an exception. Deletes treat a missing target as success and retry
 * IOException up to three times with a one-second pause. Folder copies first recreate every
 * subfolder of the source and then copy each file by its relative path through CopyFile. Moves try
 * a direct move and fall back to copy-then-delete. Dispose holds no resources, so the using block
 * in Cloning only scopes the instance.
 */
using System;
using System.IO;
using System.Threading;

namespace CloningTool
{
    /// <summary>
    /// ファイル操作便移管用クラス
    /// </summary>
    public class FileUtility : IDisposable
    {
        ///////////////////////////////////////////////////////////////////////////////
        // 実装
        ///////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileUtility()
        {
        }

        /// <summary>
        /// Dispose されます
        /// </summary>
        public void Dispose()
        {
        }

        #region フォルダ

        /// <summary>
        /// フォルダを作成します
        /// </summary>
        /// <param name="inPath">フォルダ</param>
        /// <returns>作成結果</returns>
        public bool CreateDirectory(string inPath)
        {
            // An existing folder counts as success without being touched; any exception from
            // creation, such as denied access or an invalid path, is swallowed and yields false.
            if (Directory.Exists(inPath))
            {
                // フォルダが存在しているので成功とする
                return true;
            }

            bool created = false;
            try
            {
                Directory.CreateDirectory(inPath);
                created = true;
            }
            catch
            {
            }

            return created;
        }

        /// <summary>
        /// フォルダを削除します
        /// </summary>
        /// <param name="inPath">フォルダ</param>
        /// <returns>結果</returns>
        public bool DeleteDirectory(string inPath)
        {
            // 削除
            for (int i = 0; i < 3; i++)
            {
                // Existence is rechecked on every pass, so a folder that disappears between
                // attempts ends as success.
                if (!Directory.Exists(inPath))
                {
                    // フォルダが存在しないので削除成功とする
                    return true;
                }


                try
                {
                    // Recursive delete removes every file and subfolder under inPath.
                    Directory.Delete(inPath, true);
                    return true;
                }
                catch (IOException)
                {
                    // ファイルアクセス失敗はリトライさせる
                    Thread.Sleep(1000);
                    // Only IOException, such as a file held open, is retried: three attempts each
                    // followed by a one-second wait, so up to about three seconds pass before
                    // false. Any other exception leaves the loop at once.
                    continue;
                }
                catch
                {
                    // 失敗はリトライさせない
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// フォルダを物理コピーします
        /// </summary>
        /// <param name="inSrcPath">コピー元パス</param>
        /// <param name="inDstPath">コピー先パス</param>
        /// <param name="inOverWrite">true:上書きする/false:上書きしない</param>
        /// <returns>結果</returns>
        public bool CopyDirectory(string inSrcPath, string inDstPath, bool inOverWrite)
        {
            // コピー元とコピー先が存在することを確認
            if (!Directory.Exists(inSrcPath))
            {
                // A missing source fails the copy; callers such as CloningHost treat that case
                // separately.
                return false;
            }

            // With inOverWrite false, an existing destination folder fails the whole copy even if
            // it is empty.
            if (!inOverWrite && Directory.Exists(inDstPath))
            {
                return false;
            }

            // コピー先のディレクトリがなければ作成する
            if (!Directory.Exists(inDstPath))
            {
                if (!CreateDirectory(inDstPath))
                {
                    return false;
                }
            }

            // フォルダの一覧を取得
            var dirList = Directory.GetDirectories(inSrcPath, "*.*", System.IO.SearchOption.AllDirectories);
            foreach (string dir in dirList)
            {
                // 相対パス
                var relativePath = dir.Substring(inSrcPath.Length).Trim(Path.DirectorySeparatorChar);
                // コピー先のフォルダのパス
                var dstpath = Path.Combine(inDstPath, relativePath);
                // なければ作る
                if (!Directory.Exists(dstpath))
                {
                    if (!CreateDirectory(dstpath))
                    {
                        return false;
                    }
                }
            }

            // ファイルの一覧を取得
            var fileList = Directory.GetFiles(inSrcPath, "*.*", System.IO.SearchOption.AllDirectories);
            // Files are copied only after all folders exist; the first file that fails stops the
            // loop and leaves already copied files in the destination.
            foreach (string filepath in fileList)
            {
                // 相対パス
                var relativePath = filepath.Substring(inSrcPath.Length).Trim(Path.DirectorySeparatorChar);
                // コピー先のファイルパス
                var dstpath = Path.Combine(inDstPath, relativePath);
                // ファイルはコピーする
                if (!CopyFile(filepath, dstpath, inOverWrite))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// フォルダを物理コピーします
        /// </summary>
        /// <param name="inSrcPath">コピー元パス</param>
        /// <param name="inDstPath">コピー先パス</param>
        /// <param name="inRelativePath">相対パス</param>
        /// <param name="inOverWrite">true:上書きする/false:上書きしない</param>
        /// <returns>結果</returns>
        public bool CopyDirectory(string inSrcPath, string inDstPath, string inRelativePath, bool inOverWrite)
        {
            // Joins the relative path onto both roots: source C:\x, destination D:\y and
            // "Settings" copy C:\x\Settings into D:\y\Settings.
            var srcPath = Path.Combine(inSrcPath, inRelativePath);
            var dstPath = Path.Combine(inDstPath, inRelativePath);
            return CopyDirectory(srcPath, dstPath, inOverWrite);
        }

        /// <summary>
        /// フォルダを物理移動します
        /// </summary>
        /// <param name="inSrcPath">移動元パス</param>
        /// <param name="inDstPath">移動先シンパス</param>
        /// <returns>結果</returns>
        public bool MoveDirectory(string inSrcPath, string inDstPath)
        {
            // 移動元のディレクトリがなければ移動できません
            if (!Directory.Exists(inSrcPath))
            {
                return false;
            }

            // 移動先のディレクトリが存在する場合も移動できません
            if (Directory.Exists(inDstPath))
            {
                // Moves never merge, so an existing destination blocks the move even when it is
                // empty.
                return false;
            }

            bool moved = false;

            // 移動
            try
            {
                // Any exception here, such as a move across volumes, is swallowed and leads to the
                // copy fallback below.
                Directory.Move(inSrcPath, inDstPath);
                moved = true;
            }
            catch
            {
                // 移動失敗しました
            }

            // 移動できた時はここで終了
            if (moved)
            {
                return true;
            }

            // コピー
            if (!CopyDirectory(inSrcPath, inDstPath, false))
            {
                // コピー失敗
                return false;
            }

            // 削除
            if (!DeleteDirectory(inSrcPath))
            {
                // 削除失敗
                return false;
            }

            return true;
        }

        #endregion フォルダ


        #region ファイル

        /// <summary>
        /// ファイルを削除します
        /// </summary>
        /// <param name="inPath">ファイル</param>
        /// <returns>結果</returns>
        public bool DeleteFile(string inPath)
        {
            // 削除
            for (int i = 0; i < 3; i++)
            {
                // As with folders, a missing file counts as deleted and existence is rechecked
                // before each attempt.
                if (!File.Exists(inPath))
                {
                    // ファイルが存在しないので削除成功とする
                    return true;
                }


                try
                {
                    File.Delete(inPath);
                    return true;
                }
                catch (IOException)
                {
                    // ファイルアクセス失敗はリトライさせる
                    Thread.Sleep(1000);
                    // Same retry rule as DeleteDirectory: up to three attempts with one-second
                    // waits, and only for IOException.
                    continue;
                }
                catch
                {
                    // 失敗はリトライさせない
                    break;
                }
            }

            return false;
        }


        /// <summary>
        /// ファイルを物理コピーします
        /// </summary>
        /// <param name="inSrcPath">コピー元パス</param>
        /// <param name="inDstPath">コピー先パス</param>
        /// <param name="inOverWrite">true:上書きする/false:上書きしない</param>
        /// <returns>結果</returns>
        public bool CopyFile(string inSrcPath, string inDstPath, bool inOverWrite)
        {
            if (!File.Exists(inSrcPath))
            {
                return false;
            }

            // With inOverWrite false, an existing destination file returns false before any copy
            // is tried.
            if (!inOverWrite && File.Exists(inDstPath))
            {
                return false;
            }

            bool copied = false;

            try
            {
                // コピー先のフォルダを作る
                var dstFolder = Path.GetDirectoryName(inDstPath);
                if (!Directory.Exists(dstFolder))
                {
                    Directory.CreateDirectory(dstFolder);
                }

                // ファイルのコピー実施
                File.Copy(inSrcPath, inDstPath, inOverWrite);
                copied = true;
            }
            catch
            {
                // コピー失敗
            }

            return copied;
        }

        /// <summary>
        /// ファイルを物理移動します
        /// </summary>
        /// <param name="inSrcPath">コピー元パス</param>
        /// <param name="inDstPath">コピー先パス</param>
        /// <returns>結果</returns>
        public bool MoveFile(string inSrcPath, string inDstPath)
        {
            // 移動元のファイルがなければ移動できません
            if (!File.Exists(inSrcPath))
            {
                return false;
            }

            // 移動先のファイルが存在する場合も移動できません
            if (File.Exists(inDstPath))
            {
                return false;
            }

            bool moved = false;

            // 移動
            try
            {
                File.Move(inSrcPath, inDstPath);
                moved = true;
            }
            catch
            {
                // 移動失敗しました
            }

            // 移動できた時はここで終了
            if (moved)
            {
                return true;
            }

            // コピー
            if (!CopyFile(inSrcPath, inDstPath, false))
            {
                // コピー失敗
                return false;
            }

            // 削除
            if (!DeleteFile(inSrcPath))
            {
                // 削除失敗
                return false;
            }

            return true;
        }

        #endregion ファイル
    }
}
