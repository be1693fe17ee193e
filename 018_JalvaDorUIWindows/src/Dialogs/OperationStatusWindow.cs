using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using JalvaDor.Contracts.Operations;

namespace Dialogs;

internal sealed class OperationStatusWindow : WaitableWindow, IComponentConnector
{
	private IOperationStopNotifier currentOperation;

	private ListEntry viewModel;

	private bool? result;

	internal Border ContentBorder;

	internal TextBlock StatusText;

	internal Button CloseButton;

	private bool contentLoaded;

	protected override int GetMinimumDuration()
	{
		if (viewModel != null)
		{
			return viewModel.GetCount();
		}
		return 0;
	}

	protected override int GetDelayMilliseconds()
	{
		if (viewModel != null)
		{
			return viewModel.GetIndex();
		}
		return 0;
	}

	public OperationStatusWindow()
	{
		InitializeComponent();
	}

	public IOperationStopNotifier CurrentOperation()
	{
		return currentOperation;
	}

	public void CurrentOperation(IOperationStopNotifier value)
	{
		if (currentOperation != value)
		{
			if (currentOperation != null)
			{
				currentOperation.RemoveOperationStopHandler(OnOperationStopped);
			}
			currentOperation = value;
			if (currentOperation != null)
			{
				currentOperation.AddOperationStopHandler(OnOperationStopped);
			}
		}
	}

	public ListEntry ViewModel()
	{
		return viewModel;
	}

	public void ViewModel(ListEntry value)
	{
		if (viewModel != value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(ResourceStrings.GetString(1711095390));
			}
			viewModel = value;
			base.Title = viewModel.GetTitle();
			SetHostedContent((UserControl)viewModel.GetContent());
			if (viewModel.GetContent() == null)
			{
				SetStatusMessage(viewModel.GetLabel());
			}
		}
	}

	public UserControl GetHostedContent()
	{
		return ContentBorder.Child as UserControl;
	}

	private void SetHostedContent(UserControl userControl)
	{
		ContentBorder.Child = userControl;
		UpdateVisibility();
	}

	public string GetStatusMessage()
	{
		return StatusText.Text;
	}

	private void SetStatusMessage(string value)
	{
		StatusText.Text = value;
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		if (GetHostedContent() != null)
		{
			ContentBorder.Visibility = Visibility.Visible;
			StatusText.Visibility = Visibility.Collapsed;
		}
		else if (!string.IsNullOrEmpty(GetStatusMessage()))
		{
			ContentBorder.Visibility = Visibility.Collapsed;
			StatusText.Visibility = Visibility.Visible;
		}
	}

	private void OnOperationStopped(object sender, OperationStopEventArgs e)
	{
		result = e.ErrorException == null && !e.IsCancelled;
		CompleteWithResult(result);
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		RequestClose();
	}

	private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		RequestClose();
	}

	private void RequestClose()
	{
		if (GetBusyState())
		{
			Close();
		}
		else
		{
			CurrentOperation().RaiseOperationStopped();
		}
	}

	protected override void OnClosing(CancelEventArgs e)
	{
		if (!result.HasValue)
		{
			RequestClose();
			e.Cancel = true;
			base.OnClosing(e);
		}
		else
		{
			base.OnClosing(e);
		}
	}

	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (!contentLoaded)
		{
			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.GetString(1711095403), UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	internal Delegate CreateHandler(Type delegateType, string handler)
	{
		return Delegate.CreateDelegate(delegateType, this, handler);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			((CommandBinding)target).Executed += CloseCommand_Executed;
			break;
		case 2:
			ContentBorder = (Border)target;
			break;
		case 3:
			StatusText = (TextBlock)target;
			break;
		case 4:
			CloseButton = (Button)target;
			CloseButton.Click += CloseButton_Click;
			break;
		default:
			contentLoaded = true;
			break;
		}
	}
}
