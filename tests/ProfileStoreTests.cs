/*
 * Drives the profile store on a fresh World each time, with an empty save folder. A profile built
 * from the bundled resources is saved, then read back. A tank row and a text are looked up. An
 * older save with hero 5 and rune 5 taken out is saved, and then initUserData must add both back
 * at their starting values.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The profile store: the encrypted save, the data tables and texts, an old save backfilled.
public class ProfileStoreTests
{
    [Fact]
    public void SavedProfileIsEncryptedAndReadsBack()
    {
        World.Begin();
        UserData user = GameData.getResourcesData<UserData>();
        user.Name = "坦克手";
        user.Gold = 1234;
        GameData.saveData(user);

        string file = Directory.GetFiles(Application.persistentDataPath, "*UserData.json")[0];
        // The gold value 1234 must not show up in the file's raw text, so the stored bytes are not
        // the plain profile.
        Assert.DoesNotContain("1234", File.ReadAllText(file));
        UserData back = GameData.getData<UserData>();
        Assert.Equal("坦克手", back.Name);
        Assert.Equal(1234, back.Gold);
        Assert.Equal(user.Heros.Count, back.Heros.Count);
    }

    [Fact]
    public void TablesAndTextsLoadFromTheLanguageFolder()
    {
        World.Begin();
        Assert.Equal(2, GameData.getSingleData<TankData>(2).ID);
        Assert.False(string.IsNullOrEmpty(GameData.getText("92")));
    }

    [Fact]
    public void AnOldSaveGetsTheNewTanksAndRunesBackfilled()
    {
        World.Begin();
        UserData user = GameData.getResourcesData<UserData>();
        user.Heros.RemoveAll(h => h.ID == 5);
        user.RunesAvaiable.RemoveAll(r => r.RuneID == 5);
        // Runes is set to null, not emptied, so the backfill has to build the list anew;
        // afterwards exactly one entry is expected.
        user.Runes = null;
        GameData.saveData(user);

        GameData.initUserData();
        UserData back = GameData.getData<UserData>();
        UserHeroData tank = back.Heros.Single(h => h.ID == 5);
        Assert.False(tank.IsUnLocked);
        Assert.Equal(1, tank.Level);
        Assert.Equal(0, back.RunesAvaiable.Single(r => r.RuneID == 5).Count);
        Assert.Single(back.Runes);
    }
}
