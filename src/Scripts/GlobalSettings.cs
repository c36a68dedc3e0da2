/*
 * Holds stunt unlock flags derived from the game mode: setting GameMode clears stuntsUnlocked and
 * then enables each stunt bit whose level the mode reaches.
 */
using UnityEngine;

public class GlobalSettings
{
	public const	int				STUNT_JUMPER		= 0x01;
	public const	int				STUNT_WHEELIE		= 0x02;
	public const	int				STUNT_HIGHCHAIR		= 0x04;
	public const	int				STUNT_DRIFT			= 0x08;
	
	public static	FlagInt			stuntsUnlocked			= new FlagInt();
	
	
	protected static int			game_mode				= 0;
	public	static	int				GameMode
	{
		get { return game_mode; }
		set {
			game_mode		= value;
			
			
			// update stuntsUnlocked
			stuntsUnlocked.Reset();
			
			// Levels are cumulative: mode 3 enables jumper, wheelie and highchair (0x07), and a
			// mode of 0 or below leaves every bit off.
			if( game_mode >= 1 )
				stuntsUnlocked.Enable( STUNT_JUMPER );
			
			if( game_mode >= 2 )
				stuntsUnlocked.Enable( STUNT_WHEELIE );
			
			if( game_mode >= 3 )
				stuntsUnlocked.Enable( STUNT_HIGHCHAIR );
			
			if( game_mode >= 4 )
				stuntsUnlocked.Enable( STUNT_DRIFT );
		}
	}

	public static	bool			game_mode_has_been_updated_by_server	= false;
}
