/*
 * Keeps the game's achievement, skin and game-message definitions in memory and stores player
 * progress in two XML files. Start builds both paths and calls InitAchievement, which reads
 * definitions from the template file, or from a Resources text asset when that file is absent. It
 * then calls CheckUserUnlock to overlay unlocked and revealed flags, lifetime counters, settings
 * and server fields from the user file, creating a default one if none exists. Achieve and
 * AchieveGameMessage compare static Game counters with the thresholds, and SaveUserAchievement
 * writes progress back. The Remap methods replace definitions while keeping unlocked or revealed
 * state matched by uniqueId.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Text;
using System.IO;
using System;

/// <summary>
/// Reads and writes Game, ScrollingList, ScreenSettings, ServerData and GlobalSettings statics
/// directly, so loading a user file changes global game state, not just this component's fields.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Element and attribute names shared by the template file and the user file. Readers match
    /// them by exact, case-sensitive name, so renaming one makes the value unreadable in files
    /// written earlier.
    /// </summary>
    public const string TAG_ACHIEVEMENTS = "Achievements";
    public const string TAG_ACHIEVEMENT = "Achievement";
    public const string ATTR_UNIQUEID = "uniqueId";
    public const string ATTR_NAME = "name";
    public const string ATTR_DESCRIPTION = "description";
    public const string ATTR_LIFETIME = "lifetime";
    public const string ATTR_GROUP_CODE = "group_code";
    public const string ATTR_DISTANCE = "distance";
    public const string ATTR_COINS = "coins";
    public const string ATTR_NO_HIT_IN_SECONDS = "no_hit_in_seconds";
    public const string ATTR_STUNT_JUMP = "stunt_jump";
    public const string ATTR_STUNT_WHEELIE = "stunt_wheelie";
    public const string ATTR_STUNT_CHAIR = "stunt_chair";
    public const string ATTR_STUNT_DRIFT = "stunt_drift";
    public const string ATTR_TEXTURES_UNLOCKED = "textures_unlocked";
    /// <summary>
    /// Written only into the user file. The template carries no unlocked state, and InitAchievement
    /// sets every achievement to locked and every skin but the first to locked before the user file
    /// is read.
    /// </summary>
    public const string ATTR_UNLOCKED = "unlocked";

    /// <summary>
    /// Skin entries in the template; price and informations are read from and written to the
    /// template only, never the user file.
    /// </summary>
    public const string TAG_SKINS = "Skins";
    public const string TAG_SKIN = "Skin";
    public const string ATTR_PRICE = "price";
    public const string ATTR_INFORMATION = "informations";

    /// <summary>
    /// Children of the user file's Lifetime element, each storing one counter in an amount
    /// attribute or, for SelectedSkin, an arrayindex attribute.
    /// </summary>
    public const string TAG_LIFETIME = "Lifetime";
    public const string TAG_COINS = "Coins";
    public const string TAG_SELECTEDSKIN = "SelectedSkin";
    public const string TAG_DISTANCE = "Distance";
    public const string ATTR_AMOUNT = "amount";
    public const string ATTR_ARRAYINDEX = "arrayindex";
    public const string TAG_GENERAL = "General";
    public const string ATTR_FACEBOOKSIGNEDINONCE = "FacebookSignedInOnce";

    /// <summary>
    /// Settings attributes hold float values copied into ScreenSettings.settings; CheckUserUnlock
    /// reads them only when a Settings element exists.
    /// </summary>
    public const string TAG_SETTINGS = "Settings";
    public const string ATTR_BGM_VOL = "bgmVolume";
    public const string ATTR_SFX_VOL = "sfxVolume";
    public const string ATTR_CAMERA_VIEW = "cameraView";
    public const string ATTR_THEME = "theme";
    public const string ATTR_ACCELERATION = "acceleration";
    public const string ATTR_MAX_SPEED = "maxSpeed";


    public const string TAG_GAMEMESSAGES="GameMessages";
    public const string TAG_GAMEMESSAGE="GameMessage";
    public const string ATTR_MESSAGE = "message";
    public const string ATTR_REVEALED = "revealed";

    /// <summary>
    /// The Server element stores ServerData.version and GlobalSettings.GameMode; on load each is
    /// overwritten only under the flags checked in CheckUserUnlock.
    /// </summary>
    public const string TAG_SERVER = "Server";
    public const string ATTR_VERSION = "version";
    public const string ATTR_GAMEMODE = "gameMode";

    public const string TAG_STUNTS = "Stunts";
    public const string TAG_STUNTJUMP = "StuntJump";
    public const string TAG_STUNTCHAIR = "StuntChair";
    public const string TAG_STUNTWHEELIE = "StuntWheelie";
    public const string TAG_STUNTDRIFT = "StuntDrift";

    public const string TAG_BESTSCORE = "BestScore";
    public const string ATTR_SCORE = "score";

    public const string ATTR_ACHIEVEMENTS = "achievements";
    public const string ATTR_OILS = "oils";

    public const string ATTR_REQUIRE_SHARING_TO_FACEBOOK = "requireSharingToFacebook";

    public const string TAG_FACEBOOK = "Facebook";
    public const string ATTR_SHARED_TO_FACEBOOK_ONCE = "sharedToFacebookOnce";

    
    /// <summary>
    /// File names joined to persistentDataPath on devices or to Application.dataPath in the editor,
    /// as chosen in Start.
    /// </summary>
    const string FILENAME = "UserAchievement.xml";
    const string TEMPLATE_FILENAME = "AchievementTemplate.xml";

    /// <summary>
    /// Compared with the trigger_code of remapped records by exact string equality; a record gets a
    /// nonzero threshold only in the field its code names, and every other threshold is 0.
    /// </summary>
    const string TRIGGER_CODE_DISTANCE = "distance";
    const string TRIGGER_CODE_COIN = "coins";
    const string TRIGGER_CODE_NO_HIT_IN_SECONDS = "no_hit_in_seconds";
    const string TRIGGER_CODE_TEXTURES_UNLOCKED = "textures_unlocked";

    const string TRIGGER_CODE_STUNT_JUMP = "stunt_jump";
    const string TRIGGER_CODE_STUNT_WHEELIE = "stunt_wheelie";
    const string TRIGGER_CODE_STUNT_CHAIR = "stunt_chair";
    const string TRIGGER_CODE_STUNT_DRIFT = "stunt_drift";
	
    /// <summary>
    /// Set in Start before InitAchievement runs; every file read, write and delete in this class
    /// goes through one of these two paths.
    /// </summary>
    private string filePath;
    private string templateFilePath;
    
    //for in-game memory
    private AchievementProp[] achievements;

    /// <summary>
    /// This is a list to contain achievements that are just won by the player.
    /// When a condition is triggered, in Achieve function,
    /// a corresponding achievement will be put into this list, as this achievement is just won.
    /// Then, outside the Achievemnt database will fetch this list and use its content for display or other purpose.
    /// </summary>
    public ArrayList justAchievedList;

    //Object type: AchievementProp
    public ArrayList duringGameAchievedList;

    //for in-game memory
    private SkinProp[] skins;

    /// <summary>
    /// Filled by InitAchievement or RemapFromMsgAttrToGameMessageProp and may stay null when the
    /// template has no GameMessages element; the two save methods and AchieveGameMessage treat null
    /// as empty.
    /// </summary>
    [HideInInspector]
    public GameMessageProp[] gameMessages;
    /// <summary>
    /// This class only touches it in ClearFriendList, which drops every entry and then the array.
    /// </summary>
    [HideInInspector]
    public FriendProp[] someFriends;

    private bool printOnce;

    /// <summary>
    /// Throws if read before InitAchievement has built the array, since achievements starts null.
    /// </summary>
    public int AchievementCount
    {
        get{return achievements.Length;}
    }

    /// <summary>
    /// Returns null for an index outside 0..Length-1 instead of throwing, so i equal to
    /// AchievementCount gives null.
    /// </summary>
    public AchievementProp GetAchievementProp(int i)
    {
        if (i < 0 || i >= achievements.Length)
        {
            return null;
        }
        return achievements[i];
    }

    public int SkinCount
    {
        get { return skins.Length; }
    }

    /// <summary>
    /// Same bounds rule as GetAchievementProp: -1 or SkinCount returns null.
    /// </summary>
    public SkinProp GetSkinProp(int i)
    {
        if (i < 0 || i >= skins.Length)
        {
            return null;
        }
        return skins[i];
    }

    /// <summary>
    /// Counts skins whose unlocked flag is set. Achieve compares it with textures_unlocked, so with
    /// skins 0 and 3 unlocked the count is 2 and meets any threshold up to 2.
    /// </summary>
    private int NumSkinsUnlocked
    {
        get
        {
            int count = 0;
            for (int i = 0; i < skins.Length; i++)
            {
				if(skins[i].unlocked)
				{
					count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Rebuilds every definition from scratch and must finish before CheckUserUnlock runs, because
    /// the user file's flags are written into the arrays created here by position. Calling it again
    /// discards unsaved in-memory flags and reloads them from the user file.
    /// </summary>
    public void InitAchievement()
    {
        string content;

        // A template file in the data folder takes precedence; otherwise the text asset named
        // Achievement under Resources is used.
        if (!File.Exists(templateFilePath))
        {
            TextAsset deafult = Resources.Load(TAG_ACHIEVEMENT) as TextAsset;
            content = deafult.text;
            Debug.LogWarning("Init from Resources/Achievement.xml");
        }
        else
        {
            TextReader tr = new StreamReader(templateFilePath);
            content = tr.ReadToEnd();
            tr.Close();
            Debug.LogWarning("Init from " + templateFilePath);
        }

        XmlDocument doc = new XmlDocument();
        // With XmlResolver set to null the parser does not fetch external entities or DTDs that
        // the file refers to.
        doc.XmlResolver = null;
        doc.LoadXml(content);

        // Walks the document's top-level nodes, the declaration and the root element, and then
        // their children, so the Achievements, Skins and GameMessages sections are found one level
        // under the root whatever the root is named.
        for (int i = 0; i < doc.ChildNodes.Count; i++)
        {
            XmlNode n1 = doc.ChildNodes.Item(i);

            for (int a = n1.ChildNodes.Count, i2 = 0; i2 < a; i2++)
            {
                XmlNode n2 = n1.ChildNodes.Item(i2);

                if (n2.Name == TAG_ACHIEVEMENTS)
                {
                    // Drops the previous array before sizing a new one to the section's child
                    // count, so each slot index equals the child's position in the file.
                    ClearAchievements();
                    int achievementCount = n2.ChildNodes.Count;
                    achievements = new AchievementProp[achievementCount];

                    for (int a3 = achievementCount, i3 = 0; i3 < a3; i3++)
                    {
                        XmlNode n3 = n2.ChildNodes.Item(i3);
                        // Children with another name are skipped, leaving their slot unassigned.
                        if (n3.Name != TAG_ACHIEVEMENT)
                        {
                            continue;
                        }

                        if (achievements[i3] == null)
                        {
                            achievements[i3] = new AchievementProp();
                        }

                        // uniqueId, name, description, distance, coins, no_hit_in_seconds and
                        // textures_unlocked are read directly, so a template missing any of them
                        // throws; lifetime, group_code, the stunt counts and the Facebook flag go
                        // through the Get helpers and may be absent.
                        achievements[i3].uniqueId = Int32.Parse(n3.Attributes.GetNamedItem(ATTR_UNIQUEID).Value);
                        achievements[i3].title = n3.Attributes.GetNamedItem(ATTR_NAME).Value;
                        achievements[i3].description = n3.Attributes.GetNamedItem(ATTR_DESCRIPTION).Value;

                        GetBooleanAttribute(n3, ATTR_LIFETIME, ref achievements[i3].lifetime);

                        // Reset first so an achievement without group_code gets an empty group
                        // rather than a null one; Achieve groups achievements by comparing this
                        // string.
                        achievements[i3].group_code = string.Empty;
                        GetStringAttribute(n3, ATTR_GROUP_CODE, ref achievements[i3].group_code);
                        achievements[i3].distance = Int32.Parse(n3.Attributes.GetNamedItem(ATTR_DISTANCE).Value);
                        achievements[i3].coins = Int32.Parse(n3.Attributes.GetNamedItem(ATTR_COINS).Value);
                        achievements[i3].no_hit_in_seconds = Int32.Parse(n3.Attributes.GetNamedItem(ATTR_NO_HIT_IN_SECONDS).Value);
                        GetIntAttribute(n3, ATTR_STUNT_JUMP, ref achievements[i3].stunt_jump);
                        GetIntAttribute(n3, ATTR_STUNT_WHEELIE, ref achievements[i3].stunt_wheelie);
                        GetIntAttribute(n3, ATTR_STUNT_CHAIR, ref achievements[i3].stunt_chair);
                        GetIntAttribute(n3, ATTR_STUNT_DRIFT, ref achievements[i3].stunt_drift);
                        achievements[i3].textures_unlocked = Int32.Parse(n3.Attributes.GetNamedItem(ATTR_TEXTURES_UNLOCKED).Value);

                        GetBooleanAttribute(n3, ATTR_REQUIRE_SHARING_TO_FACEBOOK, ref achievements[i3].bRequireSharingToFacebook);

                        // Progress never comes from the template; CheckUserUnlock fills unlocked
                        // from the user file afterwards, and tempUnlocked starts each load
                        // cleared.
                        achievements[i3].unlocked = false;
                        achievements[i3].tempUnlocked = false;
                    }
                }
                else if (n2.Name == TAG_SKINS)
                {
                    int skinCount = n2.ChildNodes.Count;
                    skins = new SkinProp[skinCount];

                    for (int a4 = skinCount, i4 = 0; i4 < a4; i4++)
                    {
                        XmlNode n4 = n2.ChildNodes.Item(i4);
                        if (n4.Name != TAG_SKIN)
                        {
                            continue;
                        }

                        if (skins[i4] == null)
                        {
                            skins[i4] = new SkinProp();
                        }

                        // All four skin attributes are read directly, so a Skin element missing
                        // any of them throws.
                        skins[i4].uniqueId = Int32.Parse(n4.Attributes.GetNamedItem(ATTR_UNIQUEID).Value);
                        skins[i4].myname = n4.Attributes.GetNamedItem(ATTR_NAME).Value;
                        skins[i4].price = Int32.Parse(n4.Attributes.GetNamedItem(ATTR_PRICE).Value);
                        skins[i4].information = n4.Attributes.GetNamedItem(ATTR_INFORMATION).Value;

                        // The first skin starts unlocked and the rest locked; CheckUserUnlock also
                        // forces index 0 to unlocked, so after any load the first skin is
                        // unlocked.
                        if (i4 == 0)
                        {
                            skins[i4].unlocked = true;
                        }
                        else
                        {
                            skins[i4].unlocked = false;
                        }
                    }
                }

                else if (n2.Name == TAG_GAMEMESSAGES)
                {
                    // Only id, text and distance come from the template; the revealed flag is read
                    // from the user file in CheckUserUnlock.
                    int gameMessageCount = n2.ChildNodes.Count;
                    gameMessages = new GameMessageProp[gameMessageCount];

                    for (int i5 = 0; i5 < gameMessageCount; i5++)
                    {
                        XmlNode n5 = n2.ChildNodes.Item(i5);
                        if (n5.Name != TAG_GAMEMESSAGE)
                        {
                            continue;
                        }

                        if (gameMessages[i5] == null)
                        {
                            gameMessages[i5] = new GameMessageProp();
                        }

                        // All three message attributes are required in the same way as the skin
                        // attributes above.
                        gameMessages[i5].uniqueId = Int32.Parse(n5.Attributes.GetNamedItem(ATTR_UNIQUEID).Value);
                        gameMessages[i5].message = n5.Attributes.GetNamedItem(ATTR_MESSAGE).Value;
                        gameMessages[i5].distance = Int32.Parse(n5.Attributes.GetNamedItem(ATTR_DISTANCE).Value);
                    }
                }
            }
        }

        // Overlays user progress onto the freshly built arrays; the caller name is only logged.
        CheckUserUnlock("InitAchievement");
    }

    /// <summary>
    /// Writes the current definitions, not progress, to the template path using the same names
    /// InitAchievement reads, so a later InitAchievement finds this file and loads these
    /// definitions instead of the Resources asset.
    /// </summary>
    public void SaveToAchievementTemplateFile()
    {
        XmlDocument doc = new XmlDocument();
        // DocumentElement is still null here, so InsertBefore appends the declaration, and the
        // data root appended at the end follows it.
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
        XmlElement data = doc.CreateElement("data");
        doc.InsertBefore(dec, doc.DocumentElement);


        //Add Achievements tag
        XmlElement achievementsElmt = doc.CreateElement(TAG_ACHIEVEMENTS);
        for(int i=0,imax=achievements.Length; i<imax; i++)
        {
            XmlElement achievementElmt = doc.CreateElement(TAG_ACHIEVEMENT);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = achievements[i].uniqueId.ToString();
            achievementElmt.Attributes.Append(uniqueIdAttr);

            XmlAttribute nameAttr = doc.CreateAttribute(ATTR_NAME);
            nameAttr.Value = achievements[i].title.ToString();
            achievementElmt.Attributes.Append(nameAttr);

            XmlAttribute descAttr = doc.CreateAttribute(ATTR_DESCRIPTION);
            descAttr.Value = achievements[i].description.ToString();
            achievementElmt.Attributes.Append(descAttr);

            XmlAttribute lifetimeAttr = doc.CreateAttribute(ATTR_LIFETIME);
            // bool.ToString writes True or False, which the case-insensitive Boolean.Parse in
            // GetBooleanAttribute reads back.
            lifetimeAttr.Value = achievements[i].lifetime.ToString();
            achievementElmt.Attributes.Append(lifetimeAttr);

            XmlAttribute groupCodeAttr = doc.CreateAttribute(ATTR_GROUP_CODE);
            groupCodeAttr.Value = achievements[i].group_code.ToString();
            achievementElmt.Attributes.Append(groupCodeAttr);

            XmlAttribute distanceAttr = doc.CreateAttribute(ATTR_DISTANCE);
            distanceAttr.Value = achievements[i].distance.ToString();
            achievementElmt.Attributes.Append(distanceAttr);

            XmlAttribute coinsAttr = doc.CreateAttribute(ATTR_COINS);
            coinsAttr.Value = achievements[i].coins.ToString();
            achievementElmt.Attributes.Append(coinsAttr);

            XmlAttribute noHitInSecondsAttr = doc.CreateAttribute(ATTR_NO_HIT_IN_SECONDS);
            noHitInSecondsAttr.Value = achievements[i].no_hit_in_seconds.ToString();
            achievementElmt.Attributes.Append(noHitInSecondsAttr);

            XmlAttribute stuntJumpAttr = doc.CreateAttribute(ATTR_STUNT_JUMP);
            stuntJumpAttr.Value = achievements[i].stunt_jump.ToString();
            achievementElmt.Attributes.Append(stuntJumpAttr);

            XmlAttribute stuntWheelieAttr = doc.CreateAttribute(ATTR_STUNT_WHEELIE);
            stuntWheelieAttr.Value = achievements[i].stunt_wheelie.ToString();
            achievementElmt.Attributes.Append(stuntWheelieAttr);

            XmlAttribute stuntChairAttr = doc.CreateAttribute(ATTR_STUNT_CHAIR);
            stuntChairAttr.Value = achievements[i].stunt_chair.ToString();
            achievementElmt.Attributes.Append(stuntChairAttr);

            XmlAttribute stuntDriftAttr = doc.CreateAttribute(ATTR_STUNT_DRIFT);
            stuntDriftAttr.Value = achievements[i].stunt_drift.ToString();
            achievementElmt.Attributes.Append(stuntDriftAttr);

            XmlAttribute textures_unlockedAttr = doc.CreateAttribute(ATTR_TEXTURES_UNLOCKED);
            textures_unlockedAttr.Value = achievements[i].textures_unlocked.ToString();
            achievementElmt.Attributes.Append(textures_unlockedAttr);

            XmlAttribute requireSharingToFacebookAttr = doc.CreateAttribute(ATTR_REQUIRE_SHARING_TO_FACEBOOK);
            requireSharingToFacebookAttr.Value = achievements[i].bRequireSharingToFacebook.ToString();
            achievementElmt.Attributes.Append(requireSharingToFacebookAttr);

            achievementsElmt.AppendChild(achievementElmt);
        }

        //Add Skins tag
        XmlElement skinsElmt = doc.CreateElement(TAG_SKINS);
        // Only definition attributes are written; skin unlocked state lives in the user file.
        for (int i = 0, imax = skins.Length; i < imax; i++)
        {
            XmlElement skinElmt = doc.CreateElement(TAG_SKIN);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = skins[i].uniqueId.ToString();
            skinElmt.Attributes.Append(uniqueIdAttr);

            XmlAttribute priceAttr = doc.CreateAttribute(ATTR_PRICE);
            priceAttr.Value = skins[i].price.ToString();
            skinElmt.Attributes.Append(priceAttr);
            
            XmlAttribute skinNameAttr = doc.CreateAttribute(ATTR_NAME);
            skinNameAttr.Value = skins[i].myname;
            skinElmt.Attributes.Append(skinNameAttr);

            XmlAttribute skinInfoAttr = doc.CreateAttribute(ATTR_INFORMATION);
            skinInfoAttr.Value = skins[i].information;
            skinElmt.Attributes.Append(skinInfoAttr);

            skinsElmt.AppendChild(skinElmt);
        }

        //Add gameMessages tag
        XmlElement gameMessagesElmt = doc.CreateElement(TAG_GAMEMESSAGES);

        // A null gameMessages array yields an empty GameMessages element rather than an exception.
        int gameMessagesLength = gameMessages == null ? 0 : gameMessages.Length;

        for (int i = 0; i < gameMessagesLength; i++)
        {
            XmlElement gameMessageElmt = doc.CreateElement(TAG_GAMEMESSAGE);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = gameMessages[i].uniqueId.ToString();
            gameMessageElmt.Attributes.Append(uniqueIdAttr);

            XmlAttribute gameMessagesAttr = doc.CreateAttribute(ATTR_MESSAGE);
            gameMessagesAttr.Value = gameMessages[i].message;
            gameMessageElmt.Attributes.Append(gameMessagesAttr);

            XmlAttribute gameMessageDistanceAttr = doc.CreateAttribute(ATTR_DISTANCE);
            gameMessageDistanceAttr.Value = gameMessages[i].distance.ToString();
            gameMessageElmt.Attributes.Append(gameMessageDistanceAttr);

            gameMessagesElmt.AppendChild(gameMessageElmt);
        }


        data.AppendChild(achievementsElmt);
        data.AppendChild(skinsElmt);
        data.AppendChild(gameMessagesElmt);
        doc.AppendChild(data);
        // XmlTextWriter opened with ASCII encoding replaces any existing file at the template
        // path.
        XmlTextWriter writer = new XmlTextWriter(templateFilePath, Encoding.ASCII);
        doc.Save(writer);
        writer.Close();
    }

    /// <summary>
    /// True when the user file is missing, empty, or has no Settings element anywhere.
    /// CheckUserUnlock uses it to skip reading settings and to rewrite the file with the current
    /// settings afterwards.
    /// </summary>
    private bool SettingsTagNotFound()
    {
        if (!File.Exists(filePath)) return true;

        bool b = false;

        TextReader tr0 = new StreamReader(filePath);
        string lastContent = tr0.ReadToEnd();
        // LoadXml throws on an empty string, so an empty file is reported as having no settings
        // before parsing.
        if (lastContent == string.Empty)
        {
            tr0.Close();
            return true;
        }

        XmlDocument doc0 = new XmlDocument();
        doc0.XmlResolver = null;
        doc0.LoadXml(lastContent);

        // GetElementsByTagName searches the whole document, so a Settings element at any depth
        // counts.
        XmlNodeList n1list0 = doc0.GetElementsByTagName(TAG_SETTINGS);
        if (n1list0 == null || n1list0.Count == 0)
        {
            b = true;
        }
        tr0.Close();
        return b;
    }

    /// <summary>
    /// Copies everything saved in the user file into the in-memory arrays and into static game
    /// state. It must run after the arrays exist, since achievements, skins and gameMessages are
    /// filled by the position of each saved child, not matched by uniqueId.
    /// </summary>
    private void CheckUserUnlock(string caller)
    {
        Debug.LogWarning("CheckUserUnlock caller:" + caller);

        // First run: writes a file from the current definitions with default settings, lifetime
        // coins 0 and FacebookSignedInOnce False, and reads nothing back.
        if (!File.Exists(filePath))
        {
            SaveUserAchievement(true);
            return;
        }

        // Evaluated before this method opens its own reader, because SettingsTagNotFound opens and
        // closes the same file itself.
        bool settingsTagNotFound = SettingsTagNotFound();
        
        TextReader tr = new StreamReader(filePath);
        string lastContent = tr.ReadToEnd();

        // An empty file is deleted and the method calls itself once; the second call finds no file
        // and takes the default-save branch above, so recursion stops after one level.
        if (lastContent == string.Empty)
        {
            Debug.Log("FILE CORRUPTED. ABOUT TO DELETE AND RESAVE.");
            tr.Close();
            File.Delete(filePath);
            CheckUserUnlock("CheckUserUnlock");
            return;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(lastContent);

        
        #region download phase
        #region download achievement
        // The nth saved Achievement child sets unlocked on achievements[n]; the saved uniqueId is
        // not checked, so the saved order has to match the current array order. ToLower lets both
        // True and true count as unlocked, and any other text counts as locked.
        XmlNodeList n1list = doc.GetElementsByTagName(TAG_ACHIEVEMENTS);
        for (int a1 = n1list.Count, i1 = 0; i1 < a1; i1++)
        {
            XmlNode n2 = n1list.Item(i1);
            int j1 = 0;
            foreach (XmlNode n in n2.ChildNodes)
            {
                achievements[j1].unlocked = n.Attributes.GetNamedItem(ATTR_UNLOCKED).Value.ToLower() == "true";

                j1++;
            }
        }
        #endregion

        #region download skin
        XmlNodeList n2list = doc.GetElementsByTagName(TAG_SKINS);

        for (int a2 = n2list.Count, i2 = 0; i2 < a2; i2++)
        {
            XmlNode n2 = n2list.Item(i2);
            int j2 = 0;

            foreach (XmlNode n in n2.ChildNodes)
            {
                // Slot 0 is forced unlocked whatever was saved; saved entries beyond the current
                // skin count are reported in a message box and skipped rather than indexed.
                if (j2 == 0)
                {
                    skins[j2].unlocked = true;	// genuine
                }
                else if (j2 < skins.Length)
                {
                    skins[j2].unlocked = n.Attributes.GetNamedItem(ATTR_UNLOCKED).Value.ToLower() == "true";
                }
                else
                {
                    MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Skin#" + j2 + " not found", "Skin#" + j2 + " will be ignored.");
                }

                j2++;
            }
        }
        #endregion

        #region download gameMessage

        XmlNodeList n5list = doc.GetElementsByTagName(TAG_GAMEMESSAGES);
        for (int a5 = n5list.Count, i5 = 0; i5 < a5; i5++)
        {
            XmlNode n5 = n5list.Item(i5);
            int j5 = 0;
            foreach (XmlNode n in n5.ChildNodes)
            {
                // Same positional rule as achievements: the nth saved GameMessage sets revealed on
                // gameMessages[n].
                gameMessages[j5].revealed = n.Attributes.GetNamedItem(ATTR_REVEALED).Value.ToLower() == "true";

                j5++;
            }
        }
        #endregion

        #region download lifetime
        // Lifetime children are told apart by element name, so their order in the file does not
        // matter.
        XmlNodeList n3list = doc.GetElementsByTagName(TAG_LIFETIME);
        for (int a3 = n3list.Count, i3 = 0; i3 < a3; i3++)
        {
            XmlNode n3 = n3list.Item(i3);
            int j3 = 0;
            foreach (XmlNode n in n3.ChildNodes)
            {
                if (n.Name == TAG_COINS)
                {
                    Game.lifeTimeCoins = int.Parse(n.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                }
                else if (n.Name == TAG_SELECTEDSKIN)
                {
                    // Restores the selected skin index and applies it through the ScreenCustom
                    // component on this GameObject; index 0 is stored but not applied here.
                    ScrollingList.currentSkin = int.Parse(n.Attributes.GetNamedItem(ATTR_ARRAYINDEX).Value);

                    if (ScrollingList.currentSkin != 0)
                    {
                        this.GetComponent<ScreenCustom>().ApplySkin(ScrollingList.currentSkin);
                    }
                }
                else if (n.Name == TAG_DISTANCE)
                {
                    Game.lifeTimeDistance = int.Parse(n.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                }
                else if(n.Name == TAG_BESTSCORE)
                {
                    // BestScore fields use the Get helpers, so a file written without one of these
                    // attributes keeps the current in-memory value for it instead of throwing.
                    GetUintAttribute(n, ATTR_SCORE, ref Game.bestScore.score);
                    GetIntAttribute(n, ATTR_DISTANCE, ref Game.bestScore.distance);
                    GetStringAttribute(n, ATTR_ACHIEVEMENTS, ref Game.bestScore.achievement);
                    GetIntAttribute(n, ATTR_OILS, ref Game.bestScore.oils);
                    GetIntAttribute(n, ATTR_COINS, ref Game.bestScore.coins);
                }
                else if (n.Name == TAG_STUNTS)
                {
                    // Each stunt counter sits in its own child element with an amount attribute;
                    // children with other names are ignored.
                    foreach (XmlNode n2 in n.ChildNodes)
                    {
                        if (n2.Name == TAG_STUNTJUMP)
                        {
                            Game.lifeTimeJump = int.Parse(n2.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                        }
                        else if (n2.Name == TAG_STUNTCHAIR)
                        {
                            Game.lifeTimeChair = int.Parse(n2.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                        }
                        else if (n2.Name == TAG_STUNTWHEELIE)
                        {
                            Game.lifeTimeWheelie = int.Parse(n2.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                        }
                        else if (n2.Name == TAG_STUNTDRIFT)
                        {
                            Game.lifeTimeDrift = int.Parse(n2.Attributes.GetNamedItem(ATTR_AMOUNT).Value);
                        }
                    }
                }
                else if (n.Name == TAG_FACEBOOK)
                {
                    // Optional: a Facebook element without sharedToFacebookOnce leaves
                    // Game.bSharedToFacebookOnce unchanged.
                    GetBooleanAttribute(n, ATTR_SHARED_TO_FACEBOOK_ONCE, ref Game.bSharedToFacebookOnce);
                }
                j3++;
            }
        }
        #endregion

        #region general
        XmlNodeList n4list = doc.GetElementsByTagName(TAG_GENERAL);
        for (int a4 = n4list.Count, i4 = 0; i4 < a4; i4++)
        {
            XmlNode n4 = n4list.Item(i4);

            // Unlike BestScore, FacebookSignedInOnce is required, and a General element without it
            // throws. With several General elements the last one wins.
            Game.facebookSignedInOnce = bool.Parse(n4.Attributes.GetNamedItem(ATTR_FACEBOOKSIGNEDINONCE).Value);
        }
        #endregion

        // Skipped when the file has no Settings element, so ScreenSettings keeps its current
        // values until the rewrite at the end of this method.
        if (!settingsTagNotFound)
        {
            #region settings
            XmlNodeList n7list = doc.GetElementsByTagName(TAG_SETTINGS);
            for (int a5 = n7list.Count, i5 = 0; i5 < a5; i5++)
            {
                XmlNode n5 = n7list.Item(i5);

                ScreenSettings.settings.bgm = float.Parse(n5.Attributes.GetNamedItem(ATTR_BGM_VOL).Value);
                ScreenSettings.settings.sfx = float.Parse(n5.Attributes.GetNamedItem(ATTR_SFX_VOL).Value);
                ScreenSettings.settings.cameraView = float.Parse(n5.Attributes.GetNamedItem(ATTR_CAMERA_VIEW).Value);
                ScreenSettings.settings.theme = float.Parse(n5.Attributes.GetNamedItem(ATTR_THEME).Value);
                ScreenSettings.settings.accel = float.Parse(n5.Attributes.GetNamedItem(ATTR_ACCELERATION).Value);
                ScreenSettings.settings.maxSpeed = float.Parse(n5.Attributes.GetNamedItem(ATTR_MAX_SPEED).Value);
            }

            // Settings are applied once after all Settings elements are read; with more than one,
            // the values of the last are the ones applied.
            ScreenSettings.ApplySettings(true);
            #endregion
        }

        XmlNodeList n6list = doc.GetElementsByTagName(TAG_SERVER);
        if (n6list != null)
        {
            for (int a6 = n6list.Count, i6 = 0; i6 < a6; i6++)
            {
                XmlNode n6 = n6list.Item(i6);
                if(n6.Name == TAG_SERVER )
                {
                    // The saved version replaces ServerData.version unless
                    // bDoNotOverwriteServerVersion is set. The saved game mode is used only while
                    // the server has not updated it and the attribute exists, so files without
                    // gameMode still load.
                    if (!ServerData.bDoNotOverwriteServerVersion)
                    {
                        ServerData.version = n6.Attributes.GetNamedItem(ATTR_VERSION).Value;
                    }

                    Debug.Log("***** Reading version from XML, version is " + n6.Attributes.GetNamedItem(ATTR_VERSION).Value);

                    if (GlobalSettings.game_mode_has_been_updated_by_server == false &&
                        n6.Attributes.GetNamedItem(ATTR_GAMEMODE) != null )
                    {
                        GlobalSettings.GameMode = Int32.Parse(n6.Attributes.GetNamedItem(ATTR_GAMEMODE).Value);
                    }
                }
            }
        }
        #endregion

        // The reader stays open through parsing and is closed before the rewrite below writes to
        // the same path.
        tr.Close();

        // A file without a Settings element is rewritten with the current settings, so the next
        // load finds one.
        if (settingsTagNotFound)
        {
            SaveUserAchievement();
            ScreenSettings.ApplySettings(true);
        }
    }

    /// <summary>
    /// The four Get helpers share one contract: when the attribute exists, its value is parsed into
    /// outValue and true is returned. When it is absent, outValue keeps its previous value and
    /// false is returned. Parse errors are not caught, so text such as abc throws FormatException.
    /// </summary>
    static bool GetIntAttribute(XmlNode node, string attr, ref int outValue)
    {
        XmlNode found = node.Attributes.GetNamedItem(attr);
        if (found != null)
        {
            outValue = Int32.Parse(found.Value.ToString());
            return true;
        }
        return false;
    }

    static bool GetUintAttribute(XmlNode node, string attr, ref uint outValue)
    {
        XmlNode found = node.Attributes.GetNamedItem(attr);
        if (found != null)
        {
            // uint.Parse rejects negative text such as -5 with an OverflowException.
            outValue = uint.Parse(found.Value.ToString());
            return true;
        }
        return false;
    }

    static bool GetStringAttribute(XmlNode node, string attr, ref string outValue)
    {
        XmlNode found = node.Attributes.GetNamedItem(attr);
        if (found != null)
        {
            outValue = found.Value.ToString();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Boolean.Parse accepts True, true or TRUE but throws on 1 or 0.
    /// </summary>
    static bool GetBooleanAttribute(XmlNode node, string attr, ref bool outValue)
    {
        XmlNode found = node.Attributes.GetNamedItem(attr);

        if (found != null)
        {
            outValue = Boolean.Parse(found.Value.ToString());
            return true;
        }

        return false;
    }
    /// <summary>
    /// Paths are chosen before InitAchievement because it reads templateFilePath and, through
    /// CheckUserUnlock, filePath. In the editor both files sit in the project's Assets folder, and
    /// on devices in persistentDataPath.
    /// </summary>
    void Start()
    {
        if (!Application.isEditor)
        {
            filePath = GetApplicationDocumentPath() + "/" + FILENAME;
        }
        else
        {
            filePath = Application.dataPath + "/" + FILENAME;
        }

        if (!Application.isEditor)
        {
            templateFilePath = GetApplicationDocumentPath() + "/" + TEMPLATE_FILENAME;
        }
        else
        {
            templateFilePath = Application.dataPath + "/" + TEMPLATE_FILENAME;
        }

        InitAchievement();
        // The result lists exist only from here on; Achieve clears justAchievedList without a null
        // check, so it needs Start to have run.
        justAchievedList = new ArrayList();
        duringGameAchievedList = new ArrayList();
    }

    private string GetApplicationDocumentPath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Writes the full user file, replacing the previous one: unlocked flags per achievement and
    /// skin, revealed flags, lifetime counters, best score, Facebook flags, settings and server
    /// fields. With fileNotExists true it first resets coins and every setting to defaults and
    /// writes FacebookSignedInOnce as False; distance, stunt and best-score values are still
    /// written from the current statics.
    /// </summary>
    public void SaveUserAchievement(bool fileNotExists = false)
    {
        XmlDocument doc = new XmlDocument();
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
        XmlElement data = doc.CreateElement("data");
        doc.InsertBefore(dec, doc.DocumentElement);


        #region achievements
        //Add Achievements tag
        XmlElement achievementsElmt = doc.CreateElement(TAG_ACHIEVEMENTS);
        for (int i = 0, imax = achievements.Length; i < imax; i++)
        {
            XmlElement achievementElmt = doc.CreateElement(TAG_ACHIEVEMENT);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = achievements[i].uniqueId.ToString();
            achievementElmt.Attributes.Append(uniqueIdAttr);

            // Entries are written in array order; CheckUserUnlock reads them back by position, so
            // this order is what ties a saved flag to its achievement.
            XmlAttribute unlockedAttr = doc.CreateAttribute(ATTR_UNLOCKED);
            unlockedAttr.Value = achievements[i].unlocked.ToString();
            achievementElmt.Attributes.Append(unlockedAttr);

            achievementsElmt.AppendChild(achievementElmt);
        }
        #endregion

        #region skins
        //Add Skins Tag
        XmlElement skinsElmt = doc.CreateElement(TAG_SKINS);
        for (int i = 0, imax = skins.Length; i < imax; i++)
        {
            XmlElement skinElmt = doc.CreateElement(TAG_SKIN);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = skins[i].uniqueId.ToString();
            skinElmt.Attributes.Append(uniqueIdAttr);

            XmlAttribute unlockedAttr = doc.CreateAttribute(ATTR_UNLOCKED);
            unlockedAttr.Value = skins[i].unlocked.ToString();
            skinElmt.Attributes.Append(unlockedAttr);

            skinsElmt.AppendChild(skinElmt);
        }
        #endregion

        #region game messages
        //Add gameMessages Tag
        XmlElement gameMessagesElmt = doc.CreateElement(TAG_GAMEMESSAGES);

        int gameMessagesLength = gameMessages == null ? 0 : gameMessages.Length;

        for (int i = 0, imax = gameMessagesLength; i < imax; i++)
        {
            XmlElement gameMessageElmt = doc.CreateElement(TAG_GAMEMESSAGE);

            XmlAttribute uniqueIdAttr = doc.CreateAttribute(ATTR_UNIQUEID);
            uniqueIdAttr.Value = gameMessages[i].uniqueId.ToString();
            gameMessageElmt.Attributes.Append(uniqueIdAttr);

            XmlAttribute revealedAttr = doc.CreateAttribute(ATTR_REVEALED);
            revealedAttr.Value = gameMessages[i].revealed.ToString();
            gameMessageElmt.Attributes.Append(revealedAttr);

            gameMessagesElmt.AppendChild(gameMessageElmt);
        }
        #endregion

        #region lifetime coins
        //Add Coins tag
        XmlElement lifetimeElmt = doc.CreateElement(TAG_LIFETIME);

        XmlElement coinsElmt = doc.CreateElement(TAG_COINS);

        XmlAttribute coinsAmount = doc.CreateAttribute(ATTR_AMOUNT);

        // Only the lifetime coin total is reset for a new file; the other lifetime counters below
        // are written unchanged.
        if (fileNotExists)
        {
            Game.lifeTimeCoins = 0;
        }

        coinsAmount.Value = Game.lifeTimeCoins.ToString();
        coinsElmt.Attributes.Append(coinsAmount);

        lifetimeElmt.AppendChild(coinsElmt);

        //selected skin.
        XmlElement selectedSkinElmt = doc.CreateElement(TAG_SELECTEDSKIN);
        XmlAttribute arrayindexAttr = doc.CreateAttribute(ATTR_ARRAYINDEX);

        arrayindexAttr.Value = ScrollingList.currentSkin.ToString();
        selectedSkinElmt.Attributes.Append(arrayindexAttr);

        lifetimeElmt.AppendChild(selectedSkinElmt);

        //distance
        XmlElement distanceElmt = doc.CreateElement(TAG_DISTANCE);

        XmlAttribute distanceAmount = doc.CreateAttribute(ATTR_AMOUNT);

        distanceAmount.Value = Game.lifeTimeDistance.ToString();
        distanceElmt.Attributes.Append(distanceAmount);

        lifetimeElmt.AppendChild(distanceElmt);


        //best score
        XmlElement bestScoreElmt = doc.CreateElement(TAG_BESTSCORE);

        XmlAttribute scoreAtt = doc.CreateAttribute(ATTR_SCORE);
        scoreAtt.Value = Game.bestScore.score.ToString();
        bestScoreElmt.Attributes.Append(scoreAtt);

        XmlAttribute distanceAtt = doc.CreateAttribute(ATTR_DISTANCE);
        distanceAtt.Value = Game.bestScore.distance.ToString();
        bestScoreElmt.Attributes.Append(distanceAtt);

        //achieve

        XmlAttribute achievementsAtt = doc.CreateAttribute(ATTR_ACHIEVEMENTS);
        achievementsAtt.Value = Game.bestScore.achievement;
        bestScoreElmt.Attributes.Append(achievementsAtt);

        //oils

        XmlAttribute oilsAtt = doc.CreateAttribute(ATTR_OILS);
        oilsAtt.Value = Game.bestScore.oils.ToString();
        bestScoreElmt.Attributes.Append(oilsAtt);

        XmlAttribute coins = doc.CreateAttribute(ATTR_COINS);
        coins.Value = Game.bestScore.coins.ToString();
        bestScoreElmt.Attributes.Append(coins);


        lifetimeElmt.AppendChild(bestScoreElmt);

        //stunts.
        XmlElement stuntsElmt = doc.CreateElement(TAG_STUNTS);

        XmlElement stuntJumpElmt = doc.CreateElement(TAG_STUNTJUMP);
        XmlAttribute stuntJumpAmount = doc.CreateAttribute(ATTR_AMOUNT);
        stuntJumpAmount.Value = Game.lifeTimeJump.ToString();
        stuntJumpElmt.Attributes.Append(stuntJumpAmount);
        stuntsElmt.AppendChild(stuntJumpElmt);

        XmlElement stuntChairElmt = doc.CreateElement(TAG_STUNTCHAIR);
        XmlAttribute stuntChairAmount = doc.CreateAttribute(ATTR_AMOUNT);
        stuntChairAmount.Value = Game.lifeTimeChair.ToString();
        stuntChairElmt.Attributes.Append(stuntChairAmount);
        stuntsElmt.AppendChild(stuntChairElmt);

        XmlElement stuntWheelieElmt = doc.CreateElement(TAG_STUNTWHEELIE);
        XmlAttribute stuntWheelieAmount = doc.CreateAttribute(ATTR_AMOUNT);
        stuntWheelieAmount.Value = Game.lifeTimeWheelie.ToString();
        stuntWheelieElmt.Attributes.Append(stuntWheelieAmount);
        stuntsElmt.AppendChild(stuntWheelieElmt);

        XmlElement stuntDriftElmt = doc.CreateElement(TAG_STUNTDRIFT);
        XmlAttribute stuntDriftAmount = doc.CreateAttribute(ATTR_AMOUNT);
        stuntDriftAmount.Value = Game.lifeTimeDrift.ToString();
        stuntDriftElmt.Attributes.Append(stuntDriftAmount);
        stuntsElmt.AppendChild(stuntDriftElmt);

        lifetimeElmt.AppendChild(stuntsElmt);

        #region facebook
        XmlElement facebookElmt = doc.CreateElement(TAG_FACEBOOK);

        XmlAttribute sharedToFacebookOnce = doc.CreateAttribute(ATTR_SHARED_TO_FACEBOOK_ONCE);
        sharedToFacebookOnce.Value = Game.bSharedToFacebookOnce.ToString();
        facebookElmt.Attributes.Append(sharedToFacebookOnce);

        lifetimeElmt.AppendChild(facebookElmt);
        #endregion

        #endregion

        #region general
        XmlElement generalElmt = doc.CreateElement(TAG_GENERAL);

        XmlAttribute facebookSignedInAtt = doc.CreateAttribute(ATTR_FACEBOOKSIGNEDINONCE);
        // Written as False for a new file without changing Game.facebookSignedInOnce itself.
        facebookSignedInAtt.Value = fileNotExists ? false.ToString() : Game.facebookSignedInOnce.ToString();
        generalElmt.Attributes.Append(facebookSignedInAtt);
        #endregion

        #region setting
        Debug.Log("ABOUT TO SAVE SETTINGS");
        XmlElement settingsElmt = doc.CreateElement(TAG_SETTINGS);

        XmlAttribute bgmAtt = doc.CreateAttribute(ATTR_BGM_VOL);
        // Defaults for a new file are bgm 0.5, sfx 0.5, cameraView 1, theme 0, accel 2 and
        // maxSpeed 2. They are stored into ScreenSettings.settings, not only into the file, and
        // applied at the end of this region.
        if (fileNotExists)
        {
            ScreenSettings.settings.bgm = 0.5f;
        }
        bgmAtt.Value = ScreenSettings.settings.bgm.ToString();
        settingsElmt.Attributes.Append(bgmAtt);


        XmlAttribute sfxAtt = doc.CreateAttribute(ATTR_SFX_VOL);
        if (fileNotExists)
        {
            ScreenSettings.settings.sfx = 0.5f;
        }
        sfxAtt.Value = ScreenSettings.settings.sfx.ToString();
        settingsElmt.Attributes.Append(sfxAtt);


        XmlAttribute camViewAtt = doc.CreateAttribute(ATTR_CAMERA_VIEW);
        if (fileNotExists)
        {
            ScreenSettings.settings.cameraView = 1.0f;
        }
        camViewAtt.Value = ScreenSettings.settings.cameraView.ToString();
        settingsElmt.Attributes.Append(camViewAtt);


        XmlAttribute themeAtt = doc.CreateAttribute(ATTR_THEME);
        if (fileNotExists)
        {
            ScreenSettings.settings.theme = 0;
        }
        themeAtt.Value = ScreenSettings.settings.theme.ToString();
        settingsElmt.Attributes.Append(themeAtt);

        XmlAttribute accelerationAtt = doc.CreateAttribute(ATTR_ACCELERATION);
        if (fileNotExists)
        {
            ScreenSettings.settings.accel = 2f;
        }
        accelerationAtt.Value = ScreenSettings.settings.accel.ToString();
        settingsElmt.Attributes.Append(accelerationAtt);

        XmlAttribute maxspeedAtt = doc.CreateAttribute(ATTR_MAX_SPEED);
        if (fileNotExists)
        {
            ScreenSettings.settings.maxSpeed = 2f;
        }
        maxspeedAtt.Value = ScreenSettings.settings.maxSpeed.ToString();
        settingsElmt.Attributes.Append(maxspeedAtt);

        if (fileNotExists)
        {
            ScreenSettings.ApplySettings(true);
        }

        #endregion

        #region version
        XmlElement serverElmt = doc.CreateElement(TAG_SERVER);

        XmlAttribute versionAtt = doc.CreateAttribute(ATTR_VERSION);
        versionAtt.Value = ServerData.version;
        Debug.Log("***** Saving version " + versionAtt.Value);

        serverElmt.Attributes.Append(versionAtt);

        // CheckUserUnlock restores this value only while game_mode_has_been_updated_by_server is
        // false.
        XmlAttribute gameModeAtt = doc.CreateAttribute(ATTR_GAMEMODE);
        gameModeAtt.Value = GlobalSettings.GameMode.ToString();
        serverElmt.Attributes.Append(gameModeAtt);

        #endregion

        // Section order inside data does not matter to CheckUserUnlock, which finds each section
        // by tag name; only the child order inside Achievements, Skins and GameMessages does.
        data.AppendChild(achievementsElmt);
        data.AppendChild(skinsElmt);
        data.AppendChild(gameMessagesElmt);
        data.AppendChild(lifetimeElmt);
        data.AppendChild(generalElmt);
        data.AppendChild(settingsElmt);
        data.AppendChild(serverElmt);

        doc.AppendChild(data);
        XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.ASCII);
        doc.Save(writer);
        writer.Close();
    }

    /// <summary>
    /// Removes only the file; in-memory progress stays, and the next CheckUserUnlock writes a
    /// default file in its place.
    /// </summary>
    public void DeleteUserAchievement()
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    void ClearJustAchievedList()
    {
        justAchievedList.Clear();
    }

    /// <summary>
    /// The null check covers calls made before Start creates the list.
    /// </summary>
    void ClearDuringGameAchievedList()
    {
        if (duringGameAchievedList == null) return;

        duringGameAchievedList.Clear();
    }

    /// <summary>
    /// Checks every locked achievement against the current Game counters and returns true if at
    /// least one qualifies. bSetUnlockedVariableToTrueNow marks it unlocked, bPutToJustAchievedList
    /// chooses which list receives it, and bSaveNow writes the user file when something qualified.
    /// Each call empties the chosen list first, so the list holds only this call's results.
    /// </summary>
    public bool Achieve(bool bSaveNow = true, bool bSetUnlockedVariableToTrueNow = true, bool bPutToJustAchievedList = true)
    {
        bool b = false;

        if( bPutToJustAchievedList )
        {
            this.ClearJustAchievedList();
        }
        else
        {
            ClearDuringGameAchievedList();
        }

		bool condition = false;

        for (int i = 0; i < achievements.Length; i ++)
        {
            if (achievements[i].unlocked)
            {
                continue;
            }

            // Each positive threshold below overwrites condition instead of combining with it, so
            // when an achievement sets several, only the last one checked decides, in the order
            // distance, coins, no-hit, jump, wheelie, chair, drift, skins, Facebook share. An
            // achievement with every threshold 0 and no share flag never qualifies.
            condition = false;

            if (achievements[i].distance > 0)
            {
				// lifetime selects the counter: a non-lifetime achievement with distance 1000
				// qualifies when Game.Distance is 1200, while a lifetime one qualifies only when
				// Game.tempLifetimeDistance reaches 1000.
				bool b_normal = achievements[i].lifetime == false && Game.Distance >= achievements[i].distance;
             	bool b_lifetime =  achievements[i].lifetime == true && Game.tempLifetimeDistance >= achievements[i].distance;

             	if( b_normal || b_lifetime)
             	{
					condition = true;
             	}
             	else
             	{
					condition = false;
             	}
            }

            // Coins follow the same split, with Game.coinsPicked for non-lifetime achievements and
            // Game.tempLifeTimeCoins for lifetime ones.
            if (achievements[i].coins > 0)
            {
				bool b_normal = achievements[i].lifetime == false && Game.coinsPicked >= achievements[i].coins;
				bool b_lifetime = achievements[i].lifetime == true && Game.tempLifeTimeCoins >= achievements[i].coins;

                if ( b_normal || b_lifetime ) 
                {
                    condition = true;	
				}
				else
                {
                    condition = false;
                }
            }

            if (achievements[i].no_hit_in_seconds > 0)
            {
                // No-hit time ignores lifetime and always compares Game.maxTimeAccNoHit.
                if (Game.maxTimeAccNoHit >= achievements[i].no_hit_in_seconds)
				{
					condition = true;
                }
				else
                {
                    condition = false;
                }
            }

            if (achievements[i].stunt_jump > 0)
            {
				// Each stunt count uses the same split: the Game.stunt_ counter for non-lifetime
				// achievements and the matching Game.tempLifeTime counter for lifetime ones.
				bool b_normal = achievements[i].lifetime == false && Game.stunt_jump >= achievements[i].stunt_jump;
             	bool b_lifetime =  achievements[i].lifetime == true && Game.tempLifeTimeJump >= achievements[i].stunt_jump;

				if( b_normal || b_lifetime )
				{
					condition = true;
				}
				else
				{
					condition = false;
				}
            }

            if (achievements[i].stunt_wheelie > 0)
            {
				bool b_normal = achievements[i].lifetime == false && Game.stunt_wheelie >= achievements[i].stunt_wheelie;
				bool b_lifetime =  achievements[i].lifetime == true && Game.tempLifeTimeWheelie >= achievements[i].stunt_wheelie;

				if( b_normal || b_lifetime )
				{
					condition = true;
				}
				else
				{
					condition = false;
				}
            }

            if (achievements[i].stunt_chair > 0)
            {
				bool b_normal = achievements[i].lifetime == false && Game.stunt_chair >= achievements[i].stunt_chair;
				bool b_lifetime =  achievements[i].lifetime == true && Game.tempLifeTimeChair >= achievements[i].stunt_chair;


				if( b_normal || b_lifetime )
				{
					condition = true;
				}
				else
				{
					condition = false;
				}
            }

            if (achievements[i].stunt_drift > 0)
            {
				bool b_normal = achievements[i].lifetime == false && Game.stunt_drift >= achievements[i].stunt_drift;
				bool b_lifetime =  achievements[i].lifetime == true && Game.tempLifeTimeDrift >= achievements[i].stunt_drift;

				if( b_normal || b_lifetime )
				{
					condition = true;
				}
				else
				{
					condition = false;
				}
            }

            if (achievements[i].textures_unlocked > 0)
            {
                // Counts currently unlocked skins, including the first skin, which loading keeps
                // unlocked.
                if (NumSkinsUnlocked >= achievements[i].textures_unlocked)
				{
					condition = true;
				}
				else
                {
                    condition = false;
                }
            }

            // An achievement flagged for sharing qualifies once Game.bSharedToFacebookOnce is
            // true, overriding any earlier threshold result.
            if (achievements[i].bRequireSharingToFacebook)
            {
                if (Game.bSharedToFacebookOnce)
                {
                    condition = true;
                }
                else
                {
                    condition = false;
                }
            }

			
            if( condition )
            {
				b = true;		

                // With false, the achievement stays locked and is evaluated again on every call;
                // tempUnlocked below then keeps it from being listed twice.
                if (bSetUnlockedVariableToTrueNow)
                {
                    achievements[i].unlocked = true;
                }

                if (bPutToJustAchievedList)
                {
    				//check if there is any same group achievement stored in justAchievedList, remove, and put this new one.
    				if( justAchievedList != null && justAchievedList.Count > 0)
    				{
    					// Keeps one entry per group_code: a later qualifier of the same group
    					// replaces an earlier one from this call. With group run at 500 and 1000
    					// and a distance of 1200, 500 is added, then removed when 1000 is added.
    					// Stepping j back after RemoveAt keeps the next item from being skipped.
    					// Achievements with empty group codes form one group too.
    					for(int j=0; j<justAchievedList.Count; ++j)
    					{
    						if( ((AchievementProp)justAchievedList[j]).group_code == achievements[i].group_code )
    						{
    							justAchievedList.RemoveAt(j);
    							--j;
                            }
                        }
                    }
                    
    				justAchievedList.Add(achievements[i]);
                }
                else
                {
                    // duringGameAchievedList is cleared on each call, but tempUnlocked persists
                    // until ResetAchievementTempUnlocked, so each achievement enters the list at
                    // most once in that span.
                    if (achievements[i].tempUnlocked == false)
                    {
                        achievements[i].tempUnlocked = true;
                        duringGameAchievedList.Add(achievements[i]);
                    }
                }
            }
        }

        // Saving happens once after the loop and only when something qualified, even if the flags
        // were not set to unlocked.
        if (b && bSaveNow)
        {
            this.SaveUserAchievement();
        }

        // The result says whether anything qualified, not whether anything was newly unlocked;
        // with bSetUnlockedVariableToTrueNow false, the same achievement can make it true on every
        // call.
        return b;
    }

    /// <summary>
    /// Lets achievements already reported in duringGameAchievedList be reported again by later
    /// Achieve calls.
    /// </summary>
    public void ResetAchievementTempUnlocked()
    {
        for (int i = 0; i < achievements.Length; i++)
        {
            achievements[i].tempUnlocked = false;
        }
    }

    void Update()
    {
        if (!printOnce)
        {
            
            printOnce = true;
        }
    }

    /// <summary>
    /// Changes memory only; the flag reaches disk on the next SaveUserAchievement. Out-of-range
    /// indices and empty slots are ignored.
    /// </summary>
    public void UnlockSkin(int i)
    {
        if (i < 0 || i >= skins.Length) { 
            return;
        }

        if (skins[i] == null) {
            return;
        }

        skins[i].unlocked = true;
    }
    
    /// <summary>
    /// Nulls every slot and then the array; references already held elsewhere, such as entries in
    /// justAchievedList, keep their objects.
    /// </summary>
    private void ClearAchievements()
    {
        if (achievements != null)
        {
            for (int i = 0; i < achievements.Length; ++i)
            {
                achievements[i] = null;
            }
            achievements = null;
        }
    }

    /// <summary>
    /// Replaces the whole achievement array with one built from the records, in record order.
    /// Unlocked state is carried over by uniqueId, so an achievement unlocked before stays unlocked
    /// even if its position moved. Ids not seen before start locked, and ids missing from the
    /// records are dropped. The list parameter is only read.
    /// </summary>
    public void RemapFromAchievementAttrToAchievementProp(ref AchievementAttr[] list)
    {

        if (list == null || list.Length == 0)
            return;

        AchievementProp[] localList = new AchievementProp[list.Length];

        for (int i = 0; i < list.Length; i ++)
        {
            AchievementAttr source = list[i];
            localList[i] = new AchievementProp();
            
			// id and, for known trigger codes, value are parsed with Int32.Parse, so a non-numeric
			// one throws before the current array is touched.
			localList[i].uniqueId = Int32.Parse(source.id);
			localList[i].title = source.title;
			localList[i].description = source.description;
			// Only the exact text 1 marks a lifetime achievement.
			localList[i].lifetime = source.lifetime == "1";
			localList[i].group_code = source.group_code;
			// At most one threshold field is nonzero, the one whose constant equals trigger_code;
			// trigger_code coins with value 50 gives coins 50 and 0 elsewhere, so no remapped
			// record sets more than one threshold.
			localList[i].distance = source.trigger_code == TRIGGER_CODE_DISTANCE ? Int32.Parse(source.value) : 0;
			localList[i].coins = source.trigger_code == TRIGGER_CODE_COIN ? Int32.Parse(source.value) : 0;
			localList[i].no_hit_in_seconds = source.trigger_code == TRIGGER_CODE_NO_HIT_IN_SECONDS ? Int32.Parse(source.value) : 0;
			localList[i].textures_unlocked = source.trigger_code == TRIGGER_CODE_TEXTURES_UNLOCKED ? Int32.Parse(source.value) : 0;
			localList[i].stunt_jump = source.trigger_code == TRIGGER_CODE_STUNT_JUMP ? Int32.Parse(source.value) : 0;
			localList[i].stunt_wheelie = source.trigger_code == TRIGGER_CODE_STUNT_WHEELIE ? Int32.Parse(source.value) : 0;
			localList[i].stunt_chair = source.trigger_code == TRIGGER_CODE_STUNT_CHAIR ? Int32.Parse(source.value) : 0;
			localList[i].stunt_drift = source.trigger_code == TRIGGER_CODE_STUNT_DRIFT ? Int32.Parse(source.value) : 0;
            // The from_webonly code, compared without regard to case, sets the share requirement;
            // such a record has no numeric threshold.
            localList[i].bRequireSharingToFacebook = source.trigger_code.ToLower() == "from_webonly" ? true : false;
			localList[i].unlocked = false;
        }

        //For assigning unlocked achievemnts to localList.
        for (int i = 0; i < localList.Length; i++)
        {
            // This lookup reads the old array, so it has to run before ClearAchievements below.
            AchievementProp prop = GetAchievementPropByUniqueId(localList[i].uniqueId);
            if (prop != null)
            {
                localList[i].unlocked = prop.unlocked;
            }
        }

        ClearAchievements();

        achievements = new AchievementProp[localList.Length];
        for (int i = 0; i < achievements.Length ; i ++)
        {
            achievements[i] = localList[i];
        }

        // Nulling localList's slots leaves achievements untouched, since that array already holds
        // its own references to the same objects.
        for (int i = 0; i < localList.Length; i++)
        {
            localList[i] = null;
        }
        localList = null;
    }

    /// <summary>
    /// Linear search returning the first match, or null when the array is missing or no id matches.
    /// </summary>
    AchievementProp GetAchievementPropByUniqueId(int uniqueId)
    {
        if (achievements != null)
        {
            for (int i = 0; i < achievements.Length; ++i)
            {
                if (achievements[i].uniqueId == uniqueId)
                {
                    return achievements[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Updates the name and price of existing skins in place. Skins absent from the records keep
    /// their values, records for unknown ids are ignored, the array size does not change, and
    /// unlocked and information are not touched.
    /// </summary>
    public void RemapFromSkinAttrToSkinProp(ref SkinAttr[] list)
    {

        if (list == null || list.Length == 0)
            return;


        for (int i = 0; i < skins.Length; i ++)
        {
            SkinAttr found = null;

            for (int j = 0; j < list.Length; j++)
            {
                SkinAttr candidate = list[j];
                int idParsed = -1;
                // int.TryParse writes 0 when it fails, so an unparsable record id compares as 0,
                // not -1.
                int.TryParse(candidate.id, out idParsed);
                if (idParsed == skins[i].uniqueId)
                {
                    found = candidate;
                    break;
                }
            }

            if (found != null)
            {
                skins[i].myname = found.name;
                // Turns each escaped &amp; sequence in the record name back into a single &.
                skins[i].myname = skins[i].myname.Replace("&amp;", "&");
                // price is parsed with Int32.Parse and throws on non-numeric text, after the name
                // has already been changed.
                skins[i].price = Int32.Parse(found.price);
            }
        }

    }

    /// <summary>
    /// Rebuilds gameMessages from the records in record order, carrying revealed over by uniqueId
    /// the same way achievements are remapped.
    /// </summary>
    public void RemapFromMsgAttrToGameMessageProp(ref MsgAttr[] list)
    {

        if (list == null || list.Length == 0)
            return;

        GameMessageProp[] localList = new GameMessageProp[list.Length];

        for (int i = 0; i < list.Length; i++)
        {
            MsgAttr source = list[i];
            localList[i] = new GameMessageProp();

            localList[i].uniqueId = Int32.Parse(source.id);
            localList[i].message = source.message;
            // Only the distance trigger is supported; any other code shows an error box, and that
            // message gets no distance from the record.
            if (source.trigger_code == TRIGGER_CODE_DISTANCE)
            {
                localList[i].distance = Int32.Parse(source.value);
            }
            else
            {
                MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "System doesn't support\ntrigger_code:" + source.trigger_code + "\nwhen mapping game message.");
            }
            
            localList[i].revealed = false;
        }

        //For assigning revealed messages to localList.
        for (int i = 0; i < localList.Length; i++)
        {
            // This lookup reads the old array, so it must run before ClearGameMessages.
            GameMessageProp prop = GetGameMessagePropByUniqueId(localList[i].uniqueId);
            if (prop != null)
            {
                localList[i].revealed = prop.revealed;
            }
        }

        ClearGameMessages();

        gameMessages = new GameMessageProp[localList.Length];
        for (int i = 0; i < gameMessages.Length; i++)
        {
            gameMessages[i] = localList[i];
        }

        for (int i = 0; i < localList.Length; i++)
        {
            localList[i] = null;
        }
        localList = null;
    }

    private void ClearGameMessages()
    {
        if (gameMessages != null)
        {
            for (int i = 0; i < gameMessages.Length; ++i)
            {
                gameMessages[i] = null;
            }
            gameMessages = null;
        }
    }

    GameMessageProp GetGameMessagePropByUniqueId(int id)
    {
        if (gameMessages != null)
        {
            for (int i = 0; i < gameMessages.Length; ++i)
            {
                if (gameMessages[i].uniqueId == id)
                {
                    return gameMessages[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reveals every unrevealed message whose distance Game.tempLifetimeDistance has reached and
    /// appends its text to out_messages, creating the list if it is null. With messages at 100 and
    /// 500 and a lifetime distance of 300, only the first is revealed and returned. Revealed flags
    /// are saved only by a later SaveUserAchievement.
    /// </summary>
    public bool AchieveGameMessage(ref ArrayList out_messages)
    {
        if ( gameMessages == null ||  gameMessages.Length == 0)
            return false;

        bool ret = false;
        for (int i = 0; i < gameMessages.Length; i ++)
        {
            if( gameMessages[i].revealed == false &&
                Game.tempLifetimeDistance >= gameMessages[i].distance)
            {
                gameMessages[i].revealed = true;

                if (out_messages == null)
                {
                    out_messages = new ArrayList();
                }
                out_messages.Add(gameMessages[i].message);
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Drops every friend entry and then the array; with no list this does nothing.
    /// </summary>
    public void ClearFriendList()
    {
        if(someFriends == null)
        {
            return;
        }

        for (int i = 0; i < someFriends.Length; i++)
        {
            someFriends[i] = null;
        }
        someFriends = null;

    }
}
