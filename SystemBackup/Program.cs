/*
 * Backs up data files from a fixed set of install folders into a folder under the user's Documents
 * folder. Main checks eight install roots, picks one group of four, and pairs every file found
 * directly in each root's dataSP2015 folder with a target in a staging folder. Copy runs over
 * these PathData pairs in order. Only after all copies succeed is the previous backup deleted and
 * the staging folder renamed into its place. The returned int is the process exit code, taken from
 * KekkaEnum.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SystemBackup
{
    class Program
    {
        /// <summary>
        /// Eight install roots in two groups of four. Within each group, the position (plain, a, b,
        /// c) decides which backup subfolder receives that root's files.
        /// </summary>
        static string instPath11 = @"C:\ScoolProKaikei\SpKaikei2020";
        static string instPath12 = @"C:\ScoolProKaikei\SpKaikei2020a";
        static string instPath13 = @"C:\ScoolProKaikei\SpKaikei2020b";
        static string instPath14 = @"C:\ScoolProKaikei\SpKaikei2020c";
        static string instPath21 = @"C:\ScoolProKaikei2021\SpKaikei2021";
        static string instPath22 = @"C:\ScoolProKaikei2021\SpKaikei2021a";
        static string instPath23 = @"C:\ScoolProKaikei2021\SpKaikei2021b";
        static string instPath24 = @"C:\ScoolProKaikei2021\SpKaikei2021c";

        /// <summary>
        /// Exit codes for Main; the numeric value is what the process returns.
        /// </summary>
        public enum KekkaEnum
        {
            成功 = 0,
            インストール無し = 10,
            マイドキュメントに無し = 20,
            コピー失敗 = 99,

        }


        static int Main(string[] args)
        {
            string Path1 = "";
            string Path2 = "";
            string Path3 = "";
            string Path4 = "";
            // If no install root exists at all, there is nothing to back up, and this is reported
            // as success (0) rather than as an error.
            if (!(FolderExists(instPath11) || FolderExists(instPath12) || FolderExists(instPath13) || FolderExists(instPath14) || FolderExists(instPath21) || FolderExists(instPath22) || FolderExists(instPath23) || FolderExists(instPath24)))
            {
                return (int)KekkaEnum.成功;
            }

            var dataFolderPath11 = System.IO.Path.Combine(instPath11, "dataSP2015");
            var dataFolderPath12 = System.IO.Path.Combine(instPath12, "dataSP2015");
            var dataFolderPath13 = System.IO.Path.Combine(instPath13, "dataSP2015");
            var dataFolderPath14 = System.IO.Path.Combine(instPath14, "dataSP2015");
            var dataFolderPath21 = System.IO.Path.Combine(instPath21, "dataSP2015");
            var dataFolderPath22 = System.IO.Path.Combine(instPath22, "dataSP2015");
            var dataFolderPath23 = System.IO.Path.Combine(instPath23, "dataSP2015");
            var dataFolderPath24 = System.IO.Path.Combine(instPath24, "dataSP2015");

            // Roots exist but none has a dataSP2015 folder; this also returns 0 and leaves every
            // existing backup folder untouched.
            if (!(FolderExists(dataFolderPath11) || FolderExists(dataFolderPath21) || FolderExists(dataFolderPath12) || FolderExists(dataFolderPath22) || FolderExists(dataFolderPath13) || FolderExists(dataFolderPath23) || FolderExists(dataFolderPath14) || FolderExists(dataFolderPath24)))
            {
                return (int)KekkaEnum.成功;
            }

            // If any data folder of the second group exists, all four second-group roots are used
            // and the first group is ignored, even if it holds data. For example, data found only
            // under SpKaikei2021b still selects all four 2021 roots.
            if (FolderExists(dataFolderPath21) || FolderExists(dataFolderPath22)  || FolderExists(dataFolderPath23) || FolderExists(dataFolderPath24))
            {
                Path1 = instPath21;
                Path2 = instPath22;
                Path3 = instPath23;
                Path4 = instPath24;
            }
            else
            {
                Path1 = instPath11;
                Path2 = instPath12;
                Path3 = instPath13;
                Path4 = instPath14;
            }

            //バックアップ先のユーザーフォルダのパスを取得
            string bkFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ScoolProKaikei");
            //新しいバックアップは別のフォルダに作り、コピーできてから入れ替える
            string cpFolderPath = bkFolderPath + "_new";

            //フォルダを削除する
            if (System.IO.Directory.Exists(cpFolderPath))
            {
                // A staging folder left by an earlier run that stopped on a failed copy is removed
                // recursively, so its stale files are not carried into the new backup.
                System.IO.Directory.Delete(cpFolderPath, true);
            }

            //フォルダを作る
            SafeCreateDirectory(cpFolderPath);

            // The same four subfolder names are used whichever group was chosen. All four are
            // created even when a root has no data, so a finished backup always contains them.
            List<string> foldernamelist = new List<string>() { "Spkaikei2020", "Spkaikei2020a" ,  "Spkaikei2020b" ,  "Spkaikei2020c" };
            foreach (var foldername in foldernamelist)
            {
                SafeCreateDirectory(System.IO.Path.Combine(cpFolderPath, foldername));
            }

            // The list is filled for all four roots before any copy starts, so a failure cannot
            // leave a half-scanned list.
            List<PathData> copylist = new List<PathData>();

            //データフォルダ内すべて
            if (FolderExists(System.IO.Path.Combine(Path1, "dataSP2015")))
            {
                // GetFiles is not recursive: only files directly inside dataSP2015 are collected,
                // and nested folders are not copied.
                var filenames = System.IO.Directory.GetFiles(System.IO.Path.Combine(Path1, "dataSP2015"));
                foreach (var item in filenames)
                {
                    PathData po = new PathData();
                    // Rebuilding the path from the file name gives the same path as item itself.
                    po.Moto = System.IO.Path.Combine(Path1, "dataSP2015", System.IO.Path.GetFileName(item));
                    po.Saki = System.IO.Path.Combine(cpFolderPath, "Spkaikei2020", System.IO.Path.GetFileName(item));

                    copylist.Add(po);
                }
            }
            if (FolderExists(System.IO.Path.Combine(Path2, "dataSP2015")))
            {
                var filenames = System.IO.Directory.GetFiles(System.IO.Path.Combine(Path2, "dataSP2015"));
                foreach (var item in filenames)
                {
                    PathData po = new PathData();
                    po.Moto = System.IO.Path.Combine(Path2, "dataSP2015", System.IO.Path.GetFileName(item));
                    po.Saki = System.IO.Path.Combine(cpFolderPath, "Spkaikei2020a", System.IO.Path.GetFileName(item));

                    copylist.Add(po);
                }
            }
            if (FolderExists(System.IO.Path.Combine(Path3, "dataSP2015")))
            {
                var filenames = System.IO.Directory.GetFiles(System.IO.Path.Combine(Path3, "dataSP2015"));
                foreach (var item in filenames)
                {
                    PathData po = new PathData();
                    po.Moto = System.IO.Path.Combine(Path3, "dataSP2015", System.IO.Path.GetFileName(item));
                    po.Saki = System.IO.Path.Combine(cpFolderPath, "Spkaikei2020b", System.IO.Path.GetFileName(item));

                    copylist.Add(po);
                }
            }
            if (FolderExists(System.IO.Path.Combine(Path4, "dataSP2015")))
            {
                var filenames = System.IO.Directory.GetFiles(System.IO.Path.Combine(Path4, "dataSP2015"));
                foreach (var item in filenames)
                {
                    PathData po = new PathData();
                    po.Moto = System.IO.Path.Combine(Path4, "dataSP2015", System.IO.Path.GetFileName(item));
                    po.Saki = System.IO.Path.Combine(cpFolderPath, "Spkaikei2020c", System.IO.Path.GetFileName(item));

                    copylist.Add(po);
                }
            }


            {
                //データフォルダから直下の全ファイルをコピーしていく
                bool flag = true;
                // The loop stops at the first failed copy. Files copied so far remain in the
                // staging folder.
                foreach (var item in copylist)
                {
                    flag = Copy(item.Moto, item.Saki);
                    if (!flag)
                    {
                        break;
                    }
                }

                if (!flag)
                {
                    // On 99 the previous backup is left as it was, and the _new folder stays until
                    // the next run deletes it.
                    return (int)KekkaEnum.コピー失敗;
                }
            }

            //前のバックアップと入れ替える
            if (System.IO.Directory.Exists(bkFolderPath))
            {
                // The old backup is removed only after every copy succeeded. Between this delete
                // and the Move there is briefly no backup folder at bkFolderPath.
                System.IO.Directory.Delete(bkFolderPath, true);
            }
            System.IO.Directory.Move(cpFolderPath, bkFolderPath);

            return (int)KekkaEnum.成功;
        }

        /// <summary>
        /// One planned copy: Moto is the source file path and Saki the destination file path.
        /// </summary>
        public class PathData
        {
            public string Moto { get; set; }
            public string Saki { get; set; }

        }
        /// <summary>
        /// Thin wrapper over Directory.Exists; a missing path gives false.
        /// </summary>
        static private bool FolderExists(string path)
        {
            bool flag = false;
            if (System.IO.Directory.Exists(path))
            {
                flag = true;
            }

            return flag;
        }
        static private bool FileExists(string filePathName)
        {
            bool flag = false;
            if (System.IO.File.Exists(filePathName))
            {
                flag = true;
            }

            return flag;
        }
        //フォルダが存在しなければ作る(親フォルダが無ければそれも作る)
        public static DirectoryInfo SafeCreateDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                // Returns null when the folder already exists, so the result does not show whether
                // it was created; Main ignores the result.
                return null;
            }
            return Directory.CreateDirectory(path);
        }


        //既存のファイルも上書きするコピー
        /// <summary>
        /// 対象ファイルを指定コピー先にコピーする
        /// </summary>
        /// <param name="copymoto">対象のファイルパス</param>
        /// <param name="copysaki">コピー先のファイルパス</param>
        /// <returns>true:成功、false:失敗(原因はConsolに)</returns>
        public static bool Copy(string copymoto, string copysaki)
        {
            try
            {
                // Any exception, such as a locked source or denied access, is caught below. Its
                // message is printed and false is returned, so Main stops and returns 99.
                System.IO.File.Copy(copymoto, copysaki, true);

                return true;
            }
            catch (Exception E)
            {
                System.Console.WriteLine("コピー中にエラー。" + E.Message);
                return false;
            }
        }
    }
}
