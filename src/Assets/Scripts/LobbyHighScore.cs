/*
 * Turns a leaderboard JSON reply into a PlayerRecord for the requesting player and an array of
 * LeaderboardRecord entries. Parse first rewrites the raw text, then ManuallyParse streams LitJson
 * tokens through a READ_STATE machine: it finds Top10, reads its Player and Faceboo1 objects, then
 * each element of the Leaderboard array. Each state waits for one expected property name, so keys
 * must arrive in the order the sample output shows, or the machine stays waiting in an earlier
 * state. Every field is stored as a string, and PrintHelper formats the fields for the ToString
 * log output.
 */
using System;
using System.Collections;
using UnityEngine;
/***
 
Leaderboards can be viewed in two modes:
changes to overall global scores.
changes to scores on a per-friends basis.

Both modes list the ten top scores, with the player above, and the player below.
Score is the highest score the player was ever attained.

MODE 1 OUTPUT:

{
  "result":"success",
  "Top10": {
    "Player": {
    "id": ...,
    "score_max": ...,
    "fb_square": "...",
    "rank": "..."
    },
    "Faceboo1": {
    "name": "...",
    "gender": "...",
    "id": "..."
    },
  "Leaderboard": [
      {
        "Player": {
              "id": ...,
              "score_max": "...",
              "fb_square": "...",
          "rank": "1"
        },
        "Faceboo1":      {
              "name": "...",
              "gender": "...",
              "id": "..."
        }
      },
      ...
    ]
  }
}
 
 
Mode 2 OUTPUT:

None!
*/


public class LeaderboardData {
	/// <summary>
	/// States only move forward, except that the two leaderboard attribute states return to
	/// READ_LEADERBOARD_ARRAY once per array element.
	/// </summary>
	private enum READ_STATE {
		FINDING_TOP10,
		READ_PLAYER,
		READ_PLAYER_PLAYER,
		READ_PLAYER_PLAYER_ATTR,
		READ_PLAYER_FACEBOO1,
		READ_PLAYER_FACEBOO1_ATTR,
		READ_LEADERBOARD,
		READ_LEADERBOARD_ARRAY,
		READ_LEADERBOARD_ARRAY_PLAYER_ATTR,
		READ_LEADERBOARD_ARRAY_FACEBOO1_ATTR,
		PRE_FINISH,
		FINISH,
	}

	private const string RESULT = "result";
	private const string TOP10 = "Top10";
	private const string PLAYER = "Player";
	private const string LEADERBOARD = "Leaderboard";
	/// <summary>
	/// Compared against Token.ToString(), so it matches the name of LitJson's PropertyName token.
	/// </summary>
	private const string PROPERTY_NAME = "PropertyName";

	
	public PlayerRecord playerData;
	public LeaderboardRecord[] leaderboardRecords;
	/// <summary>
	/// Reset at the start of ManuallyParse, so the same instance can parse one reply after another.
	/// </summary>
	private READ_STATE readState;
	
	/// <summary>
	/// currentShow is in fact still showing highscore info (even at this line)
	/// we have to clear them before reading new preference to it
	/// </summary>
	private void ClearLeaderboardRecords(){
		if( this.leaderboardRecords != null ){
			for( int i = 0; i < this.leaderboardRecords.Length; i++ ){
				this.leaderboardRecords[i].Player = null;
				this.leaderboardRecords[i].Faceboo1 = null;
				this.leaderboardRecords[i] = null;
			}
		}
		
		this.leaderboardRecords = null;
	}

	public bool Parse(string s)
	{
		// The rename is applied to the whole text, values included, and produces the Faceboo1 key
		// that the states look for. The regex that follows tries quoted strings (with escapes)
		// first, so a null inside a string is consumed as part of that string and left alone. Only
		// bare null tokens become the string "null": {"id":null,"name":"null"} becomes
		// {"id":"null","name":"null"}. Without this, a null value would reach
		// jsonReader.Value.ToString() in an attribute state and throw.
		s = s.Replace("Facebook", "Faceboo1");

		// If id is null, we need to replace it with "null"
		// because it also contains digits in the Faeboo id
		// "id":null        ==>         "id":"null"
		s = System.Text.RegularExpressions.Regex.Replace(s, "\"(?:[^\"\\\\]|\\\\.)*\"|\\bnull\\b", m => m.Value == "null" ? "\"null\"" : m.Value);

		Debug.Log("s = \n" + s);
		ManuallyParse(s);
		
		Debug.Log("playerData =\n" + playerData.ToString());
		
		// Returns true in every case, even after ManuallyParse caught an error; the failure is
		// reported only through the MessageBox.
		return true;
	}
	
	private void ManuallyParse(string s)
	{
		LitJson.JsonReader  jsonReader = new LitJson.JsonReader(s);
		// playerData is rebuilt before reading, so Parse's log call never sees a null record, even
		// if the parse fails early.
		playerData = new PlayerRecord();
		playerData.Player = new PlayerPlus();
		playerData.Faceboo1 = new Faceboo1();
        // Records are collected here and moved into leaderboardRecords only in PRE_FINISH.
        ArrayList leaderboardRecordsAL = new ArrayList();
		LeaderboardRecord currentLeaderboardRecord = null;
		
		string currentTag = string.Empty;
		readState = READ_STATE.FINDING_TOP10;
		
		try{
			while(jsonReader.Read()) {	// Parse JSON
				switch(readState){
				// Every token before the Top10 property is skipped, including "result".
				case READ_STATE.FINDING_TOP10: {
					if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null && 
						jsonReader.Value.ToString() == TOP10 ){
						readState = READ_STATE.READ_PLAYER;
					}
				} break;
				case READ_STATE.READ_PLAYER: {
					if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null && 
						jsonReader.Value.ToString() == PLAYER ){
						readState = READ_STATE.READ_PLAYER_PLAYER;
					}
				} break;
				
				// Waits for a second property named Player after the one READ_PLAYER matched. Each
				// other token is logged as a warning and skipped.
				case READ_STATE.READ_PLAYER_PLAYER: {
					if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null && 
						jsonReader.Value.ToString() == PLAYER ){
						readState = READ_STATE.READ_PLAYER_PLAYER_ATTR;
						currentTag = string.Empty;
					}
					else {
						Debug.LogWarning((jsonReader.Token.ToString() == PROPERTY_NAME) + " " + (jsonReader.Value != null) + " " + 
							( jsonReader.Value != null && jsonReader.Value.ToString() == PLAYER ));
					}
				} break;
				
				// A PropertyName token sets currentTag, and the next value token is stored under
				// that tag before the tag is cleared. Tokens Property "rank", String "1" set
				// Player.rank to "1". Unknown tags are dropped, and the first ObjectEnd moves on.
				case READ_STATE.READ_PLAYER_PLAYER_ATTR: {
					if( jsonReader.Token.ToString() == "ObjectEnd" ){
						readState = READ_STATE.READ_PLAYER_FACEBOO1;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null ){
						currentTag = jsonReader.Value.ToString();
					}
					else if( currentTag != string.Empty ){
						switch(currentTag){
						case "id": {
							playerData.Player.id = jsonReader.Value.ToString();
							Debug.Log("\t\tplayerData.Player.id = " + playerData.Player.id);
						} break;
						case "score_max": {
							playerData.Player.score_max = jsonReader.Value.ToString();
							Debug.Log("\t\tplayerData.Player.score_max = " + playerData.Player.score_max);
						} break;
						case "fb_square": {
							playerData.Player.fb_square = jsonReader.Value.ToString();
							Debug.Log("\t\tplayerData.Player.fb_square = " + playerData.Player.fb_square);
						} break;
						case "rank": {
							playerData.Player.rank = jsonReader.Value.ToString();
							Debug.Log("\t\tplayerData.Player.rank = " + playerData.Player.rank);
						} break;
						}
						currentTag = string.Empty;
					}
				} break;
				
				// Matches the renamed Facebook key.
				case READ_STATE.READ_PLAYER_FACEBOO1: {
					if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null && 
						jsonReader.Value.ToString() == "Faceboo1" ){
						readState = READ_STATE.READ_PLAYER_FACEBOO1_ATTR;
						currentTag = string.Empty;
					}
				} break;
				
				case READ_STATE.READ_PLAYER_FACEBOO1_ATTR: {
					if( jsonReader.Token.ToString() == "ObjectEnd" ){
						readState = READ_STATE.READ_LEADERBOARD;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null ){
						currentTag = jsonReader.Value.ToString();
					}
					else if( currentTag != string.Empty ){
						switch(currentTag){
						case "name": {
							playerData.Faceboo1.name =  jsonReader.Value.ToString();
						} break;
						case "gender": {
							playerData.Faceboo1.gender =  jsonReader.Value.ToString();
						} break;
						case "id": {
							playerData.Faceboo1.id = jsonReader.Value.ToString();
						} break;
						}
						currentTag = string.Empty;
					}
				} break;
				
				// Logs each token it skips while looking for the Leaderboard property.
				case READ_STATE.READ_LEADERBOARD: {
					Debug.Log("read leaderboard\ntoken = " + jsonReader.Token.ToString() + "\nValue = " + ( jsonReader.Value == null ? "NULL" : jsonReader.Value.ToString() ) + "\n" );
					if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null && 
						jsonReader.Value.ToString() == LEADERBOARD){
						readState = READ_STATE.READ_LEADERBOARD_ARRAY;
						currentTag = string.Empty;
					}
				} break;
				
				// last one for save data
				case READ_STATE.READ_LEADERBOARD_ARRAY: {
					Debug.Log("read leaderboard array");
					// ArrayEnd is only checked in this state, so it closes the Leaderboard array.
					if( jsonReader.Token.ToString() == "ArrayEnd" ){
						readState = READ_STATE.PRE_FINISH;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null &&
							 jsonReader.Value.ToString() == PLAYER ){
						// Each Player key starts a fresh record, and its Faceboo1 object is
						// created here so that the later Faceboo1 state can fill it.
						currentLeaderboardRecord = new LeaderboardRecord();
						currentLeaderboardRecord.Player = new Player();
						currentLeaderboardRecord.Faceboo1 = new Faceboo1();
						readState = READ_STATE.READ_LEADERBOARD_ARRAY_PLAYER_ATTR;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null &&
							 jsonReader.Value.ToString() == "Faceboo1"){
						readState = READ_STATE.READ_LEADERBOARD_ARRAY_FACEBOO1_ATTR;
					}
				} break;
					
				case READ_STATE.READ_LEADERBOARD_ARRAY_PLAYER_ATTR: {
					Debug.Log("read leaderboard array player attr");
					if( jsonReader.Token.ToString() == "ObjectEnd" ){
						readState = READ_STATE.READ_LEADERBOARD_ARRAY;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null ){
						currentTag = jsonReader.Value.ToString();
					}
					else if( currentTag != string.Empty ){
						// Leaderboard entries use Player, which has no rank field, so a rank key
						// is dropped here.
						switch(currentTag){
						case "id": {
							currentLeaderboardRecord.Player.id = jsonReader.Value.ToString();
							Debug.Log("lbRecord.Player.id = " + currentLeaderboardRecord.Player.id);
						} break;
						case "score_max": {
							currentLeaderboardRecord.Player.score_max = jsonReader.Value.ToString();
							Debug.Log("lbRecord.Player.score_max = " + currentLeaderboardRecord.Player.score_max);
						} break;
						case "fb_square": {
							currentLeaderboardRecord.Player.fb_square = jsonReader.Value.ToString();
							Debug.Log("lbRecord.Player.fb_square = " + currentLeaderboardRecord.Player.fb_square);
						} break;
						}
						currentTag = string.Empty;
					}
				} break;
				case READ_STATE.READ_LEADERBOARD_ARRAY_FACEBOO1_ATTR: {
					if( jsonReader.Token.ToString() == "ObjectEnd"){
						// A record is committed only when its Faceboo1 object closes. An element
						// without Faceboo1 is replaced by the next Player key and never added.
						leaderboardRecordsAL.Add(currentLeaderboardRecord);
						readState = READ_STATE.READ_LEADERBOARD_ARRAY;
					}
					else if( jsonReader.Token.ToString() == PROPERTY_NAME && jsonReader.Value != null){
						currentTag = jsonReader.Value.ToString();
					}
					else if( currentTag != string.Empty ){
						switch(currentTag){
						case "name": {
							currentLeaderboardRecord.Faceboo1.name =  jsonReader.Value.ToString();
						} break;
						case "gender": {
							currentLeaderboardRecord.Faceboo1.gender =  jsonReader.Value.ToString();
						} break;
						case "id": {
							currentLeaderboardRecord.Faceboo1.id = jsonReader.Value.ToString();
						} break;
						}
						currentTag = string.Empty;
					}
				} break;
				
				// Runs on the token after ArrayEnd, such as the closing brace of Top10. If the
				// text ends right after ArrayEnd, this never runs and leaderboardRecords keeps its
				// previous value.
				case READ_STATE.PRE_FINISH: {
					leaderboardRecords = new LeaderboardRecord[leaderboardRecordsAL.Count];
					for( int i = 0; i < leaderboardRecords.Length; i++ ){
						leaderboardRecords[i] = leaderboardRecordsAL[i] as LeaderboardRecord;
						leaderboardRecordsAL[i] = null;
					}
					leaderboardRecordsAL = null;
					readState = READ_STATE.FINISH;
				} break;
				
				// Swallows the remaining tokens.
				case READ_STATE.FINISH: {
					
				} break;
				}
			}
		}
		catch ( Exception ){
			// Any exception, including a malformed-JSON error from Read, ends parsing here. Fields
			// already filled keep their values.
			MessageBox.me.Show(MessageBox.MSGTYPE.OK, "Server Data Error",
			"Data format is invalid.\nPlease try again later.", null, null);
		}
		// Reached after the catch as well, because the exception is not rethrown.
		jsonReader.Close();
		jsonReader = null;
		
	}
}

/// <summary>
/// The requesting player's own entry uses PlayerPlus so that it can hold rank.
/// </summary>
public class PlayerRecord
{
	public PlayerPlus Player;
	public Faceboo1 Faceboo1;
	
	public override string ToString ()
	{
		return "Player:" + Player.ToString() + ",\nFacebook: " + Faceboo1.ToString();
	}
}

public class LeaderboardRecord
{
	public Player		Player;
	public Faceboo1		Faceboo1;
	
	public override string ToString ()
	{
		return "Player:" + Player.ToString() + ",\nFacebook: " + Faceboo1.ToString();
	}
}

public class Player {
	public string         id;
	public string         score_max;
	public string         fb_square;
	
	public override string ToString ()
	{
		return "{" + GetInternalString () + "}";
	}
	
	/// <summary>
	/// Virtual so that PlayerPlus can append rank inside the same braces. With id "7" and the other
	/// fields null, ToString gives {"id":"7" "score_max":null "fb_square":null}.
	/// </summary>
	protected virtual string GetInternalString ()
	{
		return "\"id\":" + PrintHelper.Str(id) + " \"score_max\":" + PrintHelper.Str(score_max) + " \"fb_square\":" + PrintHelper.Str(fb_square);
	}
}

public class PlayerPlus : Player {
	public string         rank;
	
	public override string ToString ()
	{
		return "{" + GetInternalString () + "}";
	}
	
	protected override string GetInternalString ()
	{
		// The fields appear in the order id, score_max, fb_square, rank.
		return base.GetInternalString () + " \"rank\":" + PrintHelper.Str(rank);
	}
}

public class Faceboo1 {
	public string         name;
	public string         gender;
	public string         id;
	
	public override string ToString ()
	{
		return "{\"name\":" + PrintHelper.Str(name) + " \"gender\":" + PrintHelper.Str(gender) + " \"id\":" + PrintHelper.Str(id) + "}";
	}
}

class PrintHelper
{
	/// <summary>
	/// Returns null unquoted, and any other string wrapped in double quotes without escaping:
	/// Str(null) gives null, and Str("5") gives "5".
	/// </summary>
	public static string Str(string s)
	{
		if (s == null) {
			return "null";
		}
		return "\"" + s + "\"";
	}
}
