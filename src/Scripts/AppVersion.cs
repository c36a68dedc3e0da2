/*
 * Compares the running version string with the one stored in a text file, sets the static
 * bNewVersion flag when the file is missing or differs, and then writes the current version back
 * so the next launch reads it as unchanged.
 */
using UnityEngine;
using System.IO;

public class AppVersion : MonoBehaviour
{
	private const string FMT			= "F1";	// to precision 1
	private const string FILE_NAME	= "AppVersion.txt";
	
	/// <summary>
	/// (2).ToString with F1 yields "2.0"; Awake compares the whole file text to it exactly, with no
	/// trimming.
	/// </summary>
	public static	string		version		= (2).ToString( FMT );
	public static	bool		bNewVersion	= false;
	
	private void Awake()
	{
		string filePath;
		if( UnityEngine.Application.isEditor ) {
			filePath			= Application.dataPath + "/" + FILE_NAME;
		}
		else {
			filePath			= Application.persistentDataPath + "/" + FILE_NAME;
		}
		
		Debug.Log( filePath );
		
		if( !File.Exists( filePath ) ) {
			bNewVersion					= true;
			Debug.Log( "bNewVersion = " + bNewVersion );
			
			SaveVersion( filePath );
			return;
		}
		
		// Read file
		TextReader reader		= new StreamReader( filePath );
		string savedVersion		= reader.ReadToEnd();
		
		if( version != savedVersion ) {
			bNewVersion						= true;
		}
		
		reader.Close();
		
		Debug.Log( "bNewVersion = " + bNewVersion );
		
		if( bNewVersion )
			SaveVersion( filePath );
	}

	// Save current version to local file..
	private void SaveVersion( string filePath )
	{
		// Save to persistent data path..
		TextWriter writer		= new StreamWriter( filePath );
		writer.Write( version );
		writer.Close();		
	}
}
