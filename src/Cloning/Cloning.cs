/*
 * Clears the machine-specific identifiers, logs and per-user data of the application's host and
 * client parts, and reports which parts had a settings file to reset. Start creates one
 * FileUtility and passes it first to CloningHost and then to CloningClient, OR-ing their Result
 * flags together. The host step backs up per-user folders into a template under the shared profile
 * folder, removes identifier elements from CommonSetting.xml, and deletes logs, the per-user
 * folder and the Documents subfolder. The client step blanks identifiers in DeviceSetting.xml and
 * deletes its log, user and Documents folders.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace CloningTool
{
    public class Cloning
    {
        /// <summary>
        /// Flags values combine: Host | Client = 0x03 when both parts were reset. Nothing (0) means
        /// neither settings file was found, and Program turns that into exit code 1.
        /// </summary>
        [Flags]
        public enum Result
        {
            Nothing = 0x00,
            Host = 0x01,
            Client = 0x02,
        }

        public Cloning()
        {
        }

        public Result Start()
        {
            Result retVal = Cloning.Result.Nothing;
            using (var fileUtility = new FileUtility())
            {
                // Both steps always run, whatever the other returns, so the combined value can be
                // Nothing, Host, Client or both.
                retVal |= CloningHost(fileUtility);
                retVal |= CloningClient(fileUtility);
            }
            return retVal;
        }

        private Result CloningHost(FileUtility inFileUtility)
        {
            Result retVal = Cloning.Result.Nothing;

            string allUsersProfilePath = PathHost.GetAllUsersProfilePath();
            string appDataPath = PathHost.GetAppDataPath();
            // Starts true so that when the shared profile folder is missing no copy is attempted
            // and the per-user folder is still deleted further down.
            bool backedUp = true;
            if (Directory.Exists(allUsersProfilePath))
            {
                // コピー元がある場合,テンプレートにバックアップする
                string dstpath = Path.Combine(allUsersProfilePath, PathHost.SETTINGS, PathHost.USERS_MASTER);

                // テンプレート配下を一旦削除しておく
                inFileUtility.DeleteDirectory(dstpath);

                // テンプレートディレクトリを作成する
                inFileUtility.CreateDirectory(dstpath);

                // ドキュメントフォルダ配下をバックアップ
                backedUp &= inFileUtility.CopyDirectory(appDataPath, dstpath, PathHost.SETTINGS, true) || !Directory.Exists(Path.Combine(appDataPath, PathHost.SETTINGS));
                // Like the copy above, a line counts as success when the copy worked or its source
                // subfolder does not exist; because of &=, one failed copy of an existing folder
                // keeps backedUp false.
                backedUp &= inFileUtility.CopyDirectory(appDataPath, dstpath, PathHost.CONNECT_LIST, true) || !Directory.Exists(Path.Combine(appDataPath, PathHost.CONNECT_LIST));
                backedUp &= inFileUtility.CopyDirectory(appDataPath, dstpath, PathHost.TABLET_LEARNIG, true) || !Directory.Exists(Path.Combine(appDataPath, PathHost.TABLET_LEARNIG));

                {
                    // ClientGUIDをリセットする
                    var filepath = Path.Combine(allUsersProfilePath, PathHost.SETTINGS, "CommonSetting.xml");
                    if (File.Exists(filepath))
                    {
                        var doc = new XmlDocument();
                        doc.Load(filepath);
                        // root is needed only to detach the identifier nodes; if the document root
                        // is not AdminSettingModel, all three lookups are null, the file is saved
                        // unchanged and Host is still reported.
                        var root = doc.SelectSingleNode(@"/AdminSettingModel");
                        var u = doc.SelectSingleNode(@"/AdminSettingModel/GuidOfUUID");
                        if (u != null)
                        {
                            // RemoveChild then drops the element itself, so the saved file has no
                            // GuidOfUUID element at all, not an empty one.
                            u.InnerText = "";
                            if (root != null)
                            {
                                root.RemoveChild(u);
                            }
                        }

                        var r = doc.SelectSingleNode(@"/AdminSettingModel/GuidOfRandam");
                        if (r != null)
                        {
                            r.InnerText = "";
                            if (root != null)
                            {
                                root.RemoveChild(r);
                            }
                        }

                        // Save overwrites the file in place; nothing here catches exceptions from
                        // Load or Save, so malformed XML propagates out of Start.
                        doc.Save(filepath);

                        // 処理完了
                        retVal |= Cloning.Result.Host;
                    }
                }

                // ログフォルダはクリアしておく
                inFileUtility.DeleteDirectory(Path.Combine(allUsersProfilePath, PathHost.LOG));
                // Return values of these deletes are ignored, so a locked log folder does not
                // change the result.
                inFileUtility.DeleteDirectory(Path.Combine(allUsersProfilePath, PathHost.OPERATION_LOG));
            }

            // バックアップできなかった時は、唯一のコピーを失わないよう残しておく
            if (backedUp)
            {
                // Runs even when the shared profile folder is absent; at this point the three
                // subfolders exist only as the template copies made above.
                inFileUtility.DeleteDirectory(appDataPath);
            }


            // ドキュメントフォルダ配下を削除する
            {
                // Runs regardless of the profile folder, so the Documents subfolder is removed
                // even when nothing was reset.
                var docPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                var path = Path.Combine(docPath, PathHost.PRODUCT_NAME);
                inFileUtility.DeleteDirectory(path);
            }

            return retVal;
        }

        private Result CloningClient(FileUtility inFileUtility)
        {
            Result retVal = Cloning.Result.Nothing;

            // CommonDataのパスを取得しておく
            var commonPath = PathClient.GetClientCommonPath();
            // UserDataのパスを取得しておく
            var userPath = PathClient.GetClientUserPath();

            // Without the common folder, the device file and log steps are skipped, but the user
            // and Documents folders are still deleted below.
            if (Directory.Exists(commonPath))
            {
                // デバイス情報クリアする
                string filepath = Path.Combine(commonPath, "Setting", "DeviceSetting.xml");
                if (File.Exists(filepath))
                {
                    var doc = new XmlDocument();
                    doc.Load(filepath);
                    var u = doc.SelectSingleNode(@"/DeviceSettingData/GUID_OF_UUID");
                    var r = doc.SelectSingleNode(@"/DeviceSettingData/GUID_OF_RANDOM");
                    // Unlike the host file, these elements are kept and only emptied, so the saved
                    // file still contains GUID_OF_UUID and GUID_OF_RANDOM with no text.
                    if (u != null)
                    {
                        u.InnerText = "";
                    }

                    if (r != null)
                    {
                        r.InnerText = "";
                    }

                    doc.Save(filepath);

                    // Set whenever the file existed, even if neither element was found.
                    retVal |= Cloning.Result.Client;
                }

                // ログフォルダはクリアしておく
                inFileUtility.DeleteDirectory(Path.Combine(commonPath, "Log"));
            }


            // ユーザーフォルダは全部クリアする
            inFileUtility.DeleteDirectory(userPath);


            {
                // ドキュメントフォルダ配下を削除する
                var docPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Same folder the host step already deleted; DeleteDirectory returns true at once
                // when it no longer exists.
                var path = Path.Combine(docPath, PathHost.PRODUCT_NAME);
                inFileUtility.DeleteDirectory(path);
            }

            return retVal;
        }
    }
}
