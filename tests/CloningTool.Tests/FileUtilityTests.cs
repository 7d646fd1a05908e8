/*
 * Tests FileUtility's create, move, copy and delete methods, which report success or failure as a
 * bool. Each test instance gets its own GUID-named folder under the temp path, so tests share no
 * files. Dispose releases the FileUtility and then deletes that folder recursively.
 */
using System;
using System.IO;
using Xunit;

namespace CloningTool.Tests
{
    /// <summary>
    /// ファイル操作のテスト（一時フォルダで行います）
    /// </summary>
    public class FileUtilityTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "CloningToolTests-" + Guid.NewGuid().ToString("N"));
        readonly FileUtility _f = new FileUtility();

        public FileUtilityTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            // FileUtility is disposable, so it is released before its folder is removed.
            _f.Dispose();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void CreateMoveDelete_Succeed()
        {
            var src = Path.Combine(_root, "a", "b");
            // Both a and its child b are created in one call.
            Assert.True(_f.CreateDirectory(src));
            File.WriteAllText(Path.Combine(src, "x.txt"), "x");

            var moved = Path.Combine(_root, "c");
            Assert.True(_f.MoveDirectory(src, moved));
            Assert.True(_f.MoveFile(Path.Combine(moved, "x.txt"), Path.Combine(moved, "y.txt")));
            // Assert.Single fails unless exactly one file remains, so the rename left no copy of
            // x.txt behind.
            Assert.Equal("y.txt", Path.GetFileName(Assert.Single(Directory.GetFiles(moved))));

            Assert.True(_f.DeleteFile(Path.Combine(moved, "y.txt")));
            // The folder is empty at this point, so this does not show how non-empty folders are
            // handled.
            Assert.True(_f.DeleteDirectory(moved));
            Assert.False(Directory.Exists(moved));
            // The source is gone after the earlier move.
            Assert.False(Directory.Exists(src));
        }

        [Fact]
        public void Copy_OverwritesOnlyWhenAsked()
        {
            var src = Path.Combine(_root, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "sub", "x.txt"), "new");
            var dst = Path.Combine(_root, "dst");
            Directory.CreateDirectory(Path.Combine(dst, "sub"));
            File.WriteAllText(Path.Combine(dst, "sub", "x.txt"), "old");

            // With overwrite false, a clashing nested file makes the directory copy and the file
            // copy both return false.
            Assert.False(_f.CopyDirectory(src, dst, false));
            Assert.False(_f.CopyFile(Path.Combine(src, "sub", "x.txt"), Path.Combine(dst, "sub", "x.txt"), false));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dst, "sub", "x.txt")));

            // With overwrite true, the same copy succeeds and replaces the nested file.
            Assert.True(_f.CopyDirectory(src, dst, true));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "sub", "x.txt")));
        }

        [Fact]
        public void Move_RefusesExistingDestinationAndMissingSource()
        {
            var src = Path.Combine(_root, "src");
            var dst = Path.Combine(_root, "dst");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            File.WriteAllText(Path.Combine(src, "x.txt"), "x");
            File.WriteAllText(Path.Combine(dst, "x.txt"), "y");

            // Both moves refuse an existing destination, and the source content stays unchanged.
            Assert.False(_f.MoveDirectory(src, dst));
            Assert.False(_f.MoveFile(Path.Combine(src, "x.txt"), Path.Combine(dst, "x.txt")));
            Assert.Equal("x", File.ReadAllText(Path.Combine(src, "x.txt")));

            var missing = Path.Combine(_root, "missing");
            // A missing source makes all four methods return false.
            Assert.False(_f.MoveDirectory(missing, Path.Combine(_root, "m1")));
            Assert.False(_f.MoveFile(missing, Path.Combine(_root, "m2")));
            Assert.False(_f.CopyDirectory(missing, Path.Combine(_root, "m3"), true));
            Assert.False(_f.CopyFile(missing, Path.Combine(_root, "m4"), true));
        }
    }
}
