/*
 * File helpers rooted at the process's current directory: one log file per day in a CheckVaLog
 * folder, and one cache file holding the last verified signed reply. Paths are joined with
 * backslashes. Writelocal replaces the cache and Readlocal returns an empty string when the file
 * does not exist.
 */
using System;
using System.Linq;
using System.IO;

namespace CheckVA
{
    public  class Func
    {
        /// <summary>
        /// 写日志
        /// </summary> 
        public static void WriteLog(string strLog)
        {
            // Depends on the current directory, which is wherever the process was started from,
            // not necessarily the program's folder.
            string sFilePath = Environment.CurrentDirectory + "\\CheckVaLog";
            // The eight-digit year-month-day name puts every entry of one day into the same file.
            string sFileName = "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            //文件的绝对路径
            sFileName = sFilePath + sFileName;
            //创建文件夹
            if (!Directory.Exists(sFilePath))
                Directory.CreateDirectory(sFilePath);
            FileStream fs;
            StreamWriter sw;
            //创建文件
            if (File.Exists(sFileName))
                fs = new FileStream(sFileName, FileMode.Append, FileAccess.Write);//FileMode.Append：文件存在就在文件的最后添加。文件不存在就固定文件名
            else
                fs = new FileStream(sFileName, FileMode.Create, FileAccess.Write);

            // Closing the writer flushes the text; each call opens and closes the file, so no
            // handle stays open between entries.
            sw = new StreamWriter(fs);
            sw.WriteLine(strLog);
            sw.Close();
            fs.Close();
        }


        /// <summary>
        /// 保存在缓存文件夹里sign数据
        /// </summary>
        /// <param name="signInfo"></param>
        public static void Writelocal(string signInfo)
        {
            // Overwrites the whole file, so only the latest accepted reply is kept.
            File.WriteAllText(Environment.CurrentDirectory + "\\CheckVa.dat", signInfo);
        }

        /// <summary>
        /// 读取在缓存文件夹里sign数据
        /// </summary>
        public static string Readlocal()
        {
            string path = Environment.CurrentDirectory + "\\CheckVa.dat";
            if(File.Exists(path))
                return File.ReadAllText(path); 
            return string.Empty;

        }
    }
}
