/*
 * Builds a random name from fixed lists: a family name and a given name for China, a given and a
 * family name otherwise.
 */
using UnityEngine;

/// <summary>
/// Random player names: a family name and a given name of the country.
/// </summary>
public static class NameUtils
{
    static readonly string[] chinaFamily = { "赵", "钱", "孙", "李", "周", "吴", "郑", "王", "冯", "陈", "刘", "张", "杨", "黄", "林" };
    static readonly string[] chinaGiven = { "伟", "芳", "娜", "敏", "静", "强", "磊", "军", "洋", "勇", "杰", "涛", "明", "超", "平", "刚" };
    static readonly string[] otherFamily = { "Smith", "Brown", "Miller", "Wilson", "Moore", "Taylor", "Clark", "Hall" };
    static readonly string[] otherGiven = { "Jack", "Tom", "Leo", "Max", "Sam", "Ben", "Alex", "Dan" };

    public static string getRandomName(string country)
    {
        // Only the exact string China selects the first lists, family name first. Any other value,
        // null included, gives given name then family name, joined with no space. Random.Range
        // excludes its upper bound, so every index is valid.
        if (country == "China")
        {
            return chinaFamily[Random.Range(0, chinaFamily.Length)] + chinaGiven[Random.Range(0, chinaGiven.Length)];
        }
        return otherGiven[Random.Range(0, otherGiven.Length)] + otherFamily[Random.Range(0, otherFamily.Length)];
    }
}
