/*
 * Receives "type|payload" strings from the native Android side, shows the raw message in text t,
 * and dispatches on the type. On login success it forwards the channel code, and on payment
 * success it verifies the order with ApiManager before granting the item and recording the
 * purchase with Umeng analytics. The other methods call static methods on the native MainActivity
 * class to start login or payment, or quit the app.
 */
using UnityEngine;
using BelvoTix;
using UnityEngine.UI;
using GemTD_API.Communication.Response;

public class PaymentCallback : MonoBehaviour
{
    public Text t;
    public MainUIController muc;
    public RGSdkManager rgsm;

    static ConfirmHandleDelegate ww; //确认

    void Start()
    {
    }

    //支付回调
    public void PaymentCallbackAcceptance(string message)
    {
        t.text = message;
        // The first field selects the case; only the login case reads the second field, so a login
        // message without a "|" would throw on split[1].
        string[] split = message.Split('|');
        if (split != null && split.Length > 0)
        {
            string type = split[0];
            switch (type)
            {
                case "登陆成功":
                    {
                        // After this, Payment and OPPOLoing take the native path instead of the
                        // confirm panel.
                        GlobalManager.isWechatInstalled = false;
                        
                        rgsm.onGetChannelCode(split[1], GlobalManager.releasePlatform);
                        break;
                    }
                case "支付成功":
                    {
                        // The payment is treated as successful only when the order check returns a
                        // non-null response with Result true.
                        ResponseBase r = ApiManager.GetOrderResult(GlobalManager.CommodityOrder);
                        if (r != null && r.Result)
                        {
                            t.text = message + r.Result;
                            // Grants the purchased commodity through the first Purchaser found in
                            // the scene.
                            Purchaser p = FindObjectOfType<Purchaser>();
                            p.MiGuBuySuccess(GlobalManager.CommodityID);
                            Umeng.GA.Buy(GlobalManager.CommodityName,1, GlobalManager.CommodityPrice); //计费点
                        }
                        else
                        {
                            if (r != null)
                            {
                                t.text = message + r.Result;
                            }
                            else
                            {
                                t.text = message + "Null";
                            }
                            TipsManager.Show("支付失败",null);
                        }

                        break;
                    }
                // Failure, cancel and carrier messages only update the text shown above.
                case "支付失败":
                    {
                        break;
                    }
                case "支付取消":
                    {
                        break;
                    }
                case "运营商支付":
                    {
                        break;
                    }
                default: break;
            }
        }

    }

    //OppPO登录
    public void OPPOLoing()
    {
        // Calls the native lodingGame only while the flag is false; LOding below calls it without
        // this check.
        if (!GlobalManager.isWechatInstalled)
        {
            AndroidJavaClass jlass = new AndroidJavaClass("com.zalnevia.jdzj.dorteren.MainActivity");
            jlass.CallStatic("lodingGame");
        }
    }

    //小米登录
    public void LOding()
    {
        AndroidJavaClass jlass = new AndroidJavaClass("com.zalnevia.jdzj.dorteren.MainActivity");
        jlass.CallStatic("lodingGame");
    }

    //支付
    public void Payment()
    {
        if (!GlobalManager.isWechatInstalled)
        {
            // The native payment is started only on Android, with the price passed as a string
            // together with the name and order.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jlass = new AndroidJavaClass("com.zalnevia.jdzj.dorteren.MainActivity");
                jlass.CallStatic("paymentGem", GlobalManager.CommodityPrice.ToString(),
                    GlobalManager.CommodityName, GlobalManager.CommodityOrder);
            }
        }
        else
        {
            // Confirming goes to the bind screen through muc; cancelling does nothing.
            TipsUtils.ShowConifrmPanel("支付前请先登陆!", ()=> {
                muc.GotoBindWechat();
            },()=> {
            });
        }
    }

    //退出
    public void SignOut()
    {
        Application.Quit();
    }

}
