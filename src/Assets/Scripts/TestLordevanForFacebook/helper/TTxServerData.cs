/*
 * Holds one player's fields from a server JSON reply. JsonToTTxServerData parses the string with
 * LitJson and copies the fields found under result.Player. Fields whose value is null keep their
 * previous contents. ToString prints all six fields.
 */
using System;
using LitJson;
using UnityEngine;

public class TTxServerData
{
    /// <summary>
    /// Keys in the reply. The player object sits at result.Player.
    /// </summary>
    private const string RESULT = "result";
    private const string PLAYER = "Player";
    private const string FBID = "fb_id";
    private const string ACHIEVEMENTS = "achievements";
    private const string COINS = "coins";
    private const string GAMEMODE = "game_mode";
    private const string BESTSCORE = "best_score";
    private const string BONUS = "bonus";
    
    public string fbId;
    public string achievements;
    public int coins;
    public int gameMode;
    public int bestScore;
    public string bonus;
    
    public TTxServerData()
    {
        
    }
    
    /// <summary>
    /// Numbers are parsed from the value's text with Int32.Parse, which throws FormatException on
    /// text that is not an integer. Only coins skips empty text; gameMode and bestScore have no
    /// such check.
    /// </summary>
    public void JsonToTTxServerData(string jsonString)
    {
        JsonData json = JsonMapper.ToObject(jsonString);
        // Nothing changes unless both result and result.Player are non-null.
        if (json[RESULT] != null && json[RESULT][PLAYER] != null)
        {
            if (json[RESULT][PLAYER][FBID] != null)
            {
                fbId = json[RESULT][PLAYER][FBID].ToString();
            }
            
            if (json[RESULT][PLAYER][ACHIEVEMENTS] != null)
            {
                // achievements keeps the value's ToString text unparsed.
                achievements = json[RESULT][PLAYER][ACHIEVEMENTS].ToString();
            }
           
            if (json[RESULT][PLAYER][COINS] != null
                && json[RESULT][PLAYER][COINS].ToString() != string.Empty)
            {
                coins = Int32.Parse(json[RESULT][PLAYER][COINS].ToString());
            }
            
            if (json[RESULT][PLAYER][GAMEMODE] != null)
            {
                gameMode = Int32.Parse(json[RESULT][PLAYER][GAMEMODE].ToString());
            }
            
            if (json[RESULT][PLAYER][BESTSCORE] != null)
            {
                bestScore = Int32.Parse(json[RESULT][PLAYER][BESTSCORE].ToString());
            }
            
            if (json[RESULT][PLAYER][BONUS] != null)
            {
                bonus = json[RESULT][PLAYER][BONUS].ToString();
            }
        }    
    }
    
    public override string ToString()
    {
        return "fb_id:" + fbId
             + ", achievements: " + achievements
             + ", coins: "    + coins
             + ", game_mode: " + gameMode
             + ", best_score: " + bestScore
             + ", bonus: "      + bonus;
    }
}
