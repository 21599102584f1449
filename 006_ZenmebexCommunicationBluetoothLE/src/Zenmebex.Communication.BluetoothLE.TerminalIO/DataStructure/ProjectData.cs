/*
 * Holds a 414-byte project record: two flag bytes, a 4-byte starting crimp count, start and end
 * date and time in 6 bytes each, four 32-byte text fields and a 256-byte remark.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct ProjectData
    {
        public byte Valid;
        public byte ProjectEnabled;
        [FieldSize(4)]
        public byte[] ProjectCrimpcountStart;
        [FieldSize(6)]
        public byte[] DateProjectStart;
        [FieldSize(6)]
        public byte[] TimeProjectStart;
        [FieldSize(6)]
        public byte[] DateProjectEnd;
        [FieldSize(6)]
        public byte[] TimeProjectEnd;
        [FieldSize(32)]
        public byte[] ProjectName;
        [FieldSize(32)]
        public byte[] ProjectClient;
        [FieldSize(32)]
        public byte[] ProjectCompany;
        [FieldSize(32)]
        public byte[] ProjectOperator;
        [FieldSize(256)]
        public byte[] ProjectRemark;
    }
}
