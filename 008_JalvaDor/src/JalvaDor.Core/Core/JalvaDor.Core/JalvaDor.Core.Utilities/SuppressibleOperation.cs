/*
 * Lets a per-thread flag silence the base class's other-side message boxes.
 */
using System;

internal sealed class SuppressibleOperation : IMessaging
{
    /// <summary>
    /// Thread-static, so setting it affects every instance on the current thread only.
    /// </summary>
    [ThreadStatic]
    static bool _squelched;

    public SuppressibleOperation(string side, string type) : base(side, type) { }

    public bool GetSuppressed()
    {
        return _squelched;
    }

    public void SetSuppressed(bool value)
    {
        _squelched = value;
    }

    protected override void MessageBoxOtherSide(string type, string msg)
    {
        if (_squelched)
            return;

        base.MessageBoxOtherSide(type, msg);
    }
}
