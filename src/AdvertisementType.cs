/// <summary>
/// 视频 is the same video ad as 幕布
/// </summary>
public enum AdvertisementType
{
    激励视频,
    横幅,
    插屏,
    幕布,
    视频 = 幕布,
}
