namespace RangerNet
{
    public enum ErrorCode
    {
        AlreadyInPlatoon = 1,
        PlatoonFull = 2,
        PlatoonNotExist = 3,
    }
}
