/*
 * Compresses and decompresses byte arrays in memory with zlib, and zips a single file to disk. The
 * byte-array methods wrap the input in a MemoryStream and pump it through a zlib ZOutputStream
 * into a second MemoryStream using CopyStream. They then copy that stream's contents out as a new
 * array. ZipFile works on its own, using SharpZipLib to write one optionally password-protected
 * entry.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using zlib;

namespace GALMEZA.Common
{
    public class ZLibUtil
    {
        /// <summary>
        /// Reads from the input's current position in chunks of up to 2048 bytes until Read returns
        /// 0, then flushes the output; an input already at its end copies nothing.
        /// </summary>
        public static void CopyStream(System.IO.Stream input, Stream output)
        {
            byte[] buffer = new byte[2048];
            int length;
            while ((length = input.Read(buffer, 0, 2048)) > 0)
            {
                output.Write(buffer, 0, length);
            }
            output.Flush();
        }

        /// <summary>
        /// 压缩
        /// </summary>
        public static byte[] compressBytes(byte[] sourceByte)
        {
            // MemoryStream wraps the given array without copying it, so the source bytes are read
            // in place.
            MemoryStream stream = new MemoryStream(sourceByte);
            Stream compressStream2 = compressStream(stream);
            byte[] buffer = new byte[compressStream2.Length];
            // Writing left the position at the end, so it is reset to 0 before reading; Length
            // covers every byte that was written.
            compressStream2.Position = 0L;
            compressStream2.Read(buffer, 0, buffer.Length);
            compressStream2.Close();
            stream.Close();
            return buffer;
        }

        /// <summary>
        /// 解压
        /// </summary>
        public static byte[] deCompressBytes(byte[] sourceByte)
        {
            MemoryStream stream = new MemoryStream(sourceByte);
            Stream compressStream2 = deCompressStream(stream);
            byte[] buffer = new byte[compressStream2.Length];
            compressStream2.Position = 0L;
            compressStream2.Read(buffer, 0, buffer.Length);
            compressStream2.Close();
            stream.Close();
            return buffer;
        }

        /// <summary>
        /// Passing a level makes ZOutputStream deflate, and -1 is zlib's default compression level.
        /// finish writes the remaining compressed data and the stream trailer; without it the
        /// output is incomplete. The underlying MemoryStream is returned with its position at the
        /// end.
        /// </summary>
        private static Stream compressStream(Stream sourceStream)
        {
            MemoryStream output = new MemoryStream();
            ZOutputStream stream2 = new ZOutputStream(output, -1);
            CopyStream(sourceStream, stream2);
            stream2.finish();
            return output;
        }

        /// <summary>
        /// Built without a level, ZOutputStream inflates whatever is written to it, so copying the
        /// compressed input through it leaves the original bytes in output.
        /// </summary>
        private static Stream deCompressStream(Stream sourceStream)
        {
            MemoryStream output = new MemoryStream();
            ZOutputStream stream2 = new ZOutputStream(output);
            CopyStream(sourceStream, stream2);
            stream2.Flush();
            return output;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        public static bool ZipFile(string FileToZip, string ZipedFile, string Password = null)
        {
            // A missing source file throws instead of returning false; any failure after this
            // check is caught and reported as a false result.
            if (!File.Exists(FileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }
            FileStream fileStream = null;
            ZipOutputStream myZipOutputStream = null;
            ZipEntry myZipEntry = null;
            bool result = true;
            try
            {
                fileStream = File.OpenRead(FileToZip);
                // The whole file is read into one array at once, so its size is limited by
                // available memory and by the maximum array length.
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                fileStream.Close();
                fileStream = File.Create(ZipedFile);
                myZipOutputStream = new ZipOutputStream(fileStream);
                if (Password != null)
                {
                    myZipOutputStream.Password = Password;
                }
                // The entry is named by the file name alone, without directories, so the archive
                // holds a single top-level entry.
                myZipEntry = new ZipEntry(Path.GetFileName(FileToZip));
                myZipOutputStream.PutNextEntry(myZipEntry);
                // Sets level 6 on SharpZipLib's 0–9 deflate scale.
                myZipOutputStream.SetLevel(6);
                myZipOutputStream.Write(buffer, 0, buffer.Length);
                myZipOutputStream.Finish();
                myZipOutputStream.Close();
                fileStream.Close();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch
            {
                // Any exception, such as an I/O or access error, becomes false, and the partly
                // written zip file created above stays on disk.
                result = false;
            }
            finally
            {
                if (myZipEntry != null)
                {
                    myZipEntry = null;
                }
                if (myZipOutputStream != null)
                {
                    myZipOutputStream.Finish();
                    myZipOutputStream.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            return result;
        }
    }
}
