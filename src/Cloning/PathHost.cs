/*
 * Holds the folder and subfolder names for the host part and builds its root paths by joining a
 * special system folder with the same company, product and host segments. GetAllUsersProfilePath
 * uses the machine-wide application data folder, GetAppDataPath the current user's roaming
 * application data folder and GetBinPath the program files folder. Cloning combines the first two
 * with the subfolder names.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace CloningTool
{
    /// <summary>
    /// パス定義（ホスト）
    /// </summary>
    public class PathHost
    {
        #region 定数定義
        public const string COMPANY_NAME = @"QualaTo";
        /// <summary>
        /// Also names the subfolder under the user's Documents folder that both the host and client
        /// steps delete.
        /// </summary>
        public const string PRODUCT_NAME = "xSync Classroom";
        public const string HOST = "Host";
        public const string LOG = @"Log";
        public const string OPERATION_LOG = @"Operation Log";
        public const string SETTINGS = @"Settings";
        public const string USERS_MASTER = @"UsersMaster";
        public const string CONNECT_LIST = @"ConnectList";
        /// <summary>
        /// Joined into paths exactly as spelled, so changing the spelling changes which folder is
        /// backed up.
        /// </summary>
        public const string TABLET_LEARNIG = @"TabletLearnig";
        #endregion 定数定義

        /// <summary>
        /// すべてのユーザーのアプリケーションデータのフォルダのパスを返します
        /// </summary>
        /// <returns>
        /// パスを返します。
        /// </returns>
        public static string GetAllUsersProfilePath()
        {
            // Gives <CommonApplicationData>\COMPANY_NAME\PRODUCT_NAME\Host, the machine-wide
            // folder that receives the UsersMaster template.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY_NAME, PRODUCT_NAME, HOST);
        }

        /// <summary>
        /// バイナリフォルダのパスを返します
        /// </summary>
        /// <returns>
        /// パスを返します。
        /// </returns>
        public static string GetBinPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), COMPANY_NAME, PRODUCT_NAME, HOST);
        }

        public static string GetAppDataPath()
        {
            // Per-user roaming folder with the same three segments; CloningHost deletes it
            // entirely when the backup succeeded.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_NAME, PRODUCT_NAME, HOST);
        }
    }
}
