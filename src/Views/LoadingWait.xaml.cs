/*
 * Shows a spinner of nine dots that turns while the control is visible. On load the dots are laid
 * out on a circle. Becoming visible sets the application-wide wait cursor and starts a timer whose
 * ticks rotate SpinnerRotate, while hiding or unloading stops the timer and clears the cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorleRix.Views
{
    /// <summary>
    /// Loading wait spinner
    /// </summary>
    public partial class LoadingWait : UserControl
    {
        private readonly DispatcherTimer animationTimer;

        public LoadingWait()
        {
            InitializeComponent();

            // ContextIdle priority runs ticks only after pending input and render work, and the
            // control's own Dispatcher keeps them on the UI thread that owns SpinnerRotate.
            animationTimer = new DispatcherTimer(
                DispatcherPriority.ContextIdle,
                Dispatcher);
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
        }

        private void Start()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            Mouse.OverrideCursor = null;
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Adds 36 degrees, a tenth of a turn, and wraps at 360: 324 + 36 gives 0, so ten 75 ms
            // ticks make one full turn.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            const double offset = Math.PI;
            const double step = Math.PI * 2 / 10.0;

            SetPosition(C0, offset, 0, step);
            SetPosition(C1, offset, 1, step);
            SetPosition(C2, offset, 2, step);
            SetPosition(C3, offset, 3, step);
            SetPosition(C4, offset, 4, step);
            SetPosition(C5, offset, 5, step);
            SetPosition(C6, offset, 6, step);
            SetPosition(C7, offset, 7, step);
            SetPosition(C8, offset, 8, step);
        }

        private void SetPosition(System.Windows.Shapes.Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Places the dot on a radius-50 circle around (50, 50): index 0 gives sin π = 0 and
            // cos π = -1, so Left 50, Top 0; index 5 reaches 2π, so Left 50, Top 100.
            ellipse.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(offset + posOffSet * step) * 50.0);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(offset + posOffSet * step) * 50.0);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }
    }
}
