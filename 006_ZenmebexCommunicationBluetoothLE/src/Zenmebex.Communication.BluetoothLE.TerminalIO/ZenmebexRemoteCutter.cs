/*
 * Runs a real-time session with a Bluetooth LE cutter tool. A background task keeps requesting
 * real-time mode, and once the tool accepts, it polls by resending a control word that carries the
 * action most recently set by the caller. StartRealTimeMode and ExitRealTimeMode launch tasks
 * without awaiting them, while SetControlWordActionType only changes a shared field that the
 * polling loop reads on each pass. Clearing the shared continue flag ends both loops. A service
 * mode command then follows, and OnRealTimeModeLeft is raised. Failures are logged and counted
 * rather than passed to callers.
 */
using System;
using System.Threading.Tasks;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public class ZenmebexRemoteCutter : ZenmebexTool
    {
        private int _errorCount;
        /// <summary>
        /// Counts passes of the entry loop since the last accepted entry. It is reset to 0 on
        /// acceptance but incremented at the end of that same pass, so it reads 1 after a session
        /// ends.
        /// </summary>
        private int _realTimeModeReadErrorCount;

        /// <summary>
        /// When the entry counter reaches this value the entry loop stops. For example, three
        /// failed requests in a row give counts 1, 2, 3, and the third stops the loop.
        /// </summary>
        private readonly int _maxRealtimeReadErrorCount = 3;
        /// <summary>
        /// Passed as the timeout argument of each control word send, in the position where the
        /// other sends pass the default command timeout.
        /// </summary>
        private readonly int _deltaReadIntervalForErrorState = 250;

        /// <summary>
        /// Shared between callers and the polling loop, which copies it into the control word
        /// command on every pass.
        /// </summary>
        private ZenmebexToolCommandControlWord.ActionType _actionTypeToApply;
        private bool _isInRealTimeMode;
        private bool _continueRealTimeMode;

        public ZenmebexRemoteCutter(IBluetoothLEDevice device, TerminalIOConnection connection) : base(device, connection)
        {
            // Starting at Stop means the first control word of a session carries Stop unless
            // SetControlWordActionType is called before it is sent.
            _actionTypeToApply = ZenmebexToolCommandControlWord.ActionType.Stop;
        }

        public event EventHandler OnRealTimeModeEntered;

        public event EventHandler<string> OnRealTimeModeLeft;

        public bool IsInRealTimeMode
        {
            get { return _isInRealTimeMode; }
        }

        private void SetIsInRealtimeMode(bool newMode)
        {
            _isInRealTimeMode = newMode;
        }

        public bool ContinueRealTimeMode
        {
            get { return _continueRealTimeMode; }
        }

        private void SetContinueRealtimeMode(bool newContinue)
        {
            _continueRealTimeMode = newContinue;
        }

        /// <summary>
        ///     Starts the realtime mode.
        /// </summary>
        public void StartRealTimeMode()
        {
            // Reset before the task starts, so an action left over from an earlier session is not
            // sent.
            _actionTypeToApply = ZenmebexToolCommandControlWord.ActionType.Stop;
            // The task is not awaited, so the InvalidOperationException thrown while already in
            // real-time mode stays in the discarded task and never reaches the caller.
            Task.Run(async () => await StartRealTimeModeAsync());
        }

        /// <summary>
        ///     Request to stop the real-time mode.
        /// </summary>
        public void ExitRealTimeMode()
        {
            // The stop task clears the continue flag, and the running loops stop at their next
            // condition check.
            Task.Run(async () => await StopRealTimeModeAsync());

            _actionTypeToApply = ZenmebexToolCommandControlWord.ActionType.Stop;
        }

        /// <summary>
        ///     Starts the real-time mode. This runs in another task
        /// </summary>
        /// <returns></returns>
        private async Task StartRealTimeModeAsync()
        {
            if (IsInRealTimeMode)
            {
                throw new InvalidOperationException("Realtime Mode is still running, you've to stop it first.");
            }

            _realTimeModeReadErrorCount = 0;

            SetContinueRealtimeMode(true);
            while (ContinueRealTimeMode)
            {
                await Task.Delay(250);
                Logger.WriteToLog("Trying to enter realtime mode.", LogLevel.Information);

                ZenmebexToolResponseRealtimeMode realtimeResponse = null;

                try
                {
                    realtimeResponse =
                        await SendCommandAsync(new ZenmebexToolCommandRealtimeMode(), Constants.DefaultZenmebexCommandTimeout);

                    // On acceptance, StartRealTimeModeDataReadAsync holds this pass until the
                    // session ends, and the pass then falls through to the counter increment
                    // below.
                    if (realtimeResponse.Success)
                    {
                        _realTimeModeReadErrorCount = 0;
                        Logger.WriteToLog("Realtime Mode entered", LogLevel.Information);

                        SetIsInRealtimeMode(true);
                        OnRealTimeModeEntered?.Invoke(this, new EventArgs());

                        await StartRealTimeModeDataReadAsync();
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteToLog("Exception when entering realtime mode, retry.", LogLevel.Warning);
                    Logger.WriteToLog(e, LogLevel.Error);
                }

                // Incremented after a failed reply, after an exception and after a finished
                // session alike.
                _realTimeModeReadErrorCount = _realTimeModeReadErrorCount + 1;

                if (_realTimeModeReadErrorCount >= _maxRealtimeReadErrorCount)
                {
                    SetContinueRealtimeMode(false);
                }

                Logger.WriteToLog(
                    String.Format(
                        "Errors entering realtime Mode = {0}, stop requested = {1}",
                        _realTimeModeReadErrorCount, ContinueRealTimeMode), LogLevel.Information);
            }

            // Sent here even if ExitRealTimeMode already sent a service mode command.
            await StopRealTimeModeAsync();

            OnRealTimeModeLeft?.Invoke(this, String.Empty);
        }

        private async Task StopRealTimeModeAsync()
        {
            // Cleared before the send, so the loops stop even if the service mode command throws.
            SetContinueRealtimeMode(false);

            // services command is sended as a last command, when not in controlword readtimeout!
            try
            {
                await SendCommandAsync(new ZenmebexToolCommandServiceMode(), Constants.DefaultZenmebexCommandTimeout);
            }
            catch (Exception exc)
            {
                Logger.WriteToLog("Exiting service mode failed.", LogLevel.Information);
                Logger.WriteToLog(exc, LogLevel.Error);
            }
        }

        /// <summary>
        ///     Real-time mode talk on bluetooth.
        ///     This must run as long as possible, so that cutting commands must also return,
        ///     without successful connection on middle.
        /// </summary>
        private async Task StartRealTimeModeDataReadAsync()
        {
            _errorCount = 0;
            var controlWordCommand = new ZenmebexToolCommandControlWord();
            // An exit request clears the first flag; the tool's reply or repeated errors clear the
            // second.
            while (ContinueRealTimeMode && IsInRealTimeMode)
            {
                controlWordCommand.Action = _actionTypeToApply;

                Logger.WriteToLog(String.Format("Sending command change to Control Word = {0}", controlWordCommand.Action),
                    LogLevel.Information);
                try
                {
                    var response = await SendCommandAsync(controlWordCommand, _deltaReadIntervalForErrorState);
                    Logger.WriteToLog(
                        String.Format("In real time mode = {0}", response.IsInRealtimeMode),
                        LogLevel.Information);

                    // When the tool reports it has left real-time mode, this loop ends and the
                    // outer entry loop tries again.
                    if (!response.IsInRealtimeMode)
                    {
                        SetIsInRealtimeMode(false);
                        break;
                    }
                }
                catch (Exception e)
                {
                    // This count is never reset on success, so it totals errors over the whole
                    // session rather than counting consecutive ones.
                    _errorCount = _errorCount + 1;
                    Logger.WriteToLog(String.Format("Exception on realtime mode read. ({0})",
                        _errorCount), LogLevel.Warning);
                    Logger.WriteToLog(e, LogLevel.Error);

                    // For example, errors 1 and 2 are only logged, error 3 sends max credits and
                    // waits 250 ms, and error 4 ends the session.
                    if (_errorCount > 2)
                    {
                        try
                        {
                            _connection.SendMaxCredits();
                            await Task.Delay(250);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (_errorCount > 3)
                    {
                        // something went wrong...
                        SetIsInRealtimeMode(false);
                        break;
                    }
                }
            }

            // Clears the flag on every way out, including a cleared continue flag.
            SetIsInRealtimeMode(false);
        }

        /// <summary>
        ///     Sets the control word to apply.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void SetControlWordActionType(ZenmebexToolCommandControlWord.ActionType newState)
        {
            // The value is not checked and takes effect on the polling loop's next send.
            _actionTypeToApply = newState;
        }
    }
}
