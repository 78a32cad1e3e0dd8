/*
 * Runs the three platform service groups once from the command line: it installs them, then
 * reaches them only through ExternalManager's static properties. Hashes and HMACs of the UTF-8
 * text and key are printed as lowercase hex. The JSON is parsed inside a task on the scheduler
 * from ExternalThread, and the thread that ran it is reported afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.DesktopExtension.Example
{
    /// <summary>
    /// Usage: Example.exe TEXT KEY JSON. Installs the desktop services and uses them only through
    /// ExternalManager, as the client library does.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Fewer than three arguments throws IndexOutOfRangeException here.
            string text = args[0], key = args[1], json = args[2];
            // This must come before any ExternalManager read, since the properties are null until
            // it runs.
            DesktopExtension.Install();

            var crypto = ExternalManager.ExternalCryptographic;
            byte[] textBytes = Encoding.UTF8.GetBytes(text), keyBytes = Encoding.UTF8.GetBytes(key);
            Print("MD5", crypto.MD5(textBytes));
            Print("SHA1", crypto.SHA1(textBytes));
            Print("SHA256", crypto.SHA256(textBytes));
            // The new stream starts at position 0, so this line covers the whole text and matches
            // the SHA256 line above.
            Print("SHA256(stream)", crypto.SHA256(new MemoryStream(textBytes)));
            Print("HMAC_MD5", crypto.HMAC_MD5(keyBytes));
            Print("HMAC_SHA1", crypto.HMAC_SHA1(text, key));
            Print("HMAC_SHA256", crypto.HMAC_SHA256(keyBytes, textBytes));

            Thread worker = null;
            var task = Task.Factory.StartNew(() =>
            {
                // This runs on the scheduler's thread, so `worker` records that thread for the
                // report at the end.
                worker = Thread.CurrentThread;
                return ExternalManager.ExternalSerializer.DeserializeJSON<Dictionary<string, object>>(json);
            }, CancellationToken.None, TaskCreationOptions.None, ExternalManager.ExternalThread.STATaskScheduler);

            // GetResult rethrows the serializer's own exception for malformed JSON.
            foreach (var pair in task.GetAwaiter().GetResult())
            {
                Console.WriteLine(pair.Key + ": " + pair.Value);
            }
            // `worker` is already set here, because GetResult returned only after the task body
            // finished.
            Console.WriteLine("thread: " + worker.Name + " " + worker.GetApartmentState());
        }

        private static void Print(string name, byte[] hash)
        {
            // For example, bytes 0x9A 0x01 become "9A-01" from BitConverter, then "9a01".
            Console.WriteLine(name + ": " + BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant());
        }
    }
}
