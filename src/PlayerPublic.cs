/*
 * Keeps one shared roster of playable characters plus the team colours, head visuals, accessories
 * and textures that every player draws from. The first instance to run Instantiate becomes the
 * static playerPublic, destroys any earlier instance's object and builds a name lookup for head
 * visual prefabs. Characters are written to XML and read back through the InportC mirror, where
 * each texture is stored as an index into allPlayerTextures. The save and load paths therefore
 * depend on FindAllTextures having built that list in the same order on both sides.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.IO;

//The following things are the same for every player in the game.
//This is where we keep track of the team colors, the players, 
//the setup in themes and each skin, which jerseys with what colors and such.
public class PlayerPublic : MonoBehaviour
{
    /// <summary>
    /// Static singleton set by Instantiate; GetCharacterIndex also reads the roster through it
    /// rather than through the instance it is called on.
    /// </summary>
    public static PlayerPublic playerPublic;
    public GameObject oilFootprint;
    /// <summary>
    /// Makes Instantiate run only once per instance, whether it is reached from Awake or called
    /// directly before Awake.
    /// </summary>
    bool instantiated;

    void Awake()
    {
        Instantiate();
    }

    public void Instantiate()
    {
        if (instantiated)
        {
            return;
        }
        // An earlier instance is replaced: its whole GameObject is destroyed and this object is
        // moved under the GameManager's parent transform.
        if (playerPublic)
        {
            Destroy(playerPublic.gameObject);
            transform.parent = GameManager.gameManager.transform.parent;
        }
        instantiated = true;
        playerPublic = this;

        // The lookup is built only here, so prefabs added to headVisualsList afterwards are not
        // found by GetHeadVisualPrefab.
        CreateDictionary();
    }



    //This is where we keep the list of all playable characters in the game
    public List<Character> characters = new List<Character>();

    //This is where we have to set up all our team colors, how they look in the options
    //cause that's where the player will see how to choose a team color (which one etc)
    public List<Color> controllerColors = new List<Color>();
    public List<Color> clothesColorTeam = new List<Color>();
    public List<string> teamColors = new List<string>();
    public List<Texture2D> teamColorsTextures = new List<Texture2D>();

    public List<Color> teamFakeBallColors = new List<Color>();

   
    public List<GameObject> accessoryList = new List<GameObject>();
    public List<GameObject> headVisualsList = new List<GameObject>();
    public List<Texture2D> decalTextures = new List<Texture2D>();

    public Color noDialogColor = Color.white;

    //This is where we put every single player texture/clothes/skin
    //Everything we have for the opponents to select
    public List<Texture2D> allPlayerTextures = new List<Texture2D>();

    Dictionary<string, GameObject> headVisualDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Keys prefabs by their object name. Null entries are skipped, and with duplicate names the
    /// first entry in the list wins.
    /// </summary>
    void CreateDictionary()
    {
        headVisualDictionary = new Dictionary<string, GameObject>();

        for (int i = 0; i < headVisualsList.Count; i++)
        {
            if (headVisualsList[i] && !headVisualDictionary.ContainsKey(headVisualsList[i].name))
            {
                headVisualDictionary.Add(headVisualsList[i].name, headVisualsList[i]);
            }
        }
    }

    /// <summary>
    /// Uses the dictionary indexer, so a name that is not in the lookup throws KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    public GameObject GetHeadVisualPrefab(string s)
    {
        return headVisualDictionary[s];
    }

    /// <summary>
    /// Rebuilds the list without duplicates. Per character it adds uniqueClothes, then uniqueNude,
    /// then teamClothes, then teamNude. The saved XML stores positions in this list, so the order
    /// must match between saving and loading. Example: if two characters share texture T, the first
    /// adds T at index 0 and the second skips it, so both save index 0.
    /// </summary>
    public void FindAllTextures()
    {
        allPlayerTextures = new List<Texture2D>();
        for(int i=0; i < characters.Count; i++)
        {
            if (characters[i].uniqueClothes && !allPlayerTextures.Contains(characters[i].uniqueClothes))
            {
                allPlayerTextures.Add(characters[i].uniqueClothes);
            }
            if (characters[i].uniqueNude && !allPlayerTextures.Contains(characters[i].uniqueNude))
            {
                allPlayerTextures.Add(characters[i].uniqueNude);
            }

            
            for (int t = 0; t < characters[i].teamClothes.Count; t++)
            {
                if (characters[i].teamClothes[t] && !allPlayerTextures.Contains(characters[i].teamClothes[t]))
                {
                    allPlayerTextures.Add(characters[i].teamClothes[t]);
                }
            }

            for (int t = 0; t < characters[i].teamNude.Count; t++)
            {
                if (characters[i].teamNude[t] && !allPlayerTextures.Contains(characters[i].teamNude[t]))
                {
                    allPlayerTextures.Add(characters[i].teamNude[t]);
                }
            }
        }
    }

    //Update 1.3 nude textures are in different tab. 
    //In first release all 3 textures were mixed together. 
    public void MoveNudeTextures()
    {
        // Only characters with exactly six teamClothes are changed. Each RemoveAt(3) shifts the
        // next texture down to index 3. For example, [A,B,C,D,E,F] becomes teamClothes [A,B,C] and
        // appends D, E, F to teamNude. A second run does nothing, because the count is then three.
        for (int i = 0; i < characters.Count; i++)
        {
            if(characters[i].teamClothes.Count == 6)
            {
                characters[i].teamNude.Add(characters[i].teamClothes[3]);
                characters[i].teamNude.Add(characters[i].teamClothes[4]);
                characters[i].teamNude.Add(characters[i].teamClothes[5]);

                characters[i].teamClothes.RemoveAt(3);
                characters[i].teamClothes.RemoveAt(3);
                characters[i].teamClothes.RemoveAt(3);
            }
        }
    }

    //Save
    public void SaveXML()
    {
        List<InportC> ss = new List<InportC>();
        for (int i = 0; i < characters.Count; i++)
        {
            ss.Add(CharacterToInportCharacter(characters[i]));
        }

        XmlSerializer serializer = new XmlSerializer(typeof(List<InportC>));
        // FileMode.Create overwrites any existing file. The path lies inside the project's
        // Resources folder, which is where LoadXML reads "TESTXML" from.
        FileStream stream = new FileStream(Application.dataPath + "/Resources/TESTXML.xml", FileMode.Create);
        serializer.Serialize(stream, ss);
        stream.Close();

        Debug.Log("XML Saved");
    }

    //Load
    public void LoadXML()
    {
        List<InportC> ss = new List<InportC>();
        // Resources.Load takes the name without its extension and returns the TESTXML.xml asset
        // written by SaveXML.
        TextAsset dataAsset = (TextAsset)Resources.Load("TESTXML", typeof(TextAsset));
        StringReader stringReader = new StringReader(dataAsset.text);
        XmlTextReader reader = new XmlTextReader(stringReader);
        // With no resolver, the reader does not fetch external entities or DTDs referenced by the
        // XML.
        reader.XmlResolver = null;
        XmlSerializer serializer = new XmlSerializer(typeof(List<InportC>));
        ss = (List<InportC>)serializer.Deserialize(reader);

        // The roster is replaced completely. Fields that InportC lacks, such as custom animators,
        // ragdoll, hasSounds and the sound clips, come back at their defaults.
        characters = new List<Character>();
        for (int i = 0; i < ss.Count; i++)
        {
            characters.Add(InportCharacterToCharacter(ss[i]));
        }
    }

    /// <summary>
    /// Turns stored indices back into textures from allPlayerTextures. Indices that are negative or
    /// past the end are dropped. A unique texture then stays null, and a team list simply gets
    /// shorter.
    /// </summary>
    Character InportCharacterToCharacter(InportC c)
    {
        Character ch = new Character();

        ch.characterName = c.characterName;
        ch.headYOffset = c.headYOffset;
        ch.standardExpression = c.standardExpression;
        ch.yHeadWearOffset = c.yHeadWearOffset;
        ch.clothesColor = c.clothesColor;

        int texturesCount = allPlayerTextures.Count;

        if (c.uniqueClothes >= 0 && c.uniqueClothes < texturesCount)
        {
            ch.uniqueClothes = allPlayerTextures[c.uniqueClothes];
        }
        if (c.uniqueNude >= 0 && c.uniqueNude < texturesCount)
        {
            ch.uniqueNude = allPlayerTextures[c.uniqueNude];
        }

        ch.teamClothes = new List<Texture2D>();
        for (int i = 0; i < c.teamClothes.Count; i++)
        {
            if (c.teamClothes[i] >= 0 && c.teamClothes[i] < texturesCount)
            {
                ch.teamClothes.Add(allPlayerTextures[c.teamClothes[i]]);
            }
        }

        ch.teamNude = new List<Texture2D>();
        for (int i = 0; i < c.teamNude.Count; i++)
        {
            if (c.teamNude[i] >= 0 && c.teamNude[i] < texturesCount)
            {
                ch.teamNude.Add(allPlayerTextures[c.teamNude[i]]);
            }
        }

        ch.face = c.face;
        ch.head = c.head;
        ch.hair = c.hair;

        // Null or empty render names are left out, so they do not survive a round trip.
        ch.additionalRenders = new List<string>();
        for (int i = 0; i < c.additionalRenders.Count; i++)
        {
            if (c.additionalRenders[i] != null && c.additionalRenders[i] != string.Empty)
            {
                ch.additionalRenders.Add(c.additionalRenders[i]);
            }
        }

        ch.glasses = c.glasses;

        // Copies into a new list, so the Character and the InportC never share an accessories
        // list.
        ch.accessories = new List<int>();
        for (int i = 0; i < c.accessories.Count; i++)
        {
            ch.accessories.Add(c.accessories[i]);
        }

        ch.bodyMass = c.bodyMass;
        ch.armMass = c.armMass;
        ch.legMass = c.legMass;

        // The field is called shirtShorts on InportC and shortShorts on Character, and the XML
        // element uses the InportC name.
        ch.shortShorts = c.shirtShorts;
        ch.womanBody = c.womanBody;
        ch.mutant = c.mutant;

        ch.size = c.size;

        ch.locked = c.locked;
        ch.dialogColor = c.dialogColor;
        return ch;
    }

    /// <summary>
    /// Mirrors InportCharacterToCharacter, turning textures into their IndexOf positions in
    /// allPlayerTextures. Null textures, and team textures not in the list, are skipped. This can
    /// shift the positions of later team entries compared with the original list.
    /// </summary>
    InportC CharacterToInportCharacter(Character c)
    {
        InportC ch = new InportC();

        ch.characterName = c.characterName;

        ch.headYOffset = c.headYOffset;
        ch.standardExpression = c.standardExpression;

        ch.yHeadWearOffset = c.yHeadWearOffset;

        ch.clothesColor = c.clothesColor;

        // A texture missing from allPlayerTextures is stored as -1, which on load gives none.
        ch.uniqueClothes = -1;
        ch.uniqueNude = -1;
        if (c.uniqueClothes && allPlayerTextures.Contains(c.uniqueClothes))
        {
            ch.uniqueClothes = allPlayerTextures.IndexOf(c.uniqueClothes);
        }
        if (c.uniqueNude && allPlayerTextures.Contains(c.uniqueNude))
        {
            ch.uniqueNude = allPlayerTextures.IndexOf(c.uniqueNude);
        }

        ch.teamClothes = new List<int>();
        for (int i = 0; i < c.teamClothes.Count; i++)
        {
            if (c.teamClothes[i] && allPlayerTextures.Contains(c.teamClothes[i]))
            {
                ch.teamClothes.Add(allPlayerTextures.IndexOf(c.teamClothes[i]));
            }
        }

        ch.teamNude = new List<int>();
        for (int i = 0; i < c.teamNude.Count; i++)
        {
            if (c.teamNude[i] && allPlayerTextures.Contains(c.teamNude[i]))
            {
                ch.teamNude.Add(allPlayerTextures.IndexOf(c.teamNude[i]));
            }
        }

        ch.face = c.face;
        ch.head = c.head;
        ch.hair = c.hair;

        ch.additionalRenders = new List<string>();
        for (int i = 0; i < c.additionalRenders.Count; i++)
        {
            if (c.additionalRenders[i] != null && c.additionalRenders[i] != string.Empty)
            {
                ch.additionalRenders.Add(c.additionalRenders[i]);
            }
        }

        ch.glasses = c.glasses;

        ch.accessories = new List<int>();
        for (int i = 0; i < c.accessories.Count; i++)
        {
            ch.accessories.Add(c.accessories[i]);
        }

        ch.bodyMass = c.bodyMass;
        ch.armMass = c.armMass;
        ch.legMass = c.legMass;

        ch.shirtShorts = c.shortShorts;
        ch.womanBody = c.womanBody;
        ch.mutant = c.mutant;

        ch.size = c.size;

        ch.locked = c.locked;
        ch.dialogColor = c.dialogColor;
        return ch;
    }

    /// <summary>
    /// XML form of Character. Textures are int indices into allPlayerTextures, and -1 means none.
    /// </summary>
    [Serializable]
    public class InportC
    {
        public string characterName;

        public int faceIndex;

        public float headYOffset;
        public BaseAnimator.FacialExpressions standardExpression = BaseAnimator.FacialExpressions.Normal;
        public float yHeadWearOffset;

        public Color clothesColor = Color.white;

        public int uniqueClothes, uniqueNude;

        public List<int> teamClothes = new List<int>();
        public List<int> teamNude = new List<int>();

        public string face;
        public string head;
        public string hair;

        public List<string> additionalRenders = new List<string>();

        public int glasses = -1;
        public List<int> accessories = new List<int>();

        public float bodyMass;
        public float armMass;
        public float legMass;

        public float shirtShorts;
        public float womanBody;
        public float mutant;
        public float size = 1.0f;

        public bool locked = true;
        public Color dialogColor = Color.white;
    }

    /// <summary>
    /// Unity serializes this class inline, so each entry of characters can be edited in the
    /// inspector. Texture references here are what the index mapping turns into positions.
    /// </summary>
    [Serializable]
    public class Character
    {
        public string characterName;

        public float headYOffset;
        public BaseAnimator.FacialExpressions standardExpression = BaseAnimator.FacialExpressions.Normal;
        public float yHeadWearOffset;

        public Color clothesColor = Color.white;

        public Texture2D uniqueClothes, uniqueNude;

        public List<Texture2D> teamClothes = new List<Texture2D>();
        public List<Texture2D> teamNude = new List<Texture2D>();

        public string face;
        public string head;
        public string hair;

        public List<string> additionalRenders = new List<string>();

        public int glasses = -1;
        public List<int> accessories = new List<int>();

        public GameObject customAnimator;      
        public GameObject customAnimatorStory;
        public GameObject customRagdoll;

        public float bodyMass;
        public float armMass;
        public float legMass;

        public float shortShorts;
        public float womanBody;
        public float mutant;
        public float size = 1.0f;
        public bool hasSounds;
        /// <summary>
        /// Sound lists per event. The XML round trip does not carry these lists.
        /// </summary>
        public List<AudioClip> s_eliminated, s_killed, s_fall, s_taunt, s_cheer;
        public AudioClip s_selected;

        public bool locked = true;
        public Color dialogColor = Color.white;
    }

    /// <summary>
    /// List.IndexOf returns -1 when the character is not in the roster.
    /// </summary>
    public int GetCharacterIndex(Character c)
    {
        return playerPublic.characters.IndexOf(c);
    }

}
