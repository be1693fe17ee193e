using JalvaDor.Contracts.Cloud.Connection.Testing;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Dialogs;

internal sealed class ConnectionTestWindow : Window, IComponentConnector
{
	private CloudConnectionTestingParameters parameters;

	private bool testStarted;

	private Thread testThread;

	private CloudConnectionTestingResult result;

	private bool closingAfterTest;

	internal Button closeButton;

	private object syncLock = new object();

	private bool _contentLoaded;

	public ConnectionTestWindow()
	{
		InitializeComponent();
	}

	public CloudConnectionTestingParameters GetParameters()
	{
		return parameters;
	}

	public void SetParameters(CloudConnectionTestingParameters value)
	{
		parameters = value;
	}

	protected override void OnContentRendered(EventArgs e)
	{
		base.OnContentRendered(e);
		if (!testStarted)
		{
			testStarted = true;
			Thread thread = new Thread(RunTest)
			{
				IsBackground = true
			};
			thread.SetApartmentState(ApartmentState.STA);
			testThread = thread;
			testThread.Start();
		}
	}

	public CloudConnectionTestingResult GetResult()
	{
		return result;
	}

	private void SetResult(CloudConnectionTestingResult value)
	{
		result = value;
	}

	private void CloseAfterTest()
	{
		closingAfterTest = true;
		Close();
	}

	private void AbortTest()
	{
		if (testThread != null && testThread.IsAlive)
		{
			try
			{
				testThread.Abort();
				testThread.Join();
			}
			catch
			{
			}
			testThread = null;
		}
		SetResult(new CloudConnectionTestingResult
		{
			StopReason = CloudConnectionTestingStopReason.Cancel
		});
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		Close();
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		if (!closingAfterTest)
		{
			AbortTest();
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.GetString(1711083327), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerNonUserCode]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((CommandBinding)target).Executed += CloseCommand_Executed;
			break;
		case 2:
			closeButton = (Button)target;
			closeButton.Click += CloseButton_Click;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}

	private void RunTest()
	{
		try
		{
			GetParameters().ConnectionService.Test(GetParameters().Project);
			object obj = syncLock;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				SetResult(new CloudConnectionTestingResult
				{
					StopReason = CloudConnectionTestingStopReason.Success
				});
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			base.Dispatcher.Invoke((Action)OnTestSucceeded);
		}
		catch (ThreadAbortException)
		{
		}
		catch (Exception ex)
		{
			object obj = syncLock;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj, ref lockTaken);
				SetResult(new CloudConnectionTestingResult
				{
					Message = ex.Message,
					StopReason = CloudConnectionTestingStopReason.Failure
				});
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			base.Dispatcher.Invoke((Action)OnTestFailed);
		}
	}

	private void OnTestSucceeded()
	{
		CloseAfterTest();
	}

	private void OnTestFailed()
	{
		CloseAfterTest();
	}
}
