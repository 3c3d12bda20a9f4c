/*
 * Restores backed-up files from the user's Documents folder into the data folders of up to four
 * fixed install paths, and reports the result as the process exit code. Main returns 0 (成功) early
 * when none of the four install folders exists, when none of their dataSP2015 subfolders exists,
 * or when the backup root is missing. Otherwise it pairs each file in the four backup subfolders
 * with a destination of the same name. It then copies the pairs in order through Copy and returns
 * 99 (コピー失敗) at the first failure.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SystemRestore
{
    class Program
    {
        /// <summary>
        /// The four install roots; each is paired by position with one backup subfolder in Main,
        /// instPath1 with Spkaikei2020 through instPath4 with Spkaikei2020c.
        /// </summary>
        private static string instPath1 = @"C:\ScoolProKaikei2021\SpKaikei2021";
        private static string instPath2 = @"C:\ScoolProKaikei2021\SpKaikei2021a";
        private static string instPath3 = @"C:\ScoolProKaikei2021\SpKaikei2021b";
        private static string instPath4 = @"C:\ScoolProKaikei2021\SpKaikei2021c";



        static int Main(string[] args)
        {
            // 本番は４つ要る。
            if (FolderExists(instPath1) == false & FolderExists(instPath2) == false & FolderExists(instPath3) == false & FolderExists(instPath4) == false)
            {
                return (int)KekkaEnum.成功;
            }


            // 本番は４つ要る。
            string dataFolderPath1 = Path.Combine(instPath1, @"dataSP2015");
            string dataFolderPath2 = Path.Combine(instPath2, @"dataSP2015");
            string dataFolderPath3 = Path.Combine(instPath3, @"dataSP2015");
            string dataFolderPath4 = Path.Combine(instPath4, @"dataSP2015");
            // The single & evaluates every FolderExists call, and the early return fires only when
            // all four data folders are absent, so one present folder is enough to go on.
            if (FolderExists(dataFolderPath1) == false & FolderExists(dataFolderPath2) == false & FolderExists(dataFolderPath3) == false & FolderExists(dataFolderPath4) == false)
            {
                return (int)KekkaEnum.成功;
            }


            //MyDocument重要データ。
            string bkFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"ScoolProKaikei");
            // Environment.SpecialFolder.Personal resolves to the user's Documents folder; without
            // the backup root there is nothing to restore, and the exit code is still 0.
            if (FolderExists(bkFolderPath) == false)
            {
                return (int)KekkaEnum.成功;
            }


            //復元を行う。
            // 移動対象となるフォルダ名リスト
            List<string> foldernamelist = new List<string>();
            foldernamelist.Add(@"Spkaikei2020");
            foldernamelist.Add(@"Spkaikei2020a");
            foldernamelist.Add(@"Spkaikei2020b");
            foldernamelist.Add(@"Spkaikei2020c");

            // コピーするファイルを取得
            List<PathData> backPathList = new List<PathData>();
            // Directory.GetFiles lists only the top level of the backup subfolder, so nested
            // folders are not restored. For example, ...\Spkaikei2020\a.dat maps to
            // instPath1\dataSP2015\a.dat, keeping the file name.
            foreach (string fname in Directory.GetFiles(Path.Combine(bkFolderPath, @"Spkaikei2020")))
            {
                PathData add = new PathData
                {
                    Moto = Path.Combine(bkFolderPath, @"Spkaikei2020", Path.GetFileName(fname)),
                    Saki = Path.Combine(instPath1, @"dataSP2015", Path.GetFileName(fname)),
                };
                backPathList.Add(add);
            }


            // Same mapping for the second pair; it runs whether or not instPath2 or its data
            // folder exists, since the checks above only required one folder of each kind.
            foreach (string fname in Directory.GetFiles(Path.Combine(bkFolderPath, @"Spkaikei2020a")))
            {
                PathData add = new PathData
                {
                    Moto = Path.Combine(bkFolderPath, @"Spkaikei2020a", Path.GetFileName(fname)),
                    Saki = Path.Combine(instPath2, @"dataSP2015", Path.GetFileName(fname)),
                };
                backPathList.Add(add);
            }

            foreach (string fname in Directory.GetFiles(Path.Combine(bkFolderPath, @"Spkaikei2020b")))
            {
                PathData add = new PathData
                {
                    Moto = Path.Combine(bkFolderPath, @"Spkaikei2020b", Path.GetFileName(fname)),
                    Saki = Path.Combine(instPath3, @"dataSP2015", Path.GetFileName(fname)),
                };
                backPathList.Add(add);
            }

            foreach (string fname in Directory.GetFiles(Path.Combine(bkFolderPath, @"Spkaikei2020c")))
            {
                PathData add = new PathData
                {
                    Moto = Path.Combine(bkFolderPath, @"Spkaikei2020c", Path.GetFileName(fname)),
                    Saki = Path.Combine(instPath4, @"dataSP2015", Path.GetFileName(fname)),
                };
                backPathList.Add(add);
            }

            // Copying stops at the first failed pair, so files copied before it stay in place and
            // later pairs are not attempted.
            bool isCompleted = true;
            foreach (PathData item in backPathList )
            {
                isCompleted = Copy(item.Moto , item.Saki);
                if (isCompleted == false) break;
            }
            if (isCompleted == false )
            {
                // The error message for the failed pair has already been printed by Copy.
                return (int)KekkaEnum.コピー失敗;
            }



            return (int)KekkaEnum.成功;
        }


        /// <summary>
        /// Returns the result of Directory.Exists unchanged, which is also false when the path
        /// names a file rather than a folder.
        /// </summary>
        private static bool FolderExists(string path)
        {
            bool b = false;
            if (Directory.Exists(path))
            {
                b = true;
            }
            else
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// Same pattern for files, through File.Exists.
        /// </summary>
        private static bool FileExists(string filePathName)
        {
            bool b = false;
            if (File.Exists(filePathName))
            {
                b = true;
            }
            else
            {
                b = false;
            }

            return b;
        }


        /// <summary>
        /// 指定したパスが存在しない場合はフォルダを作成し、そのディレクトリ情報を返す。
        /// 既にフォルダが存在していた場合にはnullを返す。
        /// </summary>
        /// <param name="path">確認／作成したいディレクトリパス。</param>
        public static DirectoryInfo SafeCreateDirectory(string path)
        {
            // An existing folder yields null rather than its DirectoryInfo, so a caller can tell a
            // newly created folder from one that was already there.
            if (Directory.Exists(path))
            {
                return null;
            }
            return Directory.CreateDirectory(path);
        }



        /// <summary>
        /// Overwrites any existing destination file; every exception is caught, its message written
        /// to the console, and reported as false.
        /// </summary>
        public static bool Copy(string copymoto, string copysaki)
        {
            try
            {
                File.Copy(copymoto, copysaki, true);

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("コピー中にエラー。" + e.Message);

                return false;
            }
        }


        /// <summary>
        /// Moto holds the backup file's path and Saki the destination path built for it in Main.
        /// </summary>
        public class PathData
        {
            public string  Moto { get; set; }
            public string  Saki { get; set; }
        }

        /// <summary>
        /// Values become the process exit code through the int casts in Main, which returns only 成功
        /// or コピー失敗.
        /// </summary>
        public enum KekkaEnum : int
        {
            成功 = 0,
            インストール無し = 10,
            マイドキュメントに無し = 20,
            コピー失敗 = 99,
        }
    }
}
