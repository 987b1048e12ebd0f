namespace RangerNet
{
    public enum ViewCategory
    {
        Player,
        Scene,
    }
}
