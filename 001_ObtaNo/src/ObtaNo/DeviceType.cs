/*
 * Platform identifiers with explicit values; Flash is 3 and Android is 4.
 */
namespace ObtaNo 
{
    public enum DeviceType
    {
        Any = 0,

        Unity = 1,

        iPhone = 2,

        Android = 4,

        Flash = 3
    }
}
