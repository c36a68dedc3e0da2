/*
 * Parses the server's JSON reply into static game data: an up-to-date flag, an optional version,
 * achievements, skins, game messages, the player's game mode and an optional bonus. The raw text
 * is first rewritten so that an empty achievements string becomes an empty array and a null bonus
 * an empty string. Each optional section is probed inside a try block, and any exception there
 * just skips it. Each array section clears its static array before rebuilding it, so an empty
 * array leaves that field null rather than empty. The up-to-date flag and game mode are read with
 * no guard, so a missing key throws out of Parse.
 */
using System;
using LitJson;
using UnityEngine;

public class ServerData
{
  private const string UP_TO_DATE = "up-to-date";
  private const string VERSION    = "version";
  private const string ACHIEVEMENT = "Achievement";
  private const string GAMESETTING = "GameSetting";
  private const string GAMEMESSAGE = "GameMessage";

  private const string RESULT     = "result";
  private const string PLAYER     = "Player";
  private const string GAMEMODE   = "game_mode";
  private const string BONUS      = "bonus";



  public static string version = "1.9";



  public static bool           bUpToDate;
  public static bool           bDoNotOverwriteServerVersion;

  public static AchievementAttr[]  allAchievements;
  public static SkinAttr[]         allSkins;
  public static MsgAttr[]          allMessages;

  public bool Parse(string s)
  {
    Debug.Log(s);

    // The replacement also renames the key, so an empty "achievements" string becomes an empty
    // array under "Achievement", the key read below.
    s = s.Replace("\"achievements\":\"\"", "\""+ACHIEVEMENT+"\":[]");
    s = s.Replace("\"bonus\":null", "\"bonus\":\"\"");

    Debug.Log("s = \n" + s);

    JsonData json;

    try
    {
      json       = JsonMapper.ToObject(s);
    }
    catch(Exception ex)
    {
      // Unparseable text shows two boxes, a short notice and the exception text, and returns false
      // without touching any static field.
      MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Ignore Updating", "Received bad data\nfrom the server.", null, null);

      MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Exception", MessageBox.WrapContentText(ex.ToString()), null, null);

      return false;
    }


    bUpToDate  = json[UP_TO_DATE].ToString().ToLower() == "true"; 

    Debug.Log("---- About to parse version ----");
    bool bParseVersion = true;
    try{string tmp_s = json[VERSION].ToString();}
    catch(Exception ex){bParseVersion = false;}
    Debug.Log("bParseVersion = "+bParseVersion);
    if(bParseVersion)
    {
      // A server-supplied version replaces the built-in default and raises
      // bDoNotOverwriteServerVersion.
      version = json[VERSION].ToString();
      bDoNotOverwriteServerVersion = true;
      Debug.Log("***** Received version from json " + json[VERSION].ToString());
    }
    

    Debug.Log("---- About to parse achievement ----");
    bool bParseAchievement = true;
    try{bool tmp_b = json[ACHIEVEMENT].IsArray;}
    catch(Exception ex){bParseAchievement = false;}
    Debug.Log("bParseAchievement = "+bParseAchievement);
    if(bParseAchievement)
    {
      if(json[ACHIEVEMENT].IsArray)
      {
        // ulong.Parse throws on a non-numeric first id, and that exception is not caught here.
        if(json[ACHIEVEMENT].Count > 0 && ulong.Parse(json[ACHIEVEMENT][0]["id"].ToString()) >= 10000) //possible bad data format
        {
          ClearAchievementAttrArray();

          MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Ignore Updating", "Bad data was received\nfrom the server.\n"+
            "First ach-id:"+json[ACHIEVEMENT][0]["id"].ToString(), null, null);
        }
        else
        {
          ClearAchievementAttrArray();

          if(json[ACHIEVEMENT].Count > 0)
          {
            allAchievements = new AchievementAttr[json[ACHIEVEMENT].Count];
            for(int i = 0; i < allAchievements.Length; ++i)
            {
              // An entry without exactly 8 fields shows a message and leaves its slot null, so
              // allAchievements can hold null gaps.
              if(json[ACHIEVEMENT][i].Count != 8)//("id", "title", "description", "lifetime", "group_code", "trigger_code", "value", "real_id")
              {
                MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid attribute count\nin achievement string\nretrieved from the server.", null, null);
              }
              else
              {
                Debug.Log("    json[\""+ACHIEVEMENT+"\"]["+i+"]: "+json[ACHIEVEMENT][i].ToJson());
                allAchievements[i] = JsonMapper.ToObject<AchievementAttr>(json[ACHIEVEMENT][i].ToJson());
              }
            }
          }
        }
      }
      else
      {
        MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid achievement data\nretrieved from the server.\n"+
                                                           "Achievements must be array.", null, null);
      }
    }


    Debug.Log("---- About to parse game settings (skins) ----");
    bool bParseGameSettings = true;
    try{bool tmp_b = json[GAMESETTING].IsArray;}
    catch(Exception ex){bParseGameSettings = false;}
    Debug.Log("bParseGameSettings = "+bParseGameSettings);
    if(bParseGameSettings)
    {
      if(json[GAMESETTING].IsArray)
      {
        ClearSkinAttrArray();

        if(json[GAMESETTING].Count > 0)
        {
          allSkins = new SkinAttr[json[GAMESETTING].Count];
          for(int i = 0; i < allSkins.Length; ++i)
          {
            // Skin entries need exactly 5 fields; others leave a null slot.
            if(json[GAMESETTING][i].Count != 5)//("id", "name", "file_path", "isFree", "has bought")
            {
              MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid attribute count\nin skin string\nretrieved from the server.", null, null);
            }
            else
            {
              allSkins[i] = JsonMapper.ToObject<SkinAttr>(json[GAMESETTING][i].ToJson());
            }
          }
        }

      }
      else
      {
        MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid skin data\nretrieved from the server.\n"+
                                                           "Skins must be array.", null, null);
      }
    }


    Debug.Log("---- About to parse game messages ----");
    bool bParseGameMessage = true;
    try{bool tmp_b = json[GAMEMESSAGE].IsArray;}
    catch(Exception ex){bParseGameMessage = false;}
    Debug.Log("bParseGameMessage = "+bParseGameMessage);
    if(bParseGameMessage)
    {
      if(json[GAMEMESSAGE].IsArray)
      {
        ClearMsgAttrArray();

        if(json[GAMEMESSAGE].Count > 0)
        {
          allMessages = new MsgAttr[json[GAMEMESSAGE].Count];
          for(int i = 0; i < allMessages.Length; ++i)
          {
            if(json[GAMEMESSAGE][i].Count != 5)//("id", "message", "trigger", "lifetime", "comments")
            {
              MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid attribute count\nin game message string\nretrieved from the server.", null, null);
            }
            else
            {
              allMessages[i] = JsonMapper.ToObject<MsgAttr>(json[GAMEMESSAGE][i].ToJson());

              int msg_id = -1;
              // A non-numeric id parses as 0 and is accepted.
              int.TryParse(allMessages[i].id, out msg_id);
              // One id above 20000 throws away all messages, including those already read, and
              // stops the loop, leaving allMessages null.
              if(msg_id > 20000)
              {
                MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Invalid Data Detected", "Updating game messages\nwill be ignored.", null, null);

                ClearMsgAttrArray();

                break;
              }
            }
          }
        }
      }
      else
      {
        MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Error", "Invalid game-message data\nretrieved from the server.\n"+
                                                           "Game messages must be array.", null, null);
      }
    }

    

    Debug.Log("---- About to parse game mode ----");
    GlobalSettings.GameMode = int.Parse(json[RESULT][PLAYER][GAMEMODE].ToString());
    GlobalSettings.game_mode_has_been_updated_by_server = true;
    Debug.Log("GameMode = "+GlobalSettings.GameMode);


    Debug.Log("---- About to parse bonus ----");
    bool bParseBonus = true;
    string bonus_string = string.Empty;
    try
    {
      bonus_string = json[RESULT][PLAYER][BONUS].ToString();
      Debug.Log("bonus_string = "+bonus_string);
      // A bonus that is empty, or was null before the rewrite, leaves Game.bonusToAdd unchanged.
      if(bonus_string == string.Empty)
      {
        bParseBonus = false;
      }
    }
    catch(Exception ex){bParseBonus = false;}
    Debug.Log("bParseBonus = "+bParseBonus);
    if(bParseBonus)
    {
      int actual_bonus = 0;
      // A non-numeric bonus parses as 0, which then overwrites Game.bonusToAdd.
      int.TryParse(bonus_string, out actual_bonus);
      Game.bonusToAdd = actual_bonus;
    }



      json.Clear();
      json = null;
      return true;

  }

  enum ACHIEVEMENT_READING_STATE {READ_ACHIEVEMENT_ID = 0, READ_ATTRIBUTES};

  /// <summary>
  /// Nulls each element, then the array. This helper and the two below leave the static field null.
  /// </summary>
  private void ClearAchievementAttrArray()
  {
    if(allAchievements != null)
    {
      for(int i = 0; i < allAchievements.Length; ++i)
      {
        allAchievements[i] = null;
      }
      allAchievements = null;
    }
  }

  private void ClearSkinAttrArray()
  {
    if(allSkins != null)
    {
      for(int i = 0; i < allSkins.Length; ++i)
      {
        allSkins[i] = null;
      }
      allSkins = null;
    }
  }

  private void ClearMsgAttrArray()
  {
    if(allMessages != null)
    {
      for(int i = 0; i < allMessages.Length; ++i)
      {
        allMessages[i] = null;
      }
      allMessages = null;
    }
  }

}
/// <summary>
/// Holds one achievement as it comes from the server. JsonMapper fills these fields by name from
/// the entry's JSON, all as strings.
/// </summary>
public class AchievementAttr
{
  public string id = string.Empty;
  public string title;
  public string description;
  public string lifetime;
  public string group_code;
  public string trigger_code;
  public string value;
  public string real_id;
  public override string ToString()
  {
    return "id:"+id+" title:"+title+" description:"+description+" lifetime:"+lifetime+" group_code:"+group_code+" trigger_code:"+trigger_code+" value:"+value+" real_id:"+real_id;
  }
}
