/*
 * Runs one background worker that sends queued requests to the game server and collects the
 * replies. Callers add NetMessages to requestList, and runThread peeks at the head. It either
 * downloads a file into local storage, or encrypts the payload plus a common header into a GET
 * request. On success the message moves with its response bytes to responseList, where
 * getMessageFromResponseQueue hands it out. Both lists are shared between the worker and its
 * callers and are locked on every access. Messages flagged IsImportant can be written out with
 * saveImportantMessages and queued again with loadImportantMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using Snippets;

namespace TordeNo.Networking
{
    static class NetThread
    {
        /// <summary>
        /// Null means no worker is running; runThread clears it itself when the game is
        /// deactivated.
        /// </summary>
        private static KThread thread;

        /*
         * Creates the data sender thread. Used internally.
         */
        public static void start()
        {
            // Clearing the field first makes start create a new worker even if one is recorded.
            thread = null;
            restartIfNotRunning();
        }

        /// <summary>
        /// Starts runThread when none runs, also after a deactivation ended it.
        /// </summary>
        public static void restartIfNotRunning()
        {
            if(thread != null) return;
            thread = new KThread(runThread);
            thread.Start();
        }

        private static void runThread()
        {
            while(true) {
                // Exit ends the loop for good, while deactivation also clears thread so
                // restartIfNotRunning can start a new worker later.
                if(g.exitMode) return;
                if(g.deactivated) { thread = null; return; }
                // The message stays in requestList while it is handled, so isIdle reports busy and
                // saveImportantMessages still sees it; it is removed only afterwards.
                NetMessage nm = peekMessageFromRequestQueue();
                if(nm == null) {
                    // When the queue is empty, poll again every 100 ms.
                    cpp.sleep(100);
                    continue;
                }

                // A download message is removed after one attempt, whether or not data came back.
                if((nm.flags & NetFlags.DownloadFile) == NetFlags.DownloadFile) {
                    //Download file from php
                    byte[] result = fileDownload(nm);
                    if (result != null) {
                        string fileName;
                        // The local file name is the part after the last '/' with any query string
                        // cut off, so "dir/pic.png?v=2" is saved as "pic.png".
                        int lastIndex = nm.phpFile.LastIndexOf('/');
                        if (lastIndex == -1) {
                            NetSend.debugLog(-1, string.Format("Error 1 downloading file {0}", nm.phpFile));
                        }
                        else {
                            fileName = nm.phpFile.Substring(lastIndex + 1);
                            lastIndex = fileName.IndexOf('?');
                            if (lastIndex != -1) fileName = fileName.Substring(0, lastIndex);

                            FileIO.writeLocalFile(fileName, new System.IO.MemoryStream(result));
                        }
                    }
                } else {
                    bool error;
                    byte[] result = sendMessage(nm, out error) as byte[];
                    // On a send error the message stays at the head and is retried after the
                    // continue. errorCount counts failures in a row, and a success resets it.
                    if(error) {
                        errorCount++;
                        // From the third failure in a row the worker waits 60 s, and from the
                        // sixth it waits another 600 s, so 660 s in all; exit is checked once per
                        // second.
                        if(errorCount > 2) {
                            for(int i = 0; i < 60; i++) {
                                if(g.exitMode) return;
                                cpp.sleep(1000);
                            }
                        }
                        if(errorCount > 5) {
                            for(int i = 0; i < 600; i++) {
                                if(g.exitMode) return;
                                cpp.sleep(1000);
                            }
                        }
                        continue;
                    } else errorCount = 0;

                    if(result == null && g.exitMode) return;

                    if(result == null) {
                        //Someone else muddled with data and confused us. Or we got a connection error.
                        removeMessageFromRequestQueue(nm);
                        addMessageToRequestQueue(nm);
                        continue;
                    } else {
                        //Everything went ok, send the response back to the message caller so that it can unthread the call.

                        addMessageToResponseQueue(nm, result);
                    }
                }

                // This is reached after a download or a successful send; the retry paths skip it
                // with continue.
                removeMessageFromRequestQueue(nm);
            }
        }


        /// <summary>
        /// Pending requests, head first; every access locks the list because callers add to it
        /// while the worker reads from it.
        /// </summary>
        private static List<NetMessage> requestList = new List<NetMessage>();
        /// <summary>
        /// Completed requests carrying their response bytes, waiting to be collected.
        /// </summary>
        private static List<NetMessage> responseList = new List<NetMessage>();
        /// <summary>
        /// One Encryption instance, with the password below, encrypts every request and every saved
        /// important message and decrypts saved messages on load.
        /// </summary>
        private static Encryption encrypt = new Encryption();

        private static string password = "ENCRYPTION_PASSWORD";
        /// <summary>
        /// The game server; the TORDENO_SERVER setting points it elsewhere, such as at the
        /// stand-in server of stubs/ on this machine.
        /// </summary>
        private static readonly string serverAddress =
            Environment.GetEnvironmentVariable("TORDENO_SERVER") ?? "http://online.gameserver.example/";
        /// <summary>
        /// Requests go to serverAddress plus duckman/, the platform short name and v1, followed by
        /// each message's phpFile.
        /// </summary>
        private static readonly string webServiceAddress =
            string.Format(serverAddress + "duckman/{0}/v{1}/", PlatformInfo.getPlatformSmallName(), 1);

        /// <summary>
        /// Consecutive send failures; only runThread reads or changes it.
        /// </summary>
        private static int errorCount = 0;

        /// <summary>
        /// Completion is detected by polling IsCompleted, so this callback has no work to do.
        /// </summary>
        private static void dummyResponse(IAsyncResult cSharpSucks)
        {
        }

        /*
         * Sends a message to the database. 
         * Returns an array of bytes with the content of the response, if everything went ok.
         * Returns a string error code on errors.
         * Returns null on data error - the data couldn't be understood from the client and we can't try again.
         */
        private static object sendMessage(NetMessage nm, out bool error)
        {
            // Every return below leaves error true except the one after a fully read response.
            // That includes the null returns on exit and timeout, which runThread therefore counts
            // as failed sends.
            error = true;

            // Without an anonymous user id nothing is sent; the error string makes runThread count
            // a failure and keep the message at the head.
            if(g.anonymousUserId == null) {
                return "LIVE login needed";
            }
            
            //Append the data.
            MemoryStream input = new MemoryStream();
            // The payload writer must be backed by a MemoryStream, as every NetSend call creates
            // it. Its bytes come first, and the header properties are appended after them in the
            // same stream.
            byte[] content = (nm.kmlData.getStream() as MemoryStream).ToArray();
            input.Write(content, 0, content.Length);

            //Create the header used always.
            KMLWriter defaultHeader = new KMLWriter();
            defaultHeader.setOutputStream(input);
            defaultHeader.writeProperty("action", nm.dataType);
            defaultHeader.writeProperty("rand", cpp.randBetween(0, 999999));
            // ANID is left out for messages flagged MinimizeDataSent; id is left out for HELLO and
            // when no online id is known (-1).
            if((nm.flags & NetFlags.MinimizeDataSent) == 0) {
                defaultHeader.writeProperty("ANID", g.anonymousUserId);
            }
            if(nm.dataType != "HELLO")
                if(g.cfg.onlineID != -1)
                    defaultHeader.writeProperty("id", g.cfg.onlineID);

            //We have the data, now URL encode it.
            string encrypted = encrypt.encryptToBase64(input.ToArray(), password);
            // Base64 output contains +, / and =, which would change meaning in a query string, so
            // they are percent-escaped by hand.
            encrypted = encrypted.Replace("+", "%2b").Replace("=", "%3d").Replace("/", "%2f");

            //now, to something the webserver gets as argument.
            string svcAdd = webServiceAddress + nm.phpFile + string.Format("?data={0}", encrypted);
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(svcAdd);
            request.Method = "GET";

            IAsyncResult r = null;

            try {
                // The request is started asynchronously and then polled every millisecond, so
                // g.exitMode can cut it short.
                r = request.BeginGetResponse(new AsyncCallback(dummyResponse), null);

                DateTime start = DateTime.Now;

                while(r.IsCompleted == false) {
                    if(g.exitMode) return null;
                    cpp.sleep(1);
                    TimeSpan passed = DateTime.Now.Subtract(start);
                    if(passed.Seconds > 30) {
                        // Send timeout.
                        request.Abort();
                        return null;
                    }
                }

                byte[] read;
                // The whole body is copied into memory and returned as the response bytes.
                using(System.Net.WebResponse webResponse = request.EndGetResponse(r))
                using(Stream stream = webResponse.GetResponseStream()) {
                    MemoryStream memStr = new MemoryStream();
                    stream.CopyTo(memStr);
                    read = memStr.ToArray();
                }

                error = false;
                return read;

            } catch(Exception e) {
                // Any exception is returned as its text, with error still true.
                return e.ToString();
            }
        }

        private static byte[] fileDownload(NetMessage nm)
        {
            int read;
            string url;

            if (nm.phpFile.StartsWith("http://")) url = nm.phpFile;
            else        url = serverAddress + nm.phpFile;

            //now, to something the webserver gets as argument.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = "GET";

            IAsyncResult r = null;
            r = request.BeginGetResponse(new AsyncCallback(dummyResponse), null);

            // Waits for completion, giving up with null only when the game exits.
            while (r.IsCompleted == false) {
                if (g.exitMode) return null;
                cpp.sleep(1);
            }


            try {
                using (System.Net.WebResponse webResponse = request.EndGetResponse(r))
                using (Stream stream = webResponse.GetResponseStream()) {
                    MemoryStream memStr = new MemoryStream();
                    byte[] temp = new byte[4096];

                    // Reads in 4 KB chunks until Read returns 0 at the end of the stream.
                    do {
                        read = stream.Read(temp, 0, temp.Length);
                        memStr.Write(temp, 0, read);
                    }
                    while (read > 0);

                    return memStr.ToArray();
                }
            }
            catch (Exception) {
                // A failed request or read gives null, which runThread treats as nothing to save.
                return null;
            }
        }

        /*
         * Returns the first message in the request queue without removing it.
         */
        private static NetMessage peekMessageFromRequestQueue()
        {
            NetMessage nm = null;
            // Peek only: the head stays queued until runThread removes it after handling it.
            lock(requestList) {
                if(requestList.Count() > 0) {
                    nm = requestList[0];
                }
            }
            return nm;
        }

        /*
         * Removes a message from the queued net messages.
         */
        private static void removeMessageFromRequestQueue(NetMessage nm)
        {
            lock(requestList) {
                requestList.Remove(nm);
            }
        }

        internal static void addMessageToRequestQueue(string phpFile,
            string actionType, KMLWriter kml)
        {
            addMessageToRequestQueue(phpFile, actionType, kml, 0);
        }

        internal static void addMessageToRequestQueue(string phpFile,
            string actionType, KMLWriter kml, NetFlags flags)
        {
            NetMessage nm = new NetMessage();

            nm.dataType = actionType;
            nm.kmlData = kml;
            nm.phpFile = phpFile;
            nm.flags = flags;

            lock(requestList) {
                // FirstInLine puts the message ahead of everything queued. If the worker is
                // handling the old head, that message shifts to index 1, and Remove still finds it
                // because removal is by reference.
                if((flags & NetFlags.FirstInLine) != 0)
                    requestList.Insert(0, nm);
                else
                    requestList.Add(nm);
            }
        }

        internal static void addMessageToRequestQueue(NetMessage nm)
        {
            lock(requestList) {
                // Used to requeue an existing message, which always goes to the tail whatever its
                // flags.
                requestList.Add(nm);
            }
        }

        internal static NetMessage getMessageFromResponseQueue(bool ingameMessageOnly)
        {
            NetMessage nm = null;
            // In-game mode takes the first response whose type is an in-game message and leaves
            // the others in place; it returns null if there is none.
            if (ingameMessageOnly) {
                lock (responseList) {
                    for (int i = 0; i < responseList.Count(); i++) {
                        if (!NetSend.isIngameMessage(responseList[i].dataType)) continue;
                        nm = responseList[i];
                        responseList.RemoveAt(i);
                        return nm;
                    }
                }
                return null;
            }

            // Otherwise responses are handed out in arrival order.
            lock(responseList) {
                if(responseList.Count() > 0) {
                    nm = responseList[0];
                    responseList.RemoveAt(0);
                }
            }
            return nm;
        }

        private static void addMessageToResponseQueue(NetMessage nm, byte[] result)
        {
            // The response is stored on the same message object that was queued.
            nm.response = result;

            lock(responseList) {
                responseList.Add(nm);
            }
        }

        public static bool isIdle()
        {
            bool idle;
            lock(requestList) {
                idle = (requestList.Count() == 0);
            }
            return idle;
        }

        /// <summary>
        /// Puts a response back at the tail of responseList, behind any that arrived in the
        /// meantime.
        /// </summary>
        public static void pushBackResponse(NetMessage nm)
        {
            lock(responseList) {
                responseList.Add(nm);
            }
        }

        public static void saveImportantMessages(KMLWriter kml)
        {
            lock(requestList) {
                foreach(NetMessage nm in requestList) {
                    // A null entry ends the save, and later messages are not written.
                    if(nm == null) break;
                    if((nm.flags & NetFlags.IsImportant) != NetFlags.IsImportant) continue;

                    // Each message is written as a block between message and /message properties,
                    // the layout loadImportantMessages reads back.
                    kml.writeProperty("message");
                    kml.incTabLevel();

                    //Extract data from memstream.
                    byte[] array = (nm.kmlData.getStream() as MemoryStream).ToArray();

                    // Only the payload is saved, encrypted as base64; the common header is rebuilt
                    // when the message is sent again.
                    string encrypted = encrypt.encryptToBase64(array, password);
                    kml.writeProperty("dataType", nm.dataType);
                    kml.writeProperty("sentData", encrypted);
                    kml.writeProperty("phpFile", nm.phpFile);

                    kml.decTabLevel();
                    kml.writeProperty("/message");
                }
            }
        }

        public static void loadImportantMessages(KMLReader kml)
        {
            bool b = false, finish = false;
            string word = "";
            string dataType = "", encrypted = "", phpFile = "";
            byte[] decrypted;
            KMLReaderStatus status;

            while(!finish) {
                int dummy = 0;
                // Reads the next property name into word; the loop ends once readHeader stops
                // returning KMLR_OK.
                status = kml.readHeader(ref word, ref dummy);

                //Check if we come out of here by EOF.
                if(status != KMLReaderStatus.KMLR_OK) break;

                switch(word) {
                case "message":
                    kml.skip();
                    // Each message block starts with game.php as its script, replaced if a phpFile
                    // property follows.
                    phpFile = "game.php";
                    break;
                case "dataType":
                    dataType = kml.readString();
                    break;
                case "sentData":
                    encrypted = kml.readString();
                    break;
                case "phpFile":
                    phpFile = kml.readString();
                    break;
                case "/message":
                    kml.skip();
                    // b reports whether decryption worked, and only then is the payload queued
                    // again as an important message.
                    decrypted = encrypt.decryptToArray(encrypted, password, ref b);
                    string str = System.Text.Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
                    if(b) {
                        MemoryStream mem = new MemoryStream();
                        mem.Write(decrypted, 0, decrypted.Count());
                        // The restored stream already holds the payload, so the new writer carries
                        // it just like one built by NetSend.
                        KMLWriter kml2 = new KMLWriter(mem);
                        addMessageToRequestQueue(phpFile, dataType, kml2, NetFlags.IsImportant);
                    }
                    break;
                default:
                    kml.skip();
                    break;
                }
            }
            // Consumes whatever remains of the enclosing property after the message list.
            kml.ignoreUntilEndOfProperty();
        }
    }
}
