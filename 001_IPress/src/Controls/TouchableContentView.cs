/*
 * A content view that turns touch-down, move and up calls into tap highlighting, a Click event and
 * execution of a bound command. TouchDown marks the tap active and holds a reset event unsignaled
 * for 100 ms, and TouchUp waits on that event before clearing the tap, raising Click and running
 * the command. Setting Command subscribes to its CanExecuteChanged so CanExecute follows the
 * command. While IsTapActive is true and TapBackgroundColor has a value, the background shows that
 * color, and the earlier color returns when the tap ends.
 */
namespace IPress.Controls {
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Xamarin.Forms;

    public class TouchableContentView : ContentView {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchableContentView));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TouchableContentView));

        public static readonly BindableProperty IsTapActiveProperty = BindableProperty.Create(nameof(IsTapActive), typeof(bool), typeof(TouchableContentView), false);
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(TouchableContentView), false);
        public static readonly BindableProperty CanExecuteProperty = BindableProperty.Create(nameof(CanExecute), typeof(bool), typeof(TouchableContentView), false);
        public static readonly BindableProperty TapBackgroundColorProperty = BindableProperty.Create(nameof(TapBackgroundColor), typeof(Color?), typeof(TouchableContentView));

        /// <summary>
        /// Created signaled so a TouchUp with no preceding TouchDown does not block; TouchDown
        /// resets it and sets it again after its delay.
        /// </summary>
        private ManualResetEvent touchDownCompleted;

        private Color? previousBackgroundColor;
        private EventHandler clickHandler;
        private ICommand attachedCommand;

        public event EventHandler Click {
            add {
                EventHandler handler = this.clickHandler;
                EventHandler dst;
                // Retries the compare-exchange until no other thread replaced the delegate between
                // the read and the write, so concurrent subscribers are not lost.
                do {
                    dst = handler;
                    handler = Interlocked.CompareExchange(ref this.clickHandler, dst + value, dst);
                } while (handler != dst);
            }
            remove {
                EventHandler handler = this.clickHandler;
                EventHandler dst;
                do {
                    dst = handler;
                    handler = Interlocked.CompareExchange(ref this.clickHandler, dst - value, dst);
                } while (handler != dst);
            }
        }

        public TouchableContentView() {
            this.touchDownCompleted = new ManualResetEvent(true);
            base.PropertyChanged += this.OnPropertyChanged;
        }

        public ICommand Command {
            get => (ICommand)base.GetValue(CommandProperty);
            set => base.SetValue(CommandProperty, value);
        }

        public object CommandParameter {
            get => base.GetValue(CommandParameterProperty);
            set => base.SetValue(CommandParameterProperty, value);
        }


        public bool IsTapActive {
            get => (bool)base.GetValue(IsTapActiveProperty);
            set {
                base.SetValue(IsTapActiveProperty, value);
                // Without a tap color only the bindable value changes and the background is left
                // alone.
                if (!TapBackgroundColor.HasValue) {
                    return;
                }
                if (value) {
                    // When the background already equals the tap color, previousBackgroundColor is
                    // not overwritten, so setting true twice keeps the original color.
                    if (TapBackgroundColor != base.BackgroundColor) {
                        this.previousBackgroundColor = base.BackgroundColor;
                        base.BackgroundColor = (Color)TapBackgroundColor;
                        return;
                    }
                } else if (this.previousBackgroundColor != null) {
                    base.BackgroundColor = (Color)this.previousBackgroundColor;
                }
            }
        }

        public bool IsActive {
            get => (bool)base.GetValue(IsActiveProperty);
            set => base.SetValue(IsActiveProperty, value);
        }

        public bool CanExecute {
            get => (bool)base.GetValue(CanExecuteProperty);
            set => base.SetValue(CanExecuteProperty, value);
        }

        public Color? TapBackgroundColor {
            get => (Color?)base.GetValue(TapBackgroundColorProperty);
            set => base.SetValue(TapBackgroundColorProperty, value);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == CommandProperty.PropertyName) {
                this.AttachCommand();
            }
        }

        public async Task TouchDown() {
            this.touchDownCompleted.Reset();
            // Highlight shows only when the command can run and the view is not already active.
            this.IsTapActive = (this.CanExecute && !this.IsActive);
            // Keeps the event unsignaled for 100 ms so a quick tap still shows the highlight;
            // TouchUp cannot finish earlier.
            await Task.Delay(100);
            this.touchDownCompleted.Set();
        }

        public async void TouchUp() {
            // Waits on a thread-pool thread rather than the caller's; a touch up 30 ms after touch
            // down waits about 70 ms more.
            await Task.Run(this.WaitForTouchDown);
            this.IsTapActive = false;
            // Click fires whenever the view is not active, even if CanExecute is false; only the
            // command requires CanExecute.
            if (!this.IsActive) {
                this.clickHandler?.Invoke(this, EventArgs.Empty);
                if (this.Command != null && this.CanExecute) {
                    this.ExecuteCommand();
                }
            }
        }

        public void TouchMove(bool isOver) {
            // Sliding the finger off the view (isOver false) clears the highlight, and sliding
            // back restores it if still allowed.
            this.IsTapActive = (isOver && this.CanExecute && !this.IsActive);
        }

        private void AttachCommand() {
            // Unsubscribes from the previously bound command so its CanExecuteChanged no longer
            // updates this view.
            if (this.attachedCommand != null) {
                this.attachedCommand.CanExecuteChanged -= this.OnCommandCanExecuteChanged;
            }
            this.attachedCommand = this.Command;
            if (this.Command != null) {
                this.Command.CanExecuteChanged += this.OnCommandCanExecuteChanged;
                // The view itself is passed as the parameter when CommandParameter is null,
                // matching what ExecuteCommand passes.
                this.CanExecute = this.Command.CanExecute(this.CommandParameter ?? this);
            }
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e) {
            this.CanExecute = this.Command.CanExecute(this.CommandParameter ?? this);
        }

        private bool WaitForTouchDown() {
            return this.touchDownCompleted.WaitOne();
        }

        private void ExecuteCommand() {
            this.Command.Execute(this.CommandParameter ?? this);
        }
    }
}
