/*
 * Builds the client's machine-wide and per-user data folder paths by joining a system special
 * folder with the company and product folder names from PathHost and the segment below. Both
 * methods only compute strings; they neither create nor check the folders.
 */
using System;
using System.IO;

namespace CloningTool
{
    /// <summary>
    /// パス定義（クライアント）
    /// </summary>
    public class PathClient
    {
        #region 定数定義
        /// <summary>
        /// Last path segment appended by both methods below.
        /// </summary>
        public const string CLIENT = "Client";
        #endregion 定数定義

        /// <summary>
        /// クライアントの共通データ（CommonData）のフォルダのパスを返します
        /// </summary>
        /// <returns>
        /// パスを返します。
        /// </returns>
        public static string GetClientCommonPath()
        {
            // CommonApplicationData is shared by every account on the machine.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PathHost.COMPANY_NAME, PathHost.PRODUCT_NAME, CLIENT);
        }

        /// <summary>
        /// クライアントのユーザーデータ（UserData）のフォルダのパスを返します
        /// </summary>
        /// <returns>
        /// パスを返します。
        /// </returns>
        public static string GetClientUserPath()
        {
            // ApplicationData belongs to the account running the process, so the result differs
            // per user.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PathHost.COMPANY_NAME, PathHost.PRODUCT_NAME, CLIENT);
        }
    }
}
