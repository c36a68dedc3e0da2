using UnityEngine;

/// <summary>
/// Data holder for one message; revealed starts false on creation.
/// </summary>
public class GameMessageProp
{
        public int uniqueId;
        public string message;
        public int distance;

        public bool revealed = false;   // make sure to check this before displaying the description
}
