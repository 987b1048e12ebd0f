/// <summary>
/// An ad platform as AdsMain drives it (Facatory picks one): init, cache, play and close of the
/// banner, interstitial and video ads.
/// </summary>
public interface AdvertisementInterface
{
    void InitAdvertisement();
    void InitAdvertisementBanner();
    void InitAdvertisementInter();
    void InitAdvertisementVideo();
    void CacheAdvertisementBanner();
    void CacheAdvertisementInter();
    void CacheAdvertisementVideo();
    void PlayAdvertisementBanner();
    void PlayAdvertisementInter();
    void PlayAdvertisementVideo();
    void ClosAdvertisementBanner();
    void ClosAdvertisementInter();
    void ClosAdvertisementVideo();
}
