using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace JalvaDor.UI.Windows.Presentation.Utilities.ProgressBar
{
    using ProgressBar = System.Windows.Controls.ProgressBar;

    /// <summary>
    ///     The class provides functions to smooth the values used in WPF progress bars.
    ///     It facilitates updating progress bars in a timely manner independent on when the progress data is actually updated using animations.
    /// </summary>
    public static class ProgressBarSmoother
    {
        /// <summary>
        ///     Specifies the <see cref="DependencyProperty"/> with the value which should be smoothly transitioned into.
        ///     You should use this dependency property instead of the actual <see cref="DependencyProperty"/> used to show the progress ui, which might be the <see cref="RangeBase.ValueProperty"/> or another one in custom controls.
        /// </summary>
        public static readonly DependencyProperty SmoothValueProperty =
            DependencyProperty.RegisterAttached(
                nameof(SmoothValueProperty).Replace("Property", ""), typeof(double),
                typeof(ProgressBarSmoother), new PropertyMetadata(0.0, SmoothValuePropertyChanged));

        private static readonly DependencyProperty AnimationProperty =
            DependencyProperty.RegisterAttached(
                nameof(AnimationProperty).Replace("Property", ""), typeof(DoubleAnimation),
                typeof(ProgressBarSmoother));

        /// <summary>
        ///     Gets the <see cref="SmoothValueProperty"/> dependency property value of the elements.
        ///     If the dependency property was not set, 0 is returned.
        /// </summary>
        public static double GetSmoothValue(DependencyObject obj)
        {
            return (double)obj.GetValue(SmoothValueProperty);
        }

        /// <summary>
        ///     Sets the <see cref="SmoothValueProperty"/> dependency property value of the elements.
        ///     The meant startup value could be 0 and the meant end value could be 100 for progress bars.
        /// </summary>
        public static void SetSmoothValue(DependencyObject obj, double value)
        {
            obj.SetValue(SmoothValueProperty, value);
        }

        private static void SmoothValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var progressBar = (ProgressBar)d;

            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;
            var storedAnimation = (DoubleAnimation)progressBar.GetValue(AnimationProperty);

            if (newValue <= 0)
            {
                if (storedAnimation != null)
                {
                    progressBar.BeginAnimation(RangeBase.ValueProperty, null);
                    progressBar.ClearValue(AnimationProperty);
                }

                progressBar.Value = newValue;
                return;
            }

            var durationMS = 250;

            if (storedAnimation != null && newValue > storedAnimation.To)
            {
                progressBar.BeginAnimation(RangeBase.ValueProperty, null);
                storedAnimation = null;
                if(newValue >= 97)
                {
                    durationMS = 120;
                }
            }

            if (storedAnimation == null && newValue != oldValue)
            {

                storedAnimation = new DoubleAnimation(oldValue, newValue,
                    new TimeSpan(0, 0, 0, 0, durationMS));
                storedAnimation.Completed += OnAnimationCompleted;

                progressBar.BeginAnimation(RangeBase.ValueProperty, storedAnimation);

                progressBar.SetValue(AnimationProperty, storedAnimation);

                return;

                void OnAnimationCompleted(object sender, EventArgs args)
                {
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="SmoothValueProperty"/> dependency property value of the elements.
        /// If the dependency property was not set, 0 is returned.
        /// </summary>
        public static double GetSmoothValue(this ProgressBar progressBar)
        {
            return GetSmoothValue((DependencyObject)progressBar);
        }

        /// <summary>
        /// Sets the <see cref="SmoothValueProperty"/> dependency property value of the elements.
        /// The meant startup value could be 0 and the meant end value could be 100 for progress bars.
        /// </summary>
        public static void SetSmoothValue(this ProgressBar progressBar, double value)
        {
            SetSmoothValue((DependencyObject)progressBar, value);
        }

        /// <summary>
        /// Waits for a running smooth value animation on the instance of <see cref="ProgressBar"/> to complete and then invokes the specified method.
        /// </summary>
        /// <param name="progressBar">The <see cref="ProgressBar"/> for which a possible running smooth value animation should be waited for. If there is no value animation running, the method will be invoked synchronously.</param>
        /// <param name="completed">The method which should be invoked once the animation completes.</param>
        public static void WaitForSmoothValueAnimationCompletion(this ProgressBar progressBar, Action completed) {
            var storedAnimation = (DoubleAnimation)progressBar.GetValue(AnimationProperty);
            if (storedAnimation == null)
            {
                completed();
                return;
            }

            storedAnimation.Completed += delegate {
                completed();
            };
        }

        /// <summary>
        /// Updates the finished value directly to avoid missing complete percent values.
        /// <para>You should call this method to avoid missing the progress completed values like 100%.</para>
        /// </summary>
        /// <param name="progressBar">The progress bar which should be finalized.</param>
        /// <returns>Whether the finalization has updated the progress bar value.</returns>
        public static bool FinalizeSmoothProgress(this ProgressBar progressBar)
        {
            var targetProgressValue = GetSmoothValue(progressBar);
            var currentProgressValue = progressBar.Value;
            if (currentProgressValue != targetProgressValue)
            {
                if (targetProgressValue >= 100 || targetProgressValue <= 0)
                {
                    progressBar.BeginAnimation(RangeBase.ValueProperty, null);
                    progressBar.ClearValue(AnimationProperty);
                    progressBar.Value = targetProgressValue;
                    return true;
                }
            }

            return false;
        }
    }
}
