/*
 * Maps game file names to disk paths and reads or writes whole files as MemoryStreams. Content
 * files are looked up under the program folder, first directly and then under Content/, while
 * local files live in a per-user folder created when the class is first used. The generic read and
 * write helpers do the I/O and turn failures into a null result or a silent return, which the
 * named wrappers pass through.
 */
using System;
using System.IO;
using TordeNo;
using System.Linq;

namespace Snippets
{
    /// <summary>
    /// Content is read from applicationRoot, local and roaming files from documentsRoot; roaming
    /// currently maps to local.
    /// </summary>
    static class FileIO
    {
        /// <summary>
        /// The roots that stand for the device's /Application and /Documents: the program's
        /// folder, and a writable folder of the user's.
        /// </summary>
        public static string applicationRoot = AppContext.BaseDirectory;
        /// <summary>
        /// Evaluating this creates the TordeNo folder under local application data if it is
        /// missing; the trailing "/" lets callers append a bare file name.
        /// </summary>
        public static string documentsRoot = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TordeNo")).FullName + "/";

        public static void initialize()
        {
        }
        public static MemoryStream readContentFile(string fn)
        {
            MemoryStream ms = readGenericFile(applicationRoot+fn);
            if (ms != null) return ms;
            return readGenericFile(applicationRoot+"Content/" + fn);
        }

        public static MemoryStream readRoamingFile(string fn)
        {
            return readLocalFile(fn);
        }

        public static void writeRoamingFile(string fn, MemoryStream ms)
        {
           writeLocalFile(fn, ms);
        }

        public static MemoryStream readLocalFile(string fn)
        {
            MemoryStream ms = readGenericFile(documentsRoot+fn);
            return ms;
        }

        public static void writeLocalFile(string fn, MemoryStream ms)
        {
            writeGenericFile(documentsRoot+fn, ms);
        }

        public static MemoryStream readGenericFile(string fn)
        {
            // Backslashes are turned into forward slashes before opening, so callers may use
            // either separator.
            fn = fn.Replace("\\","/");
            
            try
            {
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read))
                {
                    long length = fs.Length;
                    byte[] temp = new byte[length];
                    fs.Read(temp, 0, (int)length);

                    return new MemoryStream(temp);
                }
            }
            catch
            {
                // Any failure, such as a missing file or a denied path, yields null, which
                // readContentFile uses as its cue to try the second location.
                return null;
            }
        }


        public static void writeGenericFile(String fn, MemoryStream ms)
        {
            try
            {
                // FileMode.Create truncates an existing file; the whole buffer is written from its
                // start regardless of the stream's Position, and any exception is dropped, so
                // callers get no signal.
                using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write))
                {
                    byte[] bytes = ms.ToArray();
                    fs.Write(bytes, 0, (int)ms.Length);
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                cpp.unused(e);
            }
        }

        public static bool eraseLocalFile(String fn)
        {
            try
            {
                // File.Delete does not throw for a missing file, so this also returns true in that
                // case.
                File.Delete(documentsRoot+fn);
                return true;
            }
            catch (Exception e)
            {
                cpp.unused(e);
                return false;
            }
        }

        public static bool localFileExists(String fn)
        {
            try
            {
                return File.Exists(documentsRoot+fn);
            }
            catch(Exception e)
            {
                cpp.unused(e);
                return false;
            }
        }

        public static bool contentFileExists(String fn)
        {
            // Only the program folder itself is checked, not the Content/ subfolder that
            // readContentFile also tries.
            fn = applicationRoot+fn;
            try
            {
                return File.Exists(fn);
            }
            catch (Exception e)
            {
                cpp.unused(e);
                return false;
            }
        }
    }
}
