namespace RangerNet
{
    public enum CustomTarget
    {
        All,
        Othter,
    }
}
