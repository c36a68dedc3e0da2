using UnityEngine;
using System;
using System.Collections;
using Random = UnityEngine.Random;

public enum THEME
{
	SPRING, SUMMER, WINTER, RAINING
}

/// <summary>
/// Keeps a ring queue, tileSeries, of maxSeenTiles tiles drawn from the pool tileInstances. The
/// queued tiles move toward -z at the motorcycle's speed, and the head tile is recycled once it
/// passes the camera.
/// </summary>
public class TileManager : MonoBehaviour
{
	protected	static	TileManager		me;

	// Current Game Theme
	private		THEME		currentTheme	= THEME.SUMMER;

	// Theme Templates
	private		ArrayList	themes;
	public		GameObject[] springTemplates;
	public		GameObject[] summerTemplates;
	public		GameObject[] winterTemplates;
	private		GameObject[] tileTemplates		= null;

	// Where to intantiate tiles initially..
	public		Transform	tileInitialTransform;

	// Tile's Width and length in unity units..
	public		Vector2		tileSize;

	// Camera Position tile tracks to despose..
	protected	Transform	mainCameraTransform;

	// Total instances of tiles..
	protected	Tile[]		tileInstances;
	
	// The number of tiles visible in a game..
	protected	int			maxSeenTiles	= 4;	// 4ea

	// Tiles in a line..
	protected	Tile[]		tileSeries;

	// Head of queue..
	protected	int			head;
	
	// Tail of queue..
	protected	int			tail;

	// Motorcycle's Controller..
	protected	MotorcycleController	mc;

	// Whether or not the whole tiles are move
	public		bool		bMoving		= true;

	// Environment lights who will affect colors
	public		Light[]		lights;

	// Rain FX
	public		GameObject	rain;

	// Override previous theme to specific one
	public static void ApplyTheme( THEME theme, bool bForceApply )
	{
		// Re-applying the current theme does nothing unless forced. Any applied theme rebuilds the
		// whole road.
		if( me.currentTheme == theme && !bForceApply )
			return;

		me.currentTheme = theme;

		Color	lightColor	= Color.white;
		
		// Apply new theme..
		switch( me.currentTheme )
		{
		case THEME.SPRING:
			me.tileTemplates		= me.springTemplates;
			lightColor				= new Color( 139 / 255.0f, 127 / 255.0f, 92 / 255.0f, 1.0f );
			me.rain.SetActiveRecursively( false );
			break;
		case THEME.SUMMER:
			me.tileTemplates		= me.summerTemplates;
			lightColor				= new Color( 139 / 255.0f, 127 / 255.0f, 92 / 255.0f, 1.0f );
			me.rain.SetActiveRecursively( false );
			break;
		case THEME.WINTER:
			me.tileTemplates		= me.winterTemplates;
			lightColor				= new Color( 0.5f, 0.5f, 0.5f, 1.0f );
			me.rain.SetActiveRecursively( false );
			break;
		case THEME.RAINING:
			// Raining reuses the spring tiles with the light at 60%, so r goes from 139/255 ≈
			// 0.545 to ≈ 0.327, and rain is on.
			me.tileTemplates		= me.springTemplates;
			lightColor				= new Color( 139 / 255.0f, 127 / 255.0f, 92 / 255.0f, 1.0f );
			lightColor.r			*= 0.6f;
			lightColor.g			*= 0.6f;
			lightColor.b			*= 0.6f;
			me.rain.SetActiveRecursively( true );
			break;
		}

		// Apply light color..
		for( int i = 0; i < me.lights.Length; i++ )
			me.lights[i].light.color	= lightColor;
		
		// Reconstruct road..
		me.DeconstructRoad();
		// The old pool and queue are torn down first, then rebuilt from the new templates.
		me.ConstructRoad();
	}

	private void Awake()
	{					
		if( me != null )
			Debug.LogError( "There must be only one instance of TileManager. This instance is found in game object named " + gameObject.name );

		me	= this;
	}


	// Use this for initialization
	void Start()
	{
		// Initialize theme set..
		themes	= new ArrayList();
		themes.Add( springTemplates );
		themes.Add( summerTemplates );

		// Get motorcycle's controller..
		mc		= GetComponent< MotorcycleController >();

		// Get main camera's transform..
		mainCameraTransform		= Camera.main.transform;
	}

	// Destroy all instances..
	private void DeconstructRoad()
	{
		string msg	= "Deconstructing...\n";
		if( tileInstances != null )
		{
			for( int i = 0; i < tileInstances.Length; i++ )
			{
				if( tileInstances[i].instance != null )
					msg	+= "\tdestroying " + tileInstances[i].instance.name + "\n";

				tileInstances[i].Destroy();
				tileInstances[i]		= null;
			}

			tileInstances	= null;
		}

		if( tileSeries != null )
		{
			for( int i = 0; i < tileSeries.Length; i++ )
			{
				if( tileSeries[i].instance != null )
					msg	+= "\t\tdestroying " + tileSeries[i].instance.name + "\n";

				tileSeries[i].Destroy();
				tileSeries[i]	= null;
			}

			tileSeries		= null;
		}

		Debug.LogWarning( msg );
	}
	
	// Build the whole road using tiles..
	private void ConstructRoad()
	{
		int i				= 0;

		// n is the number of copies per template, so the pool holds more tiles than the
		// maxSeenTiles queue slots. With 3 templates, 4/3 = 1 and the remainder bumps n to 2,
		// giving 6 tiles. With 5 templates, n is 1, but 4 % 5 ≠ 0 makes it 2, giving 10. An empty
		// template array throws DivideByZeroException.
		int n				= ( (tileTemplates.Length >= maxSeenTiles )? 1 : ( maxSeenTiles / tileTemplates.Length ) );
		if( ( maxSeenTiles % tileTemplates.Length ) != 0 )
			n++;

		int numTiles		= tileTemplates.Length * n;
		Vector3 hidePosition	= new Vector3( 0, -20, 0 );

		tileInstances		= new Tile[ numTiles ];
		for( int j = 0; j < numTiles; j++ )
		{
			// Consecutive runs of n instances share one template.
			i		= j / n;

			tileInstances[j]								= new Tile();
			// Each pooled tile gets its own hiding spot, 20 below the origin and 15 apart along z.
			tileInstances[j].hidingPosition					= hidePosition + ( Vector3.forward * ( 15.0f * j ) );
			tileInstances[j].instance						= Instantiate( tileTemplates[i], tileInstances[j].hidingPosition, Quaternion.identity ) as GameObject;
			tileInstances[j].instance.name					= tileTemplates[i].name + "_" + j % maxSeenTiles;
			tileInstances[j].instance.active				= false;
		}

		Initialize();
	}

	// Building initial tile line..
	private void Initialize()
	{
		// head and tail are not reset. Filling every slot brings tail back to its start, and it
		// stays equal to head while the queue is full.
		tileSeries		= new Tile[ maxSeenTiles ];
		for( int i = 0; i < maxSeenTiles; i++ )
			enqueue();
	}

	// Add new instance to queue..
	private void enqueue()
	{
		// Pick a random tile from an instance pool..
		int index			= Random.Range( 0, tileInstances.Length );
		
		// If the tile is already being used, then find other..
		for( int i = 0; i < tileInstances.Length; i++ )
		{
			// Linear probe from a random start for an inactive tile, trying each one once. If all
			// are active, index ends back at the start and that active tile is taken.
			if( !tileInstances[index].instance.active )
				break;

			index			= (index + 1) % tileInstances.Length;
		}

		// Put new tile into the queue..	
		tileSeries[tail]				= tileInstances[index];
		tileSeries[tail].instance.active = true;
		
		// Apply appropriate position..
		int previousTileIndex	= ( ( tail + tileSeries.Length - 1 ) % tileSeries.Length );
		// The slot before tail is null only while the first slot is being filled, so that tile
		// goes to tileInitialTransform. Each later tile is placed tileSize.y ahead of the previous
		// one.
		if( tileSeries[previousTileIndex] == null )	// first
			tileSeries[tail].instance.transform.position	= tileInitialTransform.position;
		else
			tileSeries[tail].instance.transform.position	= tileSeries[previousTileIndex].instance.transform.position + ( Vector3.forward * tileSize.y );

		// Increment tail index..
		tail			= ( tail + 1 ) % tileSeries.Length;
	}

	// Remove instance from queue..
	private void dequeue()
	{
		// The tile returns to its own hiding spot and, being inactive, can be picked by enqueue
		// again.
		tileSeries[head].instance.active		= false;
		tileSeries[head].instance.transform.position	= tileSeries[head].hidingPosition;
		tileSeries[head]						= null;	// remove it..

		// Increment head index..
		head	= ( head + 1 ) % tileSeries.Length;
	}

	// Move tiles..
	private void Update()
	{
		if( Game.IsPaused() )
			return;

		if( tileSeries == null )
			return;

		// The camera stays put while the tiles slide toward -z, so for a positive speed the amount
		// is negative.
		var moveAmount		= -mc.currentSpeed * Time.deltaTime;

		// Move tiles..
		int index;
		for( int i = 0; i < tileSeries.Length; i++ )
		{
			index			= ( i + head ) % tileSeries.Length;
			if( tileSeries[index] != null )
				tileSeries[index].instance.transform.position	+= Vector3.forward * moveAmount;
		}

		// Set up a dequeue
		if( tileSeries[head] != null &&
			tileSeries[head].instance != null &&
			IsBehindCamera( tileSeries[head] ) )
		{
			// Dequeue runs first, which makes tail equal to the freed head slot that enqueue
			// fills. At most one tile is recycled per frame.
			dequeue();
			enqueue();
		}
	}

	// Return if the tile is behind the main camera..
	private bool IsBehindCamera( Tile tile )
	{
		var tilePosition			= tile.instance.transform.position;
		// The tile counts as behind only once the point half a tile length further along +z passes
		// the camera's z.
		tilePosition				+= Vector3.forward * tileSize.y * 0.5f;
		var up						= Vector3.up * 5.0f;
		
		Debug.DrawLine( ( tilePosition + up ), ( tilePosition - up ) );
		
		var cameraPosition			= mainCameraTransform.position;
		
		Debug.DrawLine( ( cameraPosition + up ), ( cameraPosition - up ), Color.red );
		
		if( tilePosition.z < cameraPosition.z )
			return true;
		
		return false;
	}
}
