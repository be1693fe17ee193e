/*
 * Formatting helpers for transfer speeds and data sizes in bytes, remaining time, paths shortened
 * to a maximum length, and formatted JSON.
 */
using System;

namespace JalvaDor.Contracts.Shell
{
    public interface IDataFormattingUtilities
    {
        string GetDataTransferSpeedString(double speedInBytes);
        string GetDataSizeString(long sizeInBytes);
        string ShortenPathString(string path, int maxLength);
        string GetTimeRemainingString(TimeSpan time);
        string GetFormattedJson(string str);
    }
}
