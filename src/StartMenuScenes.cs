using System;
using BelvoTix;
using UnityEngine;

// The scene and prefab table of the menus: Splash, Loading, Main.
public static partial class Start
{
    static void RegisterMenuScenes()
    {
        Engine.RegisterScene("Splash", () =>
        {
            Obj("UI", null, typeof(SplashUIController));
        });
    }
}
