/*
 * Loads game tables and localized text from Resources folders chosen by the current language,
 * caching each table by type name, and reads and writes encoded per-type JSON save files in a
 * platform-dependent folder. getAllData fills dataCache lazily and getSingleData scans the cached
 * list, so clearCache must be called after a language switch before the next getAllData can load
 * the new table. initUserData merges hero and rune entries from the TankData and RuneData tables
 * into the saved user data and saves the result through GlobalManager.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


public class GameData  {
    public const bool IS_DUG = false;
    public const string ENCRYPTKEY = "CHANGEME";

    /// <summary>
    /// Keys are Type.ToString() names, such as a namespace-qualified class name; values are the
    /// boxed List&lt;T&gt; that getAllData parsed.
    /// </summary>
    public static Dictionary<string, object> dataCache = new Dictionary<string, object>();
    /// <summary>
    /// Stays null until the first getText call and is filled once, for the language current at that
    /// moment; nothing here resets it.
    /// </summary>
    public static Dictionary<string, string> dicTextData;

    public static string getText(string key)
    {
        string str = string.Empty;

        if (dicTextData == null)
        {
            dicTextData = new Dictionary<string, string>();

            string languageType = GlobalManager.language.ToString();
            TextAsset textasset = Resources.Load<TextAsset>("GameData/" + languageType + "/TextData");   
            // Splits on '\n' only, so with CRLF line endings each stored value keeps its trailing
            // '\r'.
            string[] datas = textasset.text.Split('\n');

            foreach (string line in datas)
            {
                string[] temp = line.Split('|');

                // Lines without a '|' are skipped, and anything after a second '|' is dropped; for
                // "k|v|x" the key is "k" and the value "v".
                if (temp.Length > 1)
                {
                    // A duplicate key makes Add throw, which leaves dicTextData non-null and
                    // partly filled, so later calls do not load the file again.
                    dicTextData.Add(temp[0], temp[1]);
                }
            }
        }

        // TryGetValue sets str to null on a miss, so an unknown key returns null rather than the
        // empty string set above.
        dicTextData.TryGetValue(key, out str);

        return str;
    }

    /// <summary>
    /// 获取所有数据
    /// </summary>
    public static List<T> getAllData<T>()
    {
        Type type = typeof(T);
        object data = null;
        dataCache.TryGetValue(type.ToString(), out data);

        // A cached list, even an empty one, is non-null and is never reloaded here.
        if (data == null)
        {
            string languageType = GlobalManager.language.ToString();
            // With T named TankData the asset path is "GameData/<language>/TankData", with no
            // ".json" suffix.
            string jsonString = Resources.Load<TextAsset>("GameData/" + languageType + "/" + type.ToString()).text;
            data = JsonMapper.ToObject<List<T>>(jsonString);
            dataCache[type.ToString()] = data;
        }

        return data as List<T>;
    }

    /// <summary>
    /// 清除cache缓存 因为是读取多语言表 所以使用时要配合切换清除oldCache
    /// 简而言之 这个方法在选择了新语言后调用 结合 getAllData() 使用（要读取新的本地化文件）
    /// 如果该表是单语言表 也可以使用 但是没有任何必要使用
    /// </summary>
    public static void clearCache<T>()
    {
        Type type = typeof(T);
        dataCache.Remove(type.ToString());
    }

    /// <summary>
    /// 获取单条数据
    /// </summary>
    public static T getSingleData<T>(int ID)
    {
        Type type = typeof(T);
        // T must have a public int property named ID, or the lookup or the unboxing cast below
        // throws.
        System.Reflection.PropertyInfo info = type.GetProperty("ID");

        List<T> listData = getAllData<T>();

        // Linear scan of the cached table; with duplicate IDs the first entry wins.
        foreach (T item in listData)
        {
            int temp = (int)info.GetValue(item, null);

            if (temp == ID )
            {
                return item;
            }
        }

        // For class types this returns null when no entry matches.
        return default(T);
    }

    /// <summary>
    /// 获取系统文件数据
    /// </summary>
    public static T getData<T>()
    {
        Type type = typeof(T);
        string path = getSystemPath() + type.ToString() + ".json";

        if (!File.Exists(path))
        {
            return default(T);
        }

        string enString = File.ReadAllText(path);
        string jsonString = string.Empty;
        // The file must have been written by saveData with the same key, or decoding and parsing
        // will not give valid JSON.
        jsonString = EncryptUtils.symmetry_Decode(enString, ENCRYPTKEY);

        return JsonMapper.ToObject<T>(jsonString);
    }
    /// <summary>
    /// 获取资源文件的数据
    /// </summary>
    public static T getResourcesData<T>()
    {
        // 不需要后缀 json
        Type type = typeof(T);
        // Unlike getAllData, this path has no language folder.
        string path = "GameData/" + type.ToString();

        string jsonString = Resources.Load<TextAsset>(path).text;

        return JsonMapper.ToObject<T>(jsonString);
    }
    /// <summary>
    /// 重置 用户数据
    /// </summary>
    public static void resetUserData()
    {
        // Clears the in-memory copy and deletes the save file, so the next initUserData seeds from
        // the resource default.
        GlobalManager.userData = null;

        string path = getSystemPath() + "UserData.json";

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// 初始化 用户数据
    /// </summary>
    public static void initUserData()
    {
        string path = getSystemPath() + "UserData.json";

        if (!File.Exists(path))
        {
            // First run: the default user data from Resources is saved as is, without the hero and
            // rune merge below.
            UserData data = getResourcesData<UserData>();
            GlobalManager.saveUserData(data);
        }
        else
        {
            UserData userData = GlobalManager.getUserData();

            List<TankData> tankDatas = GameData.getAllData<TankData>();

            foreach (var item in tankDatas)
            {
                // Each TankData ID with no hero entry yet gets one, locked, at level 1, with color
                // 1.
                UserHeroData heroData = userData.Heros.FirstOrDefault(a => a.ID == item.ID);
                if (heroData == null)
                {
                    UserHeroData newHeroData = new UserHeroData();
                    newHeroData.ID = item.ID;
                    newHeroData.CurrentColorID = 1;
                    newHeroData.CurrentDecorations = null;
                    newHeroData.IsUnLocked = false;
                    newHeroData.Level = 1;

                    userData.Heros.Add(newHeroData);
                }
            }

            // Guarantees at least one inner rune list exists.
            if (userData.Runes == null || userData.Runes.Count == 0)
            {
                userData.Runes = new List<List<UserRune>>();
                userData.Runes.Add(new List<UserRune>());
            }

            if (userData.RunesAvaiable == null)
            {
                userData.RunesAvaiable = new List<UserRuneCount>();
            }

            List<RuneData> runeDatas = GameData.getAllData<RuneData>();

            foreach (var item in runeDatas)
            {
                // Each RuneData ID with no available-count entry yet gets one with Count 0.
                UserRuneCount uRune = userData.RunesAvaiable.FirstOrDefault(a => a.RuneID == item.ID);

                if (uRune == null)
                {
                    UserRuneCount newURune = new UserRuneCount();
                    newURune.RuneID = item.ID;
                    newURune.Count = 0;

                    userData.RunesAvaiable.Add(newURune);
                }
            }

            GlobalManager.saveUserData(userData);
        }
    }

	/// <summary>
	/// Works on the given object instead of the save file; unlike the parameterless version it
	/// leaves Level unset, creates the entry with ID 2 unlocked and marked for battle, and sets
	/// IsInited before saving.
	/// </summary>
	public static void initUserData(UserData userData)
	{

		List<TankData> tankDatas = GameData.getAllData<TankData>();

		foreach (var item in tankDatas)
		{
			UserHeroData heroData = userData.Heros.FirstOrDefault(a => a.ID == item.ID);
			if (heroData == null)
			{
				UserHeroData newHeroData = new UserHeroData();
				newHeroData.ID = item.ID;
				newHeroData.CurrentColorID = 1;
				newHeroData.CurrentDecorations = null;
				newHeroData.IsUnLocked = false;

				if (item.ID == 2)
				{
					newHeroData.IsBattle = true;
					newHeroData.IsUnLocked = true;
				}

				userData.Heros.Add(newHeroData);
			}
		}

		if (userData.Runes == null || userData.Runes.Count == 0)
		{
			userData.Runes = new List<List<UserRune>>();
			userData.Runes.Add(new List<UserRune>());
		}

		if (userData.RunesAvaiable == null)
		{
			userData.RunesAvaiable = new List<UserRuneCount>();
		}

		List<RuneData> runeDatas = GameData.getAllData<RuneData>();

		foreach (var item in runeDatas)
		{
			UserRuneCount uRune = userData.RunesAvaiable.FirstOrDefault(a => a.RuneID == item.ID);

			if (uRune == null)
			{
				UserRuneCount newURune = new UserRuneCount();
				newURune.RuneID = item.ID;
				newURune.Count = 0;

				userData.RunesAvaiable.Add(newURune);
			}
		}

		userData.IsInited = true;
		GlobalManager.saveUserData(userData);

	}

    /// <summary>
    /// 存储
    /// </summary>
    public static void saveData<T>(T data)
    {
        Type type = typeof(T);
        // Encodes with the same key getData decodes with and writes to the same type-name path, so
        // saveData<T> and getData<T> read and write the same file.
        string jsonString = JsonMapper.ToJson(data);
        string path = getSystemPath() + type.ToString () + ".json";

        string enString = string.Empty;
        enString = EncryptUtils.symmetry_Encode(jsonString, ENCRYPTKEY);

        FileUtils.writeFile(path, enString);
    }

    /// <summary>
    /// 内部存储目录
    /// PC
    /// </summary>
    public static string getSystemPath()
    {
        // Desktop editors and players store files under Application.dataPath, other platforms
        // under persistentDataPath; both results end in "/" so file names can be appended.
        if (Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Application.dataPath + "/";
        }
        else
        {
            return Application.persistentDataPath + "/";
        }
    }
}
