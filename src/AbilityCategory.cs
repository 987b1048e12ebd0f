/*
 * Builds an AbilityCategory from the AbilityCategoryData row with the given ID. It copies the
 * display text and picture name, and casts the stored trigger value to the TriggerScene enum.
 */
using System;
using System.Collections.Generic;

public class AbilityCategory
{

    public int ID;
    public String Title;
    public String Description;
    public String PicName;


    public TriggerScene TriggerScene { get; set; }
    /// <summary>
    /// Entry i describes Params[i] of an Ability. The list is shared with the data row rather than
    /// copied.
    /// </summary>
    public List<ParameterAttribute> ParameterAttributes { get; set; }

    public static AbilityCategory getSingle(int ID)
    {
        AbilityCategoryData abilityCategoryData = GameData.getSingleData<AbilityCategoryData>(ID);
        AbilityCategory singleItem;
        singleItem = new AbilityCategory
        {
            ID = abilityCategoryData.ID,
            Title = abilityCategoryData.Title,
            Description = abilityCategoryData.Description,
            PicName = abilityCategoryData.PicName,
            TriggerScene = (TriggerScene)abilityCategoryData.TriggerScene,
            ParameterAttributes = abilityCategoryData.ParameterAttributes,
        };
        return singleItem;
    }

}
