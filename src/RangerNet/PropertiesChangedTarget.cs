namespace RangerNet
{
    public enum PropertiesChangedTarget
    {
        Room,
        Player,
    }
}
