/*
 * Holds the description of a tool window as a mutable object. Each get-only property is backed by
 * a field that only its matching Set method writes, so the values stay null until whoever creates
 * the object fills them in. Title is an alias for Header, and the initial position defaults to
 * docking at the right top.
 */
using JalvaDor.Contracts.Shell.ToolWindows;

internal sealed class ToolWindow: IToolWindow
{
  private string id;
  private string providerId;
  private string serviceId;
  private string header;
  private object image;
  private object ui;

  private ToolWindowPositioningInfo initialPositioningInfo = new ToolWindowPositioningInfo
                                                             {
                                                                 DockLocation = ToolWindowDockLocation.RightTop
                                                             };

  public string ID
  {
    get { return this.id; }
  }

  public void SetId( string value )
  {
    this.id = value;
  }

  public string ProviderID
  {
    get { return this.providerId; }
  }

  public void SetProviderId( string value )
  {
    this.providerId = value;
  }

  public string ServiceID
  {
    get { return this.serviceId; }
  }

  public void SetServiceId( string value )
  {
    this.serviceId = value;
  }

  public string Header
  {
    get { return this.header; }
  }

  public void SetHeader( string value )
  {
    this.header = value;
  }

  /// <summary>
  /// Explicit implementation, so Title is reachable only through IToolWindow and always returns the
  /// current Header.
  /// </summary>
  string IToolWindow.Title
  {
    get { return this.Header; }
  }

  public object Image
  {
    get { return this.image; }
  }

  public void SetImage( object value )
  {
    this.image = value;
  }

  public object UI
  {
    get { return this.ui; }
  }

  public void SetUI( object value )
  {
    this.ui = value;
  }

  public ToolWindowPositioningInfo InitialPositioningInfo
  {
    get { return this.initialPositioningInfo; }
  }
}
