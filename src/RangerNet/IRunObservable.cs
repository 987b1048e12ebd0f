using System.IO;

namespace RangerNet
{
    /// <summary>
    /// A component whose state NetWorkSend sends for its owner and reads on the other clients.
    /// </summary>
    public interface IRunObservable
    {
        void OnRangerSerializeRead(BinaryReader br);
        void OnRangerSerializePush(BaseLib.NetPacket pack);
        bool IsSendSerialize();
    }
}
