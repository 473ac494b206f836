using System;
using System.Collections.Concurrent;
using System.Threading;
using CyveTor.Client.ServerCommunication;
using CyveTor.Client.Storage.ServerCommunication;
using CyveTor.Client.Synchronization;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.SystemInformation;

namespace CyveTor.Client.ErrorCodeHandling
{
    public class ErrorCodeInfo
    {
        public ErrorCodeInfo(string errorCode)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    /// <summary>
    /// What is known of an exception: the server's error code, when the server gave one.
    /// </summary>
    public class ExceptionInfo
    {
        private ExceptionInfo(ErrorCodeInfo errorCodeInfo)
        {
            ErrorCodeInfo = errorCodeInfo;
        }

        public ErrorCodeInfo ErrorCodeInfo { get; }

        public static ExceptionInfo Create(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is AggregateException aggregate)
                {
                    current = aggregate.Flatten().InnerExceptions.Count == 1 ? aggregate.Flatten().InnerException : current;
                }

                if (current is ErrorCodeException errorCodeException)
                {
                    return new ExceptionInfo(new ErrorCodeInfo(errorCodeException.ErrorCode));
                }
            }

            return new ExceptionInfo(null);
        }
    }

    /// <summary>
    /// Which help to ask for: an error code, for this client and licence.
    /// </summary>
    public class ErrorCodeFilter
    {
        private ErrorCodeFilter(string errorCode, string clientName, string licenseType)
        {
            ErrorCode = errorCode;
            ClientName = clientName;
            LicenseType = licenseType;
        }

        public string ErrorCode { get; }
        public string ClientName { get; }
        public string LicenseType { get; }

        public static ErrorCodeFilter CreateFromErrorCodeAndClientInfo(ErrorCodeInfo errorCodeInfo, SystemInfo systemInfo, string licenseType)
        {
            return new ErrorCodeFilter(errorCodeInfo.ErrorCode, systemInfo.ApplicationName, licenseType);
        }
    }

    public class ErrorCodeResource
    {
        public ErrorCodeResource(string message, string helpUrl)
        {
            Message = message;
            HelpUrl = helpUrl;
        }

        public string Message { get; }

        public string HelpUrl { get; }
    }

    /// <summary>
    /// Help for error codes, asked from the server once per code and culture.
    /// </summary>
    public class ErrorCodeResourceCache
    {
        private readonly GlobalAppSettings _appSettings;
        private readonly ServerHttpClientFactory _clientFactory;
        private readonly ConcurrentDictionary<string, ErrorCodeResource> _help = new ConcurrentDictionary<string, ErrorCodeResource>();

        public ErrorCodeResourceCache(GlobalAppSettings appSettings, ServerHttpClientFactory clientFactory)
        {
            _appSettings = appSettings;
            _clientFactory = clientFactory;
        }

        /// <summary>The help, or null when the server has none for the code.</summary>
        public ErrorCodeResource GetHelp(ErrorCodeFilter filter, string culture)
        {
            var key = filter.ErrorCode + "|" + culture + "|" + filter.LicenseType;
            if (_help.TryGetValue(key, out var help))
            {
                return help;
            }

            var server = _appSettings.GetSnapshot().GetServer();
            if (server == null)
            {
                return null;
            }

            using (var client = _clientFactory.CreateHttpClient(server.Url, server.Credentials, server.DefaultRequestHeaders))
            {
                var resource = client.GetErrorCodeHelpAsync(filter.ErrorCode, culture, filter.ClientName, filter.LicenseType, CancellationToken.None).Result;
                help = resource == null ? null : new ErrorCodeResource(resource.Message, resource.HelpUrl);
            }

            return _help[key] = help;
        }
    }
}
