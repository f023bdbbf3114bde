/*
 * Two-member int enum for byte order: LittleEndian is 0 and BigEndian is 1.
 */
namespace ObtaNo.Util.Conversion
{
    public enum Endianness : int
    {
        LittleEndian, BigEndian
    }
}
