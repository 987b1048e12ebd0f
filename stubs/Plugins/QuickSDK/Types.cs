// Stand-in for QuickSDK's data classes (user, pay result, order, role, error).
namespace quicksdk
{
    public class UserInfo
    {
        public string uid;
    }

    public class PayResult
    {
        public string extraParam;
    }

    public class ErrorMsg
    {
        public string errMsg;
    }

    public class OrderInfo
    {
        public string goodsID, goodsName, cpOrderID, extrasParams, quantifier, goodsDesc;
        public double amount, price;
        public int count;
    }

    public class GameRoleInfo
    {
        public string gameRoleBalance, gameRoleID, gameRoleLevel, gameRoleName, partyName, serverID, serverName, vipLevel,
            roleCreateTime, gameRoleGender, gameRolePower, partyId, professionId, profession, partyRoleId, partyRoleName, friendlist;
    }
}
