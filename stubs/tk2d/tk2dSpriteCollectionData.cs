// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: the sprites of an atlas, by id (index) and name.
// The art is not in the source: like the engine stand-in's blank assets, a collection answers any sprite name,
// adding a blank definition for a name it does not hold yet.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>(spriteDefinitions);
        definitions.Add(new tk2dSpriteDefinition { name = name });
        spriteDefinitions = definitions.ToArray();
        return spriteDefinitions.Length - 1;
    }
}
