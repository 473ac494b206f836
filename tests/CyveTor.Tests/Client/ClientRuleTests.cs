using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Provider;
using CyveTor.Client.Android.Helpers;
using CyveTor.Client.Android.Timelines;
using CyveTor.Client.Android.Timelines.QueryableTimeline.Calls;
using CyveTor.Client.Common.Providers.TimelineSource;
using CyveTor.Client.HttpRequestSending;
using CyveTor.Client.Storage.ServerCommunication;
using CyveTor.Plugins.Common;
using Xunit;
using Resources = CyveTor.Client.Android.Properties.Resources;

namespace CyveTor.Tests.Client
{
    public class ClientRuleTests
    {
        [Fact]
        public void TransformGivesTheUserAMessageForEachKindOfFailure()
        {
            var errorCode = new ErrorCodeException("Locked", "Locked timeline", HttpStatusCode.Conflict);
            Assert.Same(errorCode, ExceptionHelper.Transform(errorCode));
            Assert.Null(ExceptionHelper.Transform(new AggregateException(new PluginNotInstalledException("p", "a"))));
            Assert.Null(ExceptionHelper.Transform(new TimelineNotYetSynchronizedException()));

            string Message(Exception exception, bool canceled = false) => Assert.IsType<UserFriendlyException>(ExceptionHelper.Transform(exception, canceled)).Message;
            Assert.Equal(Resources.DefaultErrorMessage, Message(new Exception(), true));
            Assert.Equal(Resources.HttpRequestRestrictionExceptionMessage, Message(new HttpRequestRestrictionException("no network")));
            Assert.Equal(Resources.UnauhorizedErrorMessage, Message(new HttpRequestException("401", null, HttpStatusCode.Unauthorized)));
            Assert.Equal(Resources.BadRequestErrorMessage, Message(new AggregateException(new HttpRequestException("400", null, HttpStatusCode.BadRequest))));
            Assert.Equal(Resources.ConnectionFailureMessage, Message(new TaskCanceledException("timeout", new TimeoutException())));
            Assert.Equal(Resources.ConnectionFailureMessage, Message(new AggregateException(new WebException("refused", WebExceptionStatus.ConnectFailure))));
            Assert.Equal(string.Format(Resources.GeneralWebExceptionMessage, WebExceptionStatus.NameResolutionFailure), Message(new AggregateException(new WebException("dns", WebExceptionStatus.NameResolutionFailure))));

            var other = new InvalidOperationException("inner");
            Assert.Same(other, ExceptionHelper.Transform(new Exception("outer", other)));
        }

        [Fact]
        public void AnActivityOverMidnightIsSplitIntoADisplayPieceForEachDay()
        {
            var start = new DateTimeOffset(new DateTime(2026, 3, 1, 22, 0, 0, DateTimeKind.Local));
            CallHistoryActivity Call(DateTimeOffset end) => new CallHistoryActivity(1, 2, start, end, start, end, "Incoming", CallType.Incoming, "+43", "Anna", "#fff");

            var pieces = Call(start.AddHours(4)).SplitActivityByDay().Select(a => (a.DisplayStartTime, a.DisplayEndTime)).ToArray();
            var midnight = new DateTimeOffset(new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Local));
            Assert.Equal(new[] { (start, midnight), (midnight, start.AddHours(4)) }, pieces);
            Assert.Single(Call(midnight).SplitActivityByDay());
        }

        [Fact]
        public void AnEncryptedCompressedStreamIsReadBackByBothDecryptors()
        {
            var content = Encoding.UTF8.GetBytes("CyveTor export " + new string('x', 500));
            byte[] stream;
            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            using (var writer = new BinaryWriter(output))
            {
                var header = new MemoryStream();
                using (var headerWriter = new BinaryWriter(header, Encoding.UTF8, true))
                {
                    headerWriter.Write("CyveTor");
                    headerWriter.Write(true);
                    headerWriter.Write((byte)aes.IV.Length);
                    headerWriter.Write(aes.IV);
                    headerWriter.Write((byte)aes.Key.Length);
                    headerWriter.Write(aes.Key);
                }

                var mask = new byte[] { 0x5A, 0x13, 0xC4, 0x7E };
                var masked = header.ToArray().Select((b, i) => (byte)(b ^ mask[i % 4])).ToArray();
                writer.Write(true);
                writer.Write(true);
                writer.Write((ushort)masked.Length);
                writer.Write(masked);
                writer.Write(mask);

                var compressed = new MemoryStream();
                using (var gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                    gzip.Write(content, 0, content.Length);
                writer.Write(aes.CreateEncryptor().TransformFinalBlock(compressed.ToArray(), 0, (int)compressed.Length));
                stream = output.ToArray();
            }

            Assert.Equal(content, StreamDecryptor.DecryptToStream(new MemoryStream(stream)).ToArray());
            Assert.Equal(content, DecryptionHelper.DecryptStream(new MemoryStream(stream)).ToArray());
        }
    }
}
