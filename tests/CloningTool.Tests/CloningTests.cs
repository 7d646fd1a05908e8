/*
 * Tests that Cloning.Start resets host and client data in the real machine-wide, per-user and
 * documents product folders. Each test lays out files with Write, runs Start or the built
 * executable with -Silent, and then checks what was backed up, blanked or deleted. The constructor
 * and Dispose both wipe the three folders, along with their company folder when it is left empty,
 * so every test starts and ends without them. Because these are real folders on the machine,
 * parallel test runs are disabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

// 製品フォルダはマシン全体で一つなので、テストは並列に実行しない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloningTool.Tests
{
    /// <summary>
    /// 初期化処理のテスト（製品フォルダを作り、終了時に削除します）
    /// </summary>
    public class CloningTests : IDisposable
    {
        #region 定数定義
        /// <summary>
        /// The folder names are literals rather than PathHost constants, so these tests fail if the
        /// program looks in other folders.
        /// </summary>
        static readonly string CommonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QualaTo", "xSync Classroom");
        static readonly string UserPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QualaTo", "xSync Classroom");
        /// <summary>
        /// Start_ResetsHost expects Start to delete this whole folder.
        /// </summary>
        static readonly string DocumentsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "xSync Classroom");
        #endregion 定数定義

        public CloningTests()
        {
            // Runs the same cleanup before each test, so leftovers from an aborted earlier run
            // cannot change results.
            Dispose();
        }

        public void Dispose()
        {
            foreach (var path in new[] { CommonPath, UserPath, DocumentsPath })
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                // For DocumentsPath the parent is the documents folder itself, which fails the
                // name check below and is never deleted.
                var company = Path.GetDirectoryName(path);
                // The company folder is removed only when nothing else is left in it, so other
                // data kept there survives.
                if (Path.GetFileName(company) == "QualaTo" && Directory.Exists(company) && Directory.GetFileSystemEntries(company).Length == 0)
                {
                    Directory.Delete(company);
                }
            }
        }

        [Fact]
        public void Start_ResetsHost()
        {
            // The user-side Host folders hold a nested subfolder, and UsersMaster holds a stale
            // file, to show how the backup copies and replaces.
            Write(Path.Combine(UserPath, "Host", "Settings", "a.xml"), "a");
            Write(Path.Combine(UserPath, "Host", "Settings", "sub", "b.xml"), "b");
            Write(Path.Combine(UserPath, "Host", "ConnectList", "c.xml"), "c");
            Write(Path.Combine(UserPath, "Host", "TabletLearnig", "t.xml"), "t");
            Write(Path.Combine(CommonPath, "Host", "Settings", "UsersMaster", "old.xml"), "old");
            Write(Path.Combine(CommonPath, "Host", "Log", "l.txt"), "l");
            Write(Path.Combine(CommonPath, "Host", "Operation Log", "o.txt"), "o");
            Write(Path.Combine(DocumentsPath, "d.txt"), "d");
            var setting = Path.Combine(CommonPath, "Host", "Settings", "CommonSetting.xml");
            // The setting holds both GUID elements plus one unrelated element that must survive.
            Write(setting, "<AdminSettingModel><GuidOfUUID>u</GuidOfUUID><GuidOfRandam>r</GuidOfRandam><Other>keep</Other></AdminSettingModel>");

            // Host is returned when host data was found and reset.
            Assert.Equal(Cloning.Result.Host, new Cloning().Start());

            // The user's Host subfolders reappear under UsersMaster with their relative layout
            // kept.
            var master = Path.Combine(CommonPath, "Host", "Settings", "UsersMaster");
            Assert.Equal("a", File.ReadAllText(Path.Combine(master, "Settings", "a.xml")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(master, "Settings", "sub", "b.xml")));
            Assert.Equal("c", File.ReadAllText(Path.Combine(master, "ConnectList", "c.xml")));
            Assert.Equal("t", File.ReadAllText(Path.Combine(master, "TabletLearnig", "t.xml")));
            // The stale file is gone, so UsersMaster is replaced rather than merged.
            Assert.False(File.Exists(Path.Combine(master, "old.xml")));
            var doc = new XmlDocument();
            doc.Load(setting);
            // The host GUID elements are removed entirely, unlike the client test where they stay
            // but are emptied.
            Assert.Equal("<Other>keep</Other>", doc.DocumentElement.InnerXml);
            Assert.False(Directory.Exists(Path.Combine(CommonPath, "Host", "Log")));
            Assert.False(Directory.Exists(Path.Combine(CommonPath, "Host", "Operation Log")));
            Assert.False(Directory.Exists(Path.Combine(UserPath, "Host")));
            Assert.False(Directory.Exists(DocumentsPath));
        }

        [Fact]
        public void Start_KeepsHostUserDataWhenBackupFails()
        {
            var locked = Path.Combine(UserPath, "Host", "Settings", "a.xml");
            Write(locked, "a");
            Write(Path.Combine(CommonPath, "Host", "Settings", "CommonSetting.xml"), "<AdminSettingModel />");

            // FileShare.None keeps the file held open during Start, so the backup of user Host
            // data cannot complete.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                new Cloning().Start();
            }

            // The user file still exists, so a failed backup leaves the source in place rather
            // than deleting it.
            Assert.Equal("a", File.ReadAllText(locked));

            // 解放後は、ConnectList などが無くてもバックアップしてから削除される
            new Cloning().Start();
            // Once the handle is released, Settings is backed up even though ConnectList and
            // TabletLearnig never existed, and then user Host is removed.
            Assert.Equal("a", File.ReadAllText(Path.Combine(CommonPath, "Host", "Settings", "UsersMaster", "Settings", "a.xml")));
            Assert.False(Directory.Exists(Path.Combine(UserPath, "Host")));
        }

        [Fact]
        public void Start_CountsHostWithoutGuids()
        {
            Write(Path.Combine(CommonPath, "Host", "Settings", "CommonSetting.xml"), "<AdminSettingModel><Other>keep</Other></AdminSettingModel>");

            // A CommonSetting.xml with neither GUID element is still enough for a Host result.
            Assert.Equal(Cloning.Result.Host, new Cloning().Start());
        }

        [Fact]
        public void Start_ResetsClient()
        {
            var setting = Path.Combine(CommonPath, "Client", "Setting", "DeviceSetting.xml");
            // The client file uses other element names from the host file: GUID_OF_UUID and
            // GUID_OF_RANDOM.
            Write(setting, "<DeviceSettingData><GUID_OF_UUID>u</GUID_OF_UUID><GUID_OF_RANDOM>r</GUID_OF_RANDOM><Name>pc1</Name></DeviceSettingData>");
            Write(Path.Combine(CommonPath, "Client", "Log", "x.log"), "x");
            Write(Path.Combine(UserPath, "Client", "y.txt"), "y");

            Assert.Equal(Cloning.Result.Client, new Cloning().Start());

            var doc = new XmlDocument();
            doc.Load(setting);
            // The client GUID elements are kept but emptied, and Name is left untouched.
            Assert.Equal("", doc.SelectSingleNode("/DeviceSettingData/GUID_OF_UUID").InnerText);
            Assert.Equal("", doc.SelectSingleNode("/DeviceSettingData/GUID_OF_RANDOM").InnerText);
            Assert.Equal("pc1", doc.SelectSingleNode("/DeviceSettingData/Name").InnerText);
            Assert.False(Directory.Exists(Path.Combine(CommonPath, "Client", "Log")));
            Assert.False(Directory.Exists(Path.Combine(UserPath, "Client")));
        }

        [Fact]
        public void SilentRun_ExitCodeTellsWhetherAnythingWasReset()
        {
            // With no product data present, exit code 1 reports that nothing was reset.
            Assert.Equal(1, RunSilent());

            Write(Path.Combine(CommonPath, "Host", "Settings", "CommonSetting.xml"), "<AdminSettingModel />");

            // Exit code 0 once a host setting exists to reset.
            Assert.Equal(0, RunSilent());
        }

        /// <summary>
        /// ビルドした CloningTool.exe を -Silent で別プロセスとして実行します
        /// </summary>
        /// <returns>終了コード</returns>
        static int RunSilent()
        {
            // The Cloning type lives in the built executable, so its assembly location is the
            // program to run.
            var exe = typeof(Cloning).Assembly.Location;
            // The path is quoted so that a location with spaces stays one argument to mono.
            using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" -Silent") { UseShellExecute = false }))
            {
                // A limit of 60000 milliseconds is 60 seconds. A hung process is killed before the
                // assert fails, so it does not linger in the product folders.
                var exited = process.WaitForExit(60000);
                if (!exited)
                {
                    process.Kill();
                }
                Assert.True(exited);
                return process.ExitCode;
            }
        }

        /// <summary>
        /// フォルダを作ってファイルを書きます
        /// </summary>
        /// <param name="inPath">ファイル</param>
        /// <param name="inText">内容</param>
        static void Write(string inPath, string inText)
        {
            // Creates every missing parent folder, so each setup line can write a deep path in one
            // call.
            Directory.CreateDirectory(Path.GetDirectoryName(inPath));
            File.WriteAllText(inPath, inText);
        }
    }
}
