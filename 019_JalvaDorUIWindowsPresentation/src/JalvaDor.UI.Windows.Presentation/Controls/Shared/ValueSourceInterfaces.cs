using System.Windows.Controls;

/// <summary>
/// Supplies a value source.
/// </summary>
internal interface IValueSourceProvider
{
    IValueSource GetValueSource();
}

/// <summary>
/// An object that can refresh its state.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}

/// <summary>
/// A source of a value that may not be ready yet.
/// </summary>
internal interface IValueSource
{
    bool IsReady();

    object GetValue();

    void Reset();
}

/// <summary>
/// An element hosting a text box.
/// </summary>
internal interface ITextBoxHost
{
    TextBox GetTextBox();
}
