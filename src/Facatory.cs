/*
 * Chooses the ad back end from GlobalManager.SHOW_AD_ADVERTISEMENTS: 1 gives Channel, 2
 * ExceptionAdver, anything else null.
 */
using UnityEngine;

public class Facatory
{
    public static AdvertisementInterface GetInstence()
    {
        switch (GlobalManager.SHOW_AD_ADVERTISEMENTS)
        {
            case 1:
                return new Channel();
            case 2:
                return new ExceptionAdver();
            default:
                return null;
        }
    }
}
