/*
 * Connects the game to the QuickSDK channel layer. On the splash scene it registers itself as the
 * SDK listener, and it forwards login, role, payment, logout and exit requests to the SDK. Login
 * success and payment success both pass through PaymentCallbackAcceptance as a "tag|payload"
 * string. That method hands the channel uid to rgsm, or checks the order stored in
 * GlobalManager.CommodityOrder with the server before granting the item. Role reports fill fixed
 * placeholder values for every field except id, name and creation time, while payment cancel and
 * failure only write to the text field t.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using quicksdk;
using UnityEngine.UI;

public class EventHandle : QuickSDKListener
{

    /// <summary>
    /// Receives the channel uid after a successful login; the login branch calls it without a null
    /// check, so it must be assigned.
    /// </summary>
    public RGSdkManager rgsm;


    /// <summary>
    /// Payment cancel and failure messages replace its text, and each Payment call appends to it.
    /// </summary>
    public Text t;

    /// <summary>
    /// Only an instance woken in the scene named Splash registers as the SDK listener and reads the
    /// channel name; instances in other scenes do not register.
    /// </summary>
    void Awake()
    {
        //检查谁的种类
        if ("Splash" == SceneManager.GetActiveScene().name)
        {
            QuickSDK.getInstance().setListener(this);
            // Replaces the default in GlobalManager.releasePlatform; the login branch later passes
            // this value to rgsm.
            GlobalManager.releasePlatform = QuickSDK.getInstance().getConfigValue("ChannelName");

        }
    }

    /// <summary>
    /// 登陆调用
    /// </summary>
    public void Longin()
    {
        // login() only starts the SDK flow, and its outcome arrives through the listener
        // callbacks. The lines below run at once on the locally cached user data.
        QuickSDK.getInstance().login();
        var user = GlobalManager.getUserData();
        // An IsStart of 0 reports game entry with the local user's ID and Name; any other value
        // skips the report.
        if (user.IsStart == 0)
        {
            EnterGame(user.ID.ToString(), user.Name);
        }
    }

    /// <summary>
    /// 创建角色
    /// </summary>
    public void CreatRole(string gameRoleID, string gameRoleName)
    {
        // Only the id and name come from the caller; level 1, server 1, zero balance and VIP are
        // fixed, and the creation time is the current Unix time in seconds.
        GameRoleInfo role = new GameRoleInfo();
        {
            role.gameRoleBalance = "0";
            //角色ID
            role.gameRoleID = gameRoleID;
            //角色等级
            role.gameRoleLevel = "1";
            //角色名字
            role.gameRoleName = gameRoleName;
            //公会名字
            role.partyName = "无";
            //服务器id
            role.serverID = "1";
            //服务器名字
            role.serverName = "服务器1";
            //角色VIP等级
            role.vipLevel = "0";
            //角色创建时间
            role.roleCreateTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();

            // The remaining fields are placeholders too, with the text 无 filling every name-like
            // field.
            role.gameRoleGender = "无"; //性别
            role.gameRolePower = "0"; //角色战力
            role.partyId = "0"; //公会id
            role.professionId = "0"; //职业Id
            role.profession = "无"; //职业
            role.partyRoleId = "0"; //角色公会ID
            role.partyRoleName = "无"; //角色公会名
            role.friendlist = "无"; //社交关系
        };
        // Hands the filled role to the SDK's creation report; nothing here checks or stores a
        // result.
        QuickSDK.getInstance().createRole(role);
    }

    /// <summary>
    /// 每当进入游戏(每当玩家选择或切换角色都触发此方法)
    /// </summary>
    public void EnterGame(string gameRoleID, string gameRoleName)
    {
        // Built exactly like CreatRole's role, including a fresh creation time, so each call
        // reports the current moment as the creation time.
        GameRoleInfo role = new GameRoleInfo();
        {
            role.gameRoleBalance = "0";
            //角色ID
            role.gameRoleID = gameRoleID;
            //角色等级
            role.gameRoleLevel = "1";
            //角色名字
            role.gameRoleName = gameRoleName;
            //公会名字
            role.partyName = "无";
            //服务器id
            role.serverID = "1";
            //服务器名字
            role.serverName = "服务器1";
            //角色VIP等级
            role.vipLevel = "0";
            //角色创建时间
            role.roleCreateTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();

            role.gameRoleGender = "无"; //性别
            role.gameRolePower = "0"; //角色战力
            role.partyId = "0"; //公会id
            role.professionId = "0"; //职业Id
            role.profession = "无"; //职业
            role.partyRoleId = "0"; //角色公会ID
            role.partyRoleName = "无"; //角色公会名
            role.friendlist = "无"; //社交关系
        };



        // Longin reaches this directly when the cached user has IsStart 0.
        QuickSDK.getInstance().enterGame(role);

    }

    /// <summary>
    /// 更新角色信息
    /// </summary>
    public void UpdateRole(string gameRoleID, string gameRoleName)
    {
        // Same placeholder role as EnterGame, so only id and name can differ between updates.
        GameRoleInfo role = new GameRoleInfo();
        {
            role.gameRoleBalance = "0";
            //角色ID
            role.gameRoleID = gameRoleID;
            //角色等级
            role.gameRoleLevel = "1";
            //角色名字
            role.gameRoleName = gameRoleName;
            //公会名字
            role.partyName = "无";
            //服务器id
            role.serverID = "1";
            //服务器名字
            role.serverName = "服务器1";
            //角色VIP等级
            role.vipLevel = "0";
            //角色创建时间
            role.roleCreateTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();

            role.gameRoleGender = "无"; //性别
            role.gameRolePower = "0"; //角色战力
            role.partyId = "0"; //公会id
            role.professionId = "0"; //职业Id
            role.profession = "无"; //职业
            role.partyRoleId = "0"; //角色公会ID
            role.partyRoleName = "无"; //角色公会名
            role.friendlist = "无"; //社交关系
        };

        QuickSDK.getInstance().updateRole(role);

    }

    /// <summary>
    /// Starts a channel payment for one unit of goodsID, tagged with cpOrderID; the outcome comes
    /// back through onPaySuccess, onPayCancel or onPayFailed.
    /// </summary>
    public void Payment(string goodsID, string goodsName,
        double amount, string cpOrderID, string gameID, string gameRoleName)
    {

        OrderInfo order = new OrderInfo();
        GameRoleInfo role = new GameRoleInfo();

        {

            //Cp订单号，订单的唯一标
            //渠道在支付成功的回调会返回此字段，方便CP识别订单
            order.goodsID = goodsID;
            // 商品名称
            order.goodsName = goodsName;
            //商品单价,单位元
            order.amount = amount;
            //购买商品数量，道具数量，如果没有数量填写1
            order.count = 1;
            //设置CP的订单号
            order.cpOrderID = cpOrderID;
            //米大师渠道专用币种和金额相关设置--非米大师支付渠道，以下参数无意义
            //透传字符串商户后台可以通过此参数制定游戏订单规则
            order.extrasParams = "无";
            //商品单价
            //米大师-元宝兑换比率
            order.price = 0.10000000149011612;
            //道具单位如(个)
            order.quantifier = "个";
            //以下为选填,推荐填写
            //商品的描述，显示在支付界面
            order.goodsDesc = "无";

        };

        {
            //角色余额
            role.gameRoleBalance = "0";
            //角色ID
            role.gameRoleID = gameID;
            //角色等级
            role.gameRoleLevel = "1";
            //角色名字
            role.gameRoleName = gameRoleName;
            //公会名字
            role.partyName = "无";
            //服务器ID
            role.serverID = "1";
            //服务器名字
            role.serverName = "服务器1";
            //角色VIP等级
            role.vipLevel = "0";

            // Convert.ToInt64 rounds the span since the Unix epoch to whole seconds, so 1.6 s
            // becomes "2". Unlike the role reports, this role leaves the gender, power, party and
            // profession fields unset.
            role.roleCreateTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();

        };


        // Nothing is granted here; granting happens only in the success callback after a server
        // check.
        QuickSDK.getInstance().pay(order, role);
        // Appends with no separator, so id 42 and name tank show as 42tank.
        t.text += gameID + gameRoleName;
    }

    public void Logout()
    {

        // The matching onLogoutSuccess callback is empty, so this class resets no game state on
        // logout.
        QuickSDK.getInstance().logout();//个个渠道方的注销有烦烦
    }

    public void ExitGem()
    {

        // Channels that supply their own exit dialog get it through exit(); otherwise the
        // application quits directly.
        if (QuickSDK.getInstance().isChannelHasExitDialog())
            QuickSDK.getInstance().exit();
        else
            Application.Quit();
    }



    /// <summary>
    /// 状态的支付回调
    /// </summary>
    public void PaymentCallbackAcceptance(string message)
    {


        // string.Split returns at least one element for a non-null message, so the guard below
        // does not fire, and a message without '|' yields just the tag.
        string[] s = message.Split('|');
        if (s == null || s.Length <= 0)
            return;
        string s1 = s[0];
        // The tags are the status words built by the callbacks below; an unknown tag matches no
        // case and nothing happens.
        switch (s1)
        {
            case "登陆成功":
                // A successful channel login marks WeChat as not installed before handing the uid
                // and platform to rgsm.
                GlobalManager.isWechatInstalled = false;
                // s[1] is the uid from onLoginSuccess; a uid containing '|' would be cut at its
                // first bar.
                rgsm.onGetChannelCode(s[1], GlobalManager.releasePlatform);
                break;
            case "支付成功":
                {
                    // The payload after the bar is ignored. The order checked with the server is
                    // the one in GlobalManager.CommodityOrder, so that field must be set before
                    // pay() is called.
                    var response = ApiManager.GetOrderResult(GlobalManager.CommodityOrder);
                    if (response != null && response.Result)
                    {
                        // Requires a Purchaser in the open scene; its MiGuBuySuccess grants the
                        // stored CommodityID.
                        Purchaser purchaser = GameObject.FindObjectOfType<Purchaser>();
                        purchaser.MiGuBuySuccess(GlobalManager.CommodityID);
                        // Logs the purchase with the analytics SDK using the stored commodity name
                        // and price.
                        Umeng.GA.Pay(GlobalManager.CommodityPrice, Umeng.GA.PaySource.其他, GlobalManager.CommodityName, 1, GlobalManager.CommodityPrice);
                    }
                    else
                    {
                        // Shown when the server does not confirm an order the SDK reported as
                        // paid; the tip carries the order id.
                        TipsManager.Show("支付失败+" + GlobalManager.CommodityOrder);
                    }
                    break;
                }
            // These tags are accepted but do nothing; cancel and failure feedback is written to t
            // by their own callbacks, which do not route through here.
            case "支付失败":
                break;
            case "支付取消":
                break;
            case "运营商支付":
                break;

        }
    }
    /// <summary>
    /// SDK初始化成功
    /// </summary>
    public override void onInitSuccess()
    {

    }

    /// <summary>
    /// SDK初始化失败
    /// </summary>
    public override void onInitFailed(ErrorMsg errMsg)
    {

    }

    /// <summary>
    /// 登录成功的回调
    /// </summary>
    /// <param name="userInfo">User info.</param>
    public override void onLoginSuccess(UserInfo userInfo)
    {
        // Sends login success through the shared dispatcher with the uid as payload.
        PaymentCallbackAcceptance("登陆成功|" + userInfo.uid);
    }

    /// <summary>
    /// 登录失败的回调
    /// </summary>
    /// <param name="errMsg">Err message.</param>
    public override void onLoginFailed(ErrorMsg errMsg)
    {

    }

    /// <summary>
    /// 切换账号成功的回调
    /// </summary>
    /// <param name="userInfo">User info.</param>
    public override void onSwitchAccountSuccess(UserInfo userInfo)
    {

    }

    /// <summary>
    /// 登出成功，游戏这个时候需要关闭会有游戏内报储存的这里面做界面归1的删除的处理
    /// </summary>
    public override void onLogoutSuccess()
    {

    }


    /// <summary>
    /// 支付成功的回调
    /// </summary>
    /// <param name="payResult">Pay result.</param>
    public override void onPaySuccess(PayResult payResult)
    {
        // extraParam only fills the payload slot; the success branch does not read it.
        PaymentCallbackAcceptance("支付成功|" + payResult.extraParam);
    }

    /// <summary>
    /// 支付取消的回调
    /// </summary>
    /// <param name="payResult">Pay result.</param>
    public override void onPayCancel(PayResult payResult)
    {
        // Replaces the debug text rather than appending to it.
        t.text = "支付取消的回调" + payResult.extraParam;
    }

    /// <summary>
    /// 支付失败的回调
    /// </summary>
    /// <param name="payResult">Pay result.</param>
    public override void onPayFailed(PayResult payResult)
    {
        t.text = "支付失败的回调" + payResult.extraParam;
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public override void onExitSuccess()
    {
        // Closes the game through the SDK once the channel reports a successful exit.
        QuickSDK.getInstance().exitGame();

    }
}
