namespace SYVERIO.Util
{
    public enum DeviceType
    {
        Android
    }
}
