/*
 * Implements AdvertisementInterface with empty bodies throughout, so when Facatory picks it for
 * setting 1, every request routed through AdsMain returns at once without showing or closing any
 * ad.
 */
using UnityEngine;

public class Channel : AdvertisementInterface
{
    public void CacheAdvertisementBanner()
    {

    }

    public void CacheAdvertisementInter()
    {

    }

    public void CacheAdvertisementVideo()
    {

    }

    public void ClosAdvertisementBanner()
    {
    }

    public void ClosAdvertisementInter()
    {

    }

    public void ClosAdvertisementVideo()
    {

    }

    public void InitAdvertisement()
    {

    }
    public void InitAdvertisementBanner()
    {

    }

    public void InitAdvertisementInter()
    {

    }

    public void InitAdvertisementVideo()
    {

    }

    public void PlayAdvertisementBanner()
    {
    }

    public void PlayAdvertisementInter()
    {
    }

    public void PlayAdvertisementVideo()
    {
    }
}
