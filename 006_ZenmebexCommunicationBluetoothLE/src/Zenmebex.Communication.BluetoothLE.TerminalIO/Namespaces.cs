// Namespaces named in usings; nothing in them is used.
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Extension { }
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Misc { }
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.Model { }
