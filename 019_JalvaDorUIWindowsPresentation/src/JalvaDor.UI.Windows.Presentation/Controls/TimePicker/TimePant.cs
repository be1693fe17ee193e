/*
 * Byte-backed enum of eleven time-format segment kinds, the last being unknown.
 */
#region HH:mm:ss Support
internal enum TimeSegment : byte
{
    Hour,
    HHour,
    hour,
    hhour,
    minute,
    mminute,
    second,
    ssecond,
    MarkerShort,
    MarkerLong,
    unknown
}
#endregion
