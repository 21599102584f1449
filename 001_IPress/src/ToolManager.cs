using IPress.Models;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Logging;

namespace IPress
{
    /// <summary>
    /// Manager class for the connection to the tool and some operations with the tool.
    /// </summary>
    public class ToolManager
    {
        // The current connected tool
        private ZenmebexTool _connectedTool = null;

        #region Public properties
        /// <summary>
        /// Get the current connected tool or null if no tool is connected.
        /// </summary>
        public ZenmebexTool ConnectedTool
        {
            get
            {
                // This stays null unless SetConnectedTool assigns it. This class subscribes to no
                // tool events, so the value is not cleared when the tool disconnects.
                return _connectedTool;
            }
        }
        #endregion

        /// <summary>
        /// Constructor for the tool manager
        /// </summary>
        public ToolManager()
        {
        }
        /// <summary>
        /// Set the connected tool
        /// </summary>
        /// <param name="toolToConnect">The tool to set</param>
        private void SetConnectedTool(ZenmebexTool toolToConnect)
        {
            // Save the tool
            _connectedTool = toolToConnect;
        }

        /// <summary>
        /// Discover the connected tool. This function does NOT connect with the tool.
        /// </summary>
        public void DiscoverTools()
        {
            
        }
    }
}
