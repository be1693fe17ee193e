// Missing from the first commit: the event arguments that EventRelay (Internal/EventRelay.cs) and ItemEventPublisher
// (Shell/StartPage/ItemEventPublisher.cs) pass on to their handlers without reading any member of them.
using System;

internal sealed class ProgressEventArgs : EventArgs
{
}

internal sealed class ItemChangedEventArgs : EventArgs
{
}

internal sealed class NoticeEventArgs : EventArgs
{
}
