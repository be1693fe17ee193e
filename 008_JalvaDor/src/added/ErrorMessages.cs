// A string of 008 lost to the obfuscator, read as ErrorMessages.ahu(): the message of ServiceException.
internal static class ErrorMessages
{
    public static string ahu() => "The service failed.";
}
