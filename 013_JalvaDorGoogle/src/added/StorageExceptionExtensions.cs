// Added: StorageException with the service's own error text (missing from the first commit): the callers throw
// what these return, so that the user reads the service's message rather than the bare HTTP status.
using System;
using System.Linq;
using System.Net;
using JalvaDor.Google.Client.Storage;

internal static class StorageExceptionExtensions
{
    /// <summary>The service's error code and message, or null when the service sent none.</summary>
    public static string GetExtendedErrorInformationIfStatusCode(this StorageException exception, int statusCode)
    {
        RequestResult result = exception.RequestInformation;
        if (result == null || result.HttpStatusCode != statusCode || result.ExtendedErrorInformation == null)
            return null;
        return result.ExtendedErrorInformation.ErrorCode + ": " + result.ExtendedErrorInformation.ErrorMessage;
    }

    /// <summary>The service's error text when the status is one of <paramref name="statusCodes"/>, else the exception's message.</summary>
    public static string GetExtendedErrorInformationIfStatusCode(this StorageException exception, params HttpStatusCode[] statusCodes)
    {
        return statusCodes.Select(code => exception.GetExtendedErrorInformationIfStatusCode((int)code)).FirstOrDefault(message => message != null) ?? exception.Message;
    }

    public static Exception WrapExtendedErrorInformation(this StorageException exception)
    {
        RequestResult result = exception.RequestInformation;
        if (result == null || result.ExtendedErrorInformation == null)
            return exception;
        return new StorageException(result, result.ExtendedErrorInformation.ErrorCode + ": " + result.ExtendedErrorInformation.ErrorMessage, exception);
    }

    public static Exception WrapExtendedErrorInformationIfStatusCode(this StorageException exception, int statusCode)
    {
        string message = exception.GetExtendedErrorInformationIfStatusCode(statusCode);
        return message == null ? exception : new StorageException(exception.RequestInformation, message, exception);
    }

    public static bool ContainsDetailedErrorCode(this StorageException exception, params string[] errorCodes)
    {
        RequestResult result = exception.RequestInformation;
        return result != null && result.ExtendedErrorInformation != null && errorCodes.Contains(result.ExtendedErrorInformation.ErrorCode);
    }
}
