/*
 * Builds crash reports as a KML document and sends them over the network. reportUnhandledException
 * writes version, platform, user and timing properties, lets a caller add fields, appends the
 * message text and ships the serialized bytes as a string. handleException wraps it with a
 * run-wide counter that ends the game on the fifth report, and two helpers turn an exception or
 * the current stack into text.
 */
using System;
using Ionic.Zlib;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.IO;

using TordeNo;

namespace Snippets
{
    static class CrashReportHelper
    {
        /// <summary>
        /// Counts reports made through handleException for the whole run and is never reset, so the
        /// fifth one at any time triggers exit.
        /// </summary>
        static int handledExceptionCount = 0;
        static bool initialized = false;

        /// <summary>
        /// Run by reportUnhandledException after the standard properties and before the stackTrace
        /// property, so any extra fields land between them.
        /// </summary>
        public delegate void AddExtraDataToCrashReport(KMLWriter kml);

        public static void initialize()
        {
            if (initialized) return;

            initialized = true;
        }

        /// <summary>
        /// With a debugger it breaks and reports nothing. Without one, the first four exceptions
        /// are reported as handled and the fifth triggers exit, returning false.
        /// </summary>
        static bool handleException(Exception e, string str = "")
        {
            if (Debugger.IsAttached){
                Debugger.Break();
                return true;
            }

            handledExceptionCount++;

            if (handledExceptionCount < 5)
            {
                reportUnhandledException(e, str + string.Format(":: EXCEPTION #{0} (HANDLED )", handledExceptionCount));
                return true;
            }

            reportUnhandledException(e, str + string.Format(":: EXCEPTION #{0} (QUITTING)", handledExceptionCount));
            TordeNo.g.mainFSM.OnExiting();
            return false;
        }

        public static void reportUnhandledException(Exception ex, string message = "", AddExtraDataToCrashReport extraReportFunc = null)
        {
            string customString;
            MemoryStream ms = new MemoryStream();
            KMLWriter kml = new KMLWriter(ms);

            kml.writeProperty("versio", Tools.getGameExtendedVersion());
            kml.writeProperty("hw", PlatformInfo.getPlatform().ToString());
            kml.writeProperty("uid", TordeNo.g.anonymousUserId);
            kml.writeProperty("timestamp", ServerTime.getServerTimeAsSQLString());
            kml.writeProperty("customAppString", MainFSM.getCrashAppString());
            kml.writeProperty("secondsRunning", TordeNo.g.tordeNoTime.totalMilis / 1000);
            kml.writeProperty("activations", XNAMain.instance.activations);
            kml.writeProperty("lastAct", XNAMain.instance.lastActivationTimestamp / 1000);

            if (extraReportFunc != null) extraReportFunc(kml);

            customString = message + "\n";
            if (ex != null)
                customString += getStackTrace(ex);

            // Caps the text: a 25000-character string is cut to its first 19999 characters.
            if (customString.Length > 20000) customString = customString.Substring(0, 19999);

            kml.writeBinaryProperty("stackTrace", Encoding.UTF8.GetBytes(customString));
            
            byte[] serialization = ms.ToArray();
            // The whole KML stream is decoded as UTF-8 into the string that is sent, and it is
            // sent only once loading has passed; otherwise the report is built and dropped.
            string crashString = Encoding.UTF8.GetString(serialization, 0, serialization.Length);

            // Mandamos el reporte de crash.
            if(TordeNo.g.loadPassed) TordeNo.Networking.NetSend.logCrash(crashString);
        }

        /// <summary>
        /// Returns only the exception's message plus CRLF, or an empty string for null; no frames
        /// are included.
        /// </summary>
        public static string getStackTrace(Exception e)
        {
            string stackTrace = "";
            if (e != null)
                stackTrace += e.Message + "\r\n";

            return stackTrace;
        }

        /// <summary>
        /// With a null exception, StackTrace(1) skips this method's own frame so the trace starts
        /// at the caller. Each frame becomes "at Module.Type.Method", plus the IL offset in hex
        /// when one is known (an offset of -1 means none), so offset 26 appends "  (0x1a)".
        /// </summary>
        static string getStackTraceFromExceptionOrCurrentLocation(Exception e)
        {
            string sTrace = "";
            string line = "";
            StackTrace stackTrace;

            if (e == null)
                stackTrace = new StackTrace(1);
            else
                stackTrace = new StackTrace(e);

            StackFrame[] sTraceFrames = stackTrace.GetFrames();
            for (int i = 0; i < sTraceFrames.Length; i++)
            {
                StackFrame sTraceFrame = sTraceFrames[i];
                line = "at " + sTraceFrame.GetMethod().Module.Name +
                        "." + sTraceFrame.GetMethod().ReflectedType.Name +
                        "." + sTraceFrame.GetMethod().Name;

                if (sTraceFrame.GetILOffset() != -1)
                    line += "  (0x" + (sTraceFrame.GetILOffset().ToString("x")) + ")";

                sTrace += line + "\r\n";
            }

            return sTrace;
        }
    }
}
