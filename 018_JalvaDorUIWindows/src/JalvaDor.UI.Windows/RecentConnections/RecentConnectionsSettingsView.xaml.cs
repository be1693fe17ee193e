/*
 * Edits the MaxCount of the recent-connections service through the MaxCountInput control. The
 * value is read into the control when the view loads and written back only when the owner calls
 * SaveMaxCount.
 */
namespace Dialogs
{
    using JalvaDor.Contracts.Cloud.RecentConnection;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lets the user set how many recent connections are kept.
    /// </summary>
    internal sealed partial class RecentConnectionsSettingsView : UserControl
    {
        /// <summary>
        /// Set by MEF composition; both load and save use it, so it must be composed before the
        /// view loads.
        /// </summary>
        [Import]
        private IRecentConnectionsService _recentConnectionsService = null;

        public RecentConnectionsSettingsView()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.LoadMaxCount();
        }

        private void LoadMaxCount()
        {
            this.MaxCountInput.Value = this._recentConnectionsService.MaxCount;
        }

        /// <summary>
        /// Stores the entered maximum count.
        /// </summary>
        public void SaveMaxCount()
        {
            this._recentConnectionsService.MaxCount = (int)this.MaxCountInput.Value;
        }
    }
}
