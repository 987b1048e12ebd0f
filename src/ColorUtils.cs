using UnityEngine;
using System.Globalization;

public class ColorUtils {
    public static Color hexToColor(string hex)
    {
        hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        // Needs at least six hex digits after stripping or Substring throws; "#FF8000" gives 255,
        // 128, 0, alpha 255.
        var r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
        var g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
        var b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if(hex.Length == 8){
            a = byte.Parse(hex.Substring(6,2), NumberStyles.HexNumber);
        }
        return new Color32(r,g,b,a);
    }
}
