/*
 * Checks the installed services through ExternalManager, as the client library sees them. The
 * tests cover filled properties, fixed digests, where stream hashing starts, thread identity under
 * the STA scheduler, and JSON parsing and failure. Thread checks compare the running thread's name
 * and apartment with "STATaskScheduler STA".
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace CloudStorageService.DesktopExtension.Tests
{
    public class DesktopExtensionTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int Size { get; set; }
        }

        private static readonly byte[] Abc = Encoding.UTF8.GetBytes("abc");

        /// <summary>
        /// xUnit builds a new instance for each test, so Install runs before every test.
        /// </summary>
        public DesktopExtensionTests()
        {
            DesktopExtension.Install();
        }

        /// <summary>
        /// Produces the same lowercase, dash-free hex that the expected digests use.
        /// </summary>
        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        private static string CurrentThread()
        {
            return Thread.CurrentThread.Name + " " + Thread.CurrentThread.GetApartmentState();
        }

        /// <summary>
        /// Uses Task.Factory.StartNew with an explicit scheduler so that the work goes to the STA
        /// scheduler and not to the thread pool.
        /// </summary>
        private static Task<T> StartOnSta<T>(Func<T> function)
        {
            return Task.Factory.StartNew(
                function, CancellationToken.None, TaskCreationOptions.None, ExternalManager.ExternalThread.STATaskScheduler);
        }

        [Fact]
        public void InstallFillsExternalManager()
        {
            // The properties are cleared first, so the assertions can only pass if Install sets
            // them again.
            ExternalManager.ExternalCryptographic = null;
            ExternalManager.ExternalThread = null;
            ExternalManager.ExternalSerializer = null;

            DesktopExtension.Install();

            Assert.NotNull(ExternalManager.ExternalCryptographic);
            Assert.NotNull(ExternalManager.ExternalThread);
            Assert.NotNull(ExternalManager.ExternalSerializer);
        }

        [Fact]
        public void HashesAndSignsKnownVectors()
        {
            var crypto = ExternalManager.ExternalCryptographic;
            var jefe = Encoding.UTF8.GetBytes("Jefe");
            const string message = "what do ya want for nothing?";

            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hex(crypto.MD5(Abc)));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(crypto.SHA1(Abc)));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hex(crypto.SHA256(Abc)));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hex(crypto.SHA256(new MemoryStream(Abc))));
            Assert.Equal("60b57da4237ed7c91b475eddf0e798d3", Hex(crypto.HMAC_MD5(jefe)));
            Assert.Equal("effcdf6ae5eb2fa2d27416d5f184df9c259a7c79", Hex(crypto.HMAC_SHA1(message, "Jefe")));
            Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843",
                Hex(crypto.HMAC_SHA256(jefe, Encoding.UTF8.GetBytes(message))));
        }

        [Fact]
        public void StreamHashStartsAtCurrentPositionAndEndsAtEnd()
        {
            // Position 3 over "xyzabc" leaves "abc", so the digest must equal SHA256 of Abc.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("xyzabc")) { Position = 3 };

            Assert.Equal(Hex(ExternalManager.ExternalCryptographic.SHA256(Abc)), Hex(ExternalManager.ExternalCryptographic.SHA256(stream)));
            // The whole remaining stream was read, leaving the position at the length, 6.
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public async Task TaskRunsOnSharedStaThread()
        {
            Assert.Equal("STATaskScheduler STA", await StartOnSta(CurrentThread));
        }

        [Fact]
        public async Task SchedulerKeepsEveryTaskOnStaThread()
        {
            // The inner task waits in the queue behind the outer one, so only inlining lets the wait end.
            var nested = StartOnSta(() => StartOnSta(CurrentThread).Result);
            // If the inner wait deadlocks, WhenAny returns the delay task and the test fails after
            // 10 seconds instead of hanging.
            Assert.Same(nested, await Task.WhenAny(nested, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.Equal("STATaskScheduler STA", await nested);

            var synchronous = new Task<string>(CurrentThread);
            // The assertion still expects the STA thread, so the scheduler must not let the
            // calling test thread run this task itself.
            synchronous.RunSynchronously(ExternalManager.ExternalThread.STATaskScheduler);
            Assert.Equal("STATaskScheduler STA", await synchronous);
        }

        [Fact]
        public void DeserializesJsonIntoTypedClass()
        {
            var item = ExternalManager.ExternalSerializer.DeserializeJSON<Item>("{\"Name\":\"a.txt\",\"Size\":42}");

            Assert.Equal("a.txt", item.Name);
            Assert.Equal(42, item.Size);
        }

        [Fact]
        public void MalformedJsonThrows()
        {
            // The serializer's ArgumentException must reach the caller unwrapped.
            Assert.Throws<ArgumentException>(() => ExternalManager.ExternalSerializer.DeserializeJSON<Item>("not json"));
        }
    }
}
