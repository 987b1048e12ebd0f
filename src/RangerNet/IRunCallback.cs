namespace RangerNet
{
    /// <summary>
    /// Server events that NetWorkSend hands to the callback on the NetManager (RangerNetCallback).
    /// </summary>
    public interface IRunCallback
    {
        void OnConnect();
        void OnError();
        void OnCampChanged(string userID);
        void OnLevelRoom(string userID);
        void OnMasterSwitch();
        void OnJoinCustomRoom();
        void OnJoinMatchCustomRoom();
        void OnNewPlayerJoinMatchCustomRoom(string userID);
        void OnReceiveMatchInvite(object[] param);
        void OnReceiveFriendMessageNotify();
        void OnJoinRoomError(ErrorCode errCode);
        void OnPropertiesChange(PropertiesChangedTarget target);
        void OnPlayerPropertiesChange(string userID);
        void OnAskFriendListState();
        void OnLeaveQueue();
    }
}
