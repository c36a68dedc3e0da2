using UnityEngine;
using System.Collections;


class MsgProp 
{
	public EIngameMessageType 	ingameMessageType;
	public string 					msg;
	public SIGN 					sign;
	public float 					interval;
	public float 					scale;
	public float 					alpha;
	public float 					timeAcc;
	public MSG_STATE				state;
}

public class IngameMessage : MonoBehaviour 
{
	// idea: simple animations for info msg (fade in/fade out)
	const float INTERVAL_FADEIN  = 0.2f; //sec
	const float INTERVAL_FADEOUT = 0.2f; //sec
	const float SIN_START = 0.0f;
	const float SIN_STOP  = 1.8849556f;
	
	// for fade in / fade out
	MsgProp 					currentMsg = null;
	ArrayList 					messages = new ArrayList();
	float   					lastSinValue;
	
	// assets
	public Texture2D			bgInfo;
	public Texture2D 	   		signs;
	public GUISkin  			skin;
	private Color    			msgColor = Color.white;
	
	private Rect   				fullMsgRect;
	private Vector2             msgCenter;
	private Rect   				signRect;
	private Rect   				textRect;
	private int    				signWidth, signHeight;
	public int additionalOffsetY = 70;
	
#region Init
	void Start () 
	{
		Init();
	}
	
	void Init()
	{
		// for scale
		lastSinValue = Mathf.Sin(SIN_STOP);
		// Scale is divided by this value every fade frame, so it must stay clear of zero.
		if (Mathf.Abs(lastSinValue) < 0.001f) {
			Debug.LogError("lastSinValue must be greater than 0.001 to avoid unexpected result.");
		}

		
		int spaceFromBottom = bgInfo.height / 2 + 500;
		// The rect is centred on the origin so the TRS matrix scales it about msgCenter.
		fullMsgRect = new Rect(-(bgInfo.width / 2), -(bgInfo.height / 2), bgInfo.width, bgInfo.height);
		msgCenter = new Vector2(Screen.width >> 1, (spaceFromBottom + additionalOffsetY) * ScreenUtils.myRatio);

		signWidth = signHeight = signs.height;
		signRect = new Rect(fullMsgRect.x + 20, fullMsgRect.y + 14, signWidth, signHeight);
		textRect = new Rect(fullMsgRect.x + 100, fullMsgRect.y,
			bgInfo.width - signs.height - 20, bgInfo.height);
	}
#endregion

#region Update
	void Update ()
	{
		if (currentMsg != null) {
			currentMsg.timeAcc += Time.deltaTime;
			switch (currentMsg.state) {
				case MSG_STATE.FADING_IN: 
					float timeRatio = currentMsg.timeAcc / INTERVAL_FADEIN ;
					currentMsg.alpha = Mathf.Lerp( 0f, 1f, timeRatio );
					// Because SIN_STOP lies past pi/2, this curve peaks above 1 mid-fade, then
					// ends at exactly 1 when timeRatio reaches 1, giving an overshoot pop.
					currentMsg.scale = Mathf.Sin(timeRatio * SIN_STOP) / lastSinValue ;
					
					if (currentMsg.timeAcc >= INTERVAL_FADEIN) {
						currentMsg.state = MSG_STATE.STAY;
						currentMsg.alpha = 1;
						currentMsg.scale = 1;   // better to reset scale, so that the picture won't be blurry
					}
					break;
				case MSG_STATE.STAY: 
					if (currentMsg.timeAcc >= currentMsg.interval) {
						currentMsg.state = MSG_STATE.FADING_OUT;
						// Subtracting rather than zeroing carries the frame's overshoot into the
						// fade-out timer.
						currentMsg.timeAcc -= currentMsg.interval;
					}
					break;
				case MSG_STATE.FADING_OUT: 
					timeRatio = currentMsg.timeAcc / INTERVAL_FADEOUT ;
					currentMsg.alpha = 1 - Mathf.Lerp( 0f, 1.0f, timeRatio );
					currentMsg.scale = Mathf.Sin((1.0f- timeRatio) * SIN_STOP) / lastSinValue ;
				
					if (currentMsg.timeAcc >= INTERVAL_FADEOUT) {
						currentMsg = null;
					}
					break;
			}
		} 
		else if (messages.Count > 0) {
			// The dequeued message starts fading on the next frame; timeAcc stays 0 this frame.
			currentMsg = messages[0] as MsgProp;
			messages.RemoveAt(0);
		}
		
		if (currentMsg != null) {
			msgColor.a = currentMsg.alpha;
		}
	}
#endregion

#region OnGUI
	void OnGUI ()
	{
		GUI.skin = skin;
		
		if (currentMsg != null) {
			GUI.color = msgColor;

			// The fade-out curve goes negative once timeRatio passes 1, so tiny or negative scales
			// are clamped to keep the GUI matrix invertible.
			float scale = currentMsg.scale > 0.001 ? ScreenUtils.myRatio * currentMsg.scale : 0.001f;
			Matrix4x4 transMatrix = Matrix4x4.TRS (new Vector3 (msgCenter.x, msgCenter.y, 0),
				Quaternion.identity, new Vector3 (scale, scale, 1));

			GUI.matrix = transMatrix;
			GUI.DrawTexture (fullMsgRect, bgInfo);
			GUI.Label( textRect, currentMsg.msg );
			
			if( currentMsg.sign != SIGN.NONE)
				GUI.DrawTextureWithTexCoords(signRect,
					signs, new Rect((((int)currentMsg.sign) - 1) * (float)signWidth / signs.width, 0, 
					(float)signWidth / signs.width, 1));
		}
	}
#endregion

#region Message, Add, Show, Clear
	/// <summary>
	/// Determines whether this instance is allow to add this type of message
	/// because only one message of a type allowed at the owner.
	/// if Message type exists, return false and pass the reference of the found index to your variable
	/// </summary>
	/// <returns><c>true</c> if this instance is allow to add this type of message; otherwise, <c>false</c>.</returns>
	/// <param name="inIngameMessageType">The message type specified</param>
	/// <param name="id">set to -1, and will pass the reference of the found index to here</param>
	bool AllowToAddThisTypeOfMessage(EIngameMessageType inIngameMessageType, ref int id)
	{
		// if msg type = none is parsed
		if (inIngameMessageType == EIngameMessageType.NONE) {
			// NONE messages are never deduplicated.
			return true;
		}
		
		// only want to check if they are the same type
		int counter = 0;
		foreach (MsgProp prop in messages)
		{
			// Only queued messages are checked, so a type still on screen can be queued again.
			if (prop.ingameMessageType == inIngameMessageType)
			{
				id = counter;
				return false;
			}
			
			counter++;
		}
	
		return true;
	}

	// Show message in the ingame, same seat will be replaced by new one
	/// <summary>
	/// Shows the message in-game.
	/// </summary>
	/// <param name='inIngameMessageType'>
	/// In ingame message type.
	/// </param>
	/// <param name='inMsg'>
	/// In message.
	/// </param>
	/// <param name='inSign'>
	/// In sign.
	/// </param>
	/// <param name='inInterval'>
	/// In interval.
	/// </param>
	public void ShowInfo(EIngameMessageType inIngameMessageType, string inMsg, SIGN inSign = SIGN.NONE, float inInterval = 3.0f)
	{
		bool isTypeExists = false;
		
		int foundIndex = 0;
		if (!AllowToAddThisTypeOfMessage(inIngameMessageType, ref foundIndex))
		{
			if (Application.isEditor)
			{
				Debug.LogWarning("Message type " + inIngameMessageType + " already exists in message queue, so this one won't be added. But it will replace the one with the same kind");	
			}
			isTypeExists = true;
		}
		
		MsgProp msg = new MsgProp();
		msg.ingameMessageType = inIngameMessageType;
		msg.state = MSG_STATE.FADING_IN;
		msg.msg = inMsg;
		
		msg.sign = inSign;
		msg.interval = inInterval;
		
		if (!isTypeExists)
		{
			messages.Add( msg );
		}
		else
		{
			// Replace the msg anyway
			messages[foundIndex] = null;
			// Replacing in place keeps the older message's queue position.
			messages[foundIndex] = msg;
		}
	}
	
	public void ClearAllMessages()
	{
		for (int i = 0; i < messages.Count;i ++)
		{
			messages[i] = null;
		}
		// The message on screen is not cleared and finishes its animation.
		messages.Clear();
	}
#endregion
}
