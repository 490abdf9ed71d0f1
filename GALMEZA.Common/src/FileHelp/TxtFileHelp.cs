/*
 * Reads and writes text files, by default in a VTradePro folder under the user's application data
 * directory. GetFile returns a file's whole text, or null when the file is new or cannot be read.
 * SaveFile replaces a file's contents with an object's JSON. SaveFileChangeLine appends that JSON
 * as one new line. Errors in the file operations are swallowed, so callers see only a null read or
 * a write that did nothing.
 */
using System;
using System.IO;

namespace GALMEZA.Common.FileHelp
{
    public class TxtFileHelp
    {
        public static string GetFile(string fileName, string path = null)
        {
            try
            {
                if (path == null)
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTradePro\";
                }

                var filePath = path + @"\" + fileName;

                // A missing file is created empty, so its first read returns null rather than an
                // empty string; Dispose releases the handle File.Create opens.
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                    return null;
                }

                var strJson = File.ReadAllText(filePath);
                return strJson;
            }
            catch (Exception)
            {
                // This method never creates the directory, so a missing folder also lands here and
                // yields null.
                return null;
            }

        }

        public static void SaveFile(object data, string fileName, string path = null)
        {
            try
            {
                if (path == null)
                    path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTradePro\";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                string filePath = path + @"\" + fileName;

                if (!File.Exists(filePath))
                    File.Create(filePath).Dispose();

                var strJson = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                File.WriteAllText(filePath, strJson);

            }
            catch (Exception)
            {
            }
        }

        public static void SaveFileChangeLine(object data, string fileName, string path = null)
        {

            // Serialization runs outside the try, so its exceptions reach the caller, unlike file
            // errors.
            var strJson = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            try
            {
                if (path == null)
                    path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VTradePro\";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                using (FileStream aFile = new FileStream(path + @"\" + fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    StreamWriter sw = new StreamWriter(aFile);
                    // OpenOrCreate keeps existing content and starts at offset zero; seeking to
                    // the end makes each call append instead of overwriting earlier lines.
                    sw.BaseStream.Seek(0, SeekOrigin.End);
                    //将文本追加到文件中
                    sw.WriteLine(strJson);
                    sw.Flush();
                    //关闭文件
                    sw.Close();
                    aFile.Close();
                }



            }
            catch
            {
            }
        }
    }
}
