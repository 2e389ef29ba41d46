/*
 * Byte-sized result codes for a network check, numbered 0x01 to 0x05, with no zero member.
 */
namespace FFXIV_ACT_Plugin.Network
{
    public enum NetworkValidateEnum : byte
    {
        OK = 0x01,
        FirewallRule = 0x02,
        FirewallPermission = 0x03,
        NoDataReceived = 0x04,
        NotAdministrator = 0x05
    }
}
