namespace RangerNet
{
    public enum CustomRoomEvent
    {
        None,
        Create,
        Join,
    }
}
