namespace JalvaDor.UI.Windows.MessageBox
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using JalvaDor.Windows.Contracts.UI.MessageBox;

    /// <summary>
    /// The actual message box window class which mimics the look and feel of the off-the-shelf MsgBox API.
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        /// <summary>
        /// Window long index of the owner window.
        /// </summary>
        private const int GwlHwndParent = -8;

        /// <summary>
        /// Window long index of the extended window styles.
        /// </summary>
        private const int GwlExStyle = -20;

        /// <summary>
        /// Extended window style for a dialog frame.
        /// </summary>
        private const int WsExDlgModalFrame = 0x0001;

        /// <summary>
        /// System menu command of the close button.
        /// </summary>
        private const int ScClose = 0xF060;

        /// <summary>
        /// Menu flag that disables a menu item.
        /// </summary>
        private const int MfDisabled = 0x0002;

        private const uint SwpNoSize = 0x0001;

        private const uint SwpNoMove = 0x0002;

        private const uint SwpNoZOrder = 0x0004;

        private const uint SwpFrameChanged = 0x0020;

        /// <summary>
        /// The command map.
        /// </summary>
        private readonly Dictionary<Button, MessageBoxUIResult> _commandMap = new Dictionary<Button, MessageBoxUIResult>();

        /// <summary>
        /// A value indicating whether the close button is disabled.
        /// </summary>
        private readonly bool _isCloseButtonDisabled;

        /// <summary>
        /// The preset image to display.
        /// </summary>
        private readonly MessageBoxUIImage _presetImage;

        /// <summary>
        /// The body icon cache.
        /// </summary>
        private static readonly Dictionary<int, BitmapSource> _uiIconCache = new Dictionary<int, BitmapSource>();

        /// <summary>
        /// The element to give focus to, after the window has rendered.
        /// </summary>
        private UIElement _focusAfterRender;

        /// <summary>
        /// The <see cref="MessageBoxUIResult"/>.
        /// </summary>
        private MessageBoxUIResult _messageBoxResult;

        /// <summary>
        /// Plays the resource of the sound associated with a program event.
        /// </summary>
        /// <param name="beepType">The sound type matching the message box image.</param>
        /// <returns><strong>True</strong> if the sound is played; otherwise <strong>False</strong>.</returns>
        [DllImport("user32.dll")]
        public static extern bool MessageBeep(uint beepType);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SendInput(int inputCount, ref InputRecord input, int size);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr windowHandle, int message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetCursorPos(ref ScreenPoint point);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr windowHandle, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr windowHandle, int index, int newValue);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr windowHandle, IntPtr insertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr windowHandle, int revert);

        [DllImport("user32.dll")]
        public static extern int EnableMenuItem(IntPtr hMenu, int wIDEnableItem, int wEnable);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("user32.dll")]
        private static extern int LoadString(IntPtr instance, int id, StringBuilder buffer, int bufferSize);

        [DllImport("kernel32.dll")]
        private static extern int FreeLibrary(IntPtr module);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        public static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        [DllImport("user32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxWindow"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        /// <param name="defaultResult">The default result.</param>
        /// <param name="options">The options.</param>
        /// <param name="showHelp">A value indicating whether to show help.</param>
        public MessageBoxWindow(
            System.Windows.Window owner, 
            string text, 
            string caption, 
            MessageBoxUIButton buttons, 
            MessageBoxUIImage image, 
            MessageBoxUIResult defaultResult, 
            MessageBoxUIOptions options, 
            bool showHelp)
        {
            _presetImage = image;

            // Assign parent/owner
            Owner = owner;

            // Initialize window layout
            InitializeComponent();

            // Initialize body
            Title = caption;
            MessageText.Text = text;
            switch (options)
            {
                case MessageBoxUIOptions.RightAlign:
                    // Align text right
                    MessageText.TextAlignment = TextAlignment.Right;
                    break;
                case MessageBoxUIOptions.RtlReading:
                    // Readl right-to-left
                    FlowDirection = FlowDirection.RightToLeft;
                    break;
                case MessageBoxUIOptions.ServiceNotification:
                case MessageBoxUIOptions.DefaultDesktopOnly:
                    // A service notification is usually displayed for about one minute; 
                    // then it disappears. This value is not supported in Windows XP or later.
                    Topmost = true;
                    break;
            }

            // Window behaviour
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            switch (buttons)
            {
                case MessageBoxUIButton.YesNo:
                case MessageBoxUIButton.AbortRetryIgnore:
                    _isCloseButtonDisabled = true;
                    break;
            }

            // Update icon
            this.RefreshIcon(image);

            // Initialize buttons
            this.InitializeButtons(buttons, defaultResult, showHelp);

            // Initial <see cref="MessageBoxUIResult"/> is NONE
            this.MessageBoxResult = MessageBoxUIResult.None;

            // Determine max size
            this.Loaded += this.OnWindowLoaded;
        }

        /// <summary>
        /// Gets the <see cref="MessageBoxUIResult"/>.
        /// </summary>
        public MessageBoxUIResult MessageBoxResult
        {
            get
            {
                return this._messageBoxResult;
            }

            private set
            {
                this._messageBoxResult = value;
            }
        }

        /// <summary>
        /// The on loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.DetermineMaxSize();
        }

        /// <summary>
        /// Invoked just before the <see cref="E:System.Windows.Window.SourceInitialized"/> event is raised by <see cref="T:System.Windows.Window"/>.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Play UI sound
            this.PlayUISound();

            // Hide icon
            this.HideIcon();

            // Tweak window
            this.TweakWindow();

            // Base
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Plays the sound matching the preset image.
        /// </summary>
        private void PlayUISound()
        {
            uint soundType = GetSoundType(this._presetImage);
            if (soundType == 0)
            {
                return;
            }

            MessageBeep(soundType);
        }

        /// <summary>
        /// The determine max size.
        /// </summary>
        private void DetermineMaxSize()
        {
            // Get size of window
            IntPtr windowHandle;
            if (this.Owner != null)
            {
                windowHandle = new WindowInteropHelper(this.Owner).Handle;
            }
            else
            {
                windowHandle = (IntPtr)GetWindowLong(new WindowInteropHelper(this).Handle, GwlHwndParent);
            }

            // Determine allowed dimention
            var sourceScreen = windowHandle != IntPtr.Zero ? System.Windows.Forms.Screen.FromHandle(windowHandle) : System.Windows.Forms.Screen.PrimaryScreen;

            // Determine max size
            var workingArea = sourceScreen.WorkingArea;
            var workingSize = workingArea.Size;

            // Allow 60% width & 90% heigth
            var maxSize = new System.Drawing.Size(Convert.ToInt32(workingSize.Width * 0.60), Convert.ToInt32(workingSize.Height * 0.90));
            this.MaxWidth = maxSize.Width;
            this.MaxHeight = maxSize.Height;
        }

        /// <summary>
        /// Shows keyboard cues and sends a key stroke to the window.
        /// </summary>
        private void TweakWindow()
        {
            // Show keyboard cues
            var shouldCloseOnEscapeFieldInfo = typeof(System.Windows.Input.KeyboardNavigation).GetField(
                "ShowKeyboardCuesProperty",
                BindingFlags.Static | BindingFlags.NonPublic);

            // Apply value if available
            if (shouldCloseOnEscapeFieldInfo != null)
            {
                var presentationShouldCloseOnEscapeVariable = shouldCloseOnEscapeFieldInfo.GetValue(null) as DependencyProperty;
                if (presentationShouldCloseOnEscapeVariable != null)
                {
                    this.SetValue(presentationShouldCloseOnEscapeVariable, true);
                }
            }

            // Send a down arrow key press
            InputRecord keyboardInput;
            keyboardInput = new InputRecord();
            keyboardInput.Type = 1;
            keyboardInput.Union.KeyboardInput.VirtualKey = 40;
            keyboardInput.Union.KeyboardInput.Time = 0;
            SendInput(1, ref keyboardInput, Marshal.SizeOf(keyboardInput));
        }

        /// <summary>
        /// The on preview key down.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Copy contents of message box to clip board
            if (e.Key == Key.C || e.Key == Key.Insert)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    Clipboard.SetDataObject(this.BuildMessageBoxCopyText(), true);
                    e.Handled = true;
                }
            }

            // Base
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// The on key down.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Check if close button is disabled
            if (this._isCloseButtonDisabled)
            {
                // Check if the close button is pressed
                if (e.Key == Key.System && e.SystemKey == Key.F4)
                {
                    // Handle ALT+F4
                    e.Handled = true;
                }
            }   

            // Base
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Determines the command.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/>.</param>
        private void DetermineCommand(object sender, RoutedEventArgs e)
        {
            // Handle help button
            if (sender == this.HelpButton)
            {
                IntPtr windowHandle;
                if (this.Owner != null)
                {
                    windowHandle = new WindowInteropHelper(this.Owner).Handle;
                }
                else
                {
                    windowHandle = (IntPtr)GetWindowLong(new WindowInteropHelper(this).Handle, GwlHwndParent);
                }

                ScreenPoint point = new ScreenPoint();
                GetCursorPos(ref point);

                if (windowHandle != IntPtr.Zero)
                {
                    WindowFrameParams helpInfo = new WindowFrameParams();
                    helpInfo.Point.X = point.X;
                    helpInfo.Point.Y = point.Y;

                    IntPtr newHelpInfoMemory = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WindowFrameParams)));
                    Marshal.StructureToPtr(helpInfo, newHelpInfoMemory, false);

                    // WM_HELP=0x53
                    SendMessage(windowHandle, 0x53, IntPtr.Zero, newHelpInfoMemory);

                    Marshal.FreeHGlobal(newHelpInfoMemory);
                }

                return;
            }

            // Look up command to execute
            MessageBoxUIResult result;

            if (!this._commandMap.TryGetValue((Button)sender, out result))
            {
                return;
            }

            this.MessageBoxResult = result;

            // Get to parent's friend
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }

            // Close window
            this.Close();
        }

        /// <summary>
        /// Hides the icon.
        /// </summary>
        private void HideIcon()
        {
            // Get handle
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;

            // Disable close button using the OS API if not allowed to click the close button
            if (this._isCloseButtonDisabled)
            {
                IntPtr systemMenu = GetSystemMenu(windowHandle, 0);
                if (systemMenu != IntPtr.Zero)
                {
                    EnableMenuItem(systemMenu, ScClose, MfDisabled);
                }
            }

            // Use a dialog frame, which shows no window icon
            int extendedWindowStyles = GetWindowLong(windowHandle, GwlExStyle);
            SetWindowLong(windowHandle, GwlExStyle, extendedWindowStyles | WsExDlgModalFrame);

            // Apply the frame change
            SetWindowPos(windowHandle, IntPtr.Zero, 0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoZOrder | SwpFrameChanged);
        }

        /// <summary>
        /// Refreshes the icon.
        /// </summary>
        /// <param name="image">The image.</param>
        private void RefreshIcon(MessageBoxUIImage image)
        {
            // Get icon
            BitmapSource source = GetIcon(image);
            if (source == null)
            {
                this.IconImage.Visibility = Visibility.Collapsed;
                return;
            }

            // Set
            this.IconImage.Source = source;
        }

        /// <summary>
        /// Initializes the buttons.
        /// </summary>
        /// <param name="buttons">The buttons.</param>
        /// <param name="defaultResult">The default result.</param>
        /// <param name="showHelp">if set to <c>true</c> [show help].</param>
        private void InitializeButtons(MessageBoxUIButton buttons, MessageBoxUIResult defaultResult, bool showHelp)
        {
            // Locate buttons
            Button yesButton = null;
            Button noButton = null;
            Button cancelButton = null;

            Button okButton = null;
            Button abortButton = null;
            Button retryButton = null;
            Button ignoreButton = null;

            switch (buttons)
            {
                case MessageBoxUIButton.AbortRetryIgnore:
                    abortButton = this.PrimaryButton;
                    retryButton = this.SecondaryButton;
                    ignoreButton = this.TertiaryButton;
                    break;
                case MessageBoxUIButton.OK:
                    okButton = this.PrimaryButton;
                    okButton.IsCancel = true;
                    this.SecondaryButton.Visibility = this.TertiaryButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxUIButton.OKCancel:
                    okButton = this.PrimaryButton;
                    cancelButton = this.SecondaryButton;
                    this.TertiaryButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxUIButton.RetryCancel:
                    retryButton = this.PrimaryButton;
                    cancelButton = this.SecondaryButton;
                    this.TertiaryButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxUIButton.YesNo:
                    yesButton = this.PrimaryButton;
                    noButton = this.SecondaryButton;
                    this.TertiaryButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxUIButton.YesNoCancel:
                    yesButton = this.PrimaryButton;
                    noButton = this.SecondaryButton;
                    cancelButton = this.TertiaryButton;
                    break;
            }

            // Set default focus
            Button defaultButton = null;
            switch (defaultResult)
            {
                case MessageBoxUIResult.OK:
                    defaultButton = okButton;
                    break;
                case MessageBoxUIResult.Cancel:
                    defaultButton = cancelButton;
                    break;
                case MessageBoxUIResult.Yes:
                    defaultButton = yesButton;
                    break;
                case MessageBoxUIResult.No:
                    defaultButton = noButton;
                    break;
                case MessageBoxUIResult.Abort:
                    defaultButton = abortButton;
                    break;
                case MessageBoxUIResult.Retry:
                    defaultButton = retryButton;
                    break;
                case MessageBoxUIResult.Ignore:
                    defaultButton = ignoreButton;
                    break;
            }

            // Determine default button if nothing was determined
            if (cancelButton != null)
            {
                cancelButton.IsCancel = true;
            }

            if (defaultButton == null)
            {
                defaultButton = this.PrimaryButton;
            }

            // Color default button
            defaultButton.IsDefault = true;

            // Set focus to default button upon presentation
            this._focusAfterRender = defaultButton;

            // Style commit buttons
            if (yesButton != null)
            {
                this._commandMap[yesButton] = MessageBoxUIResult.Yes;
                yesButton.Content = GetButtonText(StringIndex.Yes);
            }

            if (noButton != null)
            {
                this._commandMap[noButton] = MessageBoxUIResult.No;
                noButton.Content = GetButtonText(StringIndex.No);
            }

            if (cancelButton != null)
            {
                this._commandMap[cancelButton] = MessageBoxUIResult.Cancel;
                cancelButton.Content = GetButtonText(StringIndex.Cancel);
            }

            if (okButton != null)
            {
                this._commandMap[okButton] = MessageBoxUIResult.OK;
                okButton.Content = GetButtonText(StringIndex.Ok);
            }

            if (abortButton != null)
            {
                this._commandMap[abortButton] = MessageBoxUIResult.Abort;
                abortButton.Content = GetButtonText(StringIndex.Abort);
            }

            if (retryButton != null)
            {
                this._commandMap[retryButton] = MessageBoxUIResult.Retry;
                retryButton.Content = GetButtonText(StringIndex.Retry);
            }

            if (ignoreButton != null)
            {
                this._commandMap[ignoreButton] = MessageBoxUIResult.Ignore;
                ignoreButton.Content = GetButtonText(StringIndex.Ignore);
            }

            if (showHelp)
            {
                this.HelpButton.Content = GetButtonText(StringIndex.Help);
            }
            else
            {
                this.HelpButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.Window.ContentRendered"/> event occurs, after the content has been rendered.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnContentRendered(EventArgs e)
        {
            // Base
            base.OnContentRendered(e);

            if (this._focusAfterRender != null)
            {
                this._focusAfterRender.Focus();
                this._focusAfterRender = null;
            }
        }

        /// <summary>
        /// Gets button text.
        /// </summary>
        /// <param name="stringIndex">Index of the string.</param>
        /// <returns>Button text.</returns>
        private static string GetButtonText(StringIndex stringIndex)
        {
            int buttonTextIndex;
            switch (stringIndex)
            {
                case StringIndex.Abort:
                    buttonTextIndex = 802;
                    break;
                case StringIndex.Cancel:
                    buttonTextIndex = 801;
                    break;
                case StringIndex.Help:
                    buttonTextIndex = 808;
                    break;
                case StringIndex.Ignore:
                    buttonTextIndex = 804;
                    break;
                case StringIndex.No:
                    buttonTextIndex = 806;
                    break;
                case StringIndex.Retry:
                    buttonTextIndex = 803;
                    break;
                case StringIndex.Yes:
                    buttonTextIndex = 805;
                    break;
                case StringIndex.Ok:
                default:
                    buttonTextIndex = 800;
                    break;
            }

            // Load user32.dll
            IntPtr libraryAddress = LoadLibrary("user32.dll");

            // Check library
            if (libraryAddress != IntPtr.Zero)
            {
                var bufferBuilder = new StringBuilder(150);
                LoadString(libraryAddress, buttonTextIndex, bufferBuilder, 150);
                FreeLibrary(libraryAddress);
                if (bufferBuilder.Length > 0)
                {
                    return bufferBuilder.ToString().Replace('&', '_');
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the media.
        /// </summary>
        /// <param name="imageModel">The image model.</param>
        /// <returns>WPF icon matching the combination.</returns>
        private static BitmapSource GetIcon(MessageBoxUIImage imageModel)
        {
            // Verify that there is an icon
            if (imageModel == MessageBoxUIImage.None)
            {
                return null;
            }

            BitmapSource result;

            lock (_uiIconCache)
            {
                // Check if the icon exists
                if (_uiIconCache.TryGetValue((int)imageModel, out result))
                {
                    return result;
                }

                // Get icon
                using (Bitmap bitmap = GetIconFromModel(imageModel))
                {
                    // Convert
                    result = ConvertIcon(bitmap);
                }

                // Cache
                _uiIconCache.Add((int)imageModel, result);
            }

            // Convert .NET icon to WPF icon
            return result;
        }

        /// <summary>
        /// The convert icon.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>The <see cref="BitmapSource"/>.</returns>
        private static BitmapSource ConvertIcon(Bitmap bitmap)
        {
            IntPtr originalBitmapHandle = bitmap.GetHbitmap();

            try
            {
                // Prepare image brush
                var imageToUse = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    originalBitmapHandle,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(
                        bitmap.Width,
                        bitmap.Height));
                imageToUse.Freeze();

                return imageToUse;
            }
            finally
            {
                // Get rid of the bitmap handle
                DeleteObject(originalBitmapHandle);
            }
        }

        /// <summary>
        /// The get icon from model.
        /// </summary>
        /// <param name="imageModel">The image model.</param>
        /// <returns>Icon from a <see cref="MessageBoxUIImage"/>.</returns>
        private static Bitmap GetIconFromModel(MessageBoxUIImage imageModel)
        {
            // Get resource identifier
            int iconResourceId = GetIconResourceId(imageModel);

            // Check if resource is found
            if (iconResourceId != 0)
            {
                IntPtr iconHandle = LoadIcon(IntPtr.Zero, (IntPtr)iconResourceId);

                // Check for valid icon handle
                if (iconHandle != IntPtr.Zero)
                {
                    // Convert to .NET icon
                    var tempIcon = System.Drawing.Icon.FromHandle(iconHandle);
                    var toReturn = tempIcon.ToBitmap();
                    DestroyIcon(iconHandle);

                    tempIcon.Dispose();

                    return toReturn;
                }
            }

            return null;
        }

        /// <summary>
        /// The get icon resource id.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The icon resource id.</returns>
        private static int GetIconResourceId(MessageBoxUIImage image)
        {
            switch (image)
            {
                case MessageBoxUIImage.Warning:
                    return 32515;
                case MessageBoxUIImage.Question:
                    return 32514;
                case MessageBoxUIImage.Error:
                    return 32513;
                case MessageBoxUIImage.Information:
                    return 32516;
            }

            return 0;
        }

        /// <summary>
        /// The get sound type.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The <see cref="uint"/>.</returns>
        private static uint GetSoundType(MessageBoxUIImage image)
        {
            switch (image)
            {
                case MessageBoxUIImage.Warning:
                    return 48;
                case MessageBoxUIImage.Question:
                    return 32;
                case MessageBoxUIImage.Error:
                    return 16;
                case MessageBoxUIImage.Information:
                    return 64;
            }

            return 0;
        }

        /// <summary>
        /// Builds a separator line.
        /// </summary>
        /// <returns>Separator line used when copying <see cref="MessageBoxWindow"/> to clipboard.</returns>
        private static string BuildLineText()
        {
            return new string('-', 25);
        }

        /// <summary>
        /// Builds the message box copy text.
        /// </summary>
        /// <returns>Message box text.</returns>
        private string BuildMessageBoxCopyText()
        {
            // Title
            var copyText = BuildLineText() + Environment.NewLine;
            copyText += this.Title + Environment.NewLine;
            copyText += BuildLineText() + Environment.NewLine;

            // Message
            copyText += this.MessageText.Text + Environment.NewLine;
            copyText += BuildLineText() + Environment.NewLine;

            // Get copy-text version of buttons
            var buttonText = string.Empty;

            // Ok /  Yes
            var buttonMessageText = this.PrimaryButton.Content as string;
            if (!string.IsNullOrEmpty(buttonMessageText))
            {
                buttonText += buttonMessageText;
            }

            // Cancel / No
            if (this.SecondaryButton.Visibility == Visibility.Visible)
            {
                buttonMessageText = this.SecondaryButton.Content as string;
                if (!string.IsNullOrEmpty(buttonMessageText))
                {
                    if (!string.IsNullOrEmpty(buttonText))
                    {
                        buttonText += ", ";
                    }

                    buttonText += buttonMessageText;
                }
            }

            // Third button
            if (this.TertiaryButton.Visibility == Visibility.Visible)
            {
                buttonMessageText = this.TertiaryButton.Content as string;
                if (!string.IsNullOrEmpty(buttonMessageText))
                {
                    if (!string.IsNullOrEmpty(buttonText))
                    {
                        buttonText += ", ";
                    }

                    buttonText += buttonMessageText;
                }
            }

            // Remove key accelerator to please copybuffer
            // (since you most likely do not want the 'y' and 'n' in 'Yes' and 'No' hidden)
            int offset = 0;
            while (offset < buttonText.Length - 1)
            {
                if (buttonText[offset] == '_')
                {
                    buttonText = buttonText.Remove(offset, 1);

                    // Determine if we are in a set of 2 underscores (__&Admin would otherwise have only one underscore ignored, when it shouldn't
                    if (buttonText[offset] == '_')
                    {
                        offset++;
                    }

                    continue;
                }

                offset++;
            }

            // Add button-text
            copyText += buttonText + Environment.NewLine + BuildLineText();

            // Re-tweak message
            copyText = copyText.Replace(@"&&", string.Empty).Replace(@"&#010;", Environment.NewLine);

            // Package and use
            return copyText;
        }

        /// <summary>
        /// Parameters passed with the help message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private sealed class WindowFrameParams
        {
            public int StructSize = Marshal.SizeOf(typeof(WindowFrameParams));

            public int Flags;

            public int Command;

            public IntPtr Handle = IntPtr.Zero;

            public int Reserved;

            public ScreenPoint Point;
        }

        /// <summary>
        /// A point in screen coordinates.
        /// </summary>
        private struct ScreenPoint
        {
            public int X;

            public int Y;

            public ScreenPoint(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// A synthesized input event.
        /// </summary>
        private struct InputRecord
        {
            public int Type;

            public InputUnion Union;
        }

        /// <summary>
        /// The mouse or keyboard data of an input event.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct InputUnion
        {
            [FieldOffset(0)]
            public MouseInputData MouseInput;

            [FieldOffset(0)]
            public KeyboardInputData KeyboardInput;
        }

        /// <summary>
        /// Mouse data of an input event.
        /// </summary>
        private struct MouseInputData
        {
            public int Dx;

            public int Dy;

            public int MouseData;

            public int Flags;

            public int Time;

            public IntPtr ExtraInfo;
        }

        /// <summary>
        /// Keyboard data of an input event.
        /// </summary>
        private struct KeyboardInputData
        {
            public short VirtualKey;

            public short ScanCode;

            public int Flags;

            public int Time;

            public IntPtr ExtraInfo;
        }
    }
}
