// Stands in for the [Ignore] marker of the game's LitJson variant; the LitJson package reads no such attribute.
using System;

namespace LitJson
{
    public class IgnoreAttribute : Attribute
    {
    }
}
