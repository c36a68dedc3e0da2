using UnityEngine;

public class MaterialOffsetAnimator : MonoBehaviour
{
	// Number of columns and rows
	public	int		numColumns;
	public	int		numRows;
	
	// Frame rate
	public	float	fps;			// i.e, 24.0 for 24 frames per second..
	private float	spf;			// sec.	 per frame
	
	// Tiling data: num columns & rows
	private Vector2		tiling;
	private float		timeAcc;	// accumlated time
	
	// Use shared material instance or not..
	public	bool		modifySharedMaterial	= false;
	private	Material	mat;

	// Offset of current and next frame
	private	Vector2[]	frames;
	private	int			currentFrame;

	/// <summary>
	/// numColumns, numRows and fps must be above 0; with 0 the float divisions give infinity
	/// instead of throwing.
	/// </summary>
	private void Awake()
	{
		// 1. Determine tiling...
		tiling.x		= 1.0f / numColumns;
		tiling.y		= 1.0f / numRows;

		spf				= 1.0f / ( fps );

		// 2. Set material's tiling..
		if( modifySharedMaterial ) mat	= renderer.sharedMaterial;
		else mat						= renderer.material;
		mat.mainTextureScale			= tiling;

		// 2.1 and initial offset

		Vector2 offset	= mat.mainTextureOffset;
		// Until the first tick this shows the top-right cell, e.g. 0.75, 0.75 for a 4 by 4 sheet.
		offset.x		= 1.0f - tiling.x;
		offset.y		= 1.0f - tiling.y;
		mat.mainTextureOffset	= offset;

		// 3. Buffer frame's offset to the memory to save some
		// cpu time..
		// For I was supposed to move along the filmstrip from left-bottom
		// to right-top, It's contrary to the texville's specification
		// in a way that the origin is at left-bottom.
		//
		// Origin at left-bottom would be upside down..
		currentFrame	= 0;
		frames			= new Vector2[ numColumns * numRows ];

		var index		= 0;
		for( int n = 0; n < numColumns; n++ )
		{
			for( int m = 0; m < numRows; m++ )
			{
				// Frames run along x, step up a row at the right end and wrap after the top: 2 by
				// 2 gives (0,0), (0.5,0), (0,0.5), (0.5,0.5).
				if( index == 0 )
					frames[index]				= Vector2.zero;
				else
				{
					var priorFrame				= frames[index-1];
					if( priorFrame.x < ( 1.0f - tiling.x ) )
					{
						frames[index].x		= priorFrame.x + tiling.x;
						frames[index].y		= priorFrame.y;
					}
					else
					{
						frames[index].x		= 0.0f;

						Debug.Log( "\t\t" + index + ") priorFrame.y(" + priorFrame.y + ") < 1.0f - tiling.y (" + tiling.y + ") (" + ( 1.0f - tiling.y ) + ")" + ( priorFrame.y < ( 1.0f - tiling.y ) ) );
						if( priorFrame.y < ( 1.0f - tiling.y ) )
						{
							frames[index].y		= priorFrame.y + tiling.y;
						}
						else
						{
							frames[index].y		= 0.0f;
						}
					}
				}
				
				Debug.Log( "Frame " + index + ": " + frames[index].ToString( "F2" ) );

				index++;
			}
		}
	}


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		timeAcc += Time.deltaTime;
		// At most one frame per Update; subtracting spf keeps the remainder, so below fps the
		// playback lags.
		if( timeAcc >= spf )
		{			
			mat.mainTextureOffset	= frames[currentFrame++];
			if( currentFrame >= frames.Length )
				currentFrame		= 0;
			
			timeAcc -= spf;
		}
	}
}
