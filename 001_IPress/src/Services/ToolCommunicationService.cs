using System;
using System.Threading.Tasks;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Logging;
namespace IPress.Services
{
    /// <summary>
    /// Service that maintains connection to tool
    /// </summary>
    public class ToolCommunicationService
    {
        #region EVENTS
        /// <summary>
        /// Called, when tool got disconnected
        /// </summary>
        public event EventHandler ToolDisconnected;

        /// <summary>
        /// Gets called to request a new connection
        /// </summary>
        public event EventHandler ConnectionRequested;

        /// <summary>
        /// Called, when regular operations got completed
        /// </summary>
        public event EventHandler NewOperationCompleted;
        #endregion
        #region PROPS
        /// <summary>
        /// Indicates a connected tool
        /// </summary>
        public bool IsConnected => ConnectedTool != null;

        /// <summary>
        /// Returns the connected tool
        /// </summary>
        public ZenmebexTool ConnectedTool => _connectedTool;
        #endregion
        #region FIELDS
        /// <summary>
        /// Contains connection state
        /// </summary>
        private bool _connecting = false;

        /// <summary>
        /// Instance of connected tool
        /// </summary>
        private ZenmebexTool _connectedTool = null;
        #endregion
        #region CTOR
        /// <summary>
        /// Default ctor
        /// </summary>
        public ToolCommunicationService()
        {
        }
        #endregion
        #region PUBLIC
        /// <summary>
        /// Connects to given tool
        /// </summary>
        /// <param name="toolToConnect">Tool to connect</param>
        public async Task<bool> TryConnectToolAsync(IBluetoothLEDevice toolToConnect)
        {
            // Try to connect three times...
            Result<ZenmebexTool> resultGetTool = await TryConnectToolAsync(toolToConnect, 3);
            // Check if connected successfully
            if (resultGetTool.IsSuccessful())
            {
                // Set tool
                SetConnectedTool(resultGetTool.GetResult());
                // The tool is stored only after a connection succeeded; a failed attempt leaves
                // the previous tool and its event subscriptions unchanged.
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Requests a new tool connection
        /// </summary>
        public void RequestConnection()
        {
            // This only raises the event; the actual connection is left to whoever subscribes.
            ConnectionRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disconnects current connected tool
        /// </summary>
        /// <returns></returns>
        public async Task DisconnectAsync()
        {
            // The finally block clears the tool even when disconnecting throws, so IsConnected
            // reports false either way.
            try
            {
                // Try to disconnect
                await ConnectedTool.DisconnectAsync();
            }
            catch(Exception ex_descr)
            {
                Logger.WriteToLog(ex_descr, LogLevel.Error);
            }
            finally
            {
                // Set no tool
                SetConnectedTool(null);
            }
        }
        #endregion
        #region PRIVATE

        /// <summary>
        /// Sets the connected tool and unsubscribes + subscribes events correct
        /// </summary>
        /// <param name="toolToConnect">Tool to connect</param>
        private void SetConnectedTool(ZenmebexTool toolToConnect)
        {
            // Check if there is already a tool connected
            if(_connectedTool != null)
            {
                // Unsubscribe to events of connected tool
                _connectedTool.OnDisconnected -= ZenmebexTool_OnDisconnected;
                // Unsubscribe before replacing, so a late disconnect event from the old tool
                // cannot clear the newly set tool.
                _connectedTool.OnNewOperationCompleted -= ZenmebexTool_OnNewOperationCompleted;
            }
            // Check is there is a tool
            if(toolToConnect != null)
            {
                // Subscribe to events of tool
                toolToConnect.OnDisconnected += ZenmebexTool_OnDisconnected;
                // Subscriptions are made before the field is set, so IsConnected turns true only
                // once events are wired.
                toolToConnect.OnNewOperationCompleted += ZenmebexTool_OnNewOperationCompleted;
            }
            // There is no tool or a new tool. Change array
            _connectedTool = toolToConnect;
        }
        /// <summary>
        /// Gets called, when tool got disconnected
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Args</param>
        private void ZenmebexTool_OnDisconnected(object sender, EventArgs e)
        {
            // Keep reference to tool
            ZenmebexTool currentConnectedTool = _connectedTool;
            // Remove tool
            SetConnectedTool(null);
            // Check if tool was connected
            if (currentConnectedTool != null)
            {
                // Launch disconnect procedure
                Task.Run(async () =>
                {
                    // This task is never awaited, so errors must be caught and logged here or they
                    // would go unobserved.
                    try
                    {
                        // Disconnect tool
                        await currentConnectedTool.DisconnectAsync();
                    }
                    catch (Exception ex_descr)
                    {
                        Logger.WriteToLog(ex_descr, LogLevel.Error);
                    }
                });
            }
            // Trigger event
            ToolDisconnected?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Gets called, when a new operation was completed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Args</param>
        private void ZenmebexTool_OnNewOperationCompleted(object sender, EventArgs e)
        {
            // Trigger event
            NewOperationCompleted?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Tries to connect tool
        /// </summary>
        /// <param name="toolToConnect">Tool that needs to ge connected</param>
        /// <param name="attempts">Number of attempts until aborting connecting</param>
        /// <returns>State of connection</returns>
        private async Task<Result<ZenmebexTool>> TryConnectToolAsync(IBluetoothLEDevice toolToConnect, int attempts)
        {
            // Loop in order to retry
            for (int i = 0; i < attempts; i++)
            {
                // Attempts follow each other immediately with no delay. Every exception is
                // retried, including a null tool or a running connection. With zero or fewer
                // attempts, an error result is returned without trying.
                try
                {
                    // Try to connect
                    ZenmebexTool connectedTool = await ConnectToolAsync(toolToConnect);
                    // Build result and return it
                    return new Result<ZenmebexTool>()
                        .SetError(false)
                        .SetResult(connectedTool);
                }
                catch (Exception ex_descr)
                {
                    // Each failed attempt is logged; only after all attempts fail does the caller
                    // get an error result.
                    Logger.WriteToLog("Could not connect to tool!", LogLevel.Error);
                    Logger.WriteToLog(ex_descr, LogLevel.Error);
                }
            }
            // Default error result
            return new Result<ZenmebexTool>()
                .SetError(true);
        }
        /// <summary>
        /// Connects the given tool and builds up its tool handler
        /// </summary>
        /// <param name="toolToConnect">Tool to connect</param>
        /// <returns>Connected tool</returns>
        /// <exception cref="InvalidOperationException">Is thrown when connection is already running</exception>
        /// <exception cref="ArgumentNullException">Is thrown when given tool is null</exception>
        /// <exception cref="Exception">Std class for connection errors</exception>
        private async Task<ZenmebexTool> ConnectToolAsync(IBluetoothLEDevice toolToConnect)
        {
            // Check if connection is already running
            if (_connecting)
                throw new InvalidOperationException("Connection is already running!");
            // Check if tool is given
            if (toolToConnect == null)
                throw new ArgumentNullException("Given tool is null!");
            // Notify
            _connecting = true;
            // The flag is set before this try block, so the finally block always clears it, even
            // on failure.
            try
            {
                // Connecting to tool
                Logger.WriteToLog("Connecting tool", LogLevel.Debug);
                // The cast requires the concrete BluetoothLEDevice; any other implementation fails
                // here and is handled like a connection error.
                await BluetoothLEManager.Instance.ConnectAsync((BluetoothLEDevice)toolToConnect);
                Logger.WriteToLog("Connected...", LogLevel.Debug);
                // Connecting terminal io interface
                TerminalIOConnection connection = new TerminalIOConnection(toolToConnect.Connection);
                // Terminal IO must be initialised before the tool handler is built on top of it.
                await connection.Init();
                Logger.WriteToLog("Connected Terminal IO...", LogLevel.Debug);
                // Build up tool handler instance
                ZenmebexTool tool = new ZenmebexRemoteCutter(toolToConnect, connection);
                Logger.WriteToLog("Built Tool Class", LogLevel.Debug);
                // Give back
                return tool;

            }
            catch (Exception ex_descr)
            {
                // After any failure the link is torn down, so the next attempt starts
                // disconnected. Errors from this cleanup are logged and swallowed, so the original
                // exception is the one rethrown.
                Logger.WriteToLog("Error while connecting tool", LogLevel.Debug);
                Logger.WriteToLog(ex_descr, LogLevel.Error);
                // Try to disconnect
                try
                {
                    Logger.WriteToLog("Disconnecting tool", LogLevel.Debug);
                    await BluetoothLEManager.Instance.DisconnectAsync((BluetoothLEDevice)toolToConnect);
                }
                catch(Exception ex_disconnect)
                {
                    Logger.WriteToLog("Error while disconnecting tool after error", LogLevel.Debug);
                    Logger.WriteToLog(ex_disconnect, LogLevel.Error);
                }
                // Propagate error
                throw ex_descr;
            }
            finally
            {
                // Finally notifying
                _connecting = false;
            }
        }
        #endregion
    }
}
